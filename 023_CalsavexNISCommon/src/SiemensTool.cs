/*
 * Provides the byte-level helpers the frame builders and the receive path use. These are
 * little-endian conversions between integers and 2- or 4-byte arrays, a 16-bit checksum over a
 * packet, one-byte header checks, and predicates that classify a frame by function codes,
 * addresses or first data byte. Every member is static and nothing is stored between calls. The
 * frame predicates return false when their first argument is null instead of throwing.
 */
using System;
using System.Text.RegularExpressions;


namespace Calsavex.NIS.Common
{
    public class SiemensTool
    {
        /// <summary>
        /// Reads data[0..3] with data[0] least significant, so 78 56 34 12 gives 0x12345678.
        /// Shorter arrays throw IndexOutOfRangeException, and extra bytes are ignored.
        /// </summary>
        public static UInt32 FourOctetLeToInt(byte[] data)
        {
            return (UInt32)(((UInt32)data[0]) |
                ((UInt32)data[1] << 8) |
                ((UInt32)data[2] << 16) |
                ((UInt32)data[3] << 24));
        }
        /// <summary>
        /// Inverse of FourOctetLeToInt: 300 gives 2C 01 00 00.
        /// </summary>
        public static byte[] INT2LE4Octet(UInt32 data)
        {
            return new byte[]
            {
                (byte)(data),
                (byte)((data >> 8) & 0xFF),
                (byte)((data >> 16) & 0xFF),
                (byte)((data >> 24) & 0xFF)
            };
        }
        /// <summary>
        /// Reads two bytes, low first: 2C 01 gives 300.
        /// </summary>
        public static UInt16 TwoOctetLeToInt(byte[] data)
        {
            return (UInt16)(((UInt16)data[0]) |
                ((UInt16)data[1] << 8));
        }
        public static byte[] INT2LE2Octet(UInt16 data)
        {
            return new byte[]
            {
                (byte)(data),
                (byte)((data >> 8) & 0xFF)
            };
        }
        /// <summary>
        /// Takes an int but keeps only its low 16 bits: -1 gives FF FF and 65536 gives 00 00.
        /// </summary>
        public static byte[] INT2UnsignedWord(int data)
        {
            return new byte[]
            {
                (byte)(data),
                (byte)((data >> 8) & 0xFF)
            };
        }

        #region protocol handling
        /// <summary>
        /// Runs a 16-bit register, stored as high and low bytes and starting at 0xFFFF, over every
        /// byte of the packet. Each step shifts the register left by one, adds the byte to the low
        /// half, and XORs in 0x97/0xa0 when the top bit shifted out was set.
        /// </summary>
        public static UInt16 edp_calc_crc(byte[] packet)
        {
            byte space;
            byte low = 255;
            byte high = 255;
            for (int i = 0; i < packet.Length; i++)
            {
                // Bytes 17 and 18 never enter the sum, so the result is the same whatever those
                // positions hold. Packets shorter than 18 bytes are summed in full.
                if (i == 17 || i == 18)
                    continue;
                space = high;
                // The UInt16 cast drops the bit shifted out of the top; space kept a copy of it.
                UInt16 toShort = (UInt16)(((high << 8) + low) << 1);
                low = (byte)(toShort);
                high = (byte)(toShort >> 8);
                // The byte is added to the low half only, and byte arithmetic wraps, so a carry is
                // lost rather than passed into high.
                low = (byte)(low + packet[i]);
                // Example for the packet [0x00]: FFFF shifts to FFFE, adding 0 leaves FE, and
                // since the old high FF had its top bit set, the result is 5F69.
                if ((space & 0x80) == 0x80)
                {
                    low ^= 0x97;
                    high ^= 0xa0;
                }
            }
            // An empty packet returns 0xFFFF.
            return (UInt16)((high << 8) + low);
        }

        public static bool ifFirstByteOfHeader(int b)
        {
            return b == 0x45;
        }
        public static bool ifProtocolIsSecond(int b)
        {
            return b == 0x02;
        }
        public static bool ifThirdByteIsZero(int b)
        {
            return b == 0x00;
        }

