/*
 * A mutable struct of five public int fields; a default instance has all of them zero.
 */
namespace ZENRIREN.Core.Entities
{
    public struct CardFormat
    {
        public int TotalBits;
        public int ValidBits;
        public int ParityBit1;
        public int ParityBit2;
        public int ParityBit3;
    }
}
