using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Devices;
using Quasaren.Common.Base.Schedule;
using Quasaren.Common.Enums;
using Xunit;

namespace Torlaren.Tests
{
    public class QuasarenCommonTests
    {
        [Fact]
        public void DataFrameIsWrittenAndParsedBack()
        {
            var stamp = new DateTime(2024, 3, 10, 12, 30, 15, 250);
            var head = new HeadFrameVideo { Id = 77, FrameType = FrameType.vH264_I, TimeStamp = stamp, Resolution = new Size(1920, 1080) };
            var frame = new DataFrame(head, new byte[] { 1, 2, 3, 4, 5 }) { IsInMotion = true };
            frame.metadata = new byte[] { 9, 8 };

            byte[] packet = frame.ToArray();
            DataFrame read = DataFrame.FromBinary(packet);

            Assert.Equal(32 + 5 + 2, packet.Length);
            Assert.IsType<HeadFrameVideo>(read.head);
            Assert.Equal(77u, read.FrameId);
            Assert.Equal(stamp, read.head.TimeStamp);
            Assert.Equal(new Size(1920, 1080), read.VideoHeader.Resolution);
            Assert.Equal(VideoCodecType.H264, read.VideoHeader.Codec);
            Assert.True(read.IsFullFrame && read.IsVideoFrame && read.IsInMotion && !read.IsInAlarm);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, read.data);
            Assert.Equal(new byte[] { 9, 8 }, read.metadata);

            var audio = DataFrame.FromBinary(new DataFrame(new HeadFrameAudio { FrameType = FrameType.aG711_ALaw, SamplingFrequency = 8000, BitsPerSample = 16, Channel = 1 }, new byte[160]).ToArray());
            Assert.True(audio.IsAudioFrame);
            Assert.Equal(8000, audio.AudioHeader.AudioInfo.SamplingFrequency);
            Assert.Equal(AudioCodecType.ALAW, audio.AudioHeader.Codec);
            var motion = DataFrame.FromBinary(new DataFrame(new HeadFrameEvent(3, FrameType.eMotionDetected), null).ToArray());
            Assert.Equal(3, motion.EventHeader.ChannelId);
            Assert.True(motion.IsMotionDetectedFrame);
            Assert.Null(DataFrame.FromBinary(new byte[10]));
        }

        private class LoopbackSearch : DeviceSearchUDP
        {
            public LoopbackSearch(int listen, int send) : base("127.0.0.1", listen, send, new byte[] { 0x51 }) { }
            public override string DeviceSeriesInfo => "loopback";
            protected override void OnDataReceived(byte[] data)
            {
                if (data[0] == 0x52)
                    OnDeviceFound(new DeviceSearchEventArgs(new DeviceFound(new IPAddress(new byte[] { data[1], data[2], data[3], data[4] }))));
            }
        }

