/*
 * Builds the byte frames sent to the panel and classifies the frames it returns. Every request is
 * a backslash byte, a command letter, its parameters as raw bytes or ASCII text, and a slash byte,
 * followed by one checksum byte that GetRequestBytesWithChecksum appends. The request methods
 * differ only in their letter and parameter layout. GetReplyStatus recomputes the same checksum
 * over a reply, recognises the short text replies and compares the payload length with a figure
 * from the expected-length helpers, which depend on the panel type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utilities.ExtensionMethods;

namespace IntegrationsCommunication.Texecom
{
    class SimpleProtocol
    {
        /// <summary>
        /// Every frame opens with a single backslash byte (0x5C); lastByte is the slash (0x2F) that
        /// comes just before the checksum.
        /// </summary>
        private static byte startByte = Convert.ToByte(@"\"[0]);
        private static byte lastByte = Convert.ToByte("/"[0]);

        #region Requests

        #region Access Control

        internal static byte[] RequestAccessControlPanel(string udlPassword)
        {
            // Encoding.ASCII turns any non-ASCII character in the password into '?' before the
            // checksum is taken.
            return GetRequestBytesWithChecksum(string.Format(@"\W{0}/", udlPassword));
        }

        #endregion

        #region Zone

        /// <summary>
        /// Sends the start zone minus one, so zone 1 goes out as 0, and then the zone count as one
        /// byte; a count above 255 makes Convert.ToByte throw OverflowException.
        /// </summary>
        private static byte[] GetZonesRequest(int startZone, int numberOfZones, char commandPrefix)
        {
            List<byte> bytes = GetFirstBytes(commandPrefix);

            bytes.AddRange(ByteExtensions.ConvertToBytes(startZone - 1));

            bytes.Add(Convert.ToByte(numberOfZones));
            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] ReadZoneStatus(int startZone, int numberOfZones)
        {
            return GetZonesRequest(startZone, numberOfZones, 'Z');
        }

        internal static byte[] QueryZone(int startZone, int numberOfZones)
        {
            return GetZonesRequest(startZone, numberOfZones, 'Q');
        }

        /// <summary>
        /// Unlike GetZonesRequest, this sends the zone number without subtracting one.
        /// </summary>
        private static byte[] GetZoneRequest(int zoneNumber, char commandPrefix)
        {
            List<byte> bytes = GetFirstBytes(commandPrefix);

            bytes.AddRange(ByteExtensions.ConvertToBytes(zoneNumber));

            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] BypassZone(int zoneNumber)
        {
            return GetZoneRequest(zoneNumber, 'B');
        }

        internal static byte[] UnbypassZone(int zoneNumber)
        {
            return GetZoneRequest(zoneNumber, 'U');
        }

        #endregion

        #region Partitions

        /// <summary>
        /// The partition list becomes a bitmask from GetPartitionsBytes, so it must hold at least
        /// one 1-based partition.
        /// </summary>
        private static byte[] GetPartitionsRequest(List<int> partitions, char commandPrefix)
        {
            List<byte> bytes = GetFirstBytes(commandPrefix);

            bytes.AddRange(GetPartitionsBytes(partitions));

            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] ArmPartitions(List<int> partitionsToArm)
        {
            return GetPartitionsRequest(partitionsToArm, 'A');
        }

        internal static byte[] PartArmPartitions(List<int> partitionsToPartArm)
        {
            return GetPartitionsRequest(partitionsToPartArm, 'Y');
        }

        internal static byte[] DisarmPartitions(List<int> partitionsToDisarm)
        {
            return GetPartitionsRequest(partitionsToDisarm, 'D');
        }

        internal static byte[] ResetPartitions(List<int> partitionsToReset)
        {
            return GetPartitionsRequest(partitionsToReset, 'R');
        }

        #endregion

        #region Outputs

        /// <summary>
        /// Start and count are one byte each, so both must lie in 0–255 or Convert.ToByte throws.
        /// </summary>
        private static byte[] GetOutputStatusRequest(int start, int count, char commandPrefix)
        {
            List<byte> bytes = GetFirstBytes(commandPrefix);

            bytes.Add(Convert.ToByte(start));
            bytes.Add(Convert.ToByte(count));
            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] ReadSystemOutputStatus(int startBlock, int numberOfBlocks)
        {
            return GetOutputStatusRequest(startBlock, numberOfBlocks, 'S');
        }

        internal static byte[] ReadPartitionOutputStatus(int startFlag, int numberOfFlags)
        {
            return GetOutputStatusRequest(startFlag, numberOfFlags, 'P');
        }

        #endregion

        #region Keypad & Display

        /// <summary>
        /// One count byte comes before one byte per key. An empty call sends a count of 0, and more
        /// than 255 keys make Convert.ToByte throw.
        /// </summary>
        internal static byte[] SendKeyPress(params TexecomKeyData[] keysPressed)
        {
            List<byte> bytes = GetFirstBytes('K');

            bytes.Add(Convert.ToByte(keysPressed.Length));

            foreach (TexecomKeyData key in keysPressed)
            {
                bytes.Add(Convert.ToByte(key));
            }

            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] ReadLCDDisplay()
        {
            return GetRequestBytesWithChecksum(string.Format(@"\L/"));
        }

        #endregion

        #region Event log

        internal static byte[] ReadCurrentLogPointer()
        {
            return GetRequestBytesWithChecksum(string.Format(@"\G0/"));
        }

        /// <summary>
        /// Convert.ToByte('1') gives the ASCII digit 0x31, which selects the data form;
        /// ReadLogEventAsText puts '2' in the same place, and ReadCurrentLogPointer sends '0' with
        /// no address.
        /// </summary>
        internal static byte[] ReadLogEventAsData(int logAddress)
        {
            List<byte> bytes = GetFirstBytes('G');

            bytes.Add(Convert.ToByte('1'));
            bytes.AddRange(logAddress.getLittleEndian());

            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] ReadLogEventAsText(int logAddress)
        {
            List<byte> bytes = GetFirstBytes('G');

            bytes.Add(Convert.ToByte('2'));
            bytes.AddRange(logAddress.getLittleEndian());
            
            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        #endregion

        #region Controlling panel outputs

        internal static byte[] ReadCurrentOutputStatus()
        {
            return GetRequestBytesWithChecksum(string.Format(@"\O?/"));
        }

        /// <summary>
        /// The frame is O, then the sub-command letter, then a value byte of 255 for on or 0 for
        /// off, then one bitmask byte for outputs 1–8 from GetByteFromFlags.
        /// </summary>
        internal static byte[] GetSetOutputsRequest(List<int> outputsNumber, bool valueToSet, char commandPrefix)
        {
            List<byte> bytes = GetFirstBytes('O');

            bytes.Add(Convert.ToByte(commandPrefix));

            if (valueToSet) { bytes.Add(255); } else { bytes.Add(0); }

            byte flagsByte = GetByteFromFlags(outputsNumber);
            bytes.Add(flagsByte);

            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] SetPCControlledOutputs(List<int> outputsNumber, bool valueToSet)
        {
            return GetSetOutputsRequest(outputsNumber, valueToSet, 'P');
        }

        internal static byte[] SetX10Outputs(List<int> outputsNumber, bool valueToSet)
        {
            return GetSetOutputsRequest(outputsNumber, valueToSet, 'X');
        }

        #endregion

        #region Miscellaneous

        internal static byte[] ReadPanelIdentification()
        {
            return GetRequestBytesWithChecksum(string.Format(@"\I/"));
        }

        internal static byte[] SetPanelTimeAndDate(int day, int month, int year, int hours, int minutes)
        {
            List<byte> bytes = GetFirstBytes('T');

            bytes.Add(Convert.ToByte(day));
            bytes.Add(Convert.ToByte(month));
            // Keeps only the last two digits of the year, so 2024 becomes 24; a year below 2000
            // stays above 255, and Convert.ToByte throws OverflowException.
            bytes.Add(Convert.ToByte(year % 2000));
            bytes.Add(Convert.ToByte(hours));
            bytes.Add(Convert.ToByte(minutes));
            bytes.Add(lastByte);

            return GetRequestBytesWithChecksum(bytes.ToArray());
        }

        internal static byte[] ReadPanelTimeAndDate()
        {
            return GetRequestBytesWithChecksum(string.Format(@"\T?/"));
        }

        internal static byte[] ReadVoltages()
        {
            return GetRequestBytesWithChecksum(string.Format(@"\V/"));
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Output n sets bit n-1, and BitArray.CopyTo puts bit 0 in the lowest bit of the byte, so
        /// {1, 3} gives 5. An empty list gives 0, repeats change nothing, and numbers outside 1–8
        /// make BitArray.Set throw.
        /// </summary>
        private static byte GetByteFromFlags(List<int> bitFlags)
        {
            BitArray bits = new BitArray(8);

            foreach (int index in bitFlags)
            {
                bits.Set(index - 1, true);
            }

            byte[] array = new byte[1];
            bits.CopyTo(array, 0);

            return array[0];
        }

        private static List<byte> GetFirstBytes(char commandPrefix)
        {
            return new List<byte>
            {
                startByte,
                Convert.ToByte(commandPrefix)
            };
        }

        /// <summary>
        /// Packs 1-based partitions eight per byte, lowest numbers first. For {1, 10} the length is
        /// ((10 - 1) / 8) + 1 = 2; partition 1 sets bit 0 of byte 0 and partition 10 sets bit 1 of
        /// byte 1, giving {0x01, 0x02}. An empty list makes Max throw.
        /// </summary>
        private static byte[] GetPartitionsBytes(List<int> partitions)
        {
            byte[] bytes = new byte[((partitions.Max() - 1) / 8) + 1];

            foreach (int partition in partitions)
            {
                int index = (partition - 1) / 8;
                int bit = (partition - 1) % 8;

                int mask = 1 << bit;
                // Masks are added rather than OR-ed, so each partition must appear only once; a
                // repeated partition 1 would add 1 twice and set bit 1.
                bytes[index] += Convert.ToByte(mask);
            }

            return bytes;
        }

        /// <summary>
        /// Sums all bytes, flips the low eight bits with XOR 0xFF and keeps them with the modulo,
        /// which equals 255 minus the sum modulo 256. For \L/ the sum is 0x5C + 0x4C + 0x2F = 215,
        /// and 215 ^ 255 = 40, so the checksum is 0x28.
        /// </summary>
        private static byte CalculateChecksum(byte[] bytes)
        {
            int checksumValue = 0;

            foreach (byte item in bytes)
            {
                checksumValue += item;
            }

            int result = 0xFF; // 255
            int divisor = 0xFF + 1; // 256

            checksumValue = checksumValue ^ result;
            checksumValue = checksumValue % divisor;

            return Convert.ToByte(checksumValue);
        }

        private static byte[] GetRequestBytesWithChecksum(byte[] baseBytes, byte checksum)
        {
            return new List<byte>(baseBytes)
            {
                checksum
            }.ToArray();
        }

        private static byte[] GetRequestBytesWithChecksum(byte[] baseBytes)
        {
            byte checksum = CalculateChecksum(baseBytes);
            return GetRequestBytesWithChecksum(baseBytes, checksum);
        }

        /// <summary>
        /// Text requests are ASCII-encoded first, so the checksum covers exactly the bytes that are
        /// sent.
        /// </summary>
        private static byte[] GetRequestBytesWithChecksum(string baseRequest)
        {
            return GetRequestBytesWithChecksum(Encoding.ASCII.GetBytes(baseRequest));
        }

        private static bool ChecksumIsWrong(byte[] bytes, byte checksum)
        {
            return checksum != CalculateChecksum(bytes);
        }

        /// <summary>
        /// The checks run in a fixed order: empty, too short, checksum, text replies, then length.
        /// An expectedLength above zero must equal the length of the checked part, -1 accepts any
        /// length, and zero or any other negative ends as UnknownError.
        /// </summary>
        internal static TexecomReplyStatus GetReplyStatus(byte[] reply, int expectedLength)
        {
            // Reply cannot be empty.
            if (reply.Length == 0)
                return TexecomReplyStatus.Empty;

            // Too short for a valid message.
            if (reply.Length <= 3)
                return TexecomReplyStatus.TooShort;

            // Get checksum from the reply.
            byte checksum = reply[reply.Length - 3];
            // The checksum is the third byte from the end and covers every byte before it. The
            // last two bytes are not checked, and a four-byte reply is the shortest that gets this
            // far.
            byte[] partToCheck = reply.GetPart(0, reply.Length - 3);

            // Wrong checksum.
            if (ChecksumIsWrong(partToCheck, checksum))
                return TexecomReplyStatus.WrongChecksum;

            // Possibly Error response.
            if (reply.Length == 5 || reply.Length == 8 || reply.Length == 12)
            {
                // Lengths 5, 8 and 12 are OK, ERROR and NOT READY (2, 5 and 9 characters) plus the
                // checksum and two trailing bytes. Data of those lengths that matches none of them
                // falls through to the length check.
                string replyMessage = Encoding.ASCII.GetString(partToCheck);

                // ERROR response.
                if (replyMessage == "ERROR")
                    return TexecomReplyStatus.ERROR;

                // NOT READY response.
                if (replyMessage == "NOT READY")
                    return TexecomReplyStatus.NOTREADY;

                // OK response.
                if (replyMessage == "OK")
                    return TexecomReplyStatus.OK;
            }

            if (expectedLength > 0)
            {
                if (partToCheck.Length == expectedLength)
                    return TexecomReplyStatus.OK;

                return TexecomReplyStatus.WrongLength;
            }

            if (expectedLength == -1)
            {
                return TexecomReplyStatus.OK;
            }

            return TexecomReplyStatus.UnknownError;
        }

        /// <summary>
        /// Each zone takes one type byte plus its partition bytes: 8 on Elite640, 2 on Elite168 and
        /// 1 otherwise. Four Elite168 zones therefore expect 4 * (2 + 1) = 12 bytes, matching the
        /// type-then-partitions record that ZoneInformation decodes.
        /// </summary>
        internal static int GetExpectedReplyBytesLengthForZoneInformationList(TexecomControlPanel texecomControlPanel, int numberOfElements)
        {
            int zoneSettingLength = 1;

            if (texecomControlPanel.PanelType == TexecomPanelType.Elite640) { zoneSettingLength = 8; }
            else if (texecomControlPanel.PanelType == TexecomPanelType.Elite168) { zoneSettingLength = 2; }

            return numberOfElements * (zoneSettingLength + 1);
        }

        /// <summary>
        /// Each flag takes two bytes, or eight on Elite640, so three flags on any other panel
        /// expect 6.
        /// </summary>
        internal static int GetExpectedReplyBytesLengthForPartitionStatus(TexecomControlPanel texecomControlPanel, int numberOfFlags)
        {
            int partitionFlagLength = 2;
            if (texecomControlPanel.PanelType == TexecomPanelType.Elite640) { partitionFlagLength = 8; }

            int expectedLength = numberOfFlags * partitionFlagLength;

            return expectedLength;
        }

        /// <summary>
        /// Fixed record sizes: 16 bytes on Elite640, 9 on Elite168 and 8 for any other type.
        /// </summary>
        internal static int GetExpectedReplyBytesForEventLogData(TexecomControlPanel texecomControlPanel)
        {
            switch (texecomControlPanel.PanelType)
            {
                case TexecomPanelType.Elite640: return 16;
                case TexecomPanelType.Elite168: return 9;
                default: return 8;
            }
        }

        #endregion
    }
}
