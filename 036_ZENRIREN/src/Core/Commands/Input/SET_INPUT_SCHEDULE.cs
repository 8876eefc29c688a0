using ZENRIREN.Core.Commands.Controller;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Input
{
    /// <summary>
    /// Sets the week schedule to the input with the given inputNb parameter
    /// </summary>
    internal sealed class SET_INPUT_SCHEDULE : SET_WEEK_SCHEDULE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_WEEK_SCHEDULE; } }

        protected override byte[] Data { get { return base.Data; } }

        /// <summary>
        /// Uses the same input address range as the holiday schedule: input 1 maps to 65504.
        /// </summary>
        public SET_INPUT_SCHEDULE(int addr, IValbeBexSettableInput input, int[] schedule, bool readByte, int pass = 0xffff)
            : base(addr, input.Nb - 1 + 65504, schedule, readByte, pass)
        {
        }
    }
}