        [Fact]
        public void UdpDeviceSearchIsAnsweredOnLoopback()
        {
            using (var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int devicePort = ((IPEndPoint)device.Client.LocalEndPoint).Port;
                int listenPort = FreeUdpPort();
                var answered = new ManualResetEventSlim();
                var peer = new Thread(() =>
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    if (device.Receive(ref from)[0] == 0x51)
                        device.Send(new byte[] { 0x52, 127, 0, 0, 9 }, 5, new IPEndPoint(IPAddress.Loopback, listenPort));
                }) { IsBackground = true };
                peer.Start();

                int oldAdapter = DeviceSearch.adapter;
                string oldIp = DeviceSearch.Ip_adapter;
                DeviceSearch.adapter = 1;
                DeviceSearch.Ip_adapter = "127.0.0.1";
                var search = new LoopbackSearch(listenPort, devicePort);
                DeviceFound found = null;
                search.DeviceFound += (s, e) => { found = e.DeviceInfo; answered.Set(); };
                try
                {
                    Assert.True(search.Start());
                    Assert.True(answered.Wait(5000));
                    Assert.Equal(IPAddress.Parse("127.0.0.9"), found.Address);
                    Assert.Equal(1, search.FoundCount);
                }
                finally
                {
                    search.Stop();
                    DeviceSearch.adapter = oldAdapter;
                    DeviceSearch.Ip_adapter = oldIp;
                }
            }
        }

        private static int FreeUdpPort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        [Fact]
        public void ScheduleTellsTheModeOfAGivenTimeAndWhetherAFrameIsRecorded()
        {
            var schedule = new Schedule();
            // Tuesday 13:30-13:45 is slot 54; a dated holiday overrides the weekday.
            schedule.ScheduleWeek[1].States[13 * 4 + 2] = DefaultStates.MotionDetect;
            schedule.ScheduleWeek[1].States[14 * 4] = DefaultStates.Record;
            var holiday = new ScheduleDay { DayDate = new DateTime(2024, 3, 19) };
            holiday.States[13 * 4 + 2] = DefaultStates.Alarm;
            schedule.Holidays.Add(holiday);

            Assert.Equal(DefaultStates.MotionDetect, schedule.GetScheduleState(new DateTime(2024, 3, 12, 13, 40, 0)));
            Assert.Equal(DefaultStates.Empty, schedule.GetScheduleState(new DateTime(2024, 3, 12, 13, 50, 0)));
            Assert.Equal(DefaultStates.Alarm, schedule.GetScheduleState(new DateTime(2024, 3, 19, 13, 40, 0)));

            var run = new ScheduleRun(new StreamRecordingSettings(3, 5)) { FrameDateTime = new DateTime(2024, 3, 12, 13, 40, 0), FrameType = FrameType.vH264_P };
            Assert.False(schedule.Record(run, false));
            run.IsMotion = true;
            Assert.True(schedule.Record(run, false));
            Assert.True(run.RecordTo > DateTime.Now.AddSeconds(4));
            run.IsMotion = false;
            run.FrameDateTime = new DateTime(2024, 3, 12, 14, 0, 0);
            Assert.True(schedule.Record(run, false));
        }

        [Fact]
        public void CommandStreamReadReturnsWhenThePeerClosesMidway()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var peer = new TcpClient())
            {
                peer.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (TcpClient server = listener.AcceptTcpClient())
                using (var stream = new CommandStream(server.GetStream()))
                {
                    listener.Stop();
                    peer.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                    peer.Close();
                    var read = Task.Run(() => stream.Read(new byte[10], 0, 10));
                    Assert.True(read.Wait(5000), "Read did not return after the peer closed");
                    // A load cut short by the close gives no bytes, not a buffer of stale ones.
                    Assert.Equal(0, read.Result);
                    Assert.Equal(-1, stream.ReadByte());
                }
            }
        }

        [Fact]
        public void WindowsManagerShowsAWindowCreatedByTheSameCall()
        {
            using (var manager = new WindowsManager())
            {
                manager.CreateFormLogs = () => { manager.LogForm = new Form(); return true; };
                manager.ShowLogs();
                Assert.True(manager.LogForm.Visible);
                manager.LogForm.Dispose();
            }
        }

        [Fact]
        public void AddressIPIsParsedAndMalformedTextRefused()
        {
            AddressIP address = AddressIP.Create("rtsp://192.168.1.10/stream1");
            Assert.Equal("rtsp", address.TypeUrl);
            Assert.Equal(new[] { 192, 168, 1, 10 }, address.AddrTbl);
            Assert.Equal(554, address.Port);
            Assert.Equal("rtsp://192.168.1.10:554/stream1", address.ToString());

            AddressIP withPort = AddressIP.Create("10.0.0.5:8080");
            Assert.Equal(8080, withPort.Port);
            Assert.Equal(IPAddress.Parse("10.0.0.5"), withPort.GetIP());

            Assert.Null(AddressIP.Create("localhost"));
            Assert.Null(AddressIP.Create(""));
        }
    }
}
