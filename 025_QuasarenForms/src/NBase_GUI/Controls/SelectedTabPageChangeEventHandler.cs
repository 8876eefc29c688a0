/*
 * Declares the handler signature for events that pass TabPageChangeEventArgs.
 */
namespace Quasaren.Forms.NBase_GUI.Controls
{
    public delegate void SelectedTabPageChangeEventHandler(object sender, TabPageChangeEventArgs e);
}
