/*
 * Builds and checks frames of a byte-level controller protocol. Outgoing frames are 0x53 0x0D, an
 * address byte, a size, a command, data, an additive checksum and the 0x45 0x0D trailer; replies
 * start 0xA6 0xF0 with the data length at index 2 and end 0x45 0x0D. CheckResponseRead trims a
 * received buffer to its first complete reply and passes on the next distinct one, skipping exact
 * repeats. BCD helpers and device enums complete the set.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.KaDe
{
    public static class StaticToolsProtocol
    {
        #region Public Methods
        /// <summary>
        /// Frame length is data.Length + 8. Example: contNb 1, command 0x10, data {0x22}, readByte
        /// true gives 53 0D 03 03 10 22 32 45 0D.
        /// </summary>
        public static byte[] MakePacket(int contNb, byte command, byte[] data, bool readByte)
        {

            byte[] result = new byte[5 + data.Length + 3];
            result[0] = 0x53;
            result[1] = 0x0D;
            // contNb fills bits 1–7 and the read flag bit 0, so numbers above 127 wrap: 200 gives
            // address 0x90.
            result[Loc_Address] = (byte)(((contNb << 1) & 0xFE) | (readByte ? 0x01 : 0x00));
            result[Loc_Size] = (byte)(2 + data.Length);
            result[Loc_Command] = command;

            for (int i = 0; i < data.Length; i++)
            {
                result[5 + i] = data[i];
            }

            result[5 + data.Length] = GetChkFor(result);
            result[5 + data.Length + 1] = 0x45;
            result[5 + data.Length + 2] = 0x0D;

            return result;
        }

        /// <summary>
        /// Sums from the command byte up to, not including, the checksum slot; byte addition wraps
        /// modulo 256 in the default unchecked context.
        /// </summary>
        private static byte GetChkFor(byte[] result)
        {
            byte chk = 0x00;
            for (int i = Loc_Command; i < result.Length - 3; i++)
            {
                chk += result[i];
            }

            return chk;
        }

        /// <summary>
        /// Fits the MakePacket layout: address 0x01 (controller 0, read flag), size 2, command
        /// 0xDF, and checksum 0xDF, equal to the command since there is no data.
        /// </summary>
        public static byte[] GetSearchDevicePacket()
        {
            return new byte[] { 0x53, 0x0D, 0x01, 0x02, 0xDF, 0xDF, 0x45, 0x0D };
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Packs two characters per byte from their low nibbles, so "1234" with len 2 gives {0x12,
        /// 0x34}; text needs at least 2×len characters, and non-digits are not rejected.
        /// </summary>
        public static byte[] StringToBCD(int len, string text)
        {
            byte[] resultNumber = new byte[len];

            for (int i = 0; i < len; i++)
            {
                resultNumber[i] = (byte)(((text[i * 2] & 0x0F) << 4) | (text[i * 2 + 1] & 0x0F));
            }
            return resultNumber;
        }

        /// <summary>
        /// Least significant digit pair first: 1234 with len 2 gives {0x34, 0x12}; extra digits are
        /// dropped (12345 gives {0x45, 0x23}), and values outside 0–99999999 give all zeros.
        /// </summary>
        public static byte[] ToBcd(int value, int len)
        {
            byte[] aux = new byte[len];

            if (value >= 0 && value <= 99999999)
            {
                for (int i = 0; i < len; i++)
                {
                    aux[i] = (byte)(value % 10);
                    value = value / 10;
                    aux[i] |= (byte)((value % 10) << 4);
                    value = value / 10;
                }
            }
            else
            {
                for (int i = 0; i < len; i++)
                    aux[i] = 0;
            }

            return aux;
        }
        #endregion

        #region CRC Check 
        /// <summary>
        /// Sums from index 3, not the command offset GetChkFor uses, up to the checksum at Length −
        /// 3; buffers under 4 bytes are rejected.
        /// </summary>
        public static bool EventCheckCRC(byte[] result)
        {
            byte chk = 0x00;

            if (result.Length < 4)
                return false;

            for (int i = 3; i < result.Length - 3; i++)
            {
                chk += result[i];
            }

            return chk == result[result.Length - 3];
        }
        #endregion

        #region Read Response Logic
        /// <summary>
        /// Example: A6 F0 02 x y 45 0D has dataLen 2, trailer at indexes 5 and 6, length 7. On
        /// true, response is cut to that frame and nextResponse holds the following distinct frame
        /// or null; on false response is untouched.
        /// </summary>
        public static bool CheckResponseRead(ref byte[] response, out byte[] nextResponse)
        {
            byte[] result = null;

            nextResponse = result;

            int lenAllResponse;

            if (response == null || (lenAllResponse = response.Length) < 6)
                return false;

            if (response[0] == 0xA6 && response[1] == 0xF0)
            {
                byte dataLen = response[Loc_SizeAns];

                // Keeps the trailer inside the buffer: with dataLen 2, a 6-byte buffer fails
                // because index 6 would be out of range.
                if ((dataLen + 1) + Loc_DataAns >= lenAllResponse)
                    return false;

                if (response[dataLen + Loc_DataAns] == 0x45 &&
                    response[(dataLen + 1) + Loc_DataAns] == 0x0D)
                {
                    int lenResponse = dataLen + 5;

                    nextResponse = GetNextResponse(response, lenAllResponse, lenResponse);

                    // Replaces the caller's array with a shorter copy, so other references to the
                    // old array still see the full buffer.
                    Array.Resize(ref response, lenResponse);
                    return true;
                }
            }

            return false;
        }

        private static byte[] GetNextResponse(byte[] response, int lenAllResponse, int lenResponse)
        {
            byte[] nextResponse = null;

            int startIndex = lenResponse;

            // Fewer than 5 remaining bytes, the size of a reply with no data, cannot hold another
            // frame and are dropped.
            if (lenAllResponse >= lenResponse + 5)
            {
                // A copy of the first frame is skipped only where a whole copy fits; any other tail
                // that starts with 0xA6 is returned, and a differently started tail is dropped.
                while (startIndex < lenAllResponse && response[startIndex] == 0xA6)
                {
                    if (lenAllResponse >= startIndex + lenResponse && IsTheSameResopnse(response, lenResponse, startIndex))
                    {
                        startIndex += response[Loc_SizeAns + startIndex] + 5;
                    }
                    else
                    {
                        nextResponse = GetSubArray(response, startIndex,
                            lenAllResponse - startIndex);
                        break;
                    }
                }
            }

            return nextResponse;
        }

        private static bool IsTheSameResopnse(byte[] response, int lenResponse, int startIndexNextResponse)
        {
            for (int i = 0; i < lenResponse; i++)
            {
                if (response[i] != response[i + startIndexNextResponse])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// If the source is too short, returns a zero-filled array of len bytes instead of
        /// throwing.
        /// </summary>
        public static byte[] GetSubArray(byte[] array, int startIndex, int len)
        {
            byte[] result = new byte[len];

            if (array.Length >= (startIndex + len))
            {
                int index = 0;
                for (int i = startIndex; i < (startIndex + len); i++)
                    result[index++] = array[i];
            }

            return result;
        }
        #endregion

        #region Kade Device Specific Values
        public const byte DoorMaxNumber = 8;
        public const byte InputPinMaxNumber = 16;
        public const byte InputPinExMaxNumber = 16;
        public const byte RelayMaxNumber = 16;
        public const byte RelayExMaxNumber = 32;

        #endregion

        #region Kade Protocol Constants
        /// <summary>
        /// Offsets into outgoing frames; replies have a two-byte header, so their size and data
        /// offsets are 2 and 3.
        /// </summary>
        public const byte Loc_Begin = 0;
        public const byte Loc_Address = 2;
        public const byte Loc_Size = 3;
        public const byte Loc_Command = 4;
        public const byte Loc_Pass = 5;
        public const byte Loc_Data = 7;

        public const byte Loc_SizeAns = 2;
        public const byte Loc_DataAns = 3;

        #region KaDeEventType
        public enum KaDeEventType
        {
            cardIsAntipassback = 0x00,
            illegalCard = 0x01,
            legalCard = 0x02,
            openByPassword = 0x03,
            illegalPassword = 0x04,
            openByExitButton = 0x05,
            openByThreatenCode = 0x06,
            doorState = 0x07,
            relay = 0x08,
            disarm = 0x09,
            arm = 0x0A,
            relayEx = 0x0B,
            /// <summary>
            /// These aliases share values with relay and relayEx, so ToString on 0x08 or 0x0B may
            /// yield either name.
            /// </summary>
            Output = relay,
            ExOutput = relayEx
        }
        #endregion

        #region Alarm Type
        public enum KaDeAlarmType
        {
            doorOpenToLong = 0x01,
            alarmBreakInto = 0x03,
            alarmInput = 0x04,
            alarmInputEx = 0x05
        }
        #endregion

        #region Door State
        public enum KaDeDoorState
        {
            doorNormal = 0x00,
            doorOpenToLong = 0x01,
            breakInto = 0x02,
            doorOpen = 0x03
        }
        #endregion

        public const byte TypeEvent = 202;
        public const byte TypeAlarm = 177;
        public const byte TypeState = 178;

        
        public enum KaDeContType : long
        {
            KS1012IP = 65826,
            KS1024IP = 65860,
            KS2012IP = 66082,
            KS2024IP = 66116,
            KS1012RS = 65570,
            KS1024RS = 65604,
            KZ2000UIP = 66117,
            KZ2000MIP = 66118,
            KZ1018UIP = 65861
        }

        public enum KaDeContTypeIP : long
        {
            KS1012IP = 65826,
            KS1024IP = 65860,
            KS2012IP = 66082,
            KS2024IP = 66116,
            KZ2000UIP = 66117,
            KZ2000MIP = 66118,
            KS2000IPELV = 66070
        }

        public enum KaDeContTypeIPSeriesD : long
        {
            KS2012IP = 66082,
            KS2024IP = 66116,
            KZ2000UIP = 66117,
            KZ2000MIP = 66118,
            KS2000IPELV = 66070
        }
        public enum KaDeContTypeRS : long
        {
            KS1012RS = 65570,
            KS1024RS = 65604
        }

        /// <summary>
        /// Codes of the single type byte in a search reply, which KaDeControllerDetails casts into
        /// this enum.
        /// </summary>
        public enum KaDeContTypePacket : int
        {
            KS1012RS = 3,
            KS1024RS = 6,
            KS1012IP = 131,
            KS1024IP = 134,
            KS2012IP = 140,
            KS2024IP = 141,
            KZ2000MIP = 142,
            KZ2000UIP = 143
        }
        #endregion
    }


}
