/*
 * Describes the fixed header at the start of a data file: two flag bytes, begin and end times,
 * last position, a database frame id, addresses of the first and last full frames, neighbouring
 * and current file indexes and a checksum. Each field sits at an explicit byte offset. The header
 * moves to and from disk as a 100-byte block converted by the Serialize helper. Reads take the
 * block from the stream's current position, while writes go to offset 0 unless told not to seek.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

using Quasaren.Common;

namespace Quasaren.FileSystem.Recorder
{
    [StructLayout(LayoutKind.Explicit )]
    public struct FileHeader
    {
        public DateTime BeginTime
        {
            get
            {
                return DateTime.FromBinary(BeginTimeLong);
            }
            set
            {
                this.BeginTimeLong = value.Ticks;
            }
        }
        public DateTime EndTime
        {
            get
            {
                return DateTime.FromBinary(this.EndTimeLong);
            }
            set
            {
                this.EndTimeLong = value.Ticks;
            }
        }
        [FieldOffset(0)]
        public byte Flag0;
        [FieldOffset(1)]
        public byte Flag1;
        /// <summary>
        /// After the two flag bytes the fields are packed without gaps: times at 2 and 10, four
        /// longs at 18, 26, 34 and 42, then four ints at 50, 54, 58 and 62. The last field byte is
        /// at offset 65, inside the 100-byte block.
        /// </summary>
        [FieldOffset(2)]
        public long BeginTimeLong;
        [FieldOffset(10)]
        public long EndTimeLong;
        [FieldOffset(18)]
        public long LastPosition;
        [FieldOffset(26)]
        public long LastFrameIdInDataBase;
        [FieldOffset(34)]
        public long AddressFirstFullFrame;
        [FieldOffset(42)]
        public long AddressLastFullFrame;
        [FieldOffset(50)]
        public int NextFileIndex;
        [FieldOffset(54)]
        public int PrevFileIndex;
        [FieldOffset(58)]
        public int CurrentIndex;
        [FieldOffset(62)]
        public int CheckSum;

        /// <summary>
        /// Reads up to 100 bytes from wherever fs currently stands, so callers must first place the
        /// stream at the header. The stream is left after the bytes read.
        /// </summary>
        public static FileHeader ReadFileHeader(FileStream fs)
        {
            byte[] tab = new byte[100];
            fs.Read(tab, 0, tab.Length);
            FileHeader hed = (FileHeader)Serialize.BytesToType(tab,typeof(FileHeader));
            return hed;
        }

        public bool ReadFromFile(FileStream fs)
        {
            try
            {
                // Assigning to this replaces every field of the struct the method was called on.
                // If reading throws, the struct keeps its old fields and false is returned.
                this = FileHeader.ReadFileHeader(fs);
               
            }
            catch { return false; }
            return true;
        }

        public bool ReadFromFile(string path)
        {
            try
            {
                // FileShare.ReadWrite lets the header be read while another stream still has the
                // file open for writing.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    this = FileHeader.ReadFileHeader(fs);
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Returns the serialized struct padded with zeros to 100 bytes. When the serializer
        /// returns null, all 100 bytes are zero.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] tab = new byte[100];
            byte[] dat = Serialize.StructureToByteArray(this);

            if (dat != null) Array.Copy(dat, tab, dat.Length);

            return tab;
        }

        public bool WriteToFile(FileStream fs,bool seek)
        {
            try
            {
                byte[] tab = new byte[100];
                // With seek true, the header is written at offset 0 and the caller's position is
                // restored. With seek false, it is written at the current position and the stream
                // moves 100 bytes on. Any exception gives false, and the position is not restored
                // in that case.
                long pos = fs.Position;
                if (seek) fs.Position = 0;
                byte[] dat = Serialize.StructureToByteArray(this);
                if (dat != null) Array.Copy(dat, tab, dat.Length);
                fs.Write(tab, 0, tab.Length);

                if (seek) fs.Position = pos;
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Always seeks, so the header lands at the start of the file.
        /// </summary>
        public bool WriteToFile(FileStream fs)
        {
            return WriteToFile(fs, true);
        }

    }
}
