/*
 * Decodes an audio event frame's payload into a channel number, two length fields, a file path
 * string and a description string. The class is receive-only in practice, because EncodeData
 * yields an empty payload. Both strings start empty and keep that value when their bytes are
 * missing or give no usable characters.
 */
using Bellarel.Common;
using Bellarel.Utilities;
using Bellarel.Enums;
using System;
using System.Collections.Generic;
using System.Text;

namespace Bellarel.Comunication.TCPFrame
{
    public class AudioEventFrame : TCPFrameBase
    {
        /// <summary>
        /// Audio channel
        /// </summary>
        public int? AudioChannel { get; private set; }

        /// <summary>
        /// Audio file path length 
        /// </summary>
        public int? FilePathLength { get; private set; }

        /// <summary>
        /// Description length
        /// </summary>
        public int? DescriptionLength { get; private set; }

        /// <summary>
        /// Audio file path
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Cause of audio event or description
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// Decoding data from Bellarel Frame 
        /// </summary>

        public AudioEventFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_AUDIO_EVENT)
        {

        }

        /// <summary>
        /// The payload has the channel at bytes 0–1 and the path length at 2–3, both little-endian.
        /// The description length is at 4–5, the path bytes start at 6, and the description follows
        /// at 6 plus the path length. A path length of 4 puts the description at offset 10.
        /// </summary>
        protected override void DecodeData()
        {
            FilePath = "";
            Description = "";
            AudioChannel = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            FilePathLength = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            DescriptionLength = Data.GetPart(4, 2).GetFromLittleEndianToInt();
            if (FilePathLength != null)
            {
                byte[] FileArr = Data.GetPart(6, FilePathLength.Value);
                if (FileArr != null)
                {
                    List<byte> FileArrLists = new List<byte>();
                    for (int i = 0; i < FileArr.Length; i += 2)
                    {
                        byte wByte;
                        // Each 2-byte little-endian unit is turned into text and parsed as a byte,
                        // which only works for values 0 to 255. The first larger unit stops the
                        // loop. For example, units 0x0041 and 0x0000 become bytes 0x41 and 0x00,
                        // which decode as UTF-16 to "A" before NULs are removed.
                        if (!Byte.TryParse(FileArr.GetPart(i, 2).GetFromLittleEndianToInt().ToString(), out wByte))
                            break;
                        FileArrLists.Add(wByte);
                    }
                    if (FileArrLists.Count > 0)
                        FilePath = Encoding.Unicode.GetString(FileArrLists.ToArray()).Replace("\0", string.Empty);
                }
                // The description is decoded only when a path length was read, because this block
                // sits inside that check.
                if (DescriptionLength != null)
                {
                    byte[] DescArr = Data.GetPart(6 + FilePathLength.Value, DescriptionLength.Value);
                    if (DescArr != null)
                    {
                        List<byte> DescArrLists = new List<byte>();
                        for (int i = 0; i < DescArr.Length; i += 2)
                        {
                            byte wByte;
                            if (!Byte.TryParse(DescArr.GetPart(i, 2).GetFromLittleEndianToInt().ToString(), out wByte))
                                break;
                            DescArrLists.Add(wByte);
                        }
                        if (DescArrLists.Count > 0)
                            Description = Encoding.Unicode.GetString(DescArrLists.ToArray()).Replace("\0", string.Empty);
                    }
                }
            }

        }
        public override string ToString()
        {
            // The raw payload bytes are appended as decimal numbers separated by spaces.
            if (Data != null)
                return base.ToString() + string.Join(" ", Data);
            else
                return base.ToString();
        }
        protected override byte[] EncodeData()
        {
            return new byte[0];
        }
    }
}
