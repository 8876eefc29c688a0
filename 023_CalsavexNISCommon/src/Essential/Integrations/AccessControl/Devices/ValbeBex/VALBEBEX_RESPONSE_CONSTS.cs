/*
 * Start and end markers of ValbeBex responses. The end pair, 0x45 and 0x0D, is the same as the
 * command end pair.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex
{
    public enum VALBEBEX_RESPONSE_CONSTS
    {
        RESPONSE_BEGIN0 = 0xA6,
        RESPONSE_BEGIN1 = 0xF0,
        RESPONSE_END0 = 0x45,
        RESPONSE_END1 = 0x0D
    }
}
