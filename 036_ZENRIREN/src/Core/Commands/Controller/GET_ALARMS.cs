/*
 * Builds a GET_ALARMS request frame whose data is only the Password, low byte first and then high
 * byte. The constructor calls MakeFrame right after the base constructor.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class GET_ALARMS : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.GET_ALARMS; } }

        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8) }; } }

        public GET_ALARMS(int addr, bool readByte, int pass = 0xffff)
           : base(addr, readByte, pass)
        {
            MakeFrame();
        }
    }
}
