using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Output
{
    /// <summary>
    /// Switches on the output with the given outputNb parameter
    /// </summary>
    internal sealed class TOGGLE_ON_OUTPUT : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.TOOGLE_ON_OUTPUT; } }

        /// <summary>
        /// Unlike switch-off, the third byte is a fixed 1 and the output bit moves to the fourth
        /// byte.
        /// </summary>
        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), 0x01, (byte)(1 << (OutputNb - 1)) }; } }

        /// <summary>
        /// Gets or sets the output number that is subject to this commend
        /// </summary>
        public int OutputNb { get; private set; }

        public TOGGLE_ON_OUTPUT(int addr, int outputNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            OutputNb = outputNb;
            MakeFrame();
        }
    }
}
