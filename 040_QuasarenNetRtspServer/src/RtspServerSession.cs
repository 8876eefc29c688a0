using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Quasaren.Common;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Structs;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.NvRTP.Rtsp;

namespace Quasaren.Net.RtspServer
{
    /// <summary>
    /// One RTSP client of the server: answers OPTIONS, DESCRIBE, SETUP, PLAY, PAUSE, TEARDOWN and
    /// GET/SET_PARAMETER, and while playing sends every set-up track's packets, interleaved on the
    /// connection or by UDP to the client's ports.
    /// </summary>
    public class RtspServerSession : RtspSession, IRtspSession
    {
        private const string PublicMethods = "OPTIONS, DESCRIBE, SETUP, PLAY, PAUSE, TEARDOWN, GET_PARAMETER, SET_PARAMETER";
        private static readonly Random random = new Random();

        /// <summary>
        /// One set-up track: its player and, for UDP, the socket and the client's ports.
        /// </summary>
        private class Setup
        {
            public TrackPlaying Playing;
            public UdpClient Rtp;
            public UdpClient Rtcp;
            public IPEndPoint ClientRtp;
        }

        private readonly RtspServer server;
        private readonly List<Setup> setups = new List<Setup>();
        private IRtpMediaSource source;
        private bool authorized;
        private Thread sendThread;
        private volatile bool playing;
        private volatile bool dead;
        private bool counted;
        private long packetSent;
        private long sendTotal;
        private long reciveTotal;
        private int framesSent;

        public RtspServerSession(RtspServer server, TcpClient client) : base(client)
        {
            this.server = server;
            TcpClient = client;
            ConnectionStamp = DateTime.Now;
            LastRecivingFrame = DateTime.Now;
            IsExternalThread = true;
            OnInterleavedReceived = frame => LastRecivingFrame = DateTime.Now;
            ConnectionClosed += (s, e) => CloseSession();
            Start();
        }

        public DateTime LastRecivingFrame { get; private set; }
        public bool IsDead { get { return dead; } }
        public DateTime ConnectionStamp { get; private set; }
        public TcpClient TcpClient { get; private set; }
        public long SendTotal { get { return Interlocked.Read(ref sendTotal); } }
        public long ReciveTotal { get { return Interlocked.Read(ref reciveTotal); } }
        public User User { get; private set; }
        public string ClientType { get { return "RTSP"; } }
        public ICamera Camera { get { return source as ICamera; } }
        public string Path { get { return source?.Path; } }
        public int FramesSent { get { return framesSent; } }
        public long PacketSent { get { return Interlocked.Read(ref packetSent); } }

        /// <summary>
        /// True when a track goes by UDP (plain RTP/AVP).
        /// </summary>
        public bool IsAVPused { get { lock (setups) return setups.Any(s => s.Rtp != null); } }

        public string BuffersInfo
        {
            get
            {
                lock (setups)
                    return string.Join(", ", setups.Select(s => string.Format("{0}: {1:0}%", s.Playing.Track.Name, s.Playing.Position)));
            }
        }

        public string FramesSentInfo
        {
            get
            {
                lock (setups)
                    return string.Join(", ", setups.Select(s => string.Format("{0}: {1}", s.Playing.Track.Name, s.Playing.FramesGet)));
            }
        }

        public IRtpMediaSource GetRtpMediaSource()
        {
            return source;
        }

        protected override void ProcessMessage(RtspMessage msg)
        {
            RtspRequest request = msg.Request;
            if (request == null)
                return;
            LastRecivingFrame = DateTime.Now;
            Interlocked.Add(ref reciveTotal, request.ToString().Length);
            RtspResponse response;
            try
            {
                response = Handle(request);
            }
            catch (Exception ex)
            {
                Root.LogException("RTSP " + request.MethodType + ": " + ex);
                response = new RtspResponse(StatusCode.InternalServerError);
            }
            HFCSeq cseq = request.GetCSeq();
            if (cseq != null)
                response.Headers.Insert(0, cseq);
            if (!string.IsNullOrEmpty(sessionID) && response.FindHeader(HeaderFieldTypes.Session) == null)
            {
                int timeout = Root.Firewall != null ? Root.Firewall.GetKeepAliveConnection() : 0;
                response.AddBaseHeader(new HFSession { SessionID = sessionID, TimeoutSeconds = timeout });
            }
            Send(response);
            if (request.MethodType == MethodTypes.TEARDOWN)
                CloseSession();
            else if (request.MethodType == MethodTypes.PLAY && (int)response.ResponseLine.ResponseCode == 200)
                StartSending();
        }

