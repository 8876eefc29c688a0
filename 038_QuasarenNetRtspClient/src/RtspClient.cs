/*
 * Implements an RTSP client that takes a stream source through OPTIONS, DESCRIBE and SETUP, and
 * then through PLAY, PAUSE and TEARDOWN. It keeps five reusable track objects: video, audio,
 * back-channel audio, event and metadata. Tracks listed by DESCRIBE are mapped onto those objects
 * and given UDP port pairs from a static reserved set. Each request goes through
 * SendAndGetResponse, which waits on the session's lockSend monitor until the response callback
 * stores a matching reply and pulses it. Interleaved frames are routed to a track by channel
 * number. The State field records progress, so InitSession or Init must succeed before Play, Pause
 * or SendAudio have anything to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;

using Quasaren.Net.NvRTP.Sdp;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtsp;
using Quasaren.Net.NvRTP.Rtp;

namespace Quasaren.Net.RtspClient
{
    /// <summary>
    /// State normally moves NONE, INIT, OPTIONS, DESCRIBE, SETUP, then PLAY as each reply is
    /// handled, and returns to NONE through Close. A refused request leaves FORBIDDEN or
    /// AUTHENTICATION_FAILED instead. InitSession only starts from NONE, so after a refusal Close
    /// has to run before the same instance can initialise again.
    /// </summary>
    public class RtspClient : IDisposable
    {
        #region Events
        /// <summary>
        /// The Reply events are raised by their On methods after State has moved to the matching
        /// value. ReplyTeardown is the exception: it is raised before State becomes TEARDOWN.
        /// </summary>
        public event EventHandler ReplyOptions;
        public event EventHandler ReplyDescribe;
        public event EventHandler ReplySetup;
        public event EventHandler ReplyPlay;
        public event EventHandler ReplyTeardown;
        /// <summary>
        /// Raised with a null stream owner when the RTSP connection closes, and with the stream's
        /// owner when a media stream reports a BYE.
        /// </summary>
        public event MediaStreamEventHandler Bye;
        /// <summary>
        /// ResponseReceived fires for every response, before that response is handed to a waiting
        /// SendAndGetResponse. RequestSending fires from the session's send callback.
        /// </summary>
        public event RtspSession.ResponseReceivedCallback ResponseReceived;
        public event RtspSession.RequestReceivedCallback RequestSending;
        /// <summary>
        /// Raised once SendAndGetResponse runs out of authentication attempts for a request. State
        /// is already AUTHENTICATION_FAILED when handlers run.
        /// </summary>
        public event EventHandler AuthorizationFailed;
        #endregion
        #region Fields
        /// <summary>
        /// Milliseconds. Every request this class sends during setup, play and pause waits at most
        /// about this long per wait.
        /// </summary>
        private int timeoutRequest = 5000;
        /// <summary>
        /// Some paths assign this field directly, for example FORBIDDEN. That has the same effect
        /// as the State setter, which only stores a changed value and raises nothing.
        /// </summary>
        protected States state = States.NONE;
        // Quasaren Client
        private bool quasarenClientMode = false;
        /// <summary>
        /// Created by the virtual CreateRtspSession in the constructor. Its lockSend object is the
        /// monitor shared between senders and the response callback.
        /// </summary>
        internal ClientSession rtspSession;                                             // Rtsp Session
        /// <summary>
        /// Keys are the track descriptions rebuilt on each DESCRIBE reply. A value stays null until
        /// ParseMediaDescribe assigns one of the five track objects, and CreateSetupTrack sends no
        /// SETUP for keys still holding null.
        /// </summary>
        private Dictionary<TrackInfo, RtspTrack> tracks = new Dictionary<TrackInfo, RtspTrack>();
        internal RtspTrackAudio audioTrack;                                             // RtpStream of audio
        internal RtspTrackAudio backAudioTrack;                                         // RtpStream of backchannel audio
        internal RtspTrackVideo videoTrack;                                             // RtpStream of video
        internal RtspTrackEvent eventTrack;                                             // RtpStream of Event
        internal RtspTrackMetadata metadataTrack;                                       // RtpStream of Metadata
        /// <summary>
        /// When true, ParseMediaDescribe forces the audio codec to Unknown. The audio track is then
        /// not marked supported and no SETUP is sent for it.
        /// </summary>
        private bool isAudioDisabled;                                                   // Force Audio Stream to be ignored
        /// <summary>
        /// Written under lockSend by OnResponseReceived for every response. SendAndGetResponse
        /// reads it, and clears it when it belongs to some other request.
        /// </summary>
        protected RtspResponse lastResponse;                                            // last response receiver
        /// <summary>
        /// Both addresses are filled by InitSession. localIP falls back to IPAddress.Any when no
        /// interface shares the remote subnet.
        /// </summary>
        protected IPAddress localIP = null;                                             // local IP
        protected IPAddress remoteIP = null;                                            // remote IP
        // PortRange ports
        protected int portRangeBegin = 49152;
        /// <summary>
        /// GetFreePortPair searches from portRangeBegin up to, but not including, portRangeEnd.
        /// After each allocated pair it moves portRangeBegin past that pair, and InitTracks resets
        /// it to 49152, the start of the dynamic port range.
        /// </summary>
        protected int portRangeEnd = 65535;
        /// <summary>
        /// Gates whether eventRtp and application media are marked supported, and so whether they
        /// get a SETUP.
        /// </summary>
        protected bool enableMetadataStreams = true;
        private Semaphore replySemaphore = new Semaphore(0, 32000);
        private List<string> stateHistory = new List<string>();
        private DateTime timeTalkback = DateTime.Now;

        /// <summary>
        /// This variable is used to send audio BACK to the camera after a setup
        /// for talkback has been called
        /// </summary>
        private Quasaren.Net.RtspServer.TrackPlaying trackTalkback = null;
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets or sets the timeout in milliseconds used while reading/writing the socket
        /// for the rtsp session
        /// </summary>
        public int TimeoutRequest
        {
            get
            {
                return timeoutRequest;
            }
            set
            {
                timeoutRequest = value;
            }
        }

        /// <summary>
        /// Gets or sets to ignore the audio streaming when setting up the media steam.
        /// This is helpful when bandwidth is concerned
        /// </summary>
        public bool IsAudioDisabled
        {
            get
            {
                return isAudioDisabled;
            }
            set
            {
                isAudioDisabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the client mode flag
        /// </summary>
        public bool QuasarenClientMode
        {
            get
            {
                return quasarenClientMode;
            }
            set
            {
                quasarenClientMode = value;
            }
        }
        #endregion
        #region Constuctor/Destructor
        /// <summary>
        /// This class uses an implementation of the RTSP/RTP/RTCP protocols
        /// of RFC 2326
        /// </summary>
        public RtspClient()
            : base()
        {
            // CreateRtspSession is virtual, so a derived override runs here, before any derived
            // constructor body. The callbacks are wired before Init so every response reaches
            // OnResponseReceived.
            rtspSession = CreateRtspSession();
            rtspSession.OnRequestSend = new RtspSession.RequestReceivedCallback(RtspRequestSendCallback);
            rtspSession.OnRequestReceived = new RtspSession.RequestReceivedCallback(RtspRequestReceivedCallback);
            rtspSession.OnResponseReceived = new RtspSession.ResponseReceivedCallback(RtspResponseReceivedCallback);
            rtspSession.OnInterleavedReceived = new RtspSession.InterleavedFrameReceivedCallback(RtspInterleavedFrameReceivedCallback);
            // A closed connection is reported as a Bye without a stream, followed by a full Close.
            rtspSession.ConnectionClosed += new EventHandler(sess_ConnectionClosed);

            // The five track objects are created once and reused across sessions. InitTracks
            // resets their ports, audio info and buffers before each new session.
            videoTrack = new RtspTrackVideo(this);
            audioTrack = new RtspTrackAudio(this);
            backAudioTrack = new RtspTrackAudio(this);
            eventTrack = new RtspTrackEvent(this);
            metadataTrack = new RtspTrackMetadata(this);
        }

        /// <summary>
        /// Sets the state before notifying, so handlers see AUTHENTICATION_FAILED.
        /// </summary>
        protected void OnAuthorizationFailed(EventArgs e)
        {
            State = States.AUTHENTICATION_FAILED;
            if (AuthorizationFailed != null)
                AuthorizationFailed(this, e);
        }

        /// <summary>
        /// Intialize RtspClient with the url
        /// </summary>
        /// <param name="ipAddress"></param>
        public RtspClient(string ipAddress)
            : this()
        {
            // The result of Init is discarded here. Callers of this constructor have to inspect
            // State to learn how far setup got.
            Init(ipAddress);
        }

        /// <summary>
        /// Get the number of rtp packets received through all the channels (video,audio,event and metadata)
        /// not including handshake packets
        /// </summary>
        public Int64 TotalRtpPacketsReceived
        {
            get
            {
                // Adds up the received-packet counters of whichever tracks are present. The null
                // checks let a zero or missing track simply contribute nothing.
                Int64 ret = 0;
                if (AudioTrack != null)
                    ret += AudioTrack.CountReceivedPackets;
                if (BackAudioTrack != null)
                    ret += BackAudioTrack.CountReceivedPackets;
                if (VideoTrack != null)
                    ret += VideoTrack.CountReceivedPackets;
                if (EventTrack != null)
                    ret += EventTrack.CountReceivedPackets;
                if (MetadataTrack != null)
                    ret += MetadataTrack.CountReceivedPackets;
                return ret;
            }
        }

        /// <summary>
        /// Get the track for the audio
        /// </summary>
        public RtspTrackAudio AudioTrack
        {
            get
            {
                return this.audioTrack;
            }
        }

        /// <summary>
        /// Get the track for the backchannel audio
        /// </summary>
        public RtspTrackAudio BackAudioTrack
        {
            get
            {
                return this.backAudioTrack;
            }
        }

        /// <summary>
        /// Get the track for the video
        /// </summary>
        public RtspTrackVideo VideoTrack
        {
            get
            {
                return this.videoTrack;
            }
        }

        /// <summary>
        /// Get the track for the Event
        /// </summary>
        public RtspTrackEvent EventTrack
        {
            get
            {
                return this.eventTrack;
            }
        }

        /// <summary>
        /// Get the track for the Metadata
        /// </summary>
        public RtspTrackMetadata MetadataTrack
        {
            get
            {
                return metadataTrack;
            }
        }

        public bool EnableMetadataStreams
        {
            get
            {
                return enableMetadataStreams;
            }
            set
            {
                enableMetadataStreams = value;
            }
        }

        /// <summary>
        /// Get the last response
        /// </summary>
        public RtspResponse LastResponse
        {
            get
            {
                return this.lastResponse;
            }
        }
        /// <summary>
        /// Gets the local IP address as known by the instance
        /// </summary>
        internal IPAddress LocalIP
        {
            get
            {
                return localIP;
            }
        }

        /// <summary>
        /// Gets the remote IP adddress as known by the instance
        /// </summary>
        internal IPAddress RemoteIP
        {
            get
            {
                return this.remoteIP;
            }
        }

        /// <summary>
        /// Mode of operation for the Rtsp Protocol. it can be UDP or TCP
        /// </summary>
        public StreamingMode ConnectionType
        {
            get
            {
                return rtspSession.StreamingMode;
            }
            set
            {
                // InitTracks reads this mode to decide whether to allocate UDP port pairs. It
                // therefore has to be set before InitSession or Init.
                rtspSession.StreamingMode = value;
            }
        }

        /// <summary>
        /// Get the Rtsp Session that is used to exchanged protocol messages
        /// </summary>
        public ClientSession RtspSession
        {
            get
            {
                return rtspSession;
            }
        }

        /// <summary>
        /// Current state of the instance
        /// </summary>
        public States State
        {
            get
            {
                return state;
            }
            protected set
            {
                // Only stores a changed value. No event is raised on state changes.
                if (value != state)
                {
                    state = value;
                }
            }
        }
        #endregion
        #region Initialization

        /// <summary>
        /// Create a new instance of ClientSession. This function can be redefined in a derived classes to used
        /// a different inherited instance of ClientSession
        /// </summary>
        /// <returns></returns>
        protected virtual ClientSession CreateRtspSession()
        {
            // Derived classes override this to supply a ClientSession subclass. The base
            // constructor consumes the result.
            ClientSession sess = new ClientSession();
            return sess;
        }

        private void sess_ConnectionClosed(object sender, EventArgs e)
        {
            // Close(true) sends a TEARDOWN only while the session still reports a connection, then
            // stops the session, closes every track and returns State to NONE.
            OnBye(new MediaStreamEventArgs(null));
            this.Close(true);
        }

        /// <summary>
        /// Initialize the instance along with first negociation of capabilities
        ///     - Check connectivity
        ///     - Send OPTIONS
        ///     - Send DESCRIBE
        ///     - Prepare stream and Send SETUP
        /// </summary>
        /// <returns></returns>        
        public bool Init(string url)
        {
            // InitSetup runs only when InitSession succeeded. A false result from either step ends
            // the call.
            bool retVal = InitSession(url);
            if (retVal)
                retVal = InitSetup();
            return retVal;
        }

        /// <summary>
        /// Initialize the session only
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool InitSession(string url)
        {
            // Initialisation can only begin from NONE. A second call on a running instance returns
            // false without touching anything.
            if (state != States.NONE)
                return false;

            State = States.INIT;
            // The remote address comes from the URL. Without one, the call fails before any ports
            // are reserved.
            URL u = new URL(url);
            remoteIP = u.AddressIP;
            if (remoteIP == null)
                return false;
            // GetLocalIP looks for a local IPv4 address on the same subnet as the remote address,
            // so the session binds to the interface that reaches the stream source.
            localIP = GetLocalIP(remoteIP);
            if (localIP == null)
                localIP = IPAddress.Any;
            // Initialize tracks before they are setup to validate them
            InitTracks();
            // Tracks get their ports first, in InitTracks, so SETUP can later advertise them. The
            // session is then initialised on the chosen local address with port 0, and only a
            // successful init starts it. On failure State goes back to NONE.
            bool retVal = rtspSession.Init(localIP.ToString(), 0, url);
            if (retVal)
            {
                rtspSession.Start();
            }
            else
                State = States.NONE;
            return retVal;
        }

        public bool InitSetup()
        {
            // Requires the INIT state left by InitSession. The steps then run strictly in order:
            // OPTIONS, DESCRIBE, then one SETUP per supported track. Any missing response ends the
            // call with false.
            if (State != States.INIT)
                return false;
            RtspResponse response;
            bool retVal = false;
            // OPTIONS
            response = SendAndGetResponse(RtspSession.CreateOptions(), timeoutRequest);
            // OnReplyOptions moves State to OPTIONS for any reply, before the status code is
            // checked.
            if (response != null)
            {
                OnReplyOptions(new EventArgs());
                if (response.ResponseLine.ResponseCode == StatusCode.Forbidden)
                {
                    state = States.FORBIDDEN;
                    return false;
                }
                // When the text of the OPTIONS reply nowhere contains GET_PARAMETER, the session's
                // OptionsAsKeepAlive flag is set.
                if (!response.ToString().Contains("GET_PARAMETER"))
                    rtspSession.OptionsAsKeepAlive = true;
            }
            else
                return false;
            // Describe
            response = SendAndGetResponse(RtspSession.CreateDescribe(), timeoutRequest);
            // DESCRIBE must come after OPTIONS because the State checks and track discovery that
            // follow depend on it.
            if (response != null)
            {
                // An Unauthorized reply ends setup without raising ReplyDescribe and without
                // touching the track table.
                if (response.ResponseLine.ResponseCode == StatusCode.Unauthorized)
                    return false;
                // OnReplyDescribe calls CreateSendSetup, which rebuilds the track table from the
                // session's parsed description. This has to happen before the tracks are parsed
                // below.
                OnReplyDescribe(new EventArgs());
                if (response.ResponseLine.ResponseCode == StatusCode.Forbidden)
                {
                    state = States.FORBIDDEN;
                    return false;
                }
                // A DESCRIBE reply counts only if it is OK or Unauthorized and is tied to a
                // DESCRIBE request.
                retVal = CheckResponseAgainstRequest(response, MethodTypes.DESCRIBE);
                if (!retVal)
                    return false;
                // Process the Describe
                List<TrackInfo> listTrack = tracks.Keys.ToList();
                // The keys are copied to a list first, so the loop does not depend on the
                // dictionary while ParseMediaDescribe writes a track object into each entry.
                foreach (TrackInfo ti in listTrack)
                    ParseMediaDescribe(ti);
            }
            else
                return false;


            // Process each track to send SETUP
            int countSetup = 0;    
            // countSetup counts SETUP replies that carried a Transport header. At least one is
            // needed to reach the SETUP state, and any exception in the loop ends setup with
            // false.
            try
            {
                foreach (TrackInfo ti in tracks.Keys)
                {
                    // ProcessSetupTrack returns null for unsupported tracks and for tracks with no
                    // assigned object. Those tracks are skipped without sending anything.
                    CmdSetup setup = ProcessSetupTrack(ti);

                    if (setup != null)
                    {
                        response = SendAndGetResponse(setup, timeoutRequest);
                        if (response != null)
                        {
                            if (response.ResponseLine.ResponseCode == StatusCode.Forbidden)
                            {
                                state = States.FORBIDDEN;
                                return false;
                            }
                            retVal = CheckResponseAgainstRequest(response, MethodTypes.SETUP);
                            // A SETUP reply that fails the status and method check aborts setup
                            // only while the video track is not yet initialised. Otherwise the
                            // loop goes on to read the Transport header.
                            if (!retVal && (!videoTrack.IsInitialized))
                                return false;
                            // The Transport header describes the negotiated transport. Without it,
                            // the track is neither prepared nor counted.
                            HFTransport transport = response.FindHeader(HeaderFieldTypes.Transport) as HFTransport;
                            if (transport != null)
                            {
                                // The reply's CSeq, or -1 when the header is absent, is how
                                // PrepareStream finds which track this SETUP belonged to.
                                int cseq = -1;
                                HFCSeq hfCSeq = response.GetCSeq();
                                if (hfCSeq != null)
                                    cseq = hfCSeq.SequenceNumber;
                                // The result of PrepareStream is not checked. The count rises for
                                // every reply with a Transport header, even when no track matched
                                // the CSeq.
                                PrepareStream(cseq, transport);
                                countSetup++;
                            }
                        }
                        else
                            return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while building, sending or preparing a SETUP ends setup. State
                // stays at DESCRIBE.
                return false;
            }            
            // Only now does State become SETUP, which Play and PlayNoAV require.
            if(countSetup > 0)
                OnReplySetup(new EventArgs());
            else
                return false;
            return true;
        }

        protected virtual void InitTracks()
        {
            // Each session starts without a talkback sender, and its port search starts again at
            // 49152. Ports already held in the static reserved set are still skipped.
            trackTalkback = null;
            portRangeBegin = 49152;
            // In UDP mode each of the five tracks gets an even RTP port and the odd RTCP port next
            // to it. With nothing reserved and every bind succeeding, video gets 49152/49153,
            // audio 49154/49155, back audio 49156/49157, event 49158/49159 and metadata
            // 49160/49161. In TCP mode the ports are left unchanged.
            if (ConnectionType == StreamingMode.UDP)
            {
                videoTrack.MediaPorts = GetFreePortPair(SocketType.Dgram, ProtocolType.Udp);
                audioTrack.MediaPorts = GetFreePortPair(SocketType.Dgram, ProtocolType.Udp);
                backAudioTrack.MediaPorts = GetFreePortPair(SocketType.Dgram, ProtocolType.Udp);
                eventTrack.MediaPorts = GetFreePortPair(SocketType.Dgram, ProtocolType.Udp);
                metadataTrack.MediaPorts = GetFreePortPair(SocketType.Dgram, ProtocolType.Udp);
            }
            // Fresh audio info for both audio tracks matters. ParseMediaDescribe treats a main
            // audio track with Bits above zero as already taken, and without this reset a second
            // session would send its only audio stream to the back-channel track.
            AudioTrack.AudioInfo = new AudioInfo();
            BackAudioTrack.AudioInfo = new AudioInfo();
            videoTrack.ClearBuffer();
            audioTrack.ClearBuffer();
            backAudioTrack.ClearBuffer();
            eventTrack.ClearBuffer();
            metadataTrack.ClearBuffer();
        }

        /// <summary>
        /// Performs a Play message.
        /// The instance must be in a state where Setup has been called but not Play state
        /// </summary>
        public bool Play()
        {
            // Allowed from SETUP or PLAY, so Play can be repeated after Pause, which leaves State
            // at PLAY. A success raises ReplyPlay and sets State to PLAY.
            if (State != States.SETUP && State != States.PLAY)
                return false;
            CmdPlay play = rtspSession.CreatePlay(0, 0);
            RtspResponse response = SendAndGetResponse(play, timeoutRequest);
            if (response != null)
            {
                if (response.ResponseLine.ResponseCode == StatusCode.Forbidden)
                {
                    state = States.FORBIDDEN;
                    return false;
                }

                if (!CheckResponseAgainstRequest(response, MethodTypes.PLAY))
                    return false;

                OnReplyPlay(new EventArgs());
                // We have issued one response, we assume it works because the response received needs to be associated to the command
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works like Play, but the request URL is replaced by the eventRtp track's URL, so the
        /// PLAY is addressed to that track alone. The description must contain an eventRtp media,
        /// because GetEventTrackInfo returns null otherwise.
        /// </summary>
        public bool PlayNoAV()
        {
            if (State != States.SETUP && State != States.PLAY)
                return false;
            TrackInfo ti = GetEventTrackInfo();
            CmdPlay play = rtspSession.CreatePlay(0, 0);
            play.RequestLine.RequestURL = ti.AggreateURL;
            RtspResponse response = SendAndGetResponse(play, timeoutRequest);
            if (response != null)
            {
                if (response.ResponseLine.ResponseCode == StatusCode.Forbidden)
                {
                    state = States.FORBIDDEN;
                    return false;
                }

                if (!CheckResponseAgainstRequest(response, MethodTypes.PLAY))
                    return false;

                OnReplyPlay(new EventArgs());
                // We have issued one response, we assume it works because the response received needs to be associated to the command
                return true;
            }
            return false;
        }


        /// <summary>
        /// Performs a Pause message
        /// the instance must be in a state playing
        /// </summary>
        /// <returns></returns>
        public bool Pause()
        {
            // Only a playing session can pause. CreatePauseCmd is given no track, so the pause
            // uses the session's default target.
            if (state != States.PLAY)
                return false;

            CmdPause pause = CreatePauseCmd(null);
            RtspResponse response = SendAndGetResponse(pause, timeoutRequest);
            if (response != null)
            {
                if (response.ResponseLine.ResponseCode == StatusCode.Forbidden)
                {
                    state = States.FORBIDDEN;
                    return false;
                }
                // Any reply other than Forbidden counts as success. State is left at PLAY.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends one PAUSE for the video track and one for the audio track, each addressed by its
        /// own track description, in that order. The first missing or Forbidden reply stops the
        /// loop, but a pause already sent stays in effect. With neither track described the call
        /// returns false.
        /// </summary>
        public bool PauseAV()
        {
            if (state != States.PLAY)
                return false;

            TrackInfo ti = GetVideoTrackInfo();
            List<CmdPause> cmdPauseList = new List<CmdPause>();
            if(ti != null)
                cmdPauseList.Add(CreatePauseCmd(ti));
            ti = GetAudioTrackInfo();
            if(ti != null)
                cmdPauseList.Add(CreatePauseCmd(ti));
            if (cmdPauseList.Count > 0)
            {
                foreach (CmdPause pause in cmdPauseList)
                {
                    RtspResponse response = SendAndGetResponse(pause, timeoutRequest);
                    if (response != null)
                    {
                        if (response.ResponseLine.ResponseCode == StatusCode.Forbidden)
                        {
                            state = States.FORBIDDEN;
                            return false;
                        }
                    }
                    else
                        return false;
                }
                return true;
            }
            return false;
        }
        #endregion
        #region Public functions

        /// <summary>
        /// A new talkback sender is needed when none exists yet or when the requested codec differs
        /// from the current one. The same codec reuses the existing sender and its packetiser
        /// state.
        /// </summary>
        private bool NeedNewTalkbackTrack(Quasaren.Net.NvRTP.Common.Codec c)
        {
            if (trackTalkback == null || trackTalkback.Track.Codec != c)
                return true;
            return false;
        }

        /// <summary>
        /// Prefers the back-channel track once it has a media stream, and otherwise sends on the
        /// main audio track.
        /// </summary>
        public RtspTrackAudio GetActiveTalkbacTrack()
        {
            if (this.BackAudioTrack.mediaStream == null)
                return this.AudioTrack;

            return this.BackAudioTrack;
        }
        /// <summary>
        /// Sends audio back to the camera.
        /// This function will only work if a backchannel track has been setup
        /// by Setup 
        /// </summary>
        /// <param name="compression">The compression/codec of the data being sent</param>
        /// <param name="audioBytes">This is the actual data being sent</param>
        /// <returns></returns>
        public bool SendAudio(Codec compression, Byte[] audioBytes)
        {
            // Adds the bytes as one frame to the talkback sender, then drains packets and sends
            // each as an interleaved frame on the track's RTP channel. The result is true when at
            // least one send succeeded. Nothing is sent until SETUP has created a media stream on
            // the active track.
            bool retVal = false;
            try
            {
                RtspInterleaved if1;

                RtpPacket packet = null;
                int breakMeCounter = 5;

                RtspTrackAudio track = this.GetActiveTalkbacTrack();
                if (track.mediaStream != null)
                {
                    // The sender is bound to the interleaved RTP channel of whichever track is
                    // active, so later packets follow that channel.
                    if (this.NeedNewTalkbackTrack(compression))
                        trackTalkback = new Quasaren.Net.RtspServer.TrackPlaying(Quasaren.Net.RtspServer.RtpMediaTrack.CreateMediaTrack(compression), track.mediaStream.interleavedRTP);
                    trackTalkback.Track.AddFrame(audioBytes, DateTime.MinValue, true);
                    // breakMeCounter allows at most five packets per call. It starts at 5, drops
                    // to 0 after the fifth packet, and the check below then leaves the loop even
                    // if more packets are waiting.
                    do
                    {
                        packet = trackTalkback.GetNextPacket();
                        if (packet != null)
                        {
                            breakMeCounter--;
                            int ch = track.mediaStream.interleavedRTP;
                            if1 = new RtspInterleaved(ch, packet.ToBinary());
                            // The OR keeps the result true once any packet has gone out, even if a
                            // later send fails.
                            retVal |= RtspSession.Send(if1);
                        }
                        if (breakMeCounter < 1)
                        {
                            System.Diagnostics.Debug.WriteLine("Forces break!");
                            break;
                        }
                    }
                    while (packet != null);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed. The return value reflects only the sends that happened
                // before the failure.
                string s = ex.ToString();
                s = s ?? "";
            }

            return retVal;
        }
        #endregion
        #region Event

        protected virtual void OnBye(MediaStreamEventArgs e)
        {
            if (Bye != null)
                Bye(this, e);
        }

        protected virtual void OnReplyOptions(EventArgs e)
        {
            // State changes before the handlers run, so they observe OPTIONS.
            State = States.OPTIONS;
            if (this.ReplyOptions != null)
                this.ReplyOptions(this, e);
        }

        protected virtual void OnReplyDescribe(EventArgs e)
        {
            State = States.DESCRIBE;
            if (this.ReplyDescribe != null)
                this.ReplyDescribe(this, e);
            // CreateSendSetup fills the track table from the description. A derived override of
            // this method that skips the base call leaves the table empty, and InitSetup then
            // finds nothing to set up and returns false.
            CreateSendSetup();
        }

        protected virtual void OnReplySetup(EventArgs e)
        {
            State = States.SETUP;
            if (this.ReplySetup != null)
                this.ReplySetup(this, e);
        }

        protected virtual void OnReplyPlay(EventArgs e)
        {
            State = States.PLAY;
            if (this.ReplyPlay != null)
                this.ReplyPlay(this, e);
        }

        protected virtual void OnReplyTeardown(EventArgs e)
        {
            // Handlers still see the previous state, because TEARDOWN is assigned after them.
            if (this.ReplyTeardown != null)
                this.ReplyTeardown(this, e);
            State = States.TEARDOWN;
        }

        protected virtual void OnResponseReceived(RtspResponse response)
        {
            // The event is raised outside the lock. The response is then published under lockSend,
            // and PulseAll wakes every SendAndGetResponse waiting on that monitor. Each response
            // overwrites lastResponse, whichever request it answers.
            if (ResponseReceived != null)
                ResponseReceived(response);
            lock (RtspSession.lockSend)
            {
                lastResponse = response;
                Monitor.PulseAll(RtspSession.lockSend);
            }
        }

        protected virtual void OnRequestSending(RtspRequest request)
        {
            if (RequestSending != null)
                RequestSending(request);
        }
        #endregion
        #region Static functions

        /// <summary>
        /// Finds a free port within the given range
        /// </summary>
        /// <returns></returns>
        public static int GetFreePort(SocketType st, ProtocolType pt, int rangeBegin, int rangeEnd)
        {
            // Tries each port from rangeBegin up to rangeEnd minus one by binding an IPv4 socket
            // on all interfaces. It returns the first port that binds, or 0 when none does. The
            // socket is closed in both cases, so the port is not held afterwards.
            int retVal = 0;

            for (int pp = rangeBegin; pp < rangeEnd; pp++)
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, pp);
                Socket s = new Socket(AddressFamily.InterNetwork, st, pt);
                try
                {
                    s.Bind(ep);
                    retVal = pp;
                    s.Close();
                    break;
                }
                catch (SocketException)
                {
                    s.Close();
                }

            }
            return retVal;
        }

        public PortPair GetFreePortPair(SocketType st, ProtocolType pt)
        {
            // The lock on the static reserved set serialises searches across instances, so two
            // clients cannot both pick the same pair and add it to the set.
            PortPair p = new PortPair();
            lock (RtspTrack.RESEVERD_UDP_PORTS)
            {
                bool found = false;
                int rtp = 0;
                // rtp holds an even port that just bound, or 0. The next odd port must bind too
                // and equal rtp + 1. Example: 49152 binds, so rtp = 49152, then 49153 binds and
                // the pair is 49152/49153. If 49153 failed, rtp would reset and the search would
                // resume at 49154.
                for (int pp = portRangeBegin; pp < portRangeEnd; pp++)
                {
                    // A reserved port breaks any half-found pair, because the RTCP port must
                    // directly follow its RTP port.
                    if (RtspTrack.RESEVERD_UDP_PORTS.Contains(pp))
                    {
                        rtp = 0;
                        continue;
                    }

                    if (rtp != 0 && (pp % 2) == 0) // Needs to be odd
                        continue;
                    if (rtp == 0 && (pp % 2) != 0) // RTP port must be even
                        continue;
                    IPEndPoint ep = new IPEndPoint(IPAddress.Any, pp);
                    Socket s = new Socket(AddressFamily.InterNetwork, st, pt);
                    try
                    {
                        s.Bind(ep);

                        // A successful bind on an odd port right after rtp completes the pair. On
                        // an even port the bind only records a new candidate.
                        if ((rtp + 1) == pp) // RTP packet must be even
                        {
                            p.rtp = rtp;
                            p.rtcp = pp;
                            found = true;
                            s.Close();
                            break;
                        }
                        rtp = pp;

                    }
                    catch (SocketException)
                    {
                        // A port that cannot be bound discards the candidate, and the search
                        // starts over at the next even port.
                        rtp = 0;
                    }
                    s.Close();
                    if (found)
                        break;
                }

                // RtcpPort should never be zero because that is checked when the ports are odd-even
                if (p.rtcp > 0)
                {
                    // Only a completed pair is reserved and moves the search start. When nothing
                    // is found, the returned pair keeps the values new PortPair() gave it and
                    // nothing is reserved.
                    portRangeBegin = p.rtcp + 1;
                    RtspTrack.RESEVERD_UDP_PORTS.Add(p.rtp);
                    RtspTrack.RESEVERD_UDP_PORTS.Add(p.rtcp);
                }
            }

            // These are the UDP ports open by the instances. The streams are going to these ports
            return p;
        }

        /// <summary>
        /// A static cache shared by all instances. It is refilled when empty or when
        /// Time.IsTimeout(15, timeRefreshNIC) reports true.
        /// </summary>
        static NetworkInterface[] nics = null;
        private static NetworkInterface[] NetworkInterfaces
        {
            get
            {
                // The refresh time is recorded with the new list, so the next refresh is measured
                // from this enumeration.
                if (nics == null || Quasaren.Common.Static.Time.IsTimeout(15, timeRefreshNIC))
                {
                    nics = NetworkInterface.GetAllNetworkInterfaces();
                    timeRefreshNIC = DateTime.Now;
                }
                return nics;
            }
        }
        private static DateTime timeRefreshNIC = DateTime.Now;

        private IPAddress GetLocalIP(IPAddress remoteIP)
        {
            // The interfaces are enumerated again once the refresh timeout has elapsed
            NetworkInterface[] interfaces = NetworkInterfaces;
            // The remote address bytes are compared against each local IPv4 address that has a
            // mask.
            byte[] remote = remoteIP.GetAddressBytes();
            foreach (NetworkInterface ni in interfaces)
            {
                foreach (UnicastIPAddressInformation info in ni.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.AddressFamily == AddressFamily.InterNetwork && info.IPv4Mask != null)
                    {
                        // Before returning this ipaddress, make sure is in the network we need it.
                        // calculate the subnet.
                        byte[] mask = info.IPv4Mask.GetAddressBytes();
                        byte[] local = info.Address.GetAddressBytes();
                        bool subnetfound = true;
                        for (int n = 0; n < mask.Length; n++)
                        {
                            if ((mask[n] & local[n]) != (mask[n] & remote[n]))
                            {
                                subnetfound = false;
                                break;
                            }
                        }
                        if (subnetfound)
                        {
                            return info.Address;
                        }
                    }
                }
            }
            // No interface shares the subnet. InitSession then uses IPAddress.Any.
            return null;
        }
        #endregion
        #region ControlSetup
        /// <summary>
        /// Only some of these states are assigned in this class: NONE, INIT, OPTIONS, DESCRIBE,
        /// SETUP, PLAY, TEARDOWN, WAIT_TEARDOWN_REPLY, AUTHENTICATION_FAILED and FORBIDDEN. ERROR
        /// is only tested, in CreateSendSetup.
        /// </summary>
        public enum States
        {
            NONE,
            ERROR,
            INIT, OPTIONS, WAIT_OPTIONS_REPLY, DESCRIBE, WAIT_DESCRIBE_REPLY,
            SETUP, WAIT_SETUP_REPLY, PLAY, WAIT_PLAY_REPLY, WAIT_TERMINATION,
            TEARDOWN, WAIT_TEARDOWN_REPLY, ENDSESSION,
            KEEPALIVE, WAIT_KEEPALIVE_REPLY,
            AUTHENTICATION_FAILED,
            FORBIDDEN,
            /// <summary>
            /// These aliases share the underlying values, so PLAYING equals PLAY, READY equals
            /// SETUP and UNAUTHORIZED equals AUTHENTICATION_FAILED in every comparison.
            /// </summary>
            PLAYING = PLAY,
            READY = SETUP,
            UNAUTHORIZED = AUTHENTICATION_FAILED
        }
        private bool isState(States purportedState)
        {
            return state == purportedState;
        }

        protected virtual void CreateSendSetup()
        {
            // Sends nothing. It clears the track table and re-adds each track description the
            // session parsed, with a null value that ParseMediaDescribe fills in later.
            uint numTracks = rtspSession.GetTrackCount();
            this.tracks.Clear();
            for (uint idx = 0; idx < numTracks; idx++)
            {
                TrackInfo ti = rtspSession.GetTrackInfo(idx);
                tracks[ti] = null;
                // If State is ERROR the rebuild stops early, keeping the tracks added so far.
                if (state == States.ERROR)
                    return;
            }
        }

        private CmdSetup ProcessSetupTrack(TrackInfo ti)
        {
            // Unsupported tracks get no SETUP command. IsSupported is set only by
            // ParseMediaDescribe when it recognises the codec or accepts an event or metadata
            // stream.
            if (!ti.IsSupported)
                return null;
            CmdSetup setup = CreateSetupTrack(ti);
            return setup;
        }

        protected virtual CmdSetup CreateSetupTrack(TrackInfo ti)
        {
            CmdSetup setup = null;
            RtspTrack track;

            // A SETUP is built only for a described track with an assigned track object. It asks
            // for that track's RTP port as the client port.
            if (tracks.TryGetValue(ti, out track))
            {
                if (track != null)
                {
                    setup = rtspSession.CreateSetup(ti, (uint)track.MediaPorts.rtp);
                    // The SETUP's CSeq is stored on the track so that PrepareStream can match the
                    // reply to it later.
                    track.cSeqSetupReq = setup.GetCSeq().SequenceNumber;
                }
            }
            return setup;
        }

        protected virtual CmdPause CreatePauseCmd(TrackInfo ti)
        {
            return rtspSession.CreatePause(ti);
        }

        protected TrackInfo GetTrackInfo(string media)
        {
            // Scans the session's track descriptions in order and returns the first whose SDP
            // media name equals the argument exactly, case included. Returns null when none
            // matches.
            uint count = rtspSession.GetTrackCount();

            for (uint idx = 0; idx < count; idx++)
            {
                TrackInfo ret = rtspSession.GetTrackInfo(idx);
                // The media names searched for are "video", "audio" and "eventRtp", the same names
                // ParseMediaDescribe switches on.
                if (ret.MediaAttribute.Media == media)
                    return ret;
            }
            return null;
        }

        protected TrackInfo GetVideoTrackInfo()
        {
            return GetTrackInfo("video");
        }

        protected TrackInfo GetAudioTrackInfo()
        {
            return GetTrackInfo("audio");
        }

        protected TrackInfo GetEventTrackInfo()
        {
            return GetTrackInfo("eventRtp");
        }

        #endregion
        #region RtspSend

        /// <summary>
        /// Sends an Rtsp request and waits for it's response.
        /// Returns null if the request could not be sent, the wait timed out
        /// or the authentication attempts were exhausted
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public RtspResponse SendAndGetResponse(RtspRequest request, int timeout)
        {
            // MaximumAuthenticationAttempts bounds the resends. Each Unauthorized reply to the
            // current request uses one attempt, and the request is re-sent while attempts remain.
            int maxAttempt = RtspSession.MaximumAuthenticationAttempts;
            do
            {
                // The lock is held across send and wait. Monitor.Wait releases it while waiting,
                // which lets OnResponseReceived take the lock, store the reply and pulse.
                lock (RtspSession.lockSend)
                {
                    // Send the request
                    DateTime time = DateTime.Now;
                    // The deadline is taken per send. A send the session reports as failed ends
                    // the call with null.
                    bool isSent = RtspSession.Send(request);
                    if (!isSent)
                        return null;
                    // Wait for response
                    while (true)
                    {
                        // The overall deadline is checked on each loop turn, because a pulse for
                        // an unrelated response wakes the wait early.
                        if (time.AddMilliseconds(timeout) < DateTime.Now)
                            return null;

                        // Wait returns false when no pulse arrives within timeout. The call then
                        // gives up with null.
                        if (Monitor.Wait(RtspSession.lockSend, timeout))
                        {
                            // A reply belongs to this call only if its RelatedRequest is the same
                            // object as the request sent, compared by reference. A reply for
                            // another request is cleared and the wait resumes.
                            if (lastResponse != null)
                            {
                                // Make sure the response is associated with the request
                                if (lastResponse.RelatedRequest == request)
                                {
                                    if (lastResponse.ResponseLine.ResponseCode == StatusCode.Unauthorized)
                                    {
                                        // Example with two attempts: the first Unauthorized leaves
                                        // 1, so the request is updated and re-sent. The second
                                        // leaves 0 and raises AuthorizationFailed, after which the
                                        // loop keeps waiting until a wait times out and null is
                                        // returned.
                                        maxAttempt--;
                                        if (maxAttempt <= 0)
                                            OnAuthorizationFailed(new EventArgs());
                                        else
                                        {
                                            // UpdateRequest may replace the request object by ref.
                                            // The re-sent request is the one later replies must
                                            // reference.
                                            RtspSession.UpdateRequest(ref request);
                                            break;
                                        }
                                    }
                                    else
                                        return lastResponse;
                                }
                                else
                                    lastResponse = null;
                            }
                        }
                        else
                            return null;
                    }
                }
            } while (maxAttempt > 0);

            // Reached only when the attempts are used up without a returned reply.
            return null;
        }
        #endregion
        #region Event trigger functions

        /// <summary>
        /// When a stream sends a BYE message, then the instance sends a TEARDOWN and closes the connection.
        /// Althought it may be the first time that TEARDOWN is sent with the instance, this behaviour may
        /// be replaced.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void OnServerSendBYE(object sender, EventArgs e)
        {
            // Only a sender that is an RtpStream triggers the reaction. The Bye event carries that
            // stream's owner, and Close(true) then tears the whole session down.
            RtpStream stream = sender as RtpStream;
            if (stream != null)
            {
                OnBye(new MediaStreamEventArgs(stream.owner));
                this.Close(true);
                // We call ready because it is not a session aborted. just the stream.
                this.State = States.NONE;
            }
        }
        #endregion
        #region Control Check
        protected bool CheckResponseAgainstRequest(RtspResponse response, MethodTypes expectedRequestMethod)
        {
            // OK and Unauthorized both pass the status check. Any other code fails before the
            // request is examined.
            StatusCode code = response.ResponseLine.ResponseCode;
            if (code != StatusCode.OK && code != StatusCode.Unauthorized)
                return false;
            // The reply must be linked to a request of the expected method. A reply with no
            // related request fails.
            RtspRequest request = response.RelatedRequest;
            if (request == null || request.MethodType != expectedRequestMethod)
                return false;
            return true;
        }
        #endregion
        #region Rtsp functions
        protected virtual void RtspRequestSendCallback(RtspRequest request)
        {
            OnRequestSending(request);
        }

        /// <summary>
        /// Requests initiated by the server are ignored here. Derived classes can override this to
        /// handle them.
        /// </summary>
        protected virtual void RtspRequestReceivedCallback(RtspRequest request)
        {

        }

        /// <summary>
        /// Handles the responses of the server
        /// </summary>
        /// <param name="response"></param>
        protected virtual void RtspResponseReceivedCallback(RtspResponse response)
        {
            OnResponseReceived(response);
        }
        #endregion
        #region SETUP
        protected virtual bool PrepareStream(int cseq, HFTransport trans)
        {
            // The CSeq from the SETUP reply is compared with each track's recorded SETUP CSeq, in
            // the order video, audio, back audio, event, metadata. The first match prepares its
            // stream; no match returns false.
            if (cseq == videoTrack.cSeqSetupReq)
                return videoTrack.PrepareStream(trans);
            else if (cseq == audioTrack.cSeqSetupReq)
                return audioTrack.PrepareStream(trans);
            else if (cseq == backAudioTrack.cSeqSetupReq)
                return backAudioTrack.PrepareStream(trans);
            else if (cseq == eventTrack.cSeqSetupReq)
                return eventTrack.PrepareStream(trans);
            else if (cseq == metadataTrack.cSeqSetupReq)
                return metadataTrack.PrepareStream(trans);
            else
                return false;
        }

        /// <summary>
        /// Processes stream sent embeded with the protocol messages
        /// </summary>
        /// <param name="interleaved"></param>
        protected void RtspInterleavedFrameReceivedCallback(RtspInterleaved interleaved)
        {
            // Null and empty frames are dropped before routing.
            if (interleaved == null)
                return;

            if (interleaved.Length == 0)
                return;
            RtspInterleavedFrameReceived(interleaved);
        }

        protected virtual bool RtspInterleavedFrameReceived(RtspInterleaved interleaved)
        {
            // RTP channels of all initialised tracks are checked first, then their RTCP channels.
            // A frame matching a track with no participant is still reported as handled and is
            // dropped.
            if (videoTrack.IsInitialized && interleaved.Channel == videoTrack.mediaStream.interleavedRTP)
            {
                if (videoTrack.mediaStream.Participiant != null)
                    videoTrack.mediaStream.Participiant.AddRtpData(interleaved.Data);
                return true;
            }
            if (audioTrack.IsInitialized && interleaved.Channel == audioTrack.mediaStream.interleavedRTP)
            {
                if (audioTrack.mediaStream.Participiant != null)
                    audioTrack.mediaStream.Participiant.AddRtpData(interleaved.Data);
                return true;
            }
            if (backAudioTrack.IsInitialized && interleaved.Channel == backAudioTrack.mediaStream.interleavedRTP)
            {
                if (backAudioTrack.mediaStream.Participiant != null)
                    backAudioTrack.mediaStream.Participiant.AddRtpData(interleaved.Data);
                return true;
            }
            if (eventTrack.IsInitialized && interleaved.Channel == eventTrack.mediaStream.interleavedRTP)
            {
                if (eventTrack.mediaStream.Participiant != null)
                    eventTrack.mediaStream.Participiant.AddRtpData(interleaved.Data);
                return true;
            }
            if (metadataTrack.IsInitialized && interleaved.Channel == metadataTrack.mediaStream.interleavedRTP)
            {
                if (metadataTrack.mediaStream.Participiant != null)
                    metadataTrack.mediaStream.Participiant.AddRtpData(interleaved.Data);
                return true;
            }
            //______________________________________________________________________________________
            if (videoTrack.IsInitialized && interleaved.Channel == videoTrack.mediaStream.InterleavedRTCP)
            {
                // RTCP data goes to the participant's RTCP input, kept apart from the RTP data
                // above.
                if (videoTrack.mediaStream.Participiant != null)
                    videoTrack.mediaStream.Participiant.AddRtcpData(interleaved.Data);
                return true;
            }
            if (audioTrack.IsInitialized && interleaved.Channel == audioTrack.mediaStream.InterleavedRTCP)
            {
                if (audioTrack.mediaStream.Participiant != null)
                    audioTrack.mediaStream.Participiant.AddRtcpData(interleaved.Data);
                return true;
            }
            if (backAudioTrack.IsInitialized && interleaved.Channel == backAudioTrack.mediaStream.InterleavedRTCP)
            {
                if (backAudioTrack.mediaStream.Participiant != null)
                    backAudioTrack.mediaStream.Participiant.AddRtcpData(interleaved.Data);
                return true;
            }
            if (eventTrack.IsInitialized && interleaved.Channel == eventTrack.mediaStream.InterleavedRTCP)
            {
                if (eventTrack.mediaStream.Participiant != null)
                    eventTrack.mediaStream.Participiant.AddRtcpData(interleaved.Data);
                return true;
            }
            if (metadataTrack.IsInitialized && interleaved.Channel == metadataTrack.mediaStream.InterleavedRTCP)
            {
                if (metadataTrack.mediaStream.Participiant != null)
                    metadataTrack.mediaStream.Participiant.AddRtcpData(interleaved.Data);
                return true;
            }

            // A channel not claimed by any track returns false.
            // RtspInterleavedFrameReceivedCallback ignores this result.
            return false;
        }
        #endregion
        #region Track Parse
        protected virtual void ParseMediaDescribe(TrackInfo ti)
        {
            Codec codec = Codec.Unknown;

            // Each description is mapped by its SDP media name. Names other than video, audio,
            // eventRtp and application leave a null value and are never set up.
            if (ti.MediaAttribute.Media == "video")
            {
                tracks[ti] = VideoTrack;
                SdpMedia sdpMedia = ti.MediaAttribute;
                VideoTrack.VideoInfo.Height = 0;
                VideoTrack.VideoInfo.Width = 0;
                VideoTrack.CustomHeader = null;
                // Width, height and the stored parameter sets are cleared first, so values from an
                // earlier session cannot survive a description that lacks them.
                codec = ParseVideoTrack(sdpMedia, VideoTrack.VideoInfo);
                videoTrack.Codec = codec;
                if (codec != Codec.Unknown)
                    ti.IsSupported = true;
            }
            else if (ti.MediaAttribute.Media == "audio")
            {
                codec = Codec.Unknown;
                SdpMedia sdpMedia = ti.MediaAttribute;
                RtspTrackAudio track = AudioTrack;
                AudioInfo info = new AudioInfo();
                // Audio is parsed into fresh info. IsAudioDisabled then discards the codec, and an
                // Unknown codec leaves the track unsupported.
                codec = ParseAudioTrack(sdpMedia, info);
                if (IsAudioDisabled)
                    codec = Codec.Unknown;
                // A sendonly audio stream goes to the back-channel track, and so does any audio
                // stream after one already parsed in this description. Example: a first audio
                // media with a PCMA/8000 rtpmap leaves AudioTrack with Bits 8, so the next audio
                // media is placed on BackAudioTrack.
                if (info.Talkback || (AudioTrack.AudioInfo.Bits > 0))
                    track = BackAudioTrack;
                tracks[ti] = track;
                track.AudioInfo = info;
                track.Codec = codec;
                if (codec != Codec.Unknown)
                    ti.IsSupported = true;
            }
            else if (ti.MediaAttribute.Media == "eventRtp")
            {
                // Event and application tracks always get a table entry. They are marked
                // supported, and so set up, only while EnableMetadataStreams is true.
                tracks[ti] = EventTrack;
                if (EnableMetadataStreams)
                {
                    Event(ti);
                    EventTrack.Codec = Codec.Event;
                }
            }
            else if (ti.MediaAttribute.Media == "application")
            {
                // Application media are treated as the metadata stream.
                tracks[ti] = MetadataTrack;
                if (EnableMetadataStreams)
                {
                    ti.IsSupported = true;
                    MetadataTrack.Codec = Codec.Metadata;
                }
            }
        }

        private Codec ParseVideoTrack(SdpMedia videoMedia, VideoInfo vi)
        {
            Codec codec = Codec.Unknown;
            // The formats are walked in listed order. The first format that has an rtpmap with at
            // least one entry decides the codec and ends the loop. Formats without an rtpmap are
            // tried as static payload types and the loop continues. Codec names are matched as
            // case-sensitive substrings.
            if (videoMedia != null && videoMedia.MediaFormats != null)
            {
                string keyvalue;
                int clock;
                foreach (string s in videoMedia.MediaFormats)
                {
                    // FindRtpMap looks up the rtpmap attribute for this payload format.
                    SdpAttribute at = videoMedia.FindRtpMap(s);
                    if (at != null)
                    {
                        if (at.KeyValueList.Count > 0)
                        {
                            AttributeKeyValue entry = at.KeyValueList[0];
                            string key = entry.Key;
                            if (key.IndexOf("H263") != -1) // Not sure why this is not sending 263-1998/1999/200 or whatnot
                            {
                                SdpAttribute attribFrmSz = videoMedia.FindAttribute("framesize");
                                if (attribFrmSz != null)
                                {
                                    if (attribFrmSz.KeyValueList.Count > 0)
                                    {
                                        string value = attribFrmSz.KeyValueList[0].Key;
                                        int x = value.IndexOf('-');
                                        if (x != -1)
                                        {
                                        }
                                    }
                                }
                            }
                            else if (key.IndexOf("H263-1998/") != -1 || key.IndexOf("H263-2000/") != -1)
                            {
                                codec = Codec.H263;
                            }
                            else if (key.IndexOf("MP4V-ES/") != -1)
                            {
                                codec = Codec.MP4V;
                                // For MP4V, the config value in fmtp is a hex string holding the
                                // video object layer. Its width and height become the track size,
                                // or 0 when the layer cannot be read.
                                SdpAttribute fmtp = videoMedia.FindAttribute("fmtp");
                                if (fmtp != null)
                                {
                                    AttributeKeyValue config = fmtp.FindKeyValue("config");
                                    if (config != null)
                                    {
                                        keyvalue = config.Value;
                                        byte[] b = HexString.HexStringToBytes(keyvalue);
                                        MPEG4Headers.VOL volInfo = MPEG4Headers.GetVideoObjectLayer(b, 0);
                                        if (volInfo != null)
                                        {
                                            VideoTrack.VideoInfo.Height = (int)volInfo.video_object_layer_height;
                                            VideoTrack.VideoInfo.Width = (int)volInfo.video_object_layer_width;

                                        }
                                        else
                                        {
                                            VideoTrack.VideoInfo.Height = 0;
                                            VideoTrack.VideoInfo.Width = 0;
                                        }
                                    }
                                }
                            }
                            else if (key.IndexOf("H264/") != -1)
                            {
                                // For H264, the size and the parameter sets come from the fmtp
                                // sprop-parameter-sets value. Width and height start at 0 and are
                                // filled only from a parsed SPS.
                                codec = Codec.H264;
                                // Get the sprop-parameters for the sps and pps to issue in the stream down.
                                VideoTrack.VideoInfo.Width = 0;
                                VideoTrack.VideoInfo.Height = 0;
                                SdpAttribute fmtp = videoMedia.FindAttribute("fmtp");
                                if (fmtp != null)
                                {
                                    AttributeKeyValue sprop = fmtp.FindKeyValue("sprop-parameter-sets");
                                    if (sprop != null)
                                    {
                                        keyvalue = sprop.Value;
                                        List<byte> nalWithIndicator = new List<byte>();
                                        // The value is a comma-separated list of base64 NAL units.
                                        // Entries that cannot be decoded are skipped.
                                        string[] b64NalArray = keyvalue.Split(',');
                                        foreach (string b64Nal in b64NalArray)
                                        {
                                            // An empty entry ends parsing, so entries after it are
                                            // ignored.
                                            if (string.IsNullOrEmpty(b64Nal))
                                                break;

                                            byte[] nal = DecodeBase64(b64Nal);
                                            if (nal == null)
                                                continue;
                                            byte[] nalNoIndicator = null;
                                            Int32 offset = 0;
                                            // If the decoded bytes contain NAL_INDICATOR, offset
                                            // is moved past its three bytes to the NAL header.
                                            // Otherwise the offset from FindBytes is used as is,
                                            // and the bounds check below skips entries where it
                                            // falls outside the data.
                                            bool noIndicator = !BitStream.FindBytes(nal, 0, nal.Length, AvcParser.NAL_INDICATOR, out offset);
                                            if (!noIndicator)
                                                offset += 3;
                                            if (offset < 0 || offset >= nal.Length)
                                                continue;
                                            byte type = 0;

                                            // The NAL type is the low five bits of the header
                                            // byte. For example, 0x67 & 0x1F = 7 is an SPS, from
                                            // which the size is read, and 0x68 & 0x1F = 8 is a
                                            // PPS.
                                            type = (byte)(nal[offset] & (byte)0x1F);
                                            if (type == 7)
                                            {
                                                // Create NAL without indicator
                                                AvcParser.H264_SPS sps = AvcParser.H264_SPS.FromBinary(nal, offset + 1);
                                                if (sps != null)
                                                {
                                                    VideoTrack.VideoInfo.Width = sps.Width;
                                                    VideoTrack.VideoInfo.Height = sps.Height;
                                                }
                                                nalNoIndicator = new byte[nal.Length - offset];
                                                Array.Copy(nal, offset, nalNoIndicator, 0, nalNoIndicator.Length);
                                            }
                                            else if (type == (byte)8)
                                            {
                                                // Create NAL without indicator
                                                nalNoIndicator = new byte[nal.Length - offset];
                                                Array.Copy(nal, offset, nalNoIndicator, 0, nalNoIndicator.Length);
                                            }
                                            // Only NAL units that arrived without a start code are
                                            // appended, each prefixed with NAL_INDICATOR, to build
                                            // the header stored on the video track.
                                            if (noIndicator && nalNoIndicator != null)
                                            {
                                                nalWithIndicator.AddRange(AvcParser.NAL_INDICATOR);
                                                nalWithIndicator.AddRange(nalNoIndicator);
                                            }
                                        }
                                        // CustomHeader keeps the null set earlier when nothing was
                                        // collected.
                                        if (nalWithIndicator.Count > 0)
                                            VideoTrack.CustomHeader = nalWithIndicator.ToArray();
                                    }
                                }
                            }
                            else if (key.IndexOf("H265/") != -1)
                            {
                                // For H265, parameter sets come from sprop-parameter-sets, or
                                // failing that from separate sprop-vps, sprop-sps and sprop-pps
                                // values. Without any fmtp, the size may come from cliprect
                                // instead.
                                List<byte> nalWithIndicator = new List<byte>();
                                codec = Codec.H265;
                                VideoTrack.VideoInfo.Width = 0;
                                VideoTrack.VideoInfo.Height = 0;
                                SdpAttribute fmtp = videoMedia.FindAttribute("fmtp");
                                if (fmtp != null)
                                {
                                    AttributeKeyValue sprop = fmtp.FindKeyValue("sprop-parameter-sets");
                                    byte[] sps = null;
                                    byte[] pps = null;
                                    byte[] vps = null;
                                    if (sprop != null)
                                    {
                                        keyvalue = sprop.Value;
                                        string[] b64NalArray = keyvalue.Split(',');
                                        foreach (string b64Nal in b64NalArray)
                                        {
                                            if (string.IsNullOrEmpty(b64Nal))
                                                break;
                                            byte[] nal = DecodeBase64(b64Nal);
                                            if (nal == null)
                                                continue;
                                            Int32 offset = 0;
                                            bool noIndicator = !BitStream.FindBytes(nal, 0, nal.Length, AvcParser.NAL_INDICATOR, out offset);
                                            if (!noIndicator)
                                                offset += 3;
                                            if (offset < 0 || offset >= nal.Length)
                                                continue;
                                            byte type = 0;
                                            // The HEVC NAL type is bits 1 to 6 of the first header
                                            // byte. For example, 0x40 gives 32 (VPS), 0x42 gives
                                            // 33 (SPS) and 0x44 gives 34 (PPS). A later set of the
                                            // same type replaces an earlier one.
                                            type = (byte)((nal[offset] & (byte)0x7e) >> 1);
                                            if (type == 32) // VPS
                                            {
                                                vps = new byte[nal.Length - offset];
                                                Array.Copy(nal, offset, vps, 0, vps.Length);
                                            }
                                            else if (type == 33) // SPS
                                            {
                                                sps = new byte[nal.Length - offset];
                                                Array.Copy(nal, offset, sps, 0, sps.Length);
                                            }
                                            else if (type == 34) // PPS
                                            {
                                                pps = new byte[nal.Length - offset];
                                                Array.Copy(nal, offset, pps, 0, pps.Length);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // The separate sprop values are plain base64, and a value
                                        // that fails to decode stays null.
                                        sprop = fmtp.FindKeyValue("sprop-sps");
                                        if (sprop != null)
                                            sps = DecodeBase64(sprop.Value);
                                        sprop = fmtp.FindKeyValue("sprop-pps");
                                        if (sprop != null)
                                            pps = DecodeBase64(sprop.Value);
                                        sprop = fmtp.FindKeyValue("sprop-vps");
                                        if (sprop != null)
                                            vps = DecodeBase64(sprop.Value);
                                    }
                                    // The sets are assembled as VPS, then PPS, then SPS. A start
                                    // code is added in front of each set that does not already
                                    // contain one.
                                    if (vps != null)
                                    {
                                        // CHECK IF ALREADY HAS INDICATOR
                                        if (BitStream.IndexOfBytes(vps, 0, vps.Length, AvcParser.NAL_INDICATOR) < 0)
                                            nalWithIndicator.AddRange(AvcParser.NAL_INDICATOR);
                                        nalWithIndicator.AddRange(vps);
                                    }

                                    if (pps != null)
                                    {
                                        // CHECK IF ALREADY HAS INDICATOR
                                        if (BitStream.IndexOfBytes(pps, 0, pps.Length, AvcParser.NAL_INDICATOR) < 0)
                                            nalWithIndicator.AddRange(AvcParser.NAL_INDICATOR);
                                        nalWithIndicator.AddRange(pps);
                                    }
                                    if (sps != null)
                                    {
                                        // CHECK IF ALREADY HAS INDICATOR
                                        if (BitStream.IndexOfBytes(sps, 0, sps.Length, AvcParser.NAL_INDICATOR) < 0)
                                            nalWithIndicator.AddRange(AvcParser.NAL_INDICATOR);
                                        nalWithIndicator.AddRange(sps);
                                        // The SPS is located again inside the assembled buffer,
                                        // and its parsed width and height become the track size
                                        // when parsing succeeds.
                                        sps = HevcFrame.FindSPS(nalWithIndicator.ToArray());
                                        AvcParser.HEVC_SPS hevc = AvcParser.HEVC_SPS.FromBinary(sps, 0);
                                        if (hevc != null)
                                        {
                                            VideoTrack.VideoInfo.Width = hevc.Width;
                                            VideoTrack.VideoInfo.Height = hevc.Height;
                                        }
                                    }
                                    if (nalWithIndicator.Count > 0)
                                        VideoTrack.CustomHeader = nalWithIndicator.ToArray();
                                }
                                else
                                {
                                    // cliprect is split on commas, and its third and fourth fields
                                    // are read as width and height. For example, 0,0,720,1280
                                    // gives width 720 and height 1280. Missing or non-numeric
                                    // fields leave the size at 0.
                                    fmtp = videoMedia.FindAttribute("cliprect");

                                    if (fmtp != null)
                                    {
                                        try
                                        {
                                            string[] sp = fmtp.KeyValue.Value.Split(',');
                                            VideoTrack.VideoInfo.Width = int.Parse(sp[2].Trim());
                                            VideoTrack.VideoInfo.Height = int.Parse(sp[3].Trim());
                                        }
                                        catch
                                        {
                                            // do nothing
                                        }
                                    }
                                }
                            }
                            else if (key.IndexOf("JPEG") != -1)
                            {
                                codec = Codec.JPEG;
                            }
                            clock = 90000;
                            int p = key.IndexOf("/");
                            int parsedClock;
                            if (p != -1 && int.TryParse(key.Substring(p + 1), out parsedClock))
                                clock = parsedClock;
                            // Stops at the first format with an rtpmap, even when its codec was
                            // not recognised.
                            break;
                        }
                    }
                    else
                    {
                        int ptNotValue = -1;
                        // A format without an rtpmap is tried as a static payload type number. The
                        // round trip through byte rejects numbers that do not fit: "300" becomes
                        // 44 and is rejected. Only the JPEG payload type is recognised.
                        if(int.TryParse(s,out ptNotValue))
                        {
                            PayloadType pt = (PayloadType)(byte)ptNotValue;
                            if((byte)pt == ptNotValue)
                            {
                                switch(pt)
                                {
                                    case PayloadType.JPEG:
                                        codec = Codec.JPEG;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            // JPEG, H264 and H265 are kept even without a size. Any other codec with width or
            // height still 0 becomes Unknown, so, for example, MP4V without a config leaves the
            // video track unsupported.
            bool needDefaults = true;
            if (VideoTrack.VideoInfo.Width == 0 || VideoTrack.VideoInfo.Height == 0)
            {
                switch (codec)
                {
                    case Codec.JPEG:
                    case Codec.H264:
                    case Codec.H265:
                        needDefaults = false;
                        break;
                }
                if (needDefaults)
                {
                    // Without a frame size the other codecs are not processed
                    codec = Codec.Unknown;
                }
            }
            return codec;
        }

        private Codec ParseAudioTrack(SdpMedia audioMedia, AudioInfo ai)
        {
            Codec codec = Codec.Unknown;
            if (audioMedia != null && audioMedia.MediaFormats != null)
            {
                // sendonly anywhere in the media's text marks the stream as talkback, which sends
                // it to the back-channel track.
                if(audioMedia.ToString().Contains("sendonly"))
                    ai.Talkback = true;
                foreach (string s in audioMedia.MediaFormats)
                {
                    SdpAttribute at = audioMedia.FindRtpMap(s);
                    if (at != null)
                    {
                        if (at.KeyValueList.Count > 0)
                        {
                            AttributeKeyValue entry = at.KeyValueList[0];
                            // Upper-casing makes the codec names match regardless of case in the
                            // SDP.
                            string key = entry.Key.ToUpper();


                            // There is no break in this loop. With several formats, later entries
                            // overwrite these fields, and the last name that matches a known codec
                            // sets the codec.
                            ai.Bits = 0;

                            // The rate comes from the text after the slash, such as 8000 in
                            // PCMU/8000. It is -1 when that text is not a single number, and the
                            // default below then replaces it.
                            ai.SamplingFrequency = ParseAudioFrequency(key);

                            if (key.IndexOf("PCMA") != -1)
                                codec = Codec.G711_ALAW;
                            else if (key.IndexOf("PCMU") != -1)
                                codec = Codec.G711_ULAW;
                            else if (key.IndexOf("AMR") != -1)
                            {
                                codec = Codec.AMR;
                                ai.Bits = 8;
                                ai.SamplingFrequency = 8000;
                            }
                            else if (key.IndexOf("L16") != -1)
                            {
                                codec = Codec.L16;
                                ai.Bits = 16;
                            }
                            else if (key.IndexOf("L8") != -1)
                            {
                                codec = Codec.L16;
                                ai.Bits = 8;
                            }
                            else if (key.Contains("DVI4"))
                            {
                                codec = Codec.DVI4;
                                if (key.Contains("16000"))
                                    ai.SamplingFrequency = 16000;
                                else if (key.Contains("8000"))
                                    ai.SamplingFrequency = 8000;
                                ai.Bits = 16;
                                ai.Channels = 2;
                            }
                            else if (key.Contains("G726"))
                            {
                                codec = Codec.G726;
                                ai.SamplingFrequency = 8000;
                                // The G726 bit depth follows the bitrate suffix. For example,
                                // G726-32 gives 4 bits per sample, and an unlisted suffix keeps 5.
                                int Bits = 5;
                                if (key.Contains("G726-40"))
                                    Bits = 5;
                                else if (key.Contains("G726-32"))
                                    Bits = 4;
                                else if (key.Contains("G726-24"))
                                    Bits = 3;
                                else if (key.Contains("G726-16"))
                                    Bits = 2;
                                ai.Bits = Bits;
                                ai.Channels = 1;
                            }
                            // The defaults fill whatever the name left unset: 8000 Hz, 8 bits and
                            // one channel.
                            if (ai.SamplingFrequency < 1)
                                ai.SamplingFrequency = 8000;
                            if (ai.Bits == 0)
                                ai.Bits = 8;
                            if (ai.Channels == 0)
                                ai.Channels = 1;
                        }
                    }
                    else
                    {
                        int ptNotValue = -1;

                        // Formats without an rtpmap are read as static payload types. Only PCMU
                        // and PCMA are recognised, each with fixed parameters at 8000 Hz and one
                        // channel.
                        if(  int.TryParse(s, out ptNotValue))
                        {
                            PayloadType pt = (PayloadType)(byte)ptNotValue;
                            if((byte)pt == ptNotValue)
                            {
                                switch(pt)
                                {
                                    case PayloadType.PCMU:
                                        codec = Codec.G711_ULAW;
                                        ai.Bits = 16;
                                        ai.SamplingFrequency = 8000;
                                        ai.Channels = 1;
                                        break;
                                    case PayloadType.PCMA:
                                        codec = Codec.G711_ALAW;
                                        ai.Bits = 8;
                                        ai.SamplingFrequency = 8000;
                                        ai.Channels = 1;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return codec;
        }
        private void Event(TrackInfo ti)
        {
            // The event stream has no codec to check, so it is marked supported unconditionally
            // once EnableMetadataStreams lets this run.
            ti.IsSupported = true;
            SdpMedia sdp = ti.MediaAttribute;
        }
        private static byte[] DecodeBase64(string value)
        {
            // Returns null for null input and for text that is not valid base64. Every caller
            // treats null as a value to skip.
            if (value == null)
                return null;
            try
            {
                return System.Convert.FromBase64String(value);
            }
            catch (FormatException)
            {
                return null;
            }
        }
        private int ParseAudioFrequency(string codecString)
        {
            // The slash must not be the first or last character. The whole remainder must parse as
            // an integer: PCMU/8000 gives 8000, while L16/16000/2 gives -1.
            int p = codecString.IndexOf('/');
            int i = p;

            if (p > 0 && i < (codecString.Length - 1))
            {
                int freq = 0;
                {
                    if (int.TryParse(codecString.Substring(++i), out freq))
                        return freq;
                }
            }
            return -1;
        }
        #endregion
        #region Close
        /// <summary>
        /// Close the session by sending a teardown. It doesn't wait for reply
        /// </summary>
        public virtual void Close(bool stopConnection = true)
        {
            // TEARDOWN is sent only while connected and is never awaited. WAIT_TEARDOWN_REPLY
            // lasts only until State is set to NONE at the end of this method.
            if (rtspSession.IsConnected)
            {
                CmdTeardown teardown = rtspSession.CreateTeardown();
                State = States.WAIT_TEARDOWN_REPLY;
                rtspSession.Send(teardown);
            }

            // With stopConnection false the session keeps running, but the tracks are still closed
            // below.
            if (stopConnection)
                rtspSession.Stop();

            // Each track is closed on every call, whether or not a TEARDOWN was sent.
            videoTrack.Close();
            audioTrack.Close();
            backAudioTrack.Close();
            eventTrack.Close();
            metadataTrack.Close();

            // NONE lets InitSession run again on this instance.
            State = States.NONE;
        }
        #endregion
        #region Dispose
        public void Dispose()
        {
            // The class has no finalizer, so SuppressFinalize only affects derived classes that
            // add one.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees resources
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Disposes the five tracks and then the session. Dispose does not go through Close, so
            // no TEARDOWN is sent from here.
            if (disposing)
            {
                // called via myClass.Dispose(). 
                // OK to use any private object references
                videoTrack.Dispose();
                audioTrack.Dispose();
                backAudioTrack.Dispose();
                eventTrack.Dispose();
                metadataTrack.Dispose();
                if (rtspSession != null)
                    rtspSession.Dispose();
            }
        }
        #endregion
    }
}
