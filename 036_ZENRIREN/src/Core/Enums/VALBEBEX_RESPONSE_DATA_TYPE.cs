/*
 * Codes that mark a response as event, alarm or state data.
 */
namespace ZENRIREN.Core.Enums
{
    internal enum VALBEBEX_RESPONSE_DATA_TYPE
    {
        RESPONSE_TYPE_EVENT = 0xCA,
        RESPONSE_TYPE_ALARM = 0xB1,
        RESPONSE_TYPE_STATE = 0xB2,
    }
}
