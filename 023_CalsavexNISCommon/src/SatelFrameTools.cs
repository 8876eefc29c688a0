/*
 * Splits a byte buffer into frames that start with FE FE and end with FE 0D, keeping only frames
 * of at least eight bytes.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    public class SatelFrameTools
    {
        private const byte SpecjalSign = 0xFE;
        private const byte EndSign = 0x0D;
        /// <summary>
        /// A null source gives an empty list; both loops stop one byte short of the end so that
        /// index + 1 stays in range.
        /// </summary>
        public static List<SatelFrame> CreatFrames(byte[] source)
        {
            var result = new List<SatelFrame>();
            if (source != null)
            {
                for (var i = 0; i < source.Length - 1; i++)
                {
                    if (CheckIfIsBeginningFrame(source, i))
                    {
                        // The search starts two bytes on, so the start marker cannot also serve as
                        // the end.
                        for (var j = i + 2; j < source.Length - 1; j++)
                        {
                            if (CheckIfIsEndFrame(source, j))
                            {
                                // The stop index passed is j + 1, so the 0D is included: start 0,
                                // FE at 6 and 0D at 7 gives 7 - 0 = 7, an 8-byte frame, the
                                // shortest kept.
                                if ((j + 1) - i >= 7)
                                    result.Add(new SatelFrame(source, i, j + 1));
                                // Jumps past the end marker whether or not the frame was kept, and
                                // the loop's i++ resumes at j + 2; with no end marker, scanning
                                // moves on to the next byte.
                                i = j + 1;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        private static bool CheckIfIsEndFrame(byte[] source, int j)
        {
            return source[j] == SpecjalSign &&
                   source[j + 1] == EndSign;
        }

        private static bool CheckIfIsBeginningFrame(byte[] source, int i)
        {
            return source[i] == SpecjalSign &&
                   source[i + 1] == SpecjalSign;
        }
    }
}
