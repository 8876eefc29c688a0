using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Devices;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.RtspServer;
using Quasaren.Video;
using Xunit;

namespace Torlaren.Tests
{
    public class QuasarenDevicesTests
    {
        private class OneStreamServer : RtspServer
        {
            public RtpMediaSource Source;

            protected override IRtpMediaSource GetMediaSource(string path)
            {
                return Source != null && path == Source.Path ? Source : null;
            }

            protected override User CheckUser(string userName, string password)
            {
                return userName == "root" && password == "pass" ? new User { Name = userName } : null;
            }
        }

        // The application's device list, of which the RTSP licence counts the connected devices.
        private class DeviceList : RealProxy
        {
            private readonly List<IDevice> devices;

            private DeviceList(List<IDevice> devices) : base(typeof(IDevicesContainer))
            {
                this.devices = devices;
            }

            public static IDevicesContainer Of(params IDevice[] devices)
            {
                return (IDevicesContainer)new DeviceList(devices.ToList()).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = call.MethodName == "get_Devices" ? devices : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        // SPS (baseline, 320x240), PPS, then an IDR slice.
        private static readonly byte[] KeyFrame = new byte[] { 0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1E, 0xF4, 0x0A, 0x0F, 0xC8, 0, 0, 0, 1, 0x68, 0xCE, 0x38, 0x80, 0, 0, 0, 1, 0x65 }
            .Concat(Enumerable.Range(0, 2000).Select(i => (byte)(1 + i % 251))).ToArray();

        // Serves one track from the product's RTSP server on loopback and plays it on an RTSP
        // device as the program does (ConnectAndPlay), then checks the camera.
        private static void WithLiveCamera(RtpMediaTrack track, byte[] frame, Action<RtspCamera> check)
        {
            if (Root.BaseQuasarenRoot == null)
                Root.BaseQuasarenRoot = new QuasarenRootBase();
            track.Name = "trackVideo";
            var source = new RtpMediaSource("cam1") { Enable = true, RTSPVideoStreamEnable = true };
            source.Tracks.Add(track);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new OneStreamServer { Source = source };
            server.Configure.Port = port;
            server.Open();
            bool feeding = true;
            new Thread(() => { while (feeding) { track.AddFrame(frame, DateTime.Now, true); Thread.Sleep(40); } }) { IsBackground = true }.Start();

            var device = new SRtspDev();
            try
            {
                device.Address = AddressIP.Create("rtsp://127.0.0.1:" + port + "/cam1");
                device.Login = "root";
                device.Password = "pass";
                device.ConnectionType = ConnectionType.Unicast;
                var camera = (RtspCamera)device.Cameras[0];
                Assert.Equal(ReturnCode.OK, DeviceIP.ConnectAndPlay(device, true));
                for (DateTime end = DateTime.Now.AddSeconds(10); camera.DataBuffer.GetLastFrame() == null && DateTime.Now < end; Thread.Sleep(50))
                {
                }
                check(camera);
            }
            finally
            {
                feeding = false;
                device.Disconnect();
                server.Close();
            }
        }

        [Fact]
        public void RtspCameraTurnsTheStreamIntoFrames()
        {
            var track = (RtpMediaTrackH264)RtpMediaTrack.CreateMediaTrack(Codec.H264);
            Assert.True(track.SetConfigAttribute(KeyFrame));
            WithLiveCamera(track, KeyFrame, camera =>
            {
                var frame = camera.DataBuffer.GetLastFrame() as DataFrame;
                Assert.NotNull(frame);
                Assert.Equal(FrameType.vH264_I, frame.head.FrameType);
                Assert.Equal(new Size(320, 240), ((HeadFrameVideo)frame.head).Resolution);
            });
        }

        [Fact]
        public void CameraSnapshotIsTheLiveJpegScaled()
        {
            byte[] jpeg;
            using (var bmp = new Bitmap(64, 48))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(Color.CornflowerBlue);
                bmp.Save(ms, ImageFormat.Jpeg);
                jpeg = ms.ToArray();
            }
            WithLiveCamera(RtpMediaTrack.CreateMediaTrack(Codec.MJPEG), jpeg, camera =>
            {
                byte[] snapshot = camera.GetImageBytes(ImageSize.ImageSizeVGA);
                Assert.NotNull(snapshot);
                using (var image = Image.FromStream(new MemoryStream(snapshot)))
                    Assert.Equal(new Size(640, 480), image.Size);
            });
        }

