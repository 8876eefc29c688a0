/*
 * Base for outgoing frames: subclasses supply the command and payload bytes, and Encode passes
 * them to CDGFrameArrayBuilder, which fills the full frame and CRC and returns the frame number.
 */
using System;
using System.Collections.Generic;

using Calsavex.NIS.Common.Essential.Integrations;

namespace Calsavex.NIS.Common.CDG
{
    public abstract class FrameRequestBase : IFrame
    {
        public abstract COMMAND Cmd { get; }

        public int FrameNb { get; set; }

        public byte[] FullFrame { get; set; }

        public bool IsCDG { get; set; }

        public List<byte> Data { get; set; }

        public int CRC { get; private set; }

        /// <summary>
        /// Data starts as an empty list, but Encode replaces it with whatever EncodeData returns.
        /// </summary>
        public FrameRequestBase() { if (Data == null) Data = new List<byte>(); }

        protected abstract List<byte> EncodeData();

        /// <summary>
        /// Returns true or lets the exception escape; it never returns false. Each call rebuilds
        /// Data, FullFrame, FrameNb and CRC.
        /// </summary>
        public bool Encode()
        {
            try
            {
                List<byte> _frame = new List<byte>();
                this.Data = this.EncodeData();
                // The builder produces the CRC as one byte, which is widened into the int CRC
                // property.
                byte crc = 0;
                this.FrameNb = CDGFrameArrayBuilder.PrepareFrameData(this.Cmd, this.Data, ref _frame, ref crc);
                this.CRC = crc;
                this.FullFrame = _frame.ToArray();
                return true;
            }
            catch (Exception _ex) { throw _ex; }
        }
    }
}
