/*
 * Print reaction: none 0, set a printer 1, or set the default printer 2.
 */
namespace Calsavex.NIS.Common
{
    public enum PrintReactionType
    {
        None = 0,
        SetPrinter = 1,
        SetDefaultPrinter = 2
    }
}
