/*
 * Builds a GET_INFORM_TO_SEND_STATE request with an empty payload, so no password bytes are sent.
 * The constructor calls MakeFrame immediately, so each instance holds its frame from construction.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class GET_INFORM_TO_SEND_STATE : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.GET_INFORM_TO_SEND_STATE; } }

        protected override byte[] Data
        {
            get
            {
                return new byte[0];
            }
        }

        public GET_INFORM_TO_SEND_STATE(int addr, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            MakeFrame();
        }
    }
}
