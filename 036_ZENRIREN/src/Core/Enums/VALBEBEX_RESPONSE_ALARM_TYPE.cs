/*
 * Alarm codes in responses. The output aliases share the values 0x01 and 0x03 with the door
 * alarms, and 0x02 has no member.
 */
namespace ZENRIREN.Core.Enums
{
    public enum VALBEBEX_RESPONSE_ALARM_TYPE
    {
        ALARM_DOOR_OPEN_TOO_LONG = 0x01,
        ALARM_BREAK_INTO = 0x03,
        ALARM_INPUT = 0x04,
        ALARM_INPUT_EX = 0x05,
        ALARM_OUTPUT_OPEN_TO_LONG = ALARM_DOOR_OPEN_TOO_LONG,
        ALARM_OUTPUT_INTRUSION_ALARM = ALARM_BREAK_INTO
    }
}
