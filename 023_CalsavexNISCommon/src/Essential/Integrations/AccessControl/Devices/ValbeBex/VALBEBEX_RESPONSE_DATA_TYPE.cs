/*
 * Response data type codes for event, alarm and state payloads.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex
{
    public enum VALBEBEX_RESPONSE_DATA_TYPE
    {
        RESPONSE_TYPE_EVENT = 0xCA,
        RESPONSE_TYPE_ALARM = 0xB1,
        RESPONSE_TYPE_STATE = 0xB2
    }
}
