/*
 * Declares the handler signature for events carrying DrawNListSubViewItemEventArgs.
 */
namespace Quasaren.Forms.NBase_GUI.Controls
{
    public delegate void DrawNListViewSubItemEventHandler(object sender, DrawNListSubViewItemEventArgs e);
}
