using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    /// <summary>
    /// Builds a request frame under the GET_STATES command byte with an empty payload, so its data
    /// matches the GET_STATES class. The constructor calls MakeFrame, so the frame exists from
    /// construction.
    /// </summary>
    internal sealed class GET_CONT_ADDR : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.GET_STATES; } }

        protected override byte[] Data
        {
            get
            {
                return new byte[0];
            }
        }

        public GET_CONT_ADDR(int addr, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            MakeFrame();
        }
    }
}
