/*
 * Declares the handler signature for events that pass ItemDiskContentEventArgs.
 */
namespace Quasaren.Forms.FileDialog.Controls.Items
{
    public delegate void ItemDiskContentEventHandler(object sender, ItemDiskContentEventArgs e);
}
