using System.Windows.Controls;

namespace Quasaren.Forms.FileDialog.Controls.Items
{
    /// <summary>
    /// A node of the folder tree: ItemName is the text shown, FullPath the folder it stands for.
    /// </summary>
    public class TreeItem : TreeViewItem
    {
        public string ItemName
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public string FullPath { get; set; }
    }
}
