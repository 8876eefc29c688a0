/*
 * Builds an ASSOCIATE_ELEMENTS frame that lists which inputs, door magnets, readers and exit
 * buttons are linked to one output. Six helpers each turn one checked list of the output into a
 * 4-bit mask, and Data packs these masks in pairs into three bytes. After them come a fixed zero,
 * a mode byte and the output delay. The output is stored before MakeFrame because Data and the
 * helpers read it.
 */
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Public.Entities;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Core.Commands.Output
{
    /// <summary>
    /// Sets the list of inputs, readers, and exit buttons that correspond to an output
    /// </summary>
    internal class SET_ASSOCIATE_ELEMENTS : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.ASSOCIATE_ELEMENTS; } }

        private IValbeBexSettableOutput Output { get; set; }

        protected override byte[] Data
        {
            get
            {
                // In each pair the first mask fills the high nibble and the second the low nibble;
                // for example, exit buttons 1 and 3 (0x05) with valid reader 2 (0x02) give 0x52.
                byte associationByte1 = (byte)((GetAssociatedTriggeredExitButtonsByte(Output) << 4) | GetAssocaitedLegalReadersByte(Output));
                byte assoicationByte2 = (byte)((GetAssociatedInputs(Output) << 4) | GetAssociatedDoorMagnets(Output));
                byte assoicationByte3 = (byte)((GetAssocaitedIllegalReadersByte(Output) << 4) | GetAssociatedReadersThreatenCode(Output));
                // The mode byte is 0x00 only for NONE_ELEMENT and 0x01 for every other
                // AssociateMode.
                byte outputAssociationModeByte = Output.AssociateMode != OUTPUT_ASSOCIATE_MODE.NONE_ELEMENT ? (byte)0x01 : (byte)0x00;

                // The data holds nine bytes: password low, password high, output number, the three
                // association bytes, a zero, the mode byte, then the delay.
                return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)Output.Nb, associationByte1, assoicationByte2, assoicationByte3, 0, outputAssociationModeByte, (byte)Output.Delay };
            }
        }

        public SET_ASSOCIATE_ELEMENTS(int addr, IValbeBexSettableOutput output, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            Output = output;
            MakeFrame();
        }

        #region private mthods

        /// <summary>
        /// Adds 1 &lt;&lt; (Nb - 1) for each item whose IsChecked is true, so Nb 1 to 4 map to bits
        /// 0 to 3. The &amp; 0x0F drops Nb 5 and above, and Nb 0 shifts by -1, which C# treats as
        /// 31, so it also adds 0. Because bits are added rather than ORed, two checked entries with
        /// the same Nb give 0x02. The result fills the high nibble of the second association byte.
        /// </summary>
        private byte GetAssociatedInputs(IValbeBexSettableOutput output)
        {
            byte associatedInputs = 0x0;
            foreach (var input in output.AssociatedInputs)
                if (input.IsChecked == true)
                    associatedInputs += (byte)((1 << (input.Item.Nb - 1)) & 0x0F);

            return associatedInputs;
        }

        /// <summary>
        /// Uses the same rule for the door magnet list; the result fills the low nibble of the
        /// second byte.
        /// </summary>
        private byte GetAssociatedDoorMagnets(IValbeBexSettableOutput output)
        {
            byte associatedDoors = 0x0;
            foreach (var door in output.AssocietedDoorMagnetInputs)
                if (door.IsChecked == true)
                    associatedDoors += (byte)((1 << (door.Item.Nb - 1)) & 0x0F);

            return associatedDoors;
        }

        /// <summary>
        /// Uses the same rule for readers listed as valid; the result fills the low nibble of the
        /// first byte.
        /// </summary>
        private byte GetAssocaitedLegalReadersByte(IValbeBexSettableOutput output)
        {
            byte associatedValidReaders = 0x0;
            foreach (var reader in output.AssociatedReadersValid)
                if (reader.IsChecked == true)
                    associatedValidReaders += (byte)((1 << (reader.Item.Nb - 1)) & 0x0F);

            return associatedValidReaders;
        }

        /// <summary>
        /// Uses the same rule for readers listed as invalid; the result fills the high nibble of
        /// the third byte.
        /// </summary>
        private byte GetAssocaitedIllegalReadersByte(IValbeBexSettableOutput output)
        {
            byte associatedInvalidReaders = 0x0;
            foreach (var reader in output.AssociatedReadersInvalid)
                if (reader.IsChecked == true)
                    associatedInvalidReaders += (byte)((1 << (reader.Item.Nb - 1)) & 0x0F);

            return associatedInvalidReaders;
        }

        /// <summary>
        /// Uses the same rule for exit buttons; the result fills the high nibble of the first byte.
        /// </summary>
        private byte GetAssociatedTriggeredExitButtonsByte(IValbeBexSettableOutput output)
        {
            byte associatedTriggeredExitButton = 0x0;
            foreach (var exitbutton in output.AssocietedExitButtons)
                if (exitbutton.IsChecked == true)
                    associatedTriggeredExitButton += (byte)((1 << (exitbutton.Item.Nb - 1)) & 0x0F);

            return associatedTriggeredExitButton;
        }

        /// <summary>
        /// Uses the same rule for the threaten-code reader list; the result fills the low nibble of
        /// the third byte.
        /// </summary>
        private byte GetAssociatedReadersThreatenCode(IValbeBexSettableOutput output)
        {
            byte associatedPinCode = 0x0;
            foreach (var reader in output.AssociatedReadersThreatenCode)
                if (reader.IsChecked == true)
                    associatedPinCode += (byte)((1 << (reader.Item.Nb - 1)) & 0x0F);

            return associatedPinCode;
        }

        #endregion private mthods
    }
}
