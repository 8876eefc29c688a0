/*
 * Builds an ENTER_MONITORING_MODE frame with an empty payload. The frame is made in the
 * constructor.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class SET_ENTER_MONIT : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.ENTER_MONITORING_MODE; } }

        protected override byte[] Data { get { return new byte[0]; } }

        public SET_ENTER_MONIT(int addr, bool readByte, int pass = 0xffff) : base(addr, readByte, pass) { MakeFrame(); }
    }
}
