using System;

namespace Quasaren.Net.NvRTP.Rtp
{
    /*
        https://tools.ietf.org/html/rfc2435


        Type Specific:  8 bits

        The Type-specific field is interpreted on a per-type basis.  It may be used to signal extra
        information about the video stream that is not contained in the JPEG header or the quantization
        table header.  It is highly desirable that all payload formats be defined so that this field is
        zero, as future [JPEG-RTP] extensions may make use of this field.

        Fragment Offset:  24 bits

        The Fragment Offset field contains a 24-bit offset that specifies the offset in bytes of this
        JPEG payload into the JPEG image frame.  When fragmenting a JPEG frame into multiple packets,
        the fragment offset specifies where in the reassembly buffer the data from this packet starts.
        The offset starts at zero for the first byte in the frame.  For example, for a frame of length
        10000 bytes, broken into three packets of 2000 bytes and one packet of 4000 bytes, the Fragment
        Offset of the first packet would be 0, that of the second would be 2000, that of the third would
        be 4000, and that of the fourth would be 8000.

        Type: 8 bits

        The Type field defines the abbreviated table-specification and additional JPEG header fields, as
        defined in Section 3.1.8.  Types 0-63 are reserved as fixed, well-known mappings to be defined by
        this document and future revisions of [JPEG-RTP].  Types 64-127 are the same as types 0-63,
        except that restart markers are present in the JPEG data and the restart marker header as
        defined in Section 3.1.7 MUST be present immediately after the main JPEG header.  Types 128-255
        are free to be dynamically defined by a the session description protocol, or another
        out-of-band channel.  Range [128,255].

        Quality: 8 bits

        The Q field determines how the quantization tables for this frame are obtained.  Its semantics
        are:

        Q = 0-127 : Indicates that a quantization table mapping is used, and that there are less than
                    256 different mappings in use at this time.  Tables are dynamically computed using
                    the algorithm in Appendix A and mapped to Q values as they arrive. Range [0,127]

        Q = 128-255 : Indicates that a dynamic quantization table is used.  It is passed in-band with
                    each frame with Q >= 128.  In this way, an encoder may use Q = 255 to indicate that
                    all quantization tables are sent with the frame, and that no further tables will be
                    used in the transmission of the current video frame.  This method of table passing
                    is described in Section 3.1.8.  Range [128, 255]

        Width: 8 bits

        Height: 8 bits
        The Width and Height fields encode the dimensions of the encoded JPEG image.  The width in pixels
        is given by multiplying the Width field by 8, and similarly the height is Height * 8.  A value of
        zero in one or both of these fields indicates that the actual value is
        256.  Values greater than 255, corresponding to images greater than
        2048 pixels, must use another format.  The Width and Height fields
        are stored in the reconstructed decoder JPEG layer header as they
        are parsed (Appendix B).

            0                   1                   2                   3
       0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
      +-+-+-+-+-+-+-+-+---------------------------------------------+
      | Type-specific |              Fragment Offset                  |
      +-+-+-+-+-+-+-+-+---------------+-+-+--------------+-+-+-+-+-+-+
      |      Type     |       Q       |     Width     |     Height    |
      +---------------+---------------+---------------+---------------+
    */

    public class JpegHeader
    {
        public const int JpegHeaderSize = 8; //bytes

        int width, height; //pixels

        byte[] data = new byte[JpegHeaderSize];

        public JpegHeader()
        {
        }

        public JpegHeader(byte[] data, int offset)
        {
            Array.Copy(data, offset, this.data, 0, JpegHeaderSize);

            width = W * 8;
            height = H * 8;
        }

        public byte TypeSpecific
        {
            get { return data[0]; }
            set { data[0] = value; }
        }

        public int FragmentOffset
        {
            get
            {
                int i = 0;

                i = data[1];
                i <<= 8;
                i |= data[2];
                i <<= 8;
                i |= data[3];

                return i;
            }
            set
            {
                int i = value;

                data[3] = (byte)(i);
                i >>= 8;
                data[2] = (byte)(i);
                i >>= 8;
                data[1] = (byte)(i);
            }
        }

        public byte Type
        {
            get { return data[4]; }
            set { data[4] = value; }
        }

        public byte Q
        {
            get { return data[5]; }
            set { data[5] = value; }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                data[6] = (byte)(value / 8);
            }
        }

        public int Height
        {
            get { return height; }
            set
            {
                height = value;
                data[7] = (byte)(value / 8);
            }
        }

        public int W
        {
            get
            {
                return (int)data[6];
            }
            set
            {
                data[6] = (byte)value;
            }
        }

        public int H
        {
            get
            {
                return (int)data[7];
            }
            set
            {
                data[7] = (byte)value;
            }
        }

