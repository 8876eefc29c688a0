/*
 * Response frame markers; only the begin pair differs from the command markers.
 */
namespace ZENRIREN.Core.Enums
{
    internal enum VALBEBEX_RESPONSE_CONSTS
    {
        RESPONSE_BEGIN0 = 0xA6,
        RESPONSE_BEGIN1 = 0xF0,
        RESPONSE_END0 = 0x45,
        RESPONSE_END1 = 0x0D
    }
}
