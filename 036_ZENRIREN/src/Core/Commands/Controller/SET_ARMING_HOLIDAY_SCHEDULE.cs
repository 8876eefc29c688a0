/*
 * Builds a SET_HOLIDAY_SCHEDULE frame through the SET_HOLIDAY_SCHEDULE base, passing the fixed
 * value 65527 ahead of the caller's schedule array. Data returns the base payload unchanged, so
 * this class adds no bytes of its own.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    /// <summary>
    /// Sets the holiday schedule for the controller arming
    /// </summary>
    internal sealed class SET_ARMING_HOLIDAY_SCHEDULE : SET_HOLIDAY_SCHEDULE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_HOLIDAY_SCHEDULE; } }

        protected override byte[] Data
        {
            get
            {
                return base.Data;
            }
        }

        public SET_ARMING_HOLIDAY_SCHEDULE(int addr, int[] schedule, bool readByte, int pass = 0xffff)
            : base(addr, 65527, schedule, readByte, pass)
        {
        }
    }
}
