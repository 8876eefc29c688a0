/*
 * ValbeBex card format, given as total and valid bit counts plus three parity bit values.
 */
namespace Calsavex.NIS.Common.CardFormats
{
    public interface IValbeBexCardFormat : ICardFormat
    {
        int TotalBits { get; }
        int ValidBits { get; }
        int ParityBit1 { get; }
        int ParityBit2 { get; }
        int ParityBit3 { get; }
    }
}
