using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Input
{
    /// <summary>
    /// Sets the extended input
    /// Note: This method has been added due to the expansion of inputs of VALBEBEX PLUS V2
    /// </summary>
    internal class SET_EX_INPUT : SET_INPUT
    {
        /// <summary>
        /// Only the command byte changes. The data layout is inherited unchanged from SET_INPUT.
        /// </summary>
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_EX_INPUT; } }

        public SET_EX_INPUT(int addr, IValbeBexSettableInput input, bool readByte, int pass = 0xffff)
            : base(addr, input, readByte, pass)
        {
        }
    }
}
