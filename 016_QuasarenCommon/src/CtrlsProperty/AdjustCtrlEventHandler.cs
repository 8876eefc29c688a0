/*
 * Handler signature for events carrying AdjustCtrlEventArgs, with the sender first.
 */
namespace Quasaren.Common.CtrlsProperty
{
    public delegate void AdjustCtrlEventHandler(object sender, AdjustCtrlEventArgs e);
}
