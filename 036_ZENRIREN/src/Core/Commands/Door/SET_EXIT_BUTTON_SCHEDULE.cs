using ZENRIREN.Core.Commands.Controller;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Sets the week schedule to the exit button with the given doorNb parameter
    /// </summary>
    internal sealed class SET_EXIT_BUTTON_SCHEDULE : SET_WEEK_SCHEDULE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_WEEK_SCHEDULE; } }

        protected override byte[] Data { get { return base.Data; } }

        /// <summary>
        /// Exit button n is addressed as 65532 + n - 1, so door 1 becomes 65532.
        /// </summary>
        public SET_EXIT_BUTTON_SCHEDULE(int addr, IValbeBexSettableDoor door, int[] schedule, bool readByte, int pass = 0xffff)
            : base(addr, door.Nb - 1 + 65532, schedule, readByte, pass)
        {
        }
    }
}
