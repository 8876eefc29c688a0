using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Entities
{
    /// <summary>
    /// The states block of a state reply, read from startIndex (the byte after the reply type):
    /// one door state code per door (8), then bit masks, low byte first, bit n-1 for element n:
    /// inputs (2 bytes), inputs armed (2), relays (2), extension inputs (2), extension inputs armed
    /// (2), extension relays (4); then a flag byte whose bit 0 means arming is disabled. Each mask
    /// is spread into one byte per element, 1 for set and 0 for clear.
    /// </summary>
    public class ControllerElementsState
    {
        /// <summary>
        /// Bytes the block takes in a reply.
        /// </summary>
        public const int Length = StaticToolsProtocol.DoorMaxNumber + 2 + 2 + 2 + 2 + 2 + 4 + 1;

        public ControllerElementsState(byte[] response, int startIndex)
        {
            int i = startIndex;
            DoorStates = new VALBEBEX_DOOR_STATE[StaticToolsProtocol.DoorMaxNumber];
            for (int d = 0; d < DoorStates.Length; d++)
                DoorStates[d] = (VALBEBEX_DOOR_STATE)response[i++];

            InputPinStates = Spread(response, ref i, StaticToolsProtocol.InputPinMaxNumber);
            IsInputArmed = Spread(response, ref i, StaticToolsProtocol.InputPinMaxNumber);
            RelayStates = Spread(response, ref i, StaticToolsProtocol.RelayMaxNumber);
            InputPinExtensionStates = Spread(response, ref i, StaticToolsProtocol.InputPinExMaxNumber);
            IsExtensionInputArmed = Spread(response, ref i, StaticToolsProtocol.InputPinExMaxNumber);
            RelayExtensionStates = Spread(response, ref i, StaticToolsProtocol.RelayExMaxNumber);
            IsArmDisabled = (response[i] & 0x01) != 0;
        }

        public VALBEBEX_DOOR_STATE[] DoorStates { get; private set; }

        public byte[] InputPinStates { get; private set; }

        public byte[] IsInputArmed { get; private set; }

        public byte[] RelayStates { get; private set; }

        public byte[] InputPinExtensionStates { get; private set; }

        public byte[] IsExtensionInputArmed { get; private set; }

        public byte[] RelayExtensionStates { get; private set; }

        public bool IsArmDisabled { get; private set; }

        private static byte[] Spread(byte[] response, ref int index, int count)
        {
            var result = new byte[count];
            for (int n = 0; n < count; n++)
                result[n] = (byte)((response[index + n / 8] >> (n % 8)) & 0x01);
            index += count / 8;
            return result;
        }
    }
}
