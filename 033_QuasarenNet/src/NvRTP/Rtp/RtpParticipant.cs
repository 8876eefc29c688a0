using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// The local end of one RTP/RTCP pair. Over UDP it owns the two sockets and reads them on
    /// background threads; over an interleaved RTSP connection the data is handed in with
    /// AddRtpData/AddRtcpData. With reports enabled, OnRTCPTimer is called every five seconds.
    /// </summary>
    public class RtpParticipant : IDisposable
    {
        public delegate bool RTCPTimerCallBack(RtpParticipant participant);

        private const int RtcpInterval = 5000;
        private static readonly Random random = new Random();

        public RTCPTimerCallBack OnRTCPTimer;

        private UdpClient rtpSocket;
        private UdpClient rtcpSocket;
        private readonly IPEndPoint remoteRtp;
        private readonly IPEndPoint remoteRtcp;
        private Timer timer;
        private volatile bool disposed;

        public RtpParticipant(bool sendReports)
        {
            lock (random)
                SSRC = (uint)random.Next(1, int.MaxValue);
            if (sendReports)
                timer = new Timer(TimerTick, null, RtcpInterval, RtcpInterval);
        }

        public RtpParticipant(IPEndPoint localRtp, IPEndPoint remoteRtp, IPEndPoint localRtcp, IPEndPoint remoteRtcp)
            : this(true)
        {
            this.remoteRtp = remoteRtp;
            this.remoteRtcp = remoteRtcp;
            rtpSocket = new UdpClient(localRtp);
            rtcpSocket = new UdpClient(localRtcp);
            StartReading(rtpSocket, AddRtpData, "RTP");
            StartReading(rtcpSocket, AddRtcpData, "RTCP");
        }

        public uint SSRC { get; private set; }

        internal RtpReceiver Receiver { get; set; }

        private void StartReading(UdpClient socket, Action<byte[]> handler, string name)
        {
            Thread t = new Thread(() =>
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                while (!disposed)
                {
                    try
                    {
                        handler(socket.Receive(ref from));
                    }
                    catch (Exception)
                    {
                        if (disposed)
                            break;
                    }
                }
            });
            t.IsBackground = true;
            t.Name = "RtpParticipant " + name;
            t.Start();
        }

        private void TimerTick(object state)
        {
            RTCPTimerCallBack cb = OnRTCPTimer;
            if (cb != null && !disposed)
            {
                try { cb(this); }
                catch (Exception) { }
            }
        }

        public void AddRtpData(byte[] data)
        {
            if (data == null || data.Length < RtpPacket.MIN_HEADER_SIZE)
                return;
            Receiver?.OnRtp(new RtpPacket(data), data);
        }

        public void AddRtcpData(byte[] data)
        {
            if (data == null || data.Length < 4)
                return;
            Receiver?.OnRtcp(new RtcpCompoundPacket(data));
        }

        /// <summary>
        /// Sends over UDP; false on an interleaved participant, which has no socket.
        /// </summary>
        public bool Send(RtpPacket packet)
        {
            return SendTo(rtpSocket, packet.ToBinary(), remoteRtp);
        }

        public bool Send(RtcpCompoundPacket packet)
        {
            return SendTo(rtcpSocket, packet.ToByteArray(), remoteRtcp);
        }

        private bool SendTo(UdpClient socket, byte[] data, IPEndPoint to)
        {
            if (socket == null || to == null || disposed)
                return false;
            try
            {
                return socket.Send(data, data.Length, to) == data.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            disposed = true;
            timer?.Dispose();
            timer = null;
            rtpSocket?.Close();
            rtcpSocket?.Close();
            rtpSocket = null;
            rtcpSocket = null;
        }
    }
}
