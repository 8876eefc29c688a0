namespace Quasaren.Forms.FileDialog.Controls.Items
{
    /// <summary>
    /// Root node of a drive; its folders are checked again against the disk when it is selected.
    /// </summary>
    public class TreeDiskItem : TreeItem
    {
    }

    /// <summary>
    /// Root node of a CD/DVD drive.
    /// </summary>
    public class TreeCdRomItem : TreeDiskItem
    {
    }

    /// <summary>
    /// Placeholder child of a node whose folders are not read yet; expanding replaces it.
    /// </summary>
    public class TreeViewItemEmpty : System.Windows.Controls.TreeViewItem
    {
    }

    /// <summary>
    /// Arguments of ItemDiskContentEventHandler.
    /// </summary>
    public class ItemDiskContentEventArgs : System.EventArgs
    {
    }
}
