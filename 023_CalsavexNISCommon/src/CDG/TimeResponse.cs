/*
 * Decodes a date-time reply into ReturnedDateTime and a daylight-saving flag, falling back to the
 * local current time when the payload is missing or too short.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class TimeResponse : FrameResponseBase
    {
        public TimeResponse(byte[] arr, List<byte> data) : base(arr, data) { }

        public DateTime ReturnedDateTime { get; private set; }

        public bool CheckDLS { get; private set; }

        public override COMMAND Cmd { get { return COMMAND.DATETIME; } }

        public override void DecodeData()
        {
            if (this.Data != null)
            {
                // Needs at least 8 bytes, in the order SetTimeRequest writes after its prefix:
                // year offset from 2000, month, day, an unread byte 3, flag, hour, minute, second.
                // Out-of-range values make the DateTime constructor throw.
                if (this.Data.Count > 7)
                {
                    this.ReturnedDateTime = new DateTime(
                        2000 + this.Data[0], this.Data[1], this.Data[2],
                        this.Data[5], this.Data[6], this.Data[7]);

                    // Any nonzero flag byte counts as set.
                    this.CheckDLS = this.Data[4] > 0;
                }
                else
                    this.ReturnedDateTime = DateTime.Now;
            }
            else
                this.ReturnedDateTime = DateTime.Now;
        }
    }
}
