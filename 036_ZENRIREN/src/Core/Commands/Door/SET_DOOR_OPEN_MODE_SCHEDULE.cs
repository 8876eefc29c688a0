using ZENRIREN.Core.Commands.Controller;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Sets the week schedule to the door with the given doorNb parameter
    /// </summary>
    internal sealed class SET_DOOR_OPEN_MODE_SCHEDULE : SET_WEEK_SCHEDULE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_WEEK_SCHEDULE; } }

        protected override byte[] Data { get { return base.Data; } }

        /// <summary>
        /// Door n is addressed as 65528 + n - 1, next to the exit button range that starts at
        /// 65532.
        /// </summary>
        public SET_DOOR_OPEN_MODE_SCHEDULE(int addr, IValbeBexSettableDoor door, int[] schedule, bool readByte, int pass = 0xffff)
            : base(addr, door.Nb - 1 + 65528, schedule, readByte, pass)
        {
        }
    }
}