        private RtspResponse Handle(RtspRequest request)
        {
            switch (request.MethodType)
            {
                case MethodTypes.OPTIONS:
                    RtspResponse options = new RtspResponse(StatusCode.OK);
                    options.AddBaseHeader(new HFGeneric("Public", PublicMethods));
                    return options;
                case MethodTypes.DESCRIBE:
                    return Describe(request);
                case MethodTypes.SETUP:
                    return DoSetup(request);
                case MethodTypes.PLAY:
                    return Play(request);
                case MethodTypes.PAUSE:
                    return Pause();
                case MethodTypes.TEARDOWN:
                case MethodTypes.GET_PARAMETER:
                case MethodTypes.SET_PARAMETER:
                    return new RtspResponse(StatusCode.OK);
                default:
                    return new RtspResponse(StatusCode.NotImplemented);
            }
        }

        /// <summary>
        /// The stream the URL names, and the track name when the URL goes one element below it.
        /// A session keeps the stream it started with.
        /// </summary>
        private IRtpMediaSource FindSource(URL url, out string trackName)
        {
            trackName = null;
            string path = (url != null ? url.Path : "").Trim('/');
            IRtpMediaSource found = server.GetMediaSource(path);
            if (found == null)
            {
                int slash = path.LastIndexOf('/');
                if (slash > 0)
                {
                    found = server.GetMediaSource(path.Substring(0, slash));
                    trackName = path.Substring(slash + 1);
                }
            }
            if (found == null || !found.Enable || (source != null && found != source))
                return null;
            return found;
        }

        /// <summary>
        /// Null when the request may go on; else the 401 (with a Basic challenge) or 403 answer.
        /// </summary>
        private RtspResponse Authorize(RtspRequest request, IRtpMediaSource stream)
        {
            if (authorized || stream.AllowUnauthorized)
                return null;
            HFAuthorization auth = request.FindHeader(HeaderFieldTypes.Authorization) as HFAuthorization;
            User user = auth != null ? server.CheckUser(auth.Username, auth.Password) : null;
            if (user == null)
            {
                RtspResponse challenge = new RtspResponse(StatusCode.Unauthorized);
                challenge.AddBaseHeader(new HFWwwAuth { Scheme = "Basic", Realm = RtspServer.Realm });
                return challenge;
            }
            ICamera camera = stream as ICamera;
            if (camera != null && user.OwnerGroup?.AccessPermision(camera.QuasarenId, AccessPermissionType.Monitoring) != true)
                return new RtspResponse(StatusCode.Forbidden);
            User = user;
            authorized = true;
            return null;
        }

        private RtspResponse Describe(RtspRequest request)
        {
            string trackName;
            IRtpMediaSource stream = FindSource(request.RequestLine.RequestURL, out trackName);
            if (stream == null)
                return new RtspResponse(StatusCode.NotFound);
            RtspResponse refused = Authorize(request, stream);
            if (refused != null)
                return refused;
            RtspResponse response = new RtspResponse(StatusCode.OK);
            URL contentBase = request.RequestLine.RequestURL.Clone();
            contentBase.Path = contentBase.Path.TrimEnd('/') + "/";
            response.AddBaseHeader(new HFContentBase { Url = contentBase });
            response.AddBaseHeader(new HFGeneric("Content-Type", "application/sdp"));
            response.Content = stream.GetSdpMessage().ToString();
            return response;
        }

        private RtspResponse DoSetup(RtspRequest request)
        {
            string trackName;
            IRtpMediaSource stream = FindSource(request.RequestLine.RequestURL, out trackName);
            if (stream == null)
                return new RtspResponse(StatusCode.NotFound);
            RtspResponse refused = Authorize(request, stream);
            if (refused != null)
                return refused;
            IRtpMediaTrack track = stream.Tracks?.FirstOrDefault(t => t != null && !t.IsClosed && (t.Name == trackName || (trackName == null && stream.Tracks.Count == 1)));
            HFTransport transport = request.FindHeader(HeaderFieldTypes.Transport) as HFTransport;
            if (track == null)
                return new RtspResponse(StatusCode.NotFound);
            if (transport == null || transport.Scheme == "multicast")
                return new RtspResponse(StatusCode.UnsupportedTransport);

            Setup setup = new Setup();
            HFTransport reply = new HFTransport { TransportProtocol = transport.TransportProtocol };
            if (transport.IsInterleaved)
            {
                int channel = string.IsNullOrEmpty(transport.Interleaved) ? 2 * setups.Count : transport.InterleavedRtp;
                reply.Interleaved = string.Format("{0}-{1}", channel, channel + 1);
                setup.Playing = new TrackPlaying(track, channel);
            }
            else
            {
                if (transport.ClientRtpPort <= 0)
                    return new RtspResponse(StatusCode.UnsupportedTransport);
                OpenUdp(setup);
                setup.ClientRtp = new IPEndPoint(remoteEndpoint.Address, transport.ClientRtpPort);
                int port = ((IPEndPoint)setup.Rtp.Client.LocalEndPoint).Port;
                reply.ClientPort = transport.ClientPort;
                reply.ServerPort = string.Format("{0}-{1}", port, port + 1);
                setup.Playing = new TrackPlaying(track, 0);
            }
            reply.Ssrc = setup.Playing.Ssrc.ToString("X8");

            lock (setups)
            {
                setups.RemoveAll(s => s.Playing.Track == track);
                setups.Add(setup);
            }
            source = stream;
            if (string.IsNullOrEmpty(sessionID))
                lock (random)
                    sessionID = random.Next(0x10000000, int.MaxValue).ToString("X8");
            RtspResponse response = new RtspResponse(StatusCode.OK);
            response.AddBaseHeader(reply);
            return response;
        }

