/*
 * Holds one frame cut from a byte buffer, keeping the buffer, the inclusive start and stop indexes
 * and a copy of those bytes.
 */
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    public class SatelFrame
    {
        public SatelFrame(byte[] source, int startIndex, int stopIndex)
        {
            Source = source;
            StartIndex = startIndex;
            StopIndex = stopIndex;
            // The length stopIndex + 1 - startIndex makes StopIndex inclusive; start 0 and stop 7
            // give 8 bytes of Data.
            Data = source.SubArray(startIndex, stopIndex + 1 - startIndex);
        }

        public byte[] Source { get; set; }

        public int StartIndex { get; set; }

        public int StopIndex { get; set; }

        public byte[] Data { get; set; }

        public int IsComplete { get; set; }
    }
}
