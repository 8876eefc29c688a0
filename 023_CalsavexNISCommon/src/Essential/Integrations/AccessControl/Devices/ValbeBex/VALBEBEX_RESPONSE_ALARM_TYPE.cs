/*
 * Alarm type codes in ValbeBex responses: 0x01, then 0x03 to 0x05, with no member at 0x02.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex
{
    public enum VALBEBEX_RESPONSE_ALARM_TYPE
    {
        ALARM_DOOR_OPEN_TOO_LONG = 0x01,
        ALARM_BREAK_INTO = 0x03,
        ALARM_INPUT = 0x04,
        ALARM_INPUT_EX = 0x05
    }
}
