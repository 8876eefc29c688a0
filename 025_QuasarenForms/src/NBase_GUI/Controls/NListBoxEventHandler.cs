/*
 * Declares the handler signature for events that pass NListBoxEventArgs.
 */
namespace Quasaren.Forms.NBase_GUI.Controls
{
    public delegate void NListBoxEventHandler(object sender, NListBoxEventArgs e);
}
