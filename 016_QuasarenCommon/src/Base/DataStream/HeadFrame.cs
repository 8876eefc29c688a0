using System;
using System.Runtime.InteropServices;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.DataStream
{
    /// <summary>
    /// The 32-byte header in front of every frame (see DataFrame.ToArray and FromBinary). Layout,
    /// little-endian: Id at 0 (4 bytes), TimeStamp at 4 (8, DateTime.ToBinary), flags at 12,
    /// StreamType at 13, FrameType at 14, DataLength at 16 (4), MetadataLen at 20 (2), and at 24
    /// the 8 parameter bytes (prm) whose meaning depends on the stream (resolution, audio format,
    /// channel).
    /// </summary>
    [Serializable]
    public class HeadFrame : IDisposable
    {
        public const int HEADER_SIZE = 32;
        public const int PRM_SIZE = 8;

        const int ID_INDEX = 0;
        const int TIMESTAMP_INDEX = 4;
        const int FLAGS_INDEX = 12;
        const int STREAMTYPE_INDEX = 13;
        const int FRAMETYPE_INDEX = 14;
        const int DATALEN_INDEX = 16;
        const int METADATALEN_INDEX = 20;
        const int PRM_INDEX = 24;

        const int FLAG_PANIC = 0;
        const int FLAG_MOTION = 1;
        const int FLAG_ALARM = 2;
        const int FLAG_COMUNICATE = 3;
        const int FLAG_THERMAL = 4;
        const int FLAG_ANALYTIC = 5;

        private byte flags;
        private StreamType streamType;
        protected byte[] prm = new byte[PRM_SIZE];

        public UInt32 Id { get; set; }
        public DateTime TimeStamp { get; set; }
        public FrameType FrameType { get; set; }

        /// <summary>
        /// Until it is set, the stream follows from the range the frame type lies in (see
        /// FrameTypeConst.GetStreamType).
        /// </summary>
        public StreamType StreamType
        {
            get { return streamType != StreamType.Unknown ? streamType : FrameTypeConst.GetStreamType(FrameType); }
            set { streamType = value; }
        }
        public int DataLength { get; set; }
        public Int16 MetadataLen { get; set; }

        public HeadFrame()
        {
        }

        /// <summary>
        /// Reads the 32 header bytes that start at offset.
        /// </summary>
        public HeadFrame(byte[] hdr, int offset)
        {
            if (hdr == null || hdr.Length - offset < HEADER_SIZE)
                throw new ArgumentException("A frame header needs " + HEADER_SIZE + " bytes.", nameof(hdr));
            Id = BitConverter.ToUInt32(hdr, offset + ID_INDEX);
            TimeStamp = DateTime.FromBinary(BitConverter.ToInt64(hdr, offset + TIMESTAMP_INDEX));
            flags = hdr[offset + FLAGS_INDEX];
            StreamType = (StreamType)hdr[offset + STREAMTYPE_INDEX];
            FrameType = (FrameType)hdr[offset + FRAMETYPE_INDEX];
            DataLength = BitConverter.ToInt32(hdr, offset + DATALEN_INDEX);
            MetadataLen = BitConverter.ToInt16(hdr, offset + METADATALEN_INDEX);
            Array.Copy(hdr, offset + PRM_INDEX, prm, 0, PRM_SIZE);
        }

        public int HeaderConstSize
        {
            get { return HEADER_SIZE; }
        }

        public byte[] ToBinary()
        {
            byte[] hdr = new byte[HEADER_SIZE];
            BitConverter.GetBytes(Id).CopyTo(hdr, ID_INDEX);
            BitConverter.GetBytes(TimeStamp.ToBinary()).CopyTo(hdr, TIMESTAMP_INDEX);
            hdr[FLAGS_INDEX] = flags;
            hdr[STREAMTYPE_INDEX] = (byte)StreamType;
            hdr[FRAMETYPE_INDEX] = (byte)FrameType;
            BitConverter.GetBytes(DataLength).CopyTo(hdr, DATALEN_INDEX);
            BitConverter.GetBytes(MetadataLen).CopyTo(hdr, METADATALEN_INDEX);
            Array.Copy(prm, 0, hdr, PRM_INDEX, PRM_SIZE);
            return hdr;
        }

        public virtual HeadFrame Clone()
        {
            return new HeadFrame(ToBinary(), 0);
        }

        public bool InPanic
        {
            get { return GetBit(flags, FLAG_PANIC); }
            set { SetBit(ref flags, FLAG_PANIC, value); }
        }

        public bool InMotion
        {
            get { return GetBit(flags, FLAG_MOTION); }
            set { SetBit(ref flags, FLAG_MOTION, value); }
        }

        public bool InAlarm
        {
            get { return GetBit(flags, FLAG_ALARM); }
            set { SetBit(ref flags, FLAG_ALARM, value); }
        }

        public bool InComunicate
        {
            get { return GetBit(flags, FLAG_COMUNICATE); }
            set { SetBit(ref flags, FLAG_COMUNICATE, value); }
        }

        public bool InThermalDetection
        {
            get { return GetBit(flags, FLAG_THERMAL); }
            set { SetBit(ref flags, FLAG_THERMAL, value); }
        }

        public bool IsInAnalyticDetection
        {
            get { return GetBit(flags, FLAG_ANALYTIC); }
            set { SetBit(ref flags, FLAG_ANALYTIC, value); }
        }

        protected static bool GetBit(byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        protected static void SetBit(ref byte value, int bit, bool on)
        {
            if (on)
                value |= (byte)(1 << bit);
            else
                value &= (byte)~(1 << bit);
        }

        /// <summary>
        /// A header owns only managed bytes, so there is nothing to free.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3:dd/MM/yy H:mm:ss.fff}, Length={4}", Id, StreamType, FrameType, TimeStamp, DataLength);
        }
    }

    /// <summary>
    /// The audio format as it lies in the first four parameter bytes of an audio header.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AUDIO_INFO
    {
        public UInt16 SamplingFrequency;
        public byte BitsPerSample;
        public byte Channel;
    }
}
