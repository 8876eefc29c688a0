/*
 * Selection modes for a control: none, one item, or several items.
 */
namespace Calsavex.NIS.Client.Controls
{
    public enum SelectionMethod
    {
        None,
        Single,
        Multiple
    }
}
