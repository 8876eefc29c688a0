/*
 * Builds a GET_START_UPLOAD_MONITOR request. Its data is three bytes: the Password low byte, the
 * Password high byte, then a fixed zero.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    /// <summary>
    /// Requests the controller to start the upload monitor
    /// Lenght: 3 bytes FIXED
    /// </summary>
    internal sealed class GET_START_UPLOAD_MONITOR : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.GET_START_UPLOAD_MONITOR; } }

        protected override byte[] Data
        {
            get
            {
                // The trailing zero never changes, so with Password 0xffff the data reads FF FF
                // 00.
                return new byte[] { (byte)Password, (byte)(Password >> 8), 00 };
            }
        }

        public GET_START_UPLOAD_MONITOR(int addr, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            MakeFrame();
        }
    }
}
