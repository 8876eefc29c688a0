using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Quasaren.Common;
using Quasaren.Common.Base.Accounts;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.NvRTP.Rtsp;
using Quasaren.Net.NvRTP.Sdp;
using Quasaren.Net.RtspClient;
using Quasaren.Net.RtspServer;
using Xunit;

namespace Torlaren.Tests
{
    public class RtspTests
    {
        // The program publishes its cameras and checks users through its root objects; here one
        // stream and one account stand for them.
        private class LoopbackRtspServer : RtspServer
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

        // SPS (baseline, 320x240), PPS, then an IDR slice too big for one packet.
        private static byte[] KeyFrame()
        {
            var frame = new List<byte> { 0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1E, 0xF4, 0x0A, 0x0F, 0xC8, 0, 0, 0, 1, 0x68, 0xCE, 0x38, 0x80, 0, 0, 0, 1, 0x65 };
            for (int i = 0; i < 4000; i++)
                frame.Add((byte)(1 + i % 251));
            return frame.ToArray();
        }

        private static LoopbackRtspServer StartServer(RtpMediaSource source)
        {
            if (Root.BaseQuasarenRoot == null)
                Root.BaseQuasarenRoot = new QuasarenRootBase();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new LoopbackRtspServer { Source = source };
            server.Configure.Port = port;
            server.Open();
            for (int i = 0; i < 300 && !server.IsServerRunning(); i++)
                Thread.Sleep(10);
            Assert.True(server.IsServerRunning());
            return server;
        }

        private static RtpMediaSource H264Source(out RtpMediaTrackH264 track)
        {
            track = (RtpMediaTrackH264)RtpMediaTrack.CreateMediaTrack(Codec.H264);
            track.Name = "trackVideo";
            var source = new RtpMediaSource("cam1") { Enable = true, AllowUnauthorized = true, RTSPVideoStreamEnable = true };
            source.Tracks.Add(track);
            return source;
        }

