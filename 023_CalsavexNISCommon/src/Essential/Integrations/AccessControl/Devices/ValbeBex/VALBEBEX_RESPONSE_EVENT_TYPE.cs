/*
 * Event codes in ValbeBex responses, running without gaps from 0x00 to 0x0B, so each value equals
 * its position, 0 to 11.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex
{
    public enum VALBEBEX_RESPONSE_EVENT_TYPE
    {
        CARD_ANTIPASSBACK = 0x00,
        CARD_ILLEGAL = 0x01,
        CARD_LEGAL = 0x02,
        OPEN_BY_PASSWORD = 0x03,
        PASSWORD_ILLEGAL = 0x04,
        OPEN_BY_EXIT_BUTTON = 0x05,
        OPEN_BY_THREATEN_CODE = 0x06,
        DOOR_STATE = 0x07,
        RELAY = 0x08,
        DISARM = 0x09,
        ARM = 0x0A,
        RELAY_EX = 0x0B,
    }
}
