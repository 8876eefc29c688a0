using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Output
{
    /// <summary>
    /// Switches off the output with the given outputNb parameter
    /// </summary>
    internal sealed class TOGGLE_OFF_OUTPUT : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.TOOGLE_OFF_OUTPUT; } }

        /// <summary>
        /// The third byte carries the output bit (1 &lt;&lt; (n-1)) and the fourth byte is zero.
        /// Output 1 gives 0x01.
        /// </summary>
        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)(1 << (OutputNb - 1)), 0x00 }; } }

        /// <summary>
        /// Gets or sets the output number that is subject to this commend
        /// </summary>
        public int OutputNb { get; private set; }

        public TOGGLE_OFF_OUTPUT(int addr, int outputNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            OutputNb = outputNb;
            MakeFrame();
        }
    }
}