        [Fact]
        public void LostConnectionPulsesTheDeviceInputOnce()
        {
            var device = new SRtspDev();
            IInputBaseElement input = device.GetInputsCollection().Values.Single(i => i is IInput_ConnectionLost);
            device.State = DeviceIPState.Connected;
            Assert.Equal(InputOutputState.LowImpuls, ((IInputBoolElement)input).IsOn);
            device.State = DeviceIPState.ConnectionLost;
            Assert.Equal(InputOutputState.HighImpuls, ((IInputBoolElement)input).IsOn);
            Assert.Equal(InputOutputState.LowImpuls, ((IInputBoolElement)input).IsOn);
        }

        [Fact]
        public void RtspLicenceRefusesASecondConnectedDevice()
        {
            var first = new SRtspDev();
            var second = new SRtspDev();
            QuasarenRootBase previous = Root.BaseQuasarenRoot;
            Root.BaseQuasarenRoot = new QuasarenRootBase { Devices = DeviceList.Of(first, second) };
            try
            {
                first.State = DeviceIPState.Connected;
                Assert.Equal(ReturnCode.ConnectError, second.Connect());
                Assert.False(second.IsConnected);
                first.State = DeviceIPState.Disconnected;
                Assert.Equal(ReturnCode.OK, second.Connect());
            }
            finally
            {
                Root.BaseQuasarenRoot = previous;
            }
        }

        [Fact]
        public void FrameBufferPacesQueuedFramesByTheirRate()
        {
            var buffer = new FrameBuffer();
            var frames = Enumerable.Range(0, 50).Select(i => new DataFrame(new HeadFrameVideo { FrameType = FrameType.vH264_P }, new byte[1]) { DataTimeStamp = DateTime.Now.AddMilliseconds(i * 20) }).ToList();
            frames.ForEach(f => buffer.AddFrame(f));
            Assert.Equal(frames[49].DataTimeStamp - frames[0].DataTimeStamp, buffer.TimeLength);
            buffer.FPS = 25;
            Assert.Equal(TimeSpan.FromSeconds(2), buffer.TimeLength);
            buffer.RemoveLastAddedFrame();
            Assert.Same(frames[48], buffer.LastAddedFrame);
            Assert.Same(frames[0], buffer.NextFrame());
            Assert.Equal(48, buffer.Count);
        }

        [Fact]
        public void ChannelListWritesACameraWithItsRecorder()
        {
            var camera = new SRtspCamera { Path = "live" };
            camera.Recorder.RootFolder = "rec";
            var text = new StringWriter();
            using (var writer = System.Xml.XmlWriter.Create(text))
            {
                writer.WriteStartElement("Channels");
                new ChannelsCollection(new IChannel[] { camera }).WriteXml(writer);
                writer.WriteEndElement();
            }
            var recorder = System.Xml.Linq.XElement.Parse(text.ToString()).Element("SRtspCamera").Element("Recorder");
            Assert.Equal("SRecorder", (string)recorder.Attribute(System.Xml.Linq.XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "type"));
            Assert.Equal("rec", (string)recorder.Element("RootFolder"));
        }

        [Fact]
        public void ZoneAndPartitionAlarmsAreReportedAgainAfterTheyClear()
        {
            var zone = new Quasaren.Devices.Alarm.DeviceZone(null, null, 1);
            var zoneAlarm = (IInputBoolElement)zone.GetInputsCollection()[0];
            var partition = new Quasaren.Devices.Alarm.DevicePartition(null, null, 1);
            var partitionAlarm = (IInputBoolElement)partition.GetInputsCollection()[0];
            foreach (bool alarm in new[] { true, false, true })
            {
                zone.zoneData.alarm = alarm;
                partition.partitionData.alarm = alarm;
                var expected = alarm ? InputOutputState.ON : InputOutputState.OFF;
                Assert.Equal(expected, zoneAlarm.IsOn);
                Assert.Equal(expected, partitionAlarm.IsOn);
            }
        }

        [Fact]
        public void AScanStartedOnAnEmptyBufferReadsTheFramesAddedLater()
        {
            Quasaren.Common.Interfaces.NBuffer.INBuffer2 buffer = new Quasaren.NBuffer2.NBuffer2(8);
            var scan = new Quasaren.Devices.Camera.BufferScan(ref buffer);
            scan.Next();
            for (int i = 0; i < 5; i++)
                buffer.AddFrame(new DataFrame(new HeadFrameVideo { FrameType = FrameType.vH264_I, StreamType = StreamType.VIDEO }, new byte[] { 1 }) { DataTimeStamp = DateTime.Now });
            StreamType read = StreamType.UnknownDataType;
            for (int i = 0; i < 4 && read == StreamType.UnknownDataType; i++)
                read = scan.Next();
            Assert.Equal(StreamType.VIDEO, read);
        }
    }
}
