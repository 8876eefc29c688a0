using ZENRIREN.Core.Commands.Controller;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Input
{
    /// <summary>
    /// Sets the holiday schedule to the input with the given inputNb parameter
    /// </summary>
    internal sealed class SET_INPUT_HOLIDAY_SCHEDULE : SET_HOLIDAY_SCHEDULE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_HOLIDAY_SCHEDULE; } }

        protected override byte[] Data { get { return base.Data; } }

        /// <summary>
        /// Input n is addressed as 65504 + n - 1, so input 1 becomes 65504. Other targets share
        /// this address space.
        /// </summary>
        public SET_INPUT_HOLIDAY_SCHEDULE(int addr, IValbeBexSettableInput input, int[] schedule, bool readByte, int pass = 0xffff)
            : base(addr, input.Nb - 1 + 65504, schedule, readByte, pass)
        {
        }
    }
}
