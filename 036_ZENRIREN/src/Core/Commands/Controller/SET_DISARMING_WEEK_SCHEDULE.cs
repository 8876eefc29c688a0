/*
 * Builds a SET_WEEK_SCHEDULE frame through the SET_WEEK_SCHEDULE base, passing the fixed value
 * 65527 with the caller's schedule. Data returns the base payload unchanged.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    /// <summary>
    /// Sets the week schedule for controller disarming
    /// </summary>
    internal sealed class SET_DISARMING_WEEK_SCHEDULE : SET_WEEK_SCHEDULE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_WEEK_SCHEDULE; } }

        protected override byte[] Data { get { return base.Data; } }

        public SET_DISARMING_WEEK_SCHEDULE(int addr, int[] schedule, bool readByte, int pass = 0xffff)
            : base(addr, 65527, schedule, readByte, pass) { }
    }
}
