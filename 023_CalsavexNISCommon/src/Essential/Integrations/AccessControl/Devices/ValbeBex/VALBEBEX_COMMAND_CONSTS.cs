/*
 * Two-byte start and end markers for ValbeBex commands. COMMAND_BEGIN1 and COMMAND_END1 share the
 * value 0x0D.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex
{
    public enum VALBEBEX_COMMAND_CONSTS
    {
        COMMAND_BEGIN0 = 0x53,
        COMMAND_BEGIN1 = 0x0D,
        COMMAND_END0 = 0x45,
        COMMAND_END1 = 0x0D
    }
}
