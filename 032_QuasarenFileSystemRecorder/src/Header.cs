/*
 * Wraps a 50-byte frame header held in Head: two marker bytes, a timestamp, the frame's data
 * length, a before-data length, a frame-type byte, addresses of the next and previous full frames
 * and a checksum. Each setter serializes its value with Serialize.RawSerialize and copies the
 * bytes into its slot. Each getter copies the slot out and converts it back with
 * Serialize.BytesToType, so byte order is whatever that helper uses. A new header starts with the
 * frame markers. SetEndFlag swaps them for the end markers, and IsCorrect and IsEndFile test which
 * pair is present.
 */
using System;
using System.IO;
using Quasaren.Common;

namespace Quasaren.FileSystem.Recorder
{
    [Serializable]
    public class Header : System.ICloneable
    {
        /// <summary>
        /// The slots follow one another: flags at bytes 0-1, time at 2-9, data length at 10-13,
        /// before-data length at 14-17, frame type at 18, next full frame address at 19-26,
        /// previous full frame address at 27-34, checksum at 35-38. No setter writes bytes 39-49.
        /// </summary>
        public const int HEADER_LENGHT = 50;
        public const int FLAG_LENGHT = 2;
        public const int TIME_LENGHT = 8;
        public const int DATA_LENGHT = 4;
        public const int BEFORE_DATA_LENGHT = 4;
        public const int FRAMETYPE_LENGHT = 1;
        public const int ADDRESS_NEXT_FULL_FRAME_LENGHT = 8;
        public const int ADDRESS_PREV_FULL_FRAME_LENGHT = 8;
        public const int BEFORE_FRAME_CHECKSUM = 4;
        /// <summary>
        /// Marker pair for bytes 0 and 1 of a frame header. FLAG_END_0 and FLAG_END_1 form the pair
        /// that SetEndFlag writes in their place.
        /// </summary>
        public const int FLAG_0 = 15;
        public const int FLAG_1 = 98;
        public const int FLAG_END_0 = 99;
        public const int FLAG_END_1 = 99;
        public byte[] Head;
        public Header()
        {
            Head = new byte[HEADER_LENGHT];
            Head[0] = FLAG_0;
            Head[1] = FLAG_1;
        }
        public bool IsCorrect()
        {
            // All four tests must pass: both frame markers, a non-zero frame-type byte, and a data
            // length above 0 and below 2 MiB (2,097,152 bytes). An end-of-file header fails
            // because its first byte differs from FLAG_0.
            if (Head[0] == FLAG_0 && Head[1] == FLAG_1) if ((byte)GetFrameType != 0) if (GetDataLenght < 1024*1024*2)if (GetDataLenght>0) return true;
            return false;
        }
        public bool IsEndFile()
        {
            if (Head[0] == FLAG_END_0 && Head[1] == FLAG_END_1) return true;
            return false;
        }
        public void SetEndFlag()
        {
            Head[0] = FLAG_END_0;
            Head[1] = FLAG_END_1;
        }
        public int Size()
        {
            return Head.Length;
        }
        /// <summary>
        /// The header's 50 bytes plus the data length; a data length of 1000 gives 1050.
        /// </summary>
        public int TotalSize
        {
            get { return Head.Length + GetDataLenght; }
        }
        public void SetDateTime(long stamp)
        {
            // Copies the first 8 bytes of the serialized long into bytes 2-9. Timestamp decodes
            // them with DateTime.FromBinary.
            byte[] tab = Serialize.RawSerialize(stamp);
            for (int i = 0; i < TIME_LENGHT; i++)
            {
                Head[FLAG_LENGHT + i] = tab[i];
            }
        }
        public long GetDateTime
        {
            get
            {
                byte[] tab = new byte[TIME_LENGHT];
                for (int i = 0; i < TIME_LENGHT; i++)
                {
                    tab[i] = Head[FLAG_LENGHT + i];
                }
                long roz = 0L;
                   roz = (long)Serialize.BytesToType(tab, (roz.GetType()));
               
                return roz;
            }
        }

