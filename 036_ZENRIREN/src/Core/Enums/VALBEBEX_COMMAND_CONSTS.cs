/*
 * Begin and end markers for command frames; the end pair matches the response end pair.
 */
namespace ZENRIREN.Core.Enums
{
    internal enum VALBEBEX_COMMAND_CONSTS
    {
        COMMAND_BEGIN0 = 0x53,
        COMMAND_BEGIN1 = 0x0D,
        COMMAND_END0 = 0x45,
        COMMAND_END1 = 0x0D
    }
}