        /// <summary>
        /// An even RTP port with the RTCP port after it, both bound.
        /// </summary>
        private static void OpenUdp(Setup setup)
        {
            for (int attempt = 0; attempt < 100; attempt++)
            {
                UdpClient rtp = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                int port = ((IPEndPoint)rtp.Client.LocalEndPoint).Port;
                if (port % 2 == 0 && port < 65535)
                {
                    try
                    {
                        setup.Rtcp = new UdpClient(new IPEndPoint(IPAddress.Any, port + 1));
                        setup.Rtp = rtp;
                        return;
                    }
                    catch (SocketException)
                    {
                    }
                }
                rtp.Close();
            }
            throw new InvalidOperationException("No free UDP port pair");
        }

        private RtspResponse Play(RtspRequest request)
        {
            lock (setups)
            {
                if (source == null || setups.Count == 0)
                    return new RtspResponse(StatusCode.MethodNotValidInThisState);
                foreach (Setup s in setups)
                    s.Playing.IsPaused = false;
            }
            RtspResponse response = new RtspResponse(StatusCode.OK);
            response.AddBaseHeader(new HFRange { Npt = "0.000-" });
            return response;
        }

        private RtspResponse Pause()
        {
            lock (setups)
            {
                if (source == null || setups.Count == 0)
                    return new RtspResponse(StatusCode.MethodNotValidInThisState);
                foreach (Setup s in setups)
                    s.Playing.IsPaused = true;
            }
            return new RtspResponse(StatusCode.OK);
        }

        private void StartSending()
        {
            lock (setups)
            {
                if (!counted)
                {
                    counted = true;
                    source.ActiveConnectionCountIncrease();
                }
                source.LastConnectionStamp = DateTime.Now;
                if (playing)
                    return;
                playing = true;
                sendThread = new Thread(SendLoop);
                sendThread.IsBackground = true;
                sendThread.Name = "RTSP send " + Path;
                sendThread.Start();
            }
        }

        private void SendLoop()
        {
            while (playing && !dead)
            {
                bool sent = false;
                Setup[] current;
                lock (setups)
                    current = setups.ToArray();
                foreach (Setup s in current)
                {
                    if (s.Playing.IsPaused)
                        continue;
                    for (int i = 0; i < 64; i++)
                    {
                        RtpPacket packet = s.Playing.GetNextPacket();
                        if (packet == null)
                            break;
                        byte[] data = packet.ToBinary();
                        bool ok = s.Rtp != null
                            ? TrySend(s.Rtp, data, s.ClientRtp)
                            : Send(new RtspInterleaved(s.Playing.InterleavedChannel, data));
                        if (!ok && s.Rtp == null)
                        {
                            CloseSession();
                            return;
                        }
                        sent = true;
                        Interlocked.Increment(ref packetSent);
                        Interlocked.Add(ref sendTotal, data.Length);
                        if (packet.Marker && s.Playing.IsVideo)
                            Interlocked.Increment(ref framesSent);
                    }
                }
                if (!sent)
                    Thread.Sleep(5);
            }
        }

        private static bool TrySend(UdpClient socket, byte[] data, IPEndPoint to)
        {
            try
            {
                return socket.Send(data, data.Length, to) == data.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void CloseSession()
        {
            lock (setups)
            {
                if (dead)
                    return;
                dead = true;
                playing = false;
                if (counted)
                {
                    counted = false;
                    source?.ActiveConnectionCountDecrease();
                }
                foreach (Setup s in setups)
                {
                    s.Rtp?.Close();
                    s.Rtcp?.Close();
                }
                setups.Clear();
            }
            Stop();
        }

        // An RTSP client gets only its media; the pushes of the product's own protocol have
        // nothing to carry here.
        public void SendEvent(CurrentLog log) { }
        public void SendPosUpdate() { }
        public void SendActionCountersListUpdate(object o) { }
        public void SendPosTextUpdate(object o) { }
        public void SendAnalyticsUpdate(object o) { }
        public void SendThermalUpdate(object o) { }
        public void SendActionCountersValueUpdate(object o) { }
        public void SendIOStateChange(DIO io) { }

        public override string ToString()
        {
            return string.Format("RTSP {0} {1}", remoteEndpoint, Path);
        }
    }
}
