/*
 * A device packet holding its raw bytes in FullFrame, a frame number, the data bytes and a CDG
 * flag, plus a command and a CRC that can only be read.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    /// <summary>
    /// Represents packet interface 
    /// </summary>
    public interface IFrame
    {
        COMMAND Cmd
        {
            get;
        }

        byte[] FullFrame { get; set; }
        int FrameNb { get; set; }
        List<byte> Data { get; set; }
        bool IsCDG { get; set; }
        /// <summary>
        /// Like Cmd, CRC has no setter in the interface, so callers can only read it.
        /// </summary>
        int CRC { get; }
    }
}
