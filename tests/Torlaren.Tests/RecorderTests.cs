using System;
using System.Collections.Generic;
using System.IO;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.FileSystem.Recorder;
using Xunit;

namespace Torlaren.Tests
{
    public class RecorderTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));
        private static readonly DateTime T0 = new DateTime(2024, 5, 1, 8, 0, 0);

        public RecorderTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static DataFrame Frame(int ms, FrameType type, params byte[] data)
        {
            HeadFrame head = type == FrameType.aPCM ? (HeadFrame)new HeadFrameAudio { FrameType = type } : new HeadFrameVideo { FrameType = type };
            return new DataFrame(head, data) { DataTimeStamp = T0.AddMilliseconds(ms) };
        }

        /// <summary>
        /// Writes data file index as the recorder lays it out: a FileHeader, then a Header and the
        /// frame's bytes for each frame (each header linking the key frame before it), then the
        /// end flag.
        /// </summary>
        private void WriteDataFile(int index, int prev, int next, params DataFrame[] frames)
        {
            using (var fs = new FileStream(Path.Combine(dir, "Data" + index + ".ndat"), FileMode.Create))
            {
                var fh = new FileHeader { Flag0 = Header.FLAG_0, Flag1 = Header.FLAG_1, CurrentIndex = index, PrevFileIndex = prev, NextFileIndex = next };
                fs.Position = 100;
                long lastKey = 0;
                foreach (DataFrame f in frames)
                {
                    byte[] bytes = f.ToArray();
                    long position = fs.Position;
                    var h = new Header();
                    h.SetDateTime(f.DataTimeStamp.ToBinary());
                    h.SetDataLenght(bytes.Length);
                    h.SetFrameType(StreamFrameType.Stream);
                    h.SetAddressPrevFullFrame(lastKey);
                    fs.Write(h.Head, 0, h.Size());
                    fs.Write(bytes, 0, bytes.Length);
                    if (f.IsVideoFrame && f.IsFullFrame) lastKey = position;
                }
                var end = new Header();
                end.SetEndFlag();
                end.SetAddressPrevFullFrame(lastKey);
                fh.LastPosition = fs.Position;
                fh.AddressLastFullFrame = lastKey;
                fs.Write(end.Head, 0, end.Size());
                fh.BeginTime = frames[0].DataTimeStamp;
                fh.EndTime = frames[frames.Length - 1].DataTimeStamp;
                Assert.True(fh.WriteToFile(fs, true));
            }
        }

        private Reader OpenReader()
        {
            var reader = new Reader(new Recorder { RootFolder = dir });
            reader.Initialize(0, 100);
            Assert.True(reader.IsInitialize);
            return reader;
        }

        [Fact]
        public void ReaderPlaysARecordingAcrossItsDataFilesInOrder()
        {
            WriteDataFile(0, -1, 1, Frame(0, FrameType.vH264_I, 1, 2, 3), Frame(40, FrameType.vH264_P, 4), Frame(50, FrameType.aPCM, 5, 6));
            WriteDataFile(1, 0, -1, Frame(1000, FrameType.vH264_I, 7, 8), Frame(1040, FrameType.vH264_P, 9));

            Reader reader = OpenReader();
            var read = new List<DataFrame>();
            IDataItem item = null;
            int code;
            while ((code = reader.GetNextFrame(ref item, DateTime.MinValue)) > 0)
                read.Add((DataFrame)item);

            Assert.True(code < 0);
            Assert.Equal(new[] { FrameType.vH264_I, FrameType.vH264_P, FrameType.aPCM, FrameType.vH264_I, FrameType.vH264_P }, read.ConvertAll(f => f.head.FrameType).ToArray());
            Assert.Equal(new[] { 0, 40, 50, 1000, 1040 }, read.ConvertAll(f => (int)(f.DataTimeStamp - T0).TotalMilliseconds).ToArray());
            Assert.Equal(new byte[] { 5, 6 }, read[2].data);
            Assert.Equal(new byte[] { 7, 8 }, read[3].data);
            Assert.Equal(T0.AddMilliseconds(1040), reader.LastStamp);
            Assert.EndsWith("Data1.ndat", reader.ActiveFileName);
            Assert.Equal(T0.AddMilliseconds(1000), reader.GetBeginTimeFromFileHeader(Path.Combine(dir, "Data1.ndat")));
            Assert.Equal(T0.AddMilliseconds(1040), reader.GetEndTimeFromFileHeader(Path.Combine(dir, "Data1.ndat")));
        }

        [Fact]
        public void KeyFramesAreFoundForwardAndBackwardThroughTheHeaderLinks()
        {
            WriteDataFile(0, -1, -1, Frame(0, FrameType.vH264_I, 1), Frame(1000, FrameType.vH264_P, 2), Frame(2000, FrameType.vH264_P, 3),
                Frame(3000, FrameType.vH264_I, 4), Frame(4000, FrameType.vH264_P, 5));

            Reader reader = OpenReader();
            IDataItem item = null;
            Assert.True(reader.GetNextFullFrame(ref item) > 0);
            Assert.Equal(T0, item.DataTimeStamp);
            Assert.True(reader.GetNextFullFrame(ref item) > 0);
            Assert.Equal(T0.AddSeconds(3), item.DataTimeStamp);

            Assert.True(reader.GetPrevFrame(ref item) > 0);
            Assert.Equal(T0.AddSeconds(3), item.DataTimeStamp);
            Assert.True(reader.GetPrevFrame(ref item) > 0);
            Assert.Equal(T0, item.DataTimeStamp);
            Assert.Equal(-1, reader.GetPrevFrame(ref item));

            reader = new Reader(new Recorder { RootFolder = dir });
            reader.Initialize(0, new FileInfo(Path.Combine(dir, "Data0.ndat")).Length - Header.HEADER_LENGHT);
            DataFrame before = (DataFrame)reader.GetPrevFullFrame(T0.AddSeconds(2.5));
            Assert.Equal(new byte[] { 1 }, before.data);
        }
    }
}
