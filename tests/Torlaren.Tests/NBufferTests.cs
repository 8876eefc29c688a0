using System;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.NBuffer2;
using Xunit;

namespace Torlaren.Tests
{
    public class NBufferTests
    {
        private static DataFrame Frame(DateTime time, FrameType type)
        {
            return new DataFrame(new HeadFrameVideo { FrameType = type }, new byte[] { 1 }) { DataTimeStamp = time };
        }

        [Fact]
        public void RingKeepsTheNewestFramesInOrderOfTimeAndDropsTheOldest()
        {
            var t0 = new DateTime(2024, 5, 1, 8, 0, 0);
            var ring = new NBuffer2(4);
            for (int i = 0; i < 6; i++)
                ring.AddFrame(Frame(t0.AddSeconds(i), i == 3 ? FrameType.vH264_I : FrameType.vH264_P));

            int next = 0;
            Assert.Null(ring.GetFrame(0, ref next, true));
            Assert.Equal(5, next);
            // Frame 1's slot now holds frame 5, which must not be served as frame 1.
            Assert.Null(ring.GetFrame(1, ref next, true));
            Assert.Equal(5, next);

            IDataItemSeen(ring.GetFrame(2, ref next, true), t0.AddSeconds(2));
            Assert.Equal(3, next);
            IDataItemSeen(ring.GetFrame(5, ref next, true), t0.AddSeconds(5));
            Assert.Null(ring.GetFrame(6, ref next, true));

            Assert.Equal(TimeSpan.FromSeconds(3), ring.TimeRange);
            Assert.Equal(3, ring.LastAddFullFrame);
            Assert.Equal(t0.AddSeconds(3), ring.GetLastFullFrame(0).DataTimeStamp);
        }

        private static void IDataItemSeen(Quasaren.Common.Interfaces.NBuffer.IDataItem item, DateTime expected)
        {
            Assert.NotNull(item);
            Assert.Equal(expected, item.DataTimeStamp);
        }

        [Fact]
        public void PlayableBufferMarksMissingVideoWithAKeyFrameMarker()
        {
            var buffer = new NPlayableBuffer(8);
            var t0 = new DateTime(2024, 5, 1, 8, 0, 0);
            buffer.AddFrame(Frame(t0, FrameType.vH264_P));
            buffer.AddFrameNoVideo(t0.AddSeconds(1));

            int next = 0;
            var marker = (DataFrame)buffer.GetFrame(1, ref next, true);
            Assert.Equal(FrameType.Control_SetNoVideo, marker.head.FrameType);
            Assert.True(marker.IsControlFrame);
            Assert.Equal(1, buffer.LastAddFullFrame);
            Assert.Equal(t0, buffer.LastAddFrame.DataTimeStamp);
        }
    }
}
