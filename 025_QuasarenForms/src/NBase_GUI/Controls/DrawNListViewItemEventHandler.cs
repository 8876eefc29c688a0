/*
 * Declares the handler signature for events carrying DrawNListViewItemEventArgs.
 */
namespace Quasaren.Forms.NBase_GUI.Controls
{
    public delegate void DrawNListViewItemEventHandler(object sender, DrawNListViewItemEventArgs e);
}
