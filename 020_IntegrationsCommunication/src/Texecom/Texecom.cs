/*
 * Turns raw reply bytes from a Texecom panel into typed objects: event log records, PC and X10
 * output states, panel model and firmware version, and per-flag partition sets. Each class is
 * built by an internal constructor from a byte array and keeps its results in properties with
 * private setters. All area and partition numbers come from Areas.GetAreasFromByte. It maps each
 * set bit of a mask byte to a 1-based number, offset by eight times that byte's position in a
 * longer mask. EventLogData takes a TexecomPanelType, the same enum PanelIdentification produces
 * from the panel's ASCII identification text. It uses that type to pick the byte offsets for the
 * parameter and the partitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utilities.ExtensionMethods;

namespace IntegrationsCommunication.Texecom
{
    /// <summary>
    /// Decodes bitmask bytes in which each bit marks one area or partition within a block of eight.
    /// </summary>
    internal class Areas
    {
        /// <summary>
        /// Bit n, counted from the least significant bit, stands for area n+1 of the block.
        /// </summary>
        [Flags]
        enum AreaDataFlags : Int32
        {
            Area1               = 0b_0000_0001,
            Area2               = 0b_0000_0010,
            Area3               = 0b_0000_0100,
            Area4               = 0b_0000_1000,
            Area5               = 0b_0001_0000,
            Area6               = 0b_0010_0000,
            Area7               = 0b_0100_0000,
            Area8               = 0b_1000_0000
        }

        /// <summary>
        /// Returns the areas whose bits are set in byteData, in ascending order, numbered
        /// 8*multiplier plus the bit position 1 to 8. Here multiplier is the byte's index within a
        /// multi-byte mask. For example, byte 0b0000_0101 with multiplier 2 gives 17 and 19. A zero
        /// byte gives an empty list.
        /// </summary>
        internal static List<int> GetAreasFromByte(Byte byteData, int multiplier)
        {
            List<int> areas = new List<int>();
            // The cast keeps the byte's eight bits, each covered by exactly one enum member, so
            // every HasFlag call below tests one bit on its own.
            AreaDataFlags areaArmedData = (AreaDataFlags)byteData;
            if (areaArmedData.HasFlag(AreaDataFlags.Area1))
            {
                areas.Add(8*multiplier + 1);
            }
            if (areaArmedData.HasFlag(AreaDataFlags.Area2))
            {
                areas.Add(8*multiplier + 2);
            }
            if (areaArmedData.HasFlag(AreaDataFlags.Area3))
            {
                areas.Add(8*multiplier + 3);
            }
            if (areaArmedData.HasFlag(AreaDataFlags.Area4))
            {
                areas.Add(8*multiplier + 4);
            }
            if (areaArmedData.HasFlag(AreaDataFlags.Area5))
            {
                areas.Add(8*multiplier + 5);
            }
            if (areaArmedData.HasFlag(AreaDataFlags.Area6))
            {
                areas.Add(8*multiplier + 6);
            }
            if (areaArmedData.HasFlag(AreaDataFlags.Area7))
            {
                areas.Add(8*multiplier + 7);
            }
            if (areaArmedData.HasFlag(AreaDataFlags.Area8))
            {
                areas.Add(8*multiplier + 8);
            }
            return areas;
        }
    }
}
namespace IntegrationsCommunication.Texecom
{
    /// <summary>
    /// Texecom specific integer data
    /// </summary>
    public class EventLogData
    {
        /// <summary>
        /// Only bits 6 and 7 of the event's second byte are flags here; bits 0 to 5 of the same
        /// byte carry the group type, read separately by GetGroupType.
        /// </summary>
        [Flags]
        private enum GroupTypeFlags : Int32
        {
            CommunicationIsDelayed  = 0b_0100_0000,
            EventIsCommunicated     = 0b_1000_0000
        }

        /// <summary>
        /// Log address
        /// </summary>
        public int LogAddress { get; private set; }
        /// <summary>
        /// Event Type
        /// </summary>
        public TexecomEventType EventType { get; private set; }
        /// <summary>
        /// Group Type
        /// </summary>
        public TexecomGroupType GroupType { get; private set; }
        /// <summary>
        /// If the event has parameter ID - 0 otherwise
        /// </summary>
        public int ParameterID { get; private set; }
        /// <summary>
        /// Partition numbers if the event has any
        /// </summary>
        public List<int> Partitions { get; private set; }
        /// <summary>
        /// Returns the DateTime of the TexecomEvent
        /// </summary>
        public DateTime EventDateTime { get; private set; }
        /// <summary>
        /// Returns true if the event is delayed
        /// </summary>
        public bool CommunicationIsDelayed { get; private set; }
        /// <summary>
        /// Returns true if event is communicated
        /// </summary>
        public bool EventIsCommunicated { get; private set; }

        /// <summary>
        /// Get data from significant bytes
        /// </summary>
        /// <param name="significantBytes"></param>
        /// <param name="logAddress"></param>
        /// <param name="panelType"></param>
        internal EventLogData(Byte[] significantBytes, int logAddress, TexecomPanelType panelType)
        {
            // Byte layout: byte 0 is the event type, byte 1 the group type plus two flag bits,
            // byte 2 onward the parameter, bytes 4 to 7 a packed timestamp, and byte 3 and/or
            // bytes 8 and up the partitions. The array must be at least 16 bytes long for an Elite
            // 640, 9 for an Elite 168 and 8 otherwise, or indexing throws.
            EventType = (TexecomEventType)significantBytes[0];
            GroupType = GetGroupType(significantBytes[1]);

            // Both flags come from the same byte as the group type. For example, a second byte of
            // 0xC3 sets both CommunicationIsDelayed and EventIsCommunicated.
            CommunicationIsDelayed = ((GroupTypeFlags)significantBytes[1]).HasFlag(GroupTypeFlags.CommunicationIsDelayed);
            EventIsCommunicated = ((GroupTypeFlags)significantBytes[1]).HasFlag(GroupTypeFlags.EventIsCommunicated);
            ParameterID = GetParameterID(significantBytes, panelType);
            Partitions = GetPartitions(significantBytes, panelType);
            EventDateTime = GetEventDateTime(significantBytes, panelType);
            LogAddress = logAddress;
        }

        /// <summary>
        /// A BitArray built from one byte indexes its least significant bit as 0, so reading six
        /// bits from index 0 covers bits 0 to 5 and leaves out the two flag bits.
        /// </summary>
        private TexecomGroupType GetGroupType(Byte secondByte)
        {
            // Group Type takes only the first 6 bits of the second byte
            return (TexecomGroupType)(new BitArray(new Byte[] { secondByte })).GetValue(0, 6);
        }

        /// <summary>
        /// An Elite 640 carries a 16-bit parameter; every other panel type uses the single byte at
        /// index 2.
        /// </summary>
        private int GetParameterID(Byte[] replyBytesWithChecksum, TexecomPanelType panelType)
        {
            switch (panelType)
            {
                case TexecomPanelType.Elite640:
                    byte[] bidBytes = replyBytesWithChecksum.GetPart(2, 2);
                    // Little-endian order, low byte first. For example, bytes 0x2C, 0x01 give
                    // 1*256 + 44 = 300.
                    return bidBytes[1] * 256 + bidBytes[0];
                default:
                    return replyBytesWithChecksum[2];
            }
        }

        /// <summary>
        /// Where the partition masks sit depends on the panel. An Elite 640 reads eight mask bytes
        /// at indices 8 to 15, for partitions 1 to 64. An Elite 168 reads byte 3 for partitions 1
        /// to 8 and byte 8 for 9 to 16. Every other type reads only byte 3, for 1 to 8.
        /// </summary>
        private List<int> GetPartitions(Byte[] significantBytes, TexecomPanelType panelType)
        {
            List<int> partitionsData = new List<int>();
            switch (panelType)
            {
                case TexecomPanelType.Elite640:
                    // Every Byte covers a range of 8 partitions
                    for (int i = 0; i < 8; i++)
                    {
                        // Byte 8+i gets multiplier i, so bit 0 of byte 10 becomes partition 17.
                        partitionsData.AddRange(Areas.GetAreasFromByte(significantBytes[8 + i], i));
                    }
                    break;
                case TexecomPanelType.Elite168:
                    partitionsData.AddRange(Areas.GetAreasFromByte(significantBytes[3], 0));
                    partitionsData.AddRange(Areas.GetAreasFromByte(significantBytes[8], 1));
                    break;
                default:
                    partitionsData.AddRange(Areas.GetAreasFromByte(significantBytes[3], 0));
                    break;
            }
            return partitionsData;
        }

        /// <summary>
        /// The timestamp is taken from the four bytes starting at index 4 for every panel type;
        /// panelType is not consulted.
        /// </summary>
        private DateTime GetEventDateTime(Byte[] replyBytesWithChecksum, TexecomPanelType panelType)
        {
            byte[] bytes = replyBytesWithChecksum.GetPart(4,4);
            return GetDateTime(bytes);
        }

        private DateTime GetDateTime(byte[] bytes)
        {
            // The four bytes form 32 bits, counted from bit 0 of the first byte: seconds in bits
            // 0-5, minutes 6-11, month 12-15, hour 16-20, day 21-25 and year 26-31.
            var bitarray = new BitArray(bytes);
            int seconds = bitarray.GetValue(0, 6);
            int minutes = bitarray.GetValue(6, 6);
            int month = bitarray.GetValue(12, 4);
            int hour = bitarray.GetValue(16, 5);
            int day = bitarray.GetValue(21, 5);
            int year = bitarray.GetValue(26, 6); // Texecom gives only two digits so 2017 will be given 17
            // Six year bits cover 2000 to 2063. A month or day of 0, a month above 12, or any
            // other out-of-range field makes the DateTime constructor throw
            // ArgumentOutOfRangeException, so the whole EventLogData construction fails.
            return new DateTime(year + 2000, month, day, hour, minutes, seconds);
        }

        /// <summary>
        /// Override the ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // LogAddress: 12 | EventType: AreaArmed | GroupType: ArmedInDay | Partitions: 1,2,3
            List<string> reslist = new List<string>();
            reslist.Add(String.Format("LogAddress: {0}", LogAddress.ToString()));
            reslist.Add(String.Format("EventType: {0}", EventType.ToString()));
            reslist.Add(String.Format("GroupType: {0}", GroupType.ToString()));
            // The parameter and partitions are printed only when they are non-zero or non-empty,
            // so a parameter ID of 0 never appears in the text.
            if (ParameterID != 0)
            {
                reslist.Add(String.Format("Parameter: {0}", ParameterID.ToString()));
            }
            if (Partitions.Count > 0)
            {
                reslist.Add(String.Format("Partitions: {0}", String.Join(",", Partitions)));
            }
            if (CommunicationIsDelayed)
            {
                reslist.Add("CommunicationIsDelayed");
            }
            if (EventIsCommunicated)
            {
                reslist.Add("EventIsCommunicated");
            }
            return String.Join(" | ", reslist);
        }
    }
}
namespace IntegrationsCommunication.Texecom
{
    /// <summary>
    /// Provides info about the PC Output statuses
    /// </summary>
    public class OutputStatus
    {
        /// <summary>
        /// PC Controlled Outputs Statuses
        /// </summary>
        public bool[] PCControlled { get; private set; }
        /// <summary>
        /// X10 Outputs Statuses
        /// </summary>
        public bool[] X10 { get; private set; }

        /// <summary>
        /// Byte 0 holds the PC-controlled outputs and byte 1 the X10 outputs, one bit each.
        /// ToString indexes both arrays from 0 to 7, so each must have at least eight entries.
        /// </summary>
        internal OutputStatus(Byte[] significantBytes)
        {
            PCControlled = significantBytes[0].ConvertToBoolArray();
            X10 = significantBytes[1].ConvertToBoolArray();
        }

        /// <summary>
        /// Override ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append("[PCControlled:");
            // Lists the 1-based numbers of outputs that are on. For example, PCControlled true at
            // indices 0 and 3 gives "[PCControlled: 1 4]".
            for (int i = 0; i < 8; i++)
            {
                if (PCControlled[i])
                {
                    result.AppendFormat(" {0}", i + 1);
                }
            }
            result.Append("] [X10:");
            for (int i = 0; i < 8; i++)
            {
                if (X10[i])
                {
                    result.AppendFormat(" {0}", i + 1);
                }
            }
            result.Append("]");
            return result.ToString();
        }
    }
}
namespace IntegrationsCommunication.Texecom
{
    /// <summary>
    /// Provides info about the Panel type and FW versions
    /// </summary>
    public class PanelIdentification
    {
        /// <summary>
        /// Panel Type
        /// </summary>
        public TexecomPanelType PanelType { get; private set; }
        /// <summary>
        /// Panel FW Version
        /// </summary>
        public int FirmwareVersion { get; private set; }

        internal PanelIdentification(Byte[] significantBytes)
        {
            // The reply is read as ASCII text, in which any byte above 127 becomes '?'.
            string result = Encoding.ASCII.GetString(significantBytes);
            PanelType = GetPanelType(result);
            FirmwareVersion = GetFirmwareVersion(result);
        }

        private TexecomPanelType GetPanelType(string resultString)
        {
            // Each model name is matched with a trailing space, so the model number must end
            // there. The first match in this order wins, and text with no match gives
            // NotSupported.
            if (resultString.Contains("Elite 640 "))
            {
                return TexecomPanelType.Elite640;
            }
            else if (resultString.Contains("Elite 168 "))
            {
                return TexecomPanelType.Elite168;
            }
            else if (resultString.Contains("Elite 88 "))
            {
                return TexecomPanelType.Elite88;
            }
            else if (resultString.Contains("Elite 48 "))
            {
                return TexecomPanelType.Elite48;
            }
            else if (resultString.Contains("Elite 24 "))
            {
                return TexecomPanelType.Elite24;
            }
            else if (resultString.Contains("Elite 12 "))
            {
                return TexecomPanelType.Elite12;
            }
            else
            {
                return TexecomPanelType.NotSupported;
            }
        }

        private int GetFirmwareVersion(string resultString)
        {
            // Only the single character after "SW V" is parsed, so "SW V4.02" gives 4. A non-digit
            // there makes TryParse leave versionInt at 0.
            int positionOfSWVText = resultString.IndexOf("SW V");
            int versionInt;
            Int32.TryParse(resultString.Substring(positionOfSWVText+4, 1), out versionInt);
            return versionInt;
        }
    }
}
namespace IntegrationsCommunication.Texecom
{
    /// <summary>
    /// Texecom specific integer data
    /// </summary>
    /// 
    public class PartitionStatus
    {
        /// <summary>
        /// The two lists run in parallel: entry k of partitionsPerFlag holds the partitions for
        /// entry k of partitionOutputFlags. The constructor adds to both together so they stay
        /// aligned, which the indexers and ToString rely on.
        /// </summary>
        private List<TexecomPartitionOutputFlag> partitionOutputFlags;
        private List<List<int>> partitionsPerFlag;

        internal PartitionStatus(int startFlag, int numberOfFlags, byte[] bytesData)
        {
            partitionOutputFlags = new List<TexecomPartitionOutputFlag>();
            partitionsPerFlag = new List<List<int>>();
            // bytesData is split by GetDividedParts into numberOfFlags parts, one per flag. Each
            // part is a partition bitmask in which byte k covers partitions 8k+1 to 8k+8.
            List<byte[]> output = bytesData.GetDividedParts(numberOfFlags);
            int i = 0;
            foreach (var element in output)
            {
                List<int> areas = GetPartitionsFromBytes(output[i]);
                if (areas.Count > 0)
                {
                    // Flag values run on from startFlag, so part i maps to flag startFlag+i. Flags
                    // with no partitions are not stored: with startFlag 5 and only parts 0 and 2
                    // non-empty, flags 5 and 7 are kept.
                    partitionOutputFlags.Add((TexecomPartitionOutputFlag)(startFlag + i));
                    partitionsPerFlag.Add(areas);
                }
                i++;
            }
        }

        private List<int> GetPartitionsFromBytes(byte[] bytesData)
        {
            List<int> partitions = new List<int>();
            int l = bytesData.Length;
            for (int bIndex = 0; bIndex < l; bIndex++)
            {
                partitions.AddRange(Areas.GetAreasFromByte(bytesData[bIndex], bIndex));
            }
            return partitions;
        }

        /// <summary>
        /// List of output flags for selected partition
        /// </summary>
        /// <param name="partitionNumber"></param>
        /// <returns></returns>
        public List<TexecomPartitionOutputFlag> this[int partitionNumber]
        {
            // Scans every stored flag and builds a new list, which is empty when the partition
            // appears under no flag.
            get
            {
                List<TexecomPartitionOutputFlag> res = new List<TexecomPartitionOutputFlag>();
                for (int pIndex = 0; pIndex < partitionOutputFlags.Count; pIndex++)
                {
                    if (partitionsPerFlag[pIndex].Contains(partitionNumber))
                    {
                        res.Add(partitionOutputFlags[pIndex]);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// List of partitions which have selected flag as active
        /// </summary>
        /// <param name="partitionFlag"></param>
        /// <returns></returns>
        public List<int> this[TexecomPartitionOutputFlag partitionFlag]
        {
            // Returns the stored list instance, not a copy, so a caller that changes it changes
            // later results; a flag that is not stored gives a fresh empty list.
            get
            {
                int flagIndex = -1;
                // Get the flag index in collection
                for (int pOutIndex = 0; pOutIndex < partitionOutputFlags.Count; pOutIndex++)
                {
                    if (partitionOutputFlags[pOutIndex] == partitionFlag)
                    {
                        flagIndex = pOutIndex;
                        break;
                    }
                }
                if (flagIndex == -1)
                {
                    // Flag not found
                    return new List<int>();
                }
                else
                {
                    // Return the Partitions
                    return partitionsPerFlag[flagIndex];
                }
            }
        }

        /// <summary>
        /// Returns a unique list of all partitions having any output flag enabled
        /// </summary>
        public List<int> PartitionsWithAnyFlag
        {
            get
            {
                List<int> result = new List<int>();

                foreach (var partList in partitionsPerFlag)
                {
                    result.AddRange(partList);
                }

                // Distinct removes partitions that appear under several flags.
                return result.Distinct().ToList();
            }
        }

        /// <summary>
        /// Override ToString method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var result = new StringBuilder("PartitionStatus: ");
            for (int pOutIndex = 0; pOutIndex < partitionOutputFlags.Count; pOutIndex++)
            {
                // Shows each flag with the count of its partitions, not the partition numbers
                // themselves.
                result.AppendFormat(" [{0} ({1})]", partitionOutputFlags[pOutIndex], partitionsPerFlag[pOutIndex].Count);
            }
            return result.ToString();
        }
    }
}
