/*
 * Builds a GET_STATES request with an empty payload, so the password is not sent. The constructor
 * calls MakeFrame immediately after the base constructor.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class GET_STATES : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.GET_STATES; } }

        protected override byte[] Data
        {
            get
            {
                return new byte[0];
            }
        }

        public GET_STATES(int addr, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            MakeFrame();
        }
    }
}
