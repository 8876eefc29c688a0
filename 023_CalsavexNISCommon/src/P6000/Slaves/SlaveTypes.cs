/*
 * Slave kinds numbered 0 to 7 in declaration order.
 */
namespace Calsavex.NIS.Common.P6000.Slaves
{
    public enum SlaveTypes : int
    {
        Central,
        Lines,
        LinearElements,
        Zones,
        ControlOutputs,
        InputControls,
        GroupOutputControls,
        Modules
    }
}
