/*
 * Builds a request that writes a date and time to the device, encoding each field as one byte
 * after a fixed 1, 0 prefix, in the order shown in the table above.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class SetTimeRequest : FrameRequestBase
    {
        public override COMMAND Cmd { get { return COMMAND.DATETIME; } }

        public DateTime DateTimeToSet { get; private set; }

        public SetTimeRequest() : base() { }

        /// <summary>
        /// check becomes the daylight-saving flag byte, written as 1 or 0.
        /// </summary>
        public SetTimeRequest(DateTime dt, bool check) : this() { this.DateTimeToSet = dt; this.CheckDLS = check; }

        public bool CheckDLS { get; private set; }

        // 0,  1	
        // 1,  0	
        // 2,  4 (год) (17) valid only 0-99
        // 3,  2 (месяц)
        // 4,  3 (день)
        // 5,  5 (день недели - пят)
        // 6,  0 (индическатор летнего времени)
        // 7,  9 (час)
        // 8,  18 (миинута)
        // 9,  28 (секунда)
        // 10, 0 (CRC)
        protected override List<byte> EncodeData()
        {
            List<byte> data = new List<byte>();
            data.Add(1);
            data.Add(0);

            // Only years 2000 to 2099 fit the two-digit field: 2017 gives 17, while 2100 gives
            // 100, outside the 0 to 99 range.
            data.Add((byte)(this.DateTimeToSet.Year % 2000));
            data.Add((byte)(this.DateTimeToSet.Month));
            data.Add((byte)(this.DateTimeToSet.Day));
            // DayOfWeek casts Sunday to 0 through Saturday to 6, so Friday gives 5 as in the
            // sample above.
            data.Add((byte)(this.DateTimeToSet.DayOfWeek));

            data.Add(CheckDLS ? (byte)1 : (byte)0);

            data.Add((byte)(this.DateTimeToSet.Hour));
            data.Add((byte)(this.DateTimeToSet.Minute));
            data.Add((byte)(this.DateTimeToSet.Second));

            return data;
        }
    }
}