        /// <summary>
        /// True only for function 0x01/0x02 with exactly the given source and destination, the
        /// frame respondOnTcpEstablishment answers.
        /// </summary>
        public static bool ifFrameIsTcpEstablishment(SiemensFrame sf, uint source, uint destination)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.majorFunction == 0x01 &&
                sf.minorFunction == 0x02 &&
                sf.destination == destination &&
                sf.sourceID == source)
                return true;
            return false;
        }
        /// <summary>
        /// Only the first data byte is checked (0xF0), whatever the function codes; an empty data
        /// section gives false. The error tests below use the same pattern with other values.
        /// </summary>
        public static bool ifFrameIsPositiveResponse(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xF0)
                return true;
            return false;
        }
        public static bool ifErrorIsInvalidAreaNumber(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xF2)
                return true;
            return false;
        }
        public static bool ifErrorIsFullEngineer(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xFC)
                return true;
            return false;
        }
        public static bool ifErrorIsNotReady(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xFD)
                return true;
            return false;
        }
        public static bool ifErrorIsNotAvailableAtPanel(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xFE)
                return true;
            return false;
        }
        public static bool ifErrorIsNotImplemented(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xFF)
                return true;
            return false;
        }
        /// <summary>
        /// Matches on swapped addresses and major function only. Sequence and minor function are
        /// not compared, so any reply with the same addresses and major matches. command must not
        /// be null.
        /// </summary>
        public static bool ifFrameIsRespondOnCommand(SiemensFrame response, SiemensFrame command) 
        {
            if (response == null)
                return false;
            if (response != null &&
                response.destination == command.sourceID &&
                response.sourceID == command.destination &&
                response.majorFunction == command.majorFunction)
                return true;
            return false;
        }

        /// <summary>
        /// Major 0x02 is the one responseOnMsg answers with an empty data section.
        /// </summary>
        public static bool ifFrameIsEvent(SiemensFrame frame)
        {
            if (frame == null)
                return false;
            if (frame != null &&
                frame.majorFunction == 0x02)
                return true;
            return false;
        }
        #endregion

        #region processing
        /// <summary>
        /// The pattern has no anchors, so it matches as a substring anywhere; "TAMPER=10" also
        /// counts. Null text makes IsMatch throw ArgumentNullException.
        /// </summary>
        public static bool ifPanelStatusHasTamper(string text)
        {
            var rExt = new Regex(@"TAMPER=1");
            return rExt.IsMatch(text);
        }
        /// <summary>
        /// True if any of the six flags is present. "EXT_BELL_STROBE=1" does not match
        /// "EXT_BELL=1", because an underscore follows EXT_BELL.
        /// </summary>
        public static bool ifPanelStatusHasDamage(string text)
        {
            var rFault = new Regex(@"FAULT=1");
            var rMains = new Regex(@"PSU-MAINS=1");
            var rBattery = new Regex(@"PSU-BATTERY=1");
            var rExt = new Regex(@"EXT_BELL=1");
            var rStrobe = new Regex(@"EXT_BELL_STROBE=1");
            var rInt = new Regex(@"INT_BELL=1");
            return rFault.IsMatch(text) ||
                rMains.IsMatch(text) ||
                rBattery.IsMatch(text) ||
                rExt.IsMatch(text) ||
                rStrobe.IsMatch(text) ||
                rInt.IsMatch(text);
        }

        /// <summary>
        /// Requires major 0x0a, minor 0x01 and a first data byte of 0xF1; ifFrameHasAdditionalData
        /// drops the function checks.
        /// </summary>
        public static bool ifXmlHasAdditionalData(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.majorFunction == 0x0a &&
                sf.minorFunction == 0x01 &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xF1)
                return true;
            return false;
        }

        public static bool ifFrameHasAdditionalData(SiemensFrame sf)
        {
            if (sf == null)
                return false;
            if (sf != null &&
                sf.dataSection.Length >= 1 &&
                sf.dataSection[0] == 0xF1)
                return true;
            return false;
        }
        #endregion
    }
}
