using Utilities.ExtensionMethods;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    /// <summary>
    /// Decodes one flag byte, with bit 0 to bit 5 each marking an optional ECP field as used. Bits
    /// 6 and 7 are ignored.
    /// </summary>
    public class FlagEvent
    {
        /// <summary>
        /// A property stays false unless its bit is set.
        /// </summary>
        public FlagEvent(byte val)
        {
            if (val.IsBitSet(0))
            {
                // EventIndexField used in ECP frame: Indicates that the event index is used by the message 
                EventIndexFieldUsed = true;
            }
            if (val.IsBitSet(1))
            {
                // EventId2Field used in ECP frame: Indicates that the Second Event ID is used by the message
                EventId2FieldUsed = true;
            }
            if (val.IsBitSet(2))
            {
                // EventId2IndexField: Indicates that a Second Event ID Index is used by the message
                EventId2IndexFieldUsed = true;
            }
            if (val.IsBitSet(3))
            {
                // PartitionField used in ECP frame: Indicates that a Partition is used by the message
                PartitionFieldUsed = true;
            }
            if (val.IsBitSet(4))
            {
                // ExtendnedDataField used in ECP frame: Indicates that an Extended message should be used
                ExtendedDataUsed = true;
            }
            if (val.IsBitSet(5))
            {
                // LengthField used in ECP frame: This indicates that the message is a long message
                LengthFieldUsed = true;
            }
        }
        public bool LengthFieldUsed { get; private set; }
        public bool ExtendedDataUsed { get; private set; }

        public bool PartitionFieldUsed { get; private set; }

        public bool EventId2IndexFieldUsed { get; private set; }
        public bool EventId2FieldUsed { get; private set; }
        public bool EventIndexFieldUsed { get; private set; }
    }
}
