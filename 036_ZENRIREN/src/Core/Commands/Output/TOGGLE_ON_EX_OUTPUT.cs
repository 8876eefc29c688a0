using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Output
{
    /// <summary>
    /// Switches on the extended output with the given outputNb parameter
    /// Note: This method has been added due to the expansion of outputs of VALBEBEX PLUS V2
    /// </summary>
    internal sealed class TOGGLE_ON_EX_OUTPUT : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.TOGGLE_ON_EX_OUTPUT; } }

        /// <summary>
        /// The third byte is a fixed 1 and the last byte is the output bit, the reverse of the
        /// extended switch-off layout. Output 2 gives 0x02.
        /// </summary>
        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), 0x01, (byte)(1 << (OutputNb - 1)) }; } }

        /// <summary>
        /// Gets or sets the output number that is subject to this commend
        /// </summary>
        public int OutputNb { get; private set; }

        public TOGGLE_ON_EX_OUTPUT(int addr, int outputNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            OutputNb = outputNb;
            MakeFrame();
        }
    }
}
