using System;
using System.IO;
using System.Linq;
using System.Threading;
using Quasaren.CalviMex.CommonInterfaces;
using Quasaren.CalviMex.Modules;
using Quasaren.Common.VssCommon.VideoEvents.Data;
using Quasaren.Common.VssCommon.VideoEvents.Enums;
using Xunit;

namespace Torlaren.Tests
{
    public class VideoEventsTests
    {
        private class Retention : EventModuleSettings
        {
            public int StorageTimeInDay { get; set; }
        }

        [Fact]
        public void EventImagesModuleStoresTheImageAndServesTheEvent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "eventimages-" + Guid.NewGuid().ToString("N"));
            var module = new EventImagesModule { ImagePath = folder };
            module.UpdateSettings(new Retention { StorageTimeInDay = 7 });
            VideoDetectionEventArgs raised = null;
            module.EventOccurred += (s, e) => raised = e;
            byte[] jpeg = { 0xFF, 0xD8, 0xFF, 0xD9 };
            try
            {
                string id = module.Add("face 36.6", Convert.ToBase64String(jpeg), FaceTemperatureRanges.Normal);

                string file = Path.Combine(folder, id + ".jpg");
                for (int i = 0; i < 50 && !File.Exists(file); i++)
                    Thread.Sleep(100);
                Thread.Sleep(100);
                Assert.Equal(jpeg, File.ReadAllBytes(file));
                Assert.Equal("face 36.6", raised.Message);
                Assert.Equal(FaceTemperatureRanges.Normal, raised.Ranges);
                Assert.Same(raised, module.VideoDetectionEvent.Single());
                VideoDetectionEventArgs first = raised;

                for (int i = 0; i < 5; i++)
                    module.Add("next", Convert.ToBase64String(jpeg), FaceTemperatureRanges.WithoutMeasurements);
                Assert.Equal(5, module.VideoDetectionEvent.Length);
                Assert.DoesNotContain(first, module.VideoDetectionEvent);
            }
            finally
            {
                Thread.Sleep(300);
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void InputNumbersAreCountedFromOneAndBadTextGivesTheDefault()
        {
            Assert.Equal(2, new InputVideoEvent(true, "3").Number);
            Assert.Equal(VideoDetectionState.On, new InputVideoEvent(true, "3").EventState);
            Assert.Equal(0, new InputVideoEvent(false, "x").Number);
            Assert.Equal(-1, new OutputVideoEvent(VideoDetectionState.Off, null).Number);
        }
    }
}
