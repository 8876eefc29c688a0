/*
 * Builds a SET_INPUT frame of two password bytes, the input number and its NO_NC setting, each
 * cast to one byte. SET_EX_INPUT derives from this class and reuses this Data under its own
 * command byte.
 */
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Input
{
    /// <summary>
    /// Sets the default parameters of a ValbeBex input 
    /// </summary>
    internal class SET_INPUT : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_INPUT; } }

        private IValbeBexSettableInput Input { get; set; }

        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)Input.Nb, (byte)Input.NO_NC }; } }

        public SET_INPUT(int addr, IValbeBexSettableInput input, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            Input = input;
            MakeFrame();
        }
    }
}