        public byte[] ToBinary()
        {
            return data;
        }
    }

    /*
      0                   1                   2                   3
      0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
     +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
     |       Restart Interval        |F|L|       Restart Count       |
     +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+

    A receiver or decoder should reinitialize itself when it sees the
    Restart Marker header at a location in the stream that it did not
    expect.
     
    The F bit MUST be set to 1 if the interval is not aligned on a
    packet boundary.  This will usually indicate that there is more than
    one restart interval in a single packet.  If the F bit is set to 0,
    the restart interval begins in the first data byte of the packet and
    the Restart Count refers to the restart interval of the first MCU in
    the packet.

    a line of MCUs to be contained in a packet, and a restart marker to be
    placed after the last MCU. This means that each packet contains a
    single Restart Count and interval and that the F bit is always set to
    1

    The restart interval is determined and set by the encoding process;
    it cannot be changed except by re-encoding the image.  The restart
    interval counting should be started just after the main header.

    If the interval is 0, the restart marker header MUST be ignored.
    While this will require that the decoder rely entirely on the main
    header, the type codes for use with restart markers would still
    allow the use of a Huffman table appropriate for that situation.

    */

    public class RestartMarkerHeader
    {
        public const int RestartMarkerHeaderSize = 4; //bytes

        byte[] data = new byte[RestartMarkerHeaderSize];

        public RestartMarkerHeader()
        {

        }

        public RestartMarkerHeader(byte[] buff, int offst)
        {
            FromBinary(buff, offst);
        }

        public UInt16 RestartInterval
        {
            get
            {
                UInt16 i = 0;

                i = data[0];
                i <<= 8;
                i |= data[1];

                return i;
            }
            set
            {
                data[0] = (byte)(value >> 8);
                data[1] = (byte)(value & 0xFF);
            }
        }

        public bool F
        {
            get { return (data[2] >> 7) == 1; }
            set
            {
                byte i = value ? (byte)1 : (byte)0;

                i <<= 7;
                i |= (byte)(data[2] & 0x7F);

                data[2] = i;
            }
        }

        public bool L
        {
            get { return (((data[2] >> 6) & 0x01) == 1); }
            set
            {
                byte i = value ? (byte)1 : (byte)0;

                i <<= 6;
                i |= (byte)(data[2] & 0xBF);

                data[2] = i;
            }
        }

        public int RestartCount
        {
            get
            {
                int i = 0;

                i = data[2] & 0x3F;
                i <<= 8;
                i |= data[3];

                return i;
            }
            set
            {
                data[3] = (byte)(value & 0xFF);
                data[2] = (byte)((data[2] & 0xC0) | ((value >> 8) & 0x3F));
            }
        }

        public bool FromBinary(byte[] buff, int offst)
        {
            Array.Copy(buff, offst, data, 0, RestartMarkerHeaderSize);
            return true;
        }

        public byte[] ToBinary()
        {
            return data;
        }
    }

    /*
        0                   1                   2                   3
        0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
       +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
       |      MBZ      |   Precision   |             Length            |
       +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
       |                    Quantization Table Data                    |
       |                              ...                              |
       +-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+
    */

    public class QuantizationTableHeader
    {
        const int MinimumHeaderSize = 4; //bytes

        byte[] data;
        byte[] dataHeader = new byte[MinimumHeaderSize];

        public QuantizationTableHeader()
        {

        }

        public QuantizationTableHeader(byte[] buffer, int offset)
        {
            FromBinary(buffer, offset);
        }

        public byte MBZ
        {
            get { return dataHeader[0]; }
            set { dataHeader[0] = value; }
        }

        public byte Precision
        {
            get { return dataHeader[1]; }
            set { dataHeader[1] = value; }
        }

        public int Length
        {
            get
            {
                int i = 0;

                i = dataHeader[2];
                i <<= 8;
                i |= dataHeader[3];

                return i;
            }
            private set
            {
                dataHeader[2] = (byte)((value >> 8) & 0xFF);
                dataHeader[3] = (byte)(value & 0xFF);
            }
        }

        public byte[] QuantizationDataTables
        {
            get { return data; }
            set
            {
                data = value;

                if (data != null)
                    Length = data.Length;
                else
                    Length = 0;
            }
        }

        public int TotalSize
        {
            get
            {
                int sz = MinimumHeaderSize;

                if (data != null)
                    sz += data.Length;

                return sz;
            }
        }

        public bool FromBinary(byte[] buff, int offset)
        {
            if (buff == null || offset < 0 || buff.Length - offset < MinimumHeaderSize)
                return false;

            int len = (buff[offset + 2] << 8) | buff[offset + 3];

            if (len > buff.Length - offset - MinimumHeaderSize)
                return false;

            Array.Copy(buff, offset, dataHeader, 0, MinimumHeaderSize);

            if (len > 0)
            {
                data = new byte[len];
                Array.Copy(buff, offset + MinimumHeaderSize, data, 0, len);
            }

            return true;
        }

        public byte[] ToBinary()
        {
            if (Length > 0)
            {
                byte[] b = new byte[Length + MinimumHeaderSize];

                Array.Copy(dataHeader, b, 4);
                Array.Copy(data, 0, b, 4, Length);

                return b;
            }
            else
            {
                return dataHeader;
            }
        }
    }
}
