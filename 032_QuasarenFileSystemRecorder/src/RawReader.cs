using System;
using System.IO;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.FileSystem.Recorder
{
    /// <summary>
    /// Reads the blocks of one DataN.ndat file: the FileHeader in its first 100 bytes, then frame
    /// blocks of a 50-byte Header and its data, up to the block that carries the end flag. The
    /// file stays shared for writing, so a file that is still being recorded can be read.
    /// </summary>
    public class RawReader
    {
        public const int FILE_HEADER_LENGHT = 100;

        private FileStream fs;
        private string filename = "";

        /// <summary>
        /// The header of the open file, as read when it was opened or last refreshed.
        /// </summary>
        public FileHeader FileHeader;

        /// <summary>
        /// The frame header read last; when no frame came back, it tells why (IsEndFile).
        /// </summary>
        public Header FrameHeader = new Header();

        public string Filename
        {
            get { return filename; }
        }

        public bool IsOpen
        {
            get { return fs != null; }
        }

        public long Position
        {
            get { return fs != null ? fs.Position : 0; }
        }

        /// <summary>
        /// Begin of the recording in the open file.
        /// </summary>
        public DateTime TimeVideoMin
        {
            get
            {
                RefreshFileHeader();
                return FileHeader.BeginTime;
            }
        }

        /// <summary>
        /// End of the recording in the open file (it grows while the file is recorded).
        /// </summary>
        public DateTime TimeVideoMax
        {
            get
            {
                RefreshFileHeader();
                return FileHeader.EndTime;
            }
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool OpenFile(string path)
        {
            CloseFile();
            try
            {
                fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                filename = path;
                FileHeader = FileHeader.ReadFileHeader(fs);
                return true;
            }
            catch (Exception)
            {
                CloseFile();
                return false;
            }
        }

        public void CloseFile()
        {
            if (fs != null)
            {
                fs.Close();
                fs = null;
            }
            filename = "";
        }

        public void SetPosition(long position)
        {
            if (fs != null) fs.Position = position;
        }

        private void RefreshFileHeader()
        {
            if (fs == null) return;
            long pos = fs.Position;
            fs.Position = 0;
            FileHeader = FileHeader.ReadFileHeader(fs);
            fs.Position = pos;
        }

        /// <summary>
        /// The header at position, or null when the file ends before it.
        /// </summary>
        private Header ReadHeader(long position)
        {
            Header h = new Header();
            fs.Position = position;
            if (fs.Read(h.Head, 0, h.Size()) < h.Size()) return null;
            return h;
        }

        public RawFrame GetNextDataFrame()
        {
            return GetNextDataFrame(false);
        }

        /// <summary>
        /// Reads the frame block at the current position and leaves the position after it. With
        /// onlyHeaders the data is not read (only the frame's own head, to know a key frame).
        /// Null, with the position kept, when no correct block lies there (see FrameHeader).
        /// </summary>
        public RawFrame GetNextDataFrame(bool onlyHeaders)
        {
            if (fs == null) return null;
            long start = fs.Position;
            Header h = ReadHeader(start);
            if (h == null || !h.IsCorrect())
            {
                FrameHeader = h ?? new Header();
                fs.Position = start;
                return null;
            }
            FrameHeader = h;
            RawFrame rf = ReadFrame(h, start, onlyHeaders);
            if (rf == null)
            {
                fs.Position = start;
                return null;
            }
            fs.Position = start + h.TotalSize;
            return rf;
        }

        private RawFrame ReadFrame(Header h, long start, bool onlyHeaders)
        {
            int length = onlyHeaders ? Math.Min(h.GetDataLenght, HeadFrame.HEADER_SIZE) : h.GetDataLenght;
            byte[] buff = new byte[length];
            fs.Position = start + h.Size();
            if (fs.Read(buff, 0, length) < length) return null;

            RawFrame rf = new RawFrame();
            rf.Header = h;
            rf.PositionInFile = start;
            if (h.GetFrameType == StreamFrameType.MinInfoFrame)
            {
                if (!onlyHeaders) rf.Data = MinInfoFrame.FromBinary(buff);
                return rf;
            }
            if (buff.Length < HeadFrame.HEADER_SIZE) return rf;
            HeadFrame head = new HeadFrame(buff, 0);
            rf.IsFullVideo = head.StreamType == Quasaren.Common.Enums.StreamType.Video && FrameTypeConst.IsKeyFrame(head.FrameType);
            if (!onlyHeaders)
            {
                DataFrame df = DataFrame.FromBinary(buff);
                if (df != null) df.DataTimeStamp = h.Timestamp;
                rf.Data = df;
            }
            return rf;
        }

        /// <summary>
        /// Moves to the block after the given frame.
        /// </summary>
        public void UpdatePositionToNextFrame(RawFrame frame)
        {
            if (fs != null && frame != null) fs.Position = frame.PositionInFile + frame.Header.TotalSize;
        }

        /// <summary>
        /// The next key video frame stamped at timeMin or later, read forward from the current
        /// position; null at the end of the data.
        /// </summary>
        public RawFrame GetNextFullVideoFrame(DateTime timeMin)
        {
            while (true)
            {
                RawFrame rf = GetNextDataFrame(true);
                if (rf == null) return null;
                if (rf.IsFullVideo && rf.Header.Timestamp >= timeMin)
                {
                    fs.Position = rf.PositionInFile;
                    return GetNextDataFrame(false);
                }
            }
        }

        /// <summary>
        /// The key video frame before the current position, stamped at timeMax or earlier,
        /// following the previous-key-frame links of the headers; the position is left on it. Null,
        /// with the position at 0, when this file holds none.
        /// </summary>
        public RawFrame GetPrevFullVideoFrame(bool onlyHeaders, DateTime timeMax)
        {
            if (fs == null) return null;
            long cursor = fs.Position;
            Header h = ReadHeader(cursor);
            long address;
            if (h != null && (h.IsCorrect() || h.IsEndFile()))
                address = h.GetAddressPrevFullFrame;
            else
            {
                RefreshFileHeader();
                address = FileHeader.AddressLastFullFrame;
            }
            while (address >= FILE_HEADER_LENGHT && address < cursor)
            {
                Header key = ReadHeader(address);
                if (key == null || !key.IsCorrect()) break;
                if (key.Timestamp <= timeMax)
                {
                    FrameHeader = key;
                    RawFrame rf = ReadFrame(key, address, onlyHeaders);
                    fs.Position = address;
                    return rf;
                }
                cursor = address;
                address = key.GetAddressPrevFullFrame;
            }
            fs.Position = 0;
            return null;
        }

        /// <summary>
        /// Moves to the end of the recorded data of the file, from where GetPrevFullVideoFrame
        /// reads backward.
        /// </summary>
        public void GoToLastHeaderFrame()
        {
            if (fs == null) return;
            RefreshFileHeader();
            fs.Position = Math.Max(FILE_HEADER_LENGHT, FileHeader.LastPosition);
        }
    }
}
