/*
 * Builds a GET_CONTROLLER_VERSION request that carries no data bytes, not even the password.
 * MakeFrame runs once per instance, inside the constructor.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class GET_CONT_VERSION : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.GET_CONTROLLER_VERSION; } }

        protected override byte[] Data { get { return new byte[0]; } }

        public GET_CONT_VERSION(int addr, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            MakeFrame();
        }
    }
}