        public DateTime Timestamp
        {
            get{ return DateTime.FromBinary(this.GetDateTime);}
        }
        public byte[] GetDateTimeArray
        {
            get
            {
                byte[] tab = new byte[TIME_LENGHT];
                for (int i = 0; i < TIME_LENGHT; i++)
                {
                    tab[i] = Head[FLAG_LENGHT + i];
                }
                return tab;
            }
        }
        public void SetDataLenght(int lenght)
        {
            byte[] tab = Serialize.RawSerialize(lenght);
            for (int i = 0; i < DATA_LENGHT; i++)
            {
                Head[FLAG_LENGHT + TIME_LENGHT + i] = tab[i];
            }
        }
        public void SetBeforeDataLenght(int lenght)
        {
            byte[] tab = Serialize.RawSerialize(lenght);
            for (int i = 0; i < BEFORE_DATA_LENGHT; i++)
            {
                Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + i] = tab[i];
            }
        }
        public void SetBeforeFrameCheckSum(int sum)
        {
            byte[] tab = Serialize.RawSerialize(sum);
            for (int i = 0; i < BEFORE_FRAME_CHECKSUM; i++)
            {
                // The checksum slot starts at 2 + 8 + 4 + 4 + 1 + 8 + 8 = 35, after both
                // full-frame addresses.
                Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT + FRAMETYPE_LENGHT + ADDRESS_NEXT_FULL_FRAME_LENGHT + ADDRESS_PREV_FULL_FRAME_LENGHT + i] = tab[i];
            }
        }
        public void SetAddressNextFullFrame(long address)
        {
            byte[] tab = Serialize.RawSerialize(address);
            for (int i = 0; i < ADDRESS_NEXT_FULL_FRAME_LENGHT; i++)
            {
                Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT + FRAMETYPE_LENGHT + i] = tab[i];
            }
        }
        public void SetAddressPrevFullFrame(long address)
        {
            byte[] tab = Serialize.RawSerialize(address);
            for (int i = 0; i < ADDRESS_PREV_FULL_FRAME_LENGHT; i++)
            {
                Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT + FRAMETYPE_LENGHT + ADDRESS_NEXT_FULL_FRAME_LENGHT + i] = tab[i];
            }
        }
        public long GetAddressPrevFullFrame
        {
            get
            {
                byte[] tab = new byte[ADDRESS_PREV_FULL_FRAME_LENGHT];
                for (int i = 0; i < ADDRESS_PREV_FULL_FRAME_LENGHT; i++)
                {
                    tab[i] = Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT + FRAMETYPE_LENGHT + ADDRESS_NEXT_FULL_FRAME_LENGHT + i];
                }
                long roz = 0L;
                roz = (long)Serialize.BytesToType(tab, (roz.GetType()));
                return roz;
            }
        }
        public long GetAddressNextFullFrame
        {
            get
            {
                byte[] tab = new byte[ADDRESS_NEXT_FULL_FRAME_LENGHT];
                for (int i = 0; i < ADDRESS_NEXT_FULL_FRAME_LENGHT; i++)
                {
                    tab[i] = Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT + FRAMETYPE_LENGHT + i];
                }
                long roz = 0L;
                roz = (long)Serialize.BytesToType(tab, (roz.GetType()));
                return roz;
            }
        }
        /// <summary>
        /// Reads the 4-byte int at bytes 35-38, written by SetBeforeFrameCheckSum, and widens it to
        /// long.
        /// </summary>
        public long GetCheckSum
        {
            get
            {
                byte[] tab = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    tab[i] = Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT + FRAMETYPE_LENGHT + ADDRESS_NEXT_FULL_FRAME_LENGHT + ADDRESS_PREV_FULL_FRAME_LENGHT + i];
                }
                int roz = 0;
                   roz = (int)Serialize.BytesToType(tab, (roz.GetType()));
                return roz;
            }
        }

        public int GetDataLenght
        {
            get
            {
                byte[] tab = new byte[DATA_LENGHT];
                for (int i = 0; i < DATA_LENGHT; i++)
                {
                    tab[i] = Head[FLAG_LENGHT + TIME_LENGHT + i];
                }
                // HEADER_LENGHT is an int constant, so its type tells BytesToType to decode the
                // four bytes as an int.
                return (int)Serialize.BytesToType(tab, (HEADER_LENGHT.GetType()));
            }
        }
        public int RawDataLenght
        {
            // The data length minus 32; a data length below 32 gives a negative result.
            get { return GetDataLenght - 32;}
        }
        
        public int GetBeforeDataLenght
        {
            get
            {
                byte[] tab = new byte[BEFORE_DATA_LENGHT];
                for (int i = 0; i < BEFORE_DATA_LENGHT; i++)
                {
                    tab[i] = Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + i];
                }
                return (int)Serialize.BytesToType(tab, (HEADER_LENGHT.GetType()));
            }
        }
        public void SetFrameType(StreamFrameType type)
        {
            Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT] = (byte)type;
        }
        public StreamFrameType GetFrameType
        {
            get
            {
                 // Starts from Stream and falls back to Unknown if reading the byte throws.
                 // Otherwise byte 18 is cast straight to the enum, so a value with no named member
                 // passes through as it is.
                 StreamFrameType roz = StreamFrameType.Stream ;
                 try
                 {
                     roz = (StreamFrameType)Head[FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT];
                 }
                 catch
                 {
                     roz =  StreamFrameType.Unknown;
                 }
                 return roz;
            }
        }
        /// <summary>
        /// Patches the next-full-frame address of a header already on disk at positionFrame: it
        /// writes 8 bytes at positionFrame + 19 and then restores the stream position. For example,
        /// positionFrame 5000 writes bytes 5019-5026. Head in memory is not changed.
        /// </summary>
        public void WriteAddressNextFrame(FileStream fs, long positionFrame, long address)
        {
            long posOfReader = fs.Position;
            fs.Position = positionFrame;
            byte[] tab = Serialize.RawSerialize(address);
            long pos = FLAG_LENGHT + TIME_LENGHT + DATA_LENGHT + BEFORE_DATA_LENGHT + FRAMETYPE_LENGHT;
            fs.Position += pos;
            fs.Write(tab, 0, ADDRESS_NEXT_FULL_FRAME_LENGHT);

            fs.Position = posOfReader;
        }



        #region ICloneable Members

        /// <summary>
        /// Copies all 50 bytes into the new header's own array, so later changes to either header
        /// leave the other unaffected.
        /// </summary>
        public object Clone()
        {
            Header newHeader = new Header();
            Array.Copy(this.Head, newHeader.Head, this.Head.Length);
            return newHeader;
        }

        #endregion
    }
}
