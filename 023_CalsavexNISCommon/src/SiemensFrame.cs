/*
 * Builds and reads a binary frame made of a 21-byte header followed by a data section. Each header
 * field is a property that reads or writes fixed byte positions of headerFrame, with multi-byte
 * values converted by SiemensTool. The second constructor fills in a new outgoing frame and then
 * computes its CRC over the full frame. AllFrame joins header and data, and responseFrame puts a
 * length in front of that.
 */
using Utilities.StaticClasses;
using System;
using System.Linq;

namespace Calsavex.NIS.Common {
    public class SiemensFrame {
        /// <summary>
        /// Byte layout: 0 protocol id, 1 layout version, 2 flags, 3-6 sequence, 7-10 source, 11-14
        /// destination, 15 major and 16 minor function, 17-18 CRC, 19-20 data length. The property
        /// getters assume at least these 21 bytes.
        /// </summary>
        public byte[] headerFrame = new byte[21];
        /// <summary>
        /// Wraps a received frame. The caller's arrays are stored as given, replacing the 21-byte
        /// default, and nothing is checked or recomputed.
        /// </summary>
        public SiemensFrame(byte[] header, byte[] dataSection) {
            this.headerFrame = header;
            this.dataSection = dataSection;
        }
        public SiemensFrame(uint sequnceNr, uint sourceNr, uint destinationNr, byte major, byte minor, byte[] dataFrame) {
            protocolID = 0x45;
            frameLayoutVersion = 2;
            protocolFlags = 8;
            sequnceNumber = sequnceNr;
            destination = destinationNr;
            sourceID = sourceNr;
            majorFunction = major;
            minorFunction = minor;
            dataSection = dataFrame;


            // The length must be set before the CRC, because the CRC covers the whole header
            // including these two bytes. The CRC bytes are still zero from the new array when
            // edp_calc_crc runs, so they enter the sum as zeros.
            lenghtData = (ushort)dataFrame.Length;

            UInt16 crc16Value = SiemensTool.edp_calc_crc(AllFrame);
            crcCheckSum = crc16Value;
        }

        public byte protocolID { get { return headerFrame[0]; } set { headerFrame[0] = value; } }
        public byte frameLayoutVersion { get { return headerFrame[1]; } set { headerFrame[1] = value; } }
        public byte protocolFlags { get { return headerFrame[2]; } set { headerFrame[2] = value; } }

        public uint sequnceNumber {
            get {
                return SiemensTool.FourOctetLeToInt(headerFrame.SubArray(3, 4));
            }
            set {
                Byte[] val = SiemensTool.INT2LE4Octet(value);
                headerFrame[3] = val[0];
                headerFrame[4] = val[1];
                headerFrame[5] = val[2];
                headerFrame[6] = val[3];
            }
        }
        public uint sourceID {
            get {
                return SiemensTool.FourOctetLeToInt(headerFrame.SubArray(7, 4));
            }
            set {
                Byte[] val = SiemensTool.INT2LE4Octet(value);
                headerFrame[7] = val[0];
                headerFrame[8] = val[1];
                headerFrame[9] = val[2];
                headerFrame[10] = val[3];
            }
        }
        public uint destination {
            get {
                return SiemensTool.FourOctetLeToInt(headerFrame.SubArray(11, 4));
            }
            set {
                Byte[] val = SiemensTool.INT2LE4Octet(value);
                headerFrame[11] = val[0];
                headerFrame[12] = val[1];
                headerFrame[13] = val[2];
                headerFrame[14] = val[3];
            }
        }
        public byte majorFunction { get { return headerFrame[15]; } set { headerFrame[15] = value; } }
        public byte minorFunction { get { return headerFrame[16]; } set { headerFrame[16] = value; } }

        public ushort crcCheckSum {
            get {
                return SiemensTool.TwoOctetLeToInt(headerFrame.SubArray(17, 2));
            }
            set {
                // Only the first two of the four bytes returned by INT2LE4Octet are written,
                // filling the two CRC positions; lenghtData below does the same.
                Byte[] val = SiemensTool.INT2LE4Octet(value);
                headerFrame[17] = val[0];
                headerFrame[18] = val[1];
            }
        }
        public ushort lenghtData {
            get {
                return SiemensTool.TwoOctetLeToInt(headerFrame.SubArray(19, 2));
            }
            set {
                Byte[] val = SiemensTool.INT2LE4Octet(value);
                headerFrame[19] = val[0];
                headerFrame[20] = val[1];
            }
        }



        public byte[] dataSection { get; set; }

        /// <summary>
        /// The full frame with a two-byte length in front. Example: a 3-byte data section gives a
        /// 24-byte AllFrame and a 26-byte result whose first two bytes encode 24. This prefix is
        /// not covered by the CRC.
        /// </summary>
        public byte[] responseFrame {
            get {
                byte[] array = AllFrame;
                return SiemensTool.INT2LE2Octet((UInt16)array.Length).Concat(array).ToArray();
            }
        }
        /// <summary>
        /// Builds a new array on each read, so later header or data changes show up. Concat needs a
        /// non-null dataSection.
        /// </summary>
        public byte[] AllFrame {
            get {
                return headerFrame.Concat(dataSection).ToArray();
            }

        }
    }
}