        [Theory]
        [InlineData(false)] // interleaved on the RTSP connection
        [InlineData(true)]  // RTP to the client's UDP ports
        public void ClientPlaysTheServersH264StreamOnLoopback(bool overUdp)
        {
            RtpMediaTrackH264 track;
            RtpMediaSource source = H264Source(out track);
            byte[] frame = KeyFrame();
            Assert.True(track.SetConfigAttribute(frame));
            var server = StartServer(source);
            bool feeding = true;
            var feeder = new Thread(() => { while (feeding) { track.AddFrame(frame, DateTime.Now, true); Thread.Sleep(40); } }) { IsBackground = true };
            feeder.Start();
            var client = new RtspClient { ConnectionType = overUdp ? StreamingMode.UDP : StreamingMode.TCP };
            try
            {
                Assert.True(client.Init("rtsp://127.0.0.1:" + server.Configure.Port + "/cam1"));
                Assert.Equal(RtspClient.States.SETUP, client.State);
                Assert.Equal(Codec.H264, client.VideoTrack.Codec);
                Assert.Equal(new Size(320, 240), client.VideoTrack.VideoInfo.Resolution);
                Assert.True(client.Play());

                MediaFrame got = null;
                for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Thread.Sleep(20))
                {
                    got = client.VideoTrack.GetNextFrame();
                    if (got != null && got.Frame.FrameComplete && !got.IsErrorFrame)
                        break;
                }
                Assert.NotNull(got);
                Assert.True(got.IsVideo);
                // The assembled frame starts with a 3-byte start code where the source had 4.
                Assert.Equal(frame.Skip(1).ToArray(), got.Frame.GetAssembledFrame());
                Assert.Equal(1, source.ActiveConnectionCount);

                client.Close(true);
                for (int i = 0; i < 200 && source.ActiveConnectionCount != 0; i++)
                    Thread.Sleep(10);
                Assert.Equal(0, source.ActiveConnectionCount);
            }
            finally
            {
                feeding = false;
                client.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void ServerAsksForCredentialsAndRefusesWrongOnes()
        {
            RtpMediaTrackH264 track;
            RtpMediaSource source = H264Source(out track);
            source.AllowUnauthorized = false;
            var server = StartServer(source);
            string url = "rtsp://127.0.0.1:" + server.Configure.Port + "/cam1";
            // After the last refusal the client still waits out its request timeout.
            var refused = new RtspClient { TimeoutRequest = 1000 };
            var accepted = new RtspClient();
            try
            {
                refused.RtspSession.SetCredentials("root", "wrong");
                Assert.False(refused.Init(url));
                Assert.Equal(RtspClient.States.UNAUTHORIZED, refused.State);
                Assert.Equal(401, (int)refused.LastResponse.ResponseLine.ResponseCode);

                accepted.RtspSession.SetCredentials("root", "pass");
                Assert.True(accepted.Init(url));
                Assert.Equal(RtspClient.States.SETUP, accepted.State);
            }
            finally
            {
                refused.Dispose();
                accepted.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void CameraSdpParsesAndWritesBack()
        {
            string text = "v=0\r\no=- 1 2 IN IP4 127.0.0.1\r\ns=Camera\r\nt=0 0\r\na=control:*\r\n" +
                "m=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\n" +
                "a=fmtp:96 packetization-mode=1;sprop-parameter-sets=Z0IAHvQKD8g=,aM44gA==\r\na=control:trackID=1\r\n" +
                "m=audio 0 RTP/AVP 0\r\na=control:trackID=2\r\n";
            var sdp = new SdpMessage();
            Assert.True(sdp.Parse(text));

            SdpMedia video = sdp.FindMedia("video");
            Assert.Equal(new[] { "96" }, video.MediaFormats);
            Assert.Equal("H264/90000", video.FindRtpMap("96").KeyValueList[0].Key);
            Assert.Equal("Z0IAHvQKD8g=,aM44gA==", video.FindAttribute("fmtp").FindKeyValue("sprop-parameter-sets").Value);
            Assert.Equal("*", sdp.FindAttribute("control").KeyValue.Value);
            Assert.Equal("trackID=2", sdp.FindMedia("audio").FindAttribute("control").KeyValue.Value);

            var again = new SdpMessage();
            again.Parse(sdp.ToString());
            Assert.Equal(sdp.ToString(), again.ToString());
        }

        [Fact]
        public void JpegGoesThroughRtpAndDecodes()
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
            IRtpMediaTrack track = RtpMediaTrack.CreateMediaTrack(Codec.MJPEG);
            Assert.True(track.AddFrame(jpeg, DateTime.Now, true));
            var player = new TrackPlaying(track, 0);

            var received = new MjpegFrame();
            RtpPacket packet;
            while ((packet = player.GetNextPacket()) != null)
                received.AddPacket(new MjpegPacket(new RtpPacket(packet.ToBinary())));

            Assert.True(received.FrameComplete);
            Assert.Equal(64, received.JpegHeader.Width);
            Assert.Equal(48, received.JpegHeader.Height);
            using (var image = Image.FromStream(new MemoryStream(received.GetAssembledFrame())))
                Assert.Equal(new Size(64, 48), image.Size);
        }

        [Fact]
        public void AnH264FrameEndingInASingleNalPacketIsComplete()
        {
            var frame = new H264Frame();
            frame.AddPacket(new RtpPacket { SequenceNumber = 1, Marker = true, DataPointer = new byte[] { 0x41, 0x9A, 1, 2, 3 } });
            Assert.True(frame.FrameComplete);
        }

        [Fact]
        public void APlayRangeIsWrittenWithAPointUnderACommaCulture()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
            try
            {
                var range = (HFRange)new ClientSession().CreatePlay(1.5, 12.25).FindHeader(HeaderFieldTypes.Range);
                Assert.Equal("1.5-12.25", range.Npt);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void CompoundRtcpReadsEachPacketWithinItsOwnLength()
        {
            // A sender report cut to its SSRC, then a receiver report with one block.
            var rr = new RtcpRR { SSRC = 0x22 };
            rr.AddReportBlock(new RtcpReportBlock { SSRC = 0x11, Jitter = 9 });
            byte[] data = new byte[] { 0x80, 200, 0, 1, 0, 0, 0, 0x11 }.Concat(rr.ToByteArray()).ToArray();

            var packets = new RtcpCompoundPacket(data).Packets;
            var sr = Assert.IsType<RtcpSR>(packets[0]);
            Assert.Equal(0x11u, sr.SSRC);
            Assert.Equal(0u, sr.NtpTimestampIntegerPart);
            Assert.Equal(0x22u, Assert.IsType<RtcpRR>(packets[1]).SSRC);
        }

        [Fact]
        public void AnH265TrackOffersTheProfileAndLevelOfItsSps()
        {
            // Main profile, Main tier, level 3.1 (0x5D) behind emulation prevention bytes.
            byte[] config = { 0, 0, 0, 1, 0x42, 0x01, 0x01, 0x01, 0x60, 0, 0, 3, 0, 0x90, 0, 0, 3, 0, 0, 3, 0, 0x5D, 0xA0, 0x02, 0x80, 0x80, 0x2D, 0x16,
                0, 0, 0, 1, 0x44, 0x01, 0xC1, 0x72, 0xB4, 0x62, 0x40 };
            var track = (RtpMediaTrackH265)RtpMediaTrack.CreateMediaTrack(Codec.H265);
            Assert.True(track.SetConfigAttribute(config));
            Assert.Equal("01005D", track.MediaDescription.FindAttribute("fmtp").FindKeyValue("profile-level-id").Value.ToUpperInvariant());
        }

        [Fact]
        public void AnNtpTimeCarriesItsMillisecondsAsAFractionOfASecond()
        {
            Assert.Equal(0x180000000UL, NtpTime.GetNtpTime(NtpTime.TimeZero.AddMilliseconds(1500)));
        }
    }
}
