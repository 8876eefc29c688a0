/*
 * Base for incoming frames: holds the raw frame and its payload, while each subclass reports its
 * command in Cmd and interprets Data in DecodeData.
 */
using System.Collections.Generic;

using Calsavex.NIS.Common.Essential.Integrations;

namespace Calsavex.NIS.Common.CDG
{
    public abstract class FrameResponseBase : IFrame
    {
        public abstract COMMAND Cmd { get; }

        public abstract void DecodeData();

        public int FrameNb { get; set; }

        public byte[] FullFrame { get; set; }

        public byte[] RequestFrame { get; set; }

        public List<byte> Data { get; set; }

        public bool IsCDG { get; set; }

        public int CRC { get; private set; }

        /// <summary>
        /// Both arguments are stored as references, so changes a subclass makes to Data during
        /// decoding are visible in the caller's list.
        /// </summary>
        public FrameResponseBase(byte[] fullFrame, List<byte> data) { this.FullFrame = fullFrame; this.Data = data; }
    }
}
