/*
 * Builds an ADJUST_TIME frame that writes a given DateTime to the controller. The data is two
 * password bytes followed by seconds, minutes, hours, day, month, weekday and year, one byte each.
 */
using ZENRIREN.Core.Enums;
using System;
using System.Globalization;

namespace ZENRIREN.Core.Commands.Controller
{
    /// <summary>
    /// Sets the controller time
    /// Lenght: 9 bytes FIXED
    /// </summary>
    internal sealed class SET_ADJUST_TIME : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.ADJUST_TIME; } }

        protected override byte[] Data
        {
            get
            {
                // Each decimal field is turned into text and then parsed as hex, which yields BCD.
                // For example, minute 59 becomes "59" and then 0x59. DayOfWeek is cast directly,
                // so Sunday is 0. Year minus 2000 must be 0 to 99: a negative result fails to
                // parse, and 100 or more overflows a byte, so both throw.
                return new byte[] {
                    (byte)Password, (byte)(Password >> 8),
                    byte.Parse(Time.Second.ToString(), NumberStyles.HexNumber),
                    byte.Parse(Time.Minute.ToString(), NumberStyles.HexNumber),
                    byte.Parse(Time.Hour.ToString(), NumberStyles.HexNumber),
                    byte.Parse(Time.Day.ToString(), NumberStyles.HexNumber),
                    byte.Parse(Time.Month.ToString(), NumberStyles.HexNumber),
                    (byte)Time.DayOfWeek,
                    byte.Parse((Time.Year - 2000).ToString(), NumberStyles.HexNumber)
                };
            }
        }

        public DateTime Time { get; private set; }

        public SET_ADJUST_TIME(int addr, DateTime t, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            // Time is assigned before MakeFrame because Data reads Time.
            Time = t;
            MakeFrame();
        }
    }
}
