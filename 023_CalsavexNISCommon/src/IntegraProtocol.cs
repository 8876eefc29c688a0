using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Builds the requests for the INTEGRA panel behind an ETHM module and checks its replies.
    /// A frame is FE FE, command, data, CRC (high, low), FE 0D; a 0xFE inside is sent as FE F0.
    /// The messages built here hold the command and its data only: IntegraEthn.SendAndReadAswer
    /// frames them with PackFrame. Codes are hex digits padded with F: user-management commands
    /// (0xE0 and up) take the user code in 4 bytes, control commands the prefix and code in 8.
    /// Zones, outputs and partitions are numbered from 1, doors from 0.
    /// </summary>
    public static class IntegraProtocol
    {
        private const byte Special = 0xFE;
        private const byte Stuffed = 0xF0;
        private const byte End = 0x0D;

        private const byte ResultCommand = 0xEF;
        private const byte ReadDeviceName = 0xEE;
        private const byte ReadEvent = 0x8C;

        #region Frames

        public static byte[] PackFrame(byte[] msg, int length)
        {
            var crc = CalculateCRC(msg, 0, length);
            var body = new List<byte>(msg.Take(length)) { (byte)(crc >> 8), (byte)crc };
            var frame = new List<byte> { Special, Special };
            foreach (var b in body)
            {
                frame.Add(b);
                if (b == Special)
                    frame.Add(Stuffed);
            }
            frame.Add(Special);
            frame.Add(End);
            return frame.ToArray();
        }

        /// <summary>
        /// Turns every FE F0 back into FE; the FE FE at the start and the FE 0D at the end stay.
        /// </summary>
        public static byte[] RemoveFEfromMessage(byte[] frame)
        {
            var result = new List<byte>(frame.Length);
            for (int i = 0; i < frame.Length; i++)
            {
                result.Add(frame[i]);
                if (frame[i] == Special && i + 1 < frame.Length && frame[i + 1] == Stuffed)
                    i++;
            }
            return result.ToArray();
        }

        public static bool CheckPrefixAndPostFix(byte[] frame)
        {
            return frame != null && frame.Length >= 7 && frame[0] == Special && frame[1] == Special
                && frame[frame.Length - 2] == Special && frame[frame.Length - 1] == End;
        }

        /// <summary>
        /// The CRC covers the command and data, between the FE FE and the two CRC bytes.
        /// </summary>
        public static bool CheckCRC(byte[] frame)
        {
            if (frame == null || frame.Length < 7)
                return false;
            int crcIndex = frame.Length - 4;
            var crc = CalculateCRC(frame, 2, crcIndex - 2);
            return frame[crcIndex] == (byte)(crc >> 8) && frame[crcIndex + 1] == (byte)crc;
        }

        private static ushort CalculateCRC(byte[] data, int start, int length)
        {
            int crc = 0x147A;
            for (int i = start; i < start + length; i++)
            {
                crc = ((crc << 1) & 0xFFFF) | ((crc >> 15) & 1);
                crc ^= 0xFFFF;
                crc = (crc + (crc >> 8) + data[i]) & 0xFFFF;
            }
            return (ushort)crc;
        }

        /// <summary>
        /// A control command is accepted when the panel answers with a result frame carrying 0x00
        /// (done) or 0xFF (accepted, being processed).
        /// </summary>
        public static bool checkIfResponseIsPositiveForSendingCommand(byte[] result)
        {
            return result != null && result.Length > 3 && result[2] == ResultCommand && (result[3] == 0x00 || result[3] == 0xFF);
        }

        /// <summary>
        /// A card write is answered by a 0xE8 frame that names the user written.
        /// </summary>
        public static bool processResultCard(byte[] result, int number)
        {
            return result != null && result.Length > 4 && result[2] == 0xE8 && result[4] == (byte)number;
        }

        #endregion

        #region Panel data and events

        /// <summary>
        /// Clock and basic status: the time in BCD from byte 3, the panel type in byte 11.
        /// </summary>
        public static byte[] getBasicData()
        {
            return new byte[] { 0x1A };
        }

        public static byte[] getIntegraVersion()
        {
            return new byte[] { 0x7E };
        }

        public static byte[] getLastEvent()
        {
            return new byte[] { ReadEvent, 0xFF, 0xFF, 0xFF };
        }

        /// <summary>
        /// Asks for the entry before ev, sending its index back in the byte order
        /// IntegraEthn.DecodeEvent read it from.
        /// </summary>
        public static byte[] getEventBefore(IntegraEvent ev)
        {
            return new byte[] { ReadEvent, (byte)(ev.Idx >> 16), (byte)ev.Idx, (byte)(ev.Idx >> 8) };
        }

        public static byte[] ReadPartition(int index)
        {
            return new byte[] { ReadDeviceName, 0x00, (byte)index };
        }

        public static byte[] ReadExpander(int index)
        {
            return new byte[] { ReadDeviceName, 0x03, (byte)index };
        }

        public static byte[] ReadOutput(int index)
        {
            return new byte[] { ReadDeviceName, 0x04, (byte)index };
        }

        /// <summary>
        /// Zone with its partition; zone 256 is sent as 0.
        /// </summary>
        public static byte[] ReadZone(int index)
        {
            return new byte[] { ReadDeviceName, 0x05, (byte)index };
        }

        #endregion

        #region Control

        public static byte[] ArmPartition(int idx, string codeWithPrefix)
        {
            return Command(0x80, codeWithPrefix, Bits(4, idx - 1));
        }

        public static byte[] DisarmPartition(int idx, string codeWithPrefix)
        {
            return Command(0x84, codeWithPrefix, Bits(4, idx - 1));
        }

        public static byte[] ClearAlarm(int idx, string codeWithPrefix)
        {
            return Command(0x85, codeWithPrefix, Bits(4, idx - 1));
        }

        public static byte[] ArmAllPartitions(string codeWithPrefix)
        {
            return Command(0x80, codeWithPrefix, AllBits(4));
        }

        public static byte[] DisarmAllPartitions(string codeWithPrefix)
        {
            return Command(0x84, codeWithPrefix, AllBits(4));
        }

        public static byte[] ClearAllAlarm(string codeWithPrefix)
        {
            return Command(0x85, codeWithPrefix, AllBits(4));
        }

        /// <summary>
        /// The first of two codes for a partition that needs two: the partition, then whether it
        /// is for arming (0), disarming (1) or cancels a first code given (2), then how many
        /// seconds the first code stays valid.
        /// </summary>
        public static byte[] EnterFirstCodeToArm(int idx, string codeWithPrefix, int time)
        {
            return FirstCode(idx, codeWithPrefix, 0, time);
        }

        public static byte[] EnterFirstCodeToDisarm(int idx, string codeWithPrefix, int time)
        {
            return FirstCode(idx, codeWithPrefix, 1, time);
        }

        public static byte[] CancelFirstCode(int idx, string codeWithPrefix, int time)
        {
            return FirstCode(idx, codeWithPrefix, 2, time);
        }

        private static byte[] FirstCode(int idx, string codeWithPrefix, byte mode, int time)
        {
            return Command(0x8D, codeWithPrefix, Bits(4, idx - 1).Concat(new byte[] { mode, (byte)time }).ToArray());
        }

        public static byte[] BypassZone(int nb, string prefix, string code)
        {
            return Command(0x86, prefix + code, Bits(16, nb - 1));
        }

        public static byte[] UnbypassZone(int nb, string prefix, string code)
        {
            return Command(0x87, prefix + code, Bits(16, nb - 1));
        }

        public static byte[] BypassZone256(int nb, string prefix, string code)
        {
            return Command(0x86, prefix + code, Bits(32, nb - 1));
        }

        public static byte[] UnbypassZone256(int nb, string prefix, string code)
        {
            return Command(0x87, prefix + code, Bits(32, nb - 1));
        }

        public static byte[] TurnOnOutput(int nb, string prefix, string code)
        {
            return Command(0x88, prefix + code, Bits(16, nb - 1));
        }

        public static byte[] TurnOffOutput(int nb, string prefix, string code)
        {
            return Command(0x89, prefix + code, Bits(16, nb - 1));
        }

        public static byte[] TurnOnOutput256(int nb, string prefix, string code)
        {
            return Command(0x88, prefix + code, Bits(32, nb - 1));
        }

        public static byte[] TurnOffOutput256(int nb, string prefix, string code)
        {
            return Command(0x89, prefix + code, Bits(32, nb - 1));
        }

        public static byte[] UnlockDoor(int idx, string prefix, string code)
        {
            return Command(0x8A, prefix + code, Bits(8, idx));
        }

        /// <summary>
        /// The panel clock in BCD: year (two bytes), month, day, hour, minute, second.
        /// </summary>
        public static byte[] SetTime(string prefix, string code, DateTime time)
        {
            string digits = time.ToString("yyyyMMddHHmmss");
            return Command(0x8E, prefix + code, Code(digits, 7));
        }

        #endregion

        #region Users

        public static byte[] ReadSelfInfo(string userCode)
        {
            return User(0xE0, userCode);
        }

        public static byte[] readUser(string userCode, int number)
        {
            return User(0xE1, userCode, (byte)number);
        }

        public static byte[] ReadUsersList(string userCode, int number)
        {
            return User(0xE2, userCode, (byte)number);
        }

        public static byte[] ReadUserLocks(string userCode, int number)
        {
            return User(0xE3, userCode, (byte)number);
        }

        public static byte[] EditLocks(string userCode, int number, byte[] locks)
        {
            return User(0xE4, userCode, new byte[] { (byte)number }.Concat(Fixed(locks, 8)).ToArray());
        }

        /// <summary>
        /// The user data in the layout the panel reads users back in (0xE1): number, new code,
        /// partitions, type with zone isolating in bit 5, the two times, rights, name, and the
        /// simple (bit 7) and master (bit 6) flags.
        /// </summary>
        public static byte[] CreatePerson(string userCode, string name, int number, string password, byte[] rights, byte type,
            byte time, byte temptime, byte[] partitions, bool zoneIsolating, bool simpleUser, bool masterUser)
        {
            return User(0xE5, userCode, UserData(number, password, partitions, type, time, temptime, rights, name, zoneIsolating, simpleUser, masterUser));
        }

        public static byte[] EditPerson(string userCode, int number, string password, byte[] partitions, byte type, byte time,
            byte temptime, byte[] rights, string name, bool zoneIsolating, bool simpleUser, bool masterUser)
        {
            return User(0xE6, userCode, UserData(number, password, partitions, type, time, temptime, rights, name, zoneIsolating, simpleUser, masterUser));
        }

        public static byte[] DeletePerson(int number, string userCode)
        {
            return User(0xE7, userCode, (byte)number);
        }

        /// <summary>
        /// Card functions go through 0xE8 with a sub-command: 0x31 reads, 0x30 writes the card
        /// number, five bytes with the most significant first.
        /// </summary>
        public static byte[] ReadCard(string userCode, int number)
        {
            return User(0xE8, userCode, 0x31, (byte)number);
        }

        public static byte[] WriteCardNumber(string userCode, int number, long cardNumber)
        {
            return User(0xE8, userCode, 0x30, (byte)number,
                (byte)(cardNumber >> 32), (byte)(cardNumber >> 24), (byte)(cardNumber >> 16), (byte)(cardNumber >> 8), (byte)cardNumber);
        }

        private static byte[] UserData(int number, string password, byte[] partitions, byte type, byte time, byte temptime,
            byte[] rights, string name, bool zoneIsolating, bool simpleUser, bool masterUser)
        {
            var data = new List<byte> { (byte)number };
            data.AddRange(Code(password, 4));
            data.AddRange(Fixed(partitions, 4));
            data.Add((byte)((type & 0x0F) | (zoneIsolating ? 0x20 : 0)));
            data.Add(time);
            data.Add(temptime);
            data.AddRange(Fixed(rights, 3));
            data.AddRange(Encoding.Default.GetBytes((name ?? "").PadRight(16).Substring(0, 16)));
            data.Add((byte)((simpleUser ? 0x80 : 0) | (masterUser ? 0x40 : 0)));
            return data.ToArray();
        }

        #endregion

        #region Helpers

        private static byte[] Command(byte command, string codeWithPrefix, byte[] data)
        {
            return new[] { command }.Concat(Code(codeWithPrefix, 8)).Concat(data).ToArray();
        }

        private static byte[] User(byte command, string userCode, params byte[] data)
        {
            return new[] { command }.Concat(Code(userCode, 4)).Concat(data).ToArray();
        }

        /// <summary>
        /// Hex digits two to a byte, padded with F: "1234" in 4 bytes is 12 34 FF FF. A
        /// character that is not a hex digit throws FormatException.
        /// </summary>
        private static byte[] Code(string digits, int bytes)
        {
            string code = (digits ?? "").PadRight(bytes * 2, 'F');
            var result = new byte[bytes];
            for (int i = 0; i < bytes; i++)
                result[i] = Convert.ToByte(code.Substring(i * 2, 2), 16);
            return result;
        }

        /// <summary>
        /// A bit mask of the given size with bit position set: position 0 is bit 0 of the first
        /// byte. A position outside the mask leaves it empty.
        /// </summary>
        private static byte[] Bits(int bytes, int position)
        {
            var result = new byte[bytes];
            if (position >= 0 && position < bytes * 8)
                result[position / 8] = (byte)(1 << (position % 8));
            return result;
        }

        private static byte[] AllBits(int bytes)
        {
            return Enumerable.Repeat((byte)0xFF, bytes).ToArray();
        }

        private static byte[] Fixed(byte[] data, int bytes)
        {
            var result = new byte[bytes];
            if (data != null)
                Array.Copy(data, result, Math.Min(bytes, data.Length));
            return result;
        }

        #endregion
    }
}
