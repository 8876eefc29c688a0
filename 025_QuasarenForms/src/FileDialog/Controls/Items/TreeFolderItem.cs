using System.IO;
using System.Windows;

namespace Quasaren.Forms.FileDialog.Controls.Items
{
    /// <summary>
    /// Node of one folder: its name is the header, its full path the Tag and FullPath. While
    /// InEditMode is true the tree shows a text box to rename it.
    /// </summary>
    public class TreeFolderItem : TreeItem
    {
        public static readonly DependencyProperty InEditModeProperty =
            DependencyProperty.Register("InEditMode", typeof(bool), typeof(TreeFolderItem), new FrameworkPropertyMetadata(false));

        public TreeFolderItem(string path)
        {
            SetFolder(path);
        }

        public DirectoryInfo DirectoryInfo { get; private set; }

        public bool InEditMode
        {
            get { return (bool)GetValue(InEditModeProperty); }
            set { SetValue(InEditModeProperty, value); }
        }

        /// <summary>
        /// Points the node at another folder, as after a rename.
        /// </summary>
        public void SetFolder(string path)
        {
            DirectoryInfo = new DirectoryInfo(path);
            FullPath = DirectoryInfo.FullName;
            Tag = FullPath;
            ItemName = DirectoryInfo.Name;
        }
    }
}
