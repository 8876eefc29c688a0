using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Output
{
    /// <summary>
    /// Switches off the extended output with the given outputNb parameter
    /// Note: This method has been added due to the expansion of outputs of VALBEBEX PLUS V2
    /// </summary>
    internal sealed class TOGGLE_OFF_EX_OUTPUT : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.TOGGLE_OFF_EX_OUTPUT; } }

        /// <summary>
        /// The third byte is the output bit and the last byte is zero. Output 3 gives 0x04. Only
        /// outputs 1 to 8 fit in the byte.
        /// </summary>
        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)(1 << (OutputNb - 1)), 0x00 }; } }

        /// <summary>
        /// Gets or sets the output number that is subject to this commend
        /// </summary>
        public int OutputNb { get; private set; }

        public TOGGLE_OFF_EX_OUTPUT(int addr, int outputNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            OutputNb = outputNb;
            MakeFrame();
        }
    }
}
