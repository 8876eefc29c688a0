/*
 * Drives the client side of an RTSP conversation on top of RtspSession. Init opens the socket
 * toward the server, the Create methods build requests, and Send records each request in a pending
 * list before handing it to the base class. When a response arrives, ProcessMessage matches it to
 * its request by CSeq and stores any 401 challenge for later Authorization headers. It also parses
 * DESCRIBE and SETUP replies into the track list, session URL, session ID and timeout.
 * DoSendReceive sends a keep-alive ahead of the base exchange whenever the timeout is about to
 * lapse. The sequence number, the stored challenge and the pending list are state that Init
 * resets, so Init must run before any request is built.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtsp;
using Quasaren.Net.NvRTP.Sdp;
using Quasaren.Net.NvRTP.Rtp;

namespace Quasaren.Net.RtspClient
{
    public class ClientSession : RtspSession
    {
        #region Data
        /// <summary>
        /// Read through AuthenticationAttempts; the constructor sets it to zero.
        /// </summary>
        protected int authenticationAttempts;
        /// <summary>
        /// Latest WWW-Authenticate challenge taken from a 401 reply; while it is null,
        /// AddAuthorization adds nothing.
        /// </summary>
        protected HFWwwAuth authenticationHeader;
        protected bool autoAuthenticate;
        /// <summary>
        /// Set only by SetCredentials; until then no Authorization header is added, even after a
        /// challenge.
        /// </summary>
        protected bool credentialsAvailable;
        protected string username;
        /// <summary>
        /// Requests sent but not yet answered, in send order; Send adds them, FindRequest removes a
        /// matched one, and CleanOldReqest drops entries older than six seconds. Every access locks
        /// on the list itself.
        /// </summary>
        protected List<RtspRequest> requestList;
        protected string userAgent;
        private bool disableKeepAlive = false;
        /// <summary>
        /// Seconds; 60 by default, replaced by a positive timeout from a SETUP reply's Session
        /// header, and used by DoSendReceive to derive the keep-alive interval.
        /// </summary>
        private int timeout = 60;
        /// <summary>
        /// Held by SendKeepAlive so that building the keep-alive, sending it and stamping its time
        /// happen as one step.
        /// </summary>
        internal object lockSend = new object();
        public bool IsOnvif2WayAudio = false;
        /// <summary>
        /// Time of the last keep-alive; it starts at construction, so the first keep-alive goes out
        /// about one interval after the object is created.
        /// </summary>
        private DateTime timeKeepAlive = DateTime.Now;
        #endregion

        /// <summary>
        /// Sets the default agent name and credentials, turns on the automatic-authentication flag
        /// and allows two authentication attempts; Init still has to run before any request is
        /// built.
        /// </summary>
        public ClientSession()
            : base()
        {
            UserAgentName = "Calsavex RTSP Client 1.0";
            username = "root";
            password = "pass";
            credentialsAvailable = false;
            autoAuthenticate = true;
            authenticationAttempts = 0;
            MaximumAuthenticationAttempts = 2;

            //Initialize lists and dicts
            requestList = new List<RtspRequest>();
        }

        #region PublicProperties

        public int AuthenticationAttempts
        {
            get { return authenticationAttempts; }
        }

        public bool AutomaticAuthentication
        {
            get { return autoAuthenticate; }
            set { autoAuthenticate = value; }
        }

        public bool DisableKeepAlive
        {
            get { return disableKeepAlive; }
            set { disableKeepAlive = value; }
        }

        /// <summary>
        /// It will use OPTIONS request as a keep-alive command. 
        /// Otherwise it use GET_PARAMETER
        /// </summary>
        public bool OptionsAsKeepAlive
        {
            get;
            set;
        }

        /// <summary>
        /// Stored in the base-class field maxAuthenticationAttempts.
        /// </summary>
        public int MaximumAuthenticationAttempts
        {
            get { return maxAuthenticationAttempts; }
            set { maxAuthenticationAttempts = value; }
        }

        /// <summary>
        /// Call this method before calling Connect
        /// when you do not want to use the default user/password
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        public void SetCredentials(string Username, string Password)
        {
            // Only this call turns on credentialsAvailable, which AddAuthorization needs before it
            // can answer a challenge.
            credentialsAvailable = true;
            username = Username;
            password = Password;
        }

        /// <summary>
        /// Seconds; a value of zero or less turns the keep-alive off in DoSendReceive.
        /// </summary>
        public int Timeout
        {
            get { return timeout; }
            set 
            {                
                
                timeout = value; 
            }
        }

        public string UserAgentName
        {
            get { return userAgent; }
            set { userAgent = value; }
        }

        /// <summary>
        /// False whenever Init has not created a TCP socket.
        /// </summary>
        public bool IsConnected
        {
            get 
            {
                if (tcpSocket != null)
                    return tcpSocket.IsConnected;
                return false;
            }
        }
        #endregion

        #region InitializeNonVariables

        /// <summary>
        /// Resets the per-connection state (logs, tracks, interleaved channel count, session ID,
        /// sequence number, pending requests and stored challenge), parses the URL and opens the
        /// socket. Returns false when the TCP connect fails or any step inside the try throws, for
        /// example on an unparsable localAddress.
        /// </summary>
        public virtual bool Init(string localAddress, int localPort, string remoteURL)
        {
            
            
            logs.Clear();
            trackList.Clear();

            interleavedChannels = 0;

            this.localAddress = localAddress;
            this.localPort = localPort;

            remoteAddress = remoteURL;
            this.remoteURL = new URL(remoteURL);
            // The scheme set here decides the socket kind a few lines below, where rtsp selects
            // TCP.
            this.remoteURL.UriScheme = "rtsp";

            sessionID = "";
            // CSeq numbering restarts at 1 for each connection; GetNewSequence hands the numbers
            // out.
            seqNum = 1;

            // A URL that names no port gets the RTSP default port 554.
            if(this.remoteURL.Port == -1 || this.remoteURL.Port == 0)
                this.remoteURL.Port = 554;
            isTcpConnection = (this.remoteURL.UriScheme == "rtsp");

            // The session URL starts as the request URL; a DESCRIBE reply may replace it with
            // Content-Base or an absolute SDP control URL.
            sessionURL = this.remoteURL;

            requestList.Clear();
            authenticationHeader = null;

            // When the URL holds no IP address, remoteEndpoint keeps whatever value it had before.
            if (sessionURL.AddressIP != null)
                remoteEndpoint = new IPEndPoint(sessionURL.AddressIP, sessionURL.Port);
            try
            {
                // IPAddress.Parse throws on a malformed localAddress; the catch turns that into a
                // false return.
                localEndpoint = new IPEndPoint(IPAddress.Parse(localAddress), localPort);
                if (isTcpConnection)
                {
                    tcpSocket = new TCPSocket(localEndpoint);

                    var isConnected = tcpSocket.Connect(remoteEndpoint);
                    if (isConnected == false)
                    {
                        return false;
                    }
                }
                else
                {
                    udpSocket = new UDPSocket(localEndpoint);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region RTSPCreateMessageMethods
        public CmdDescribe CreateDescribe()
        {
            CmdDescribe msg = new CmdDescribe(remoteURL);
            
            AddBaseHeaders(msg);
            HFAccept acceptHeader = new HFAccept();
            msg.AddBaseHeader(acceptHeader);

            // Add the “Require:” header for ONVIF-conformant devices:
            if (IsOnvif2WayAudio)
            {
                HFRequire requireHeader = new HFRequire("www.onvif.org/ver20/backchannel");
                msg.AddBaseHeader(requireHeader);
            }

            AddAuthorization(msg);
            
            return msg;
        }

        public CmdOptions CreateOptions()
        {
            CmdOptions msg = new CmdOptions(remoteURL);
            AddBaseHeaders(msg);
            AddAuthorization(msg);
            return msg;
        }

        /// <summary>
        /// Builds a PLAY on the session URL with an npt Range, where a timeTo of 0 means
        /// open-ended. For example, (0, 0) gives "0-" and (10.5, 20) gives "10.5-20". The invariant
        /// culture keeps the decimal separator a period whatever the machine's locale.
        /// </summary>
        public CmdPlay CreatePlay(double timeFrom, double timeTo)
        {
            CmdPlay msg = new CmdPlay(sessionURL);
            AddBaseHeaders(msg);
            HFRange header = new HFRange();
            if (timeTo == 0)
                header.Npt = String.Format(CultureInfo.InvariantCulture, "{0}-", timeFrom);
            else
                header.Npt = String.Format(CultureInfo.InvariantCulture, "{0}-{1}", timeFrom, timeTo);

            msg.AddBaseHeader(header);
            AddAuthorization(msg);
            return msg;
        }

        public CmdSetup CreateSetup(TrackInfo ti, uint mediaport)
        {
            URL trURL = ti.AggreateURL;
            if (ti.TrackID != null && (ti.TrackID.ToLower().StartsWith("rtsp://") || ti.TrackID.Contains(ti.AggreateURL.ToString())))
                trURL = new URL(ti.TrackID);
            else
                trURL.AddPathElement(ti.TrackID);
            CmdSetup msg = new CmdSetup(trURL);
            AddBaseHeaders(msg);
            HFTransport header = new HFTransport();
            // RTP on mediaport and RTCP on the next port, so 5000 gives "5000-5001"; the value is
            // used only in the UDP branch.
            String clientPort = String.Format("{0}-{1}", mediaport, mediaport + 1);
            if (StreamingMode == StreamingMode.TCP)
            {
                // Each TCP SETUP takes the next channel pair: the first track gets "0-1" and the
                // second "2-3". Init resets the count to zero.
                interleavedChannels++;
                header.TransportProtocol = "RTP/AVP/TCP";
                header.Interleaved = String.Format("{0}-{1}", interleavedChannels * 2 - 2, (interleavedChannels * 2) - 1);

            }
            else if (StreamingMode == StreamingMode.Multicast)
            {
                header.TransportProtocol = "RTP/AVP";
                header.Scheme = "multicast";
                header.Mode = "";
            }
            else
                header.ClientPort = clientPort;

            msg.AddBaseHeader(header);
            AddAuthorization(msg);
            return msg;
        }

        public CmdTeardown CreateTeardown()
        {
            CmdTeardown msg = new CmdTeardown(sessionURL);
            AddBaseHeaders(msg);
            return msg;
        }

        /// <summary>
        /// Pauses one track through its aggregate URL, or the whole session through the session URL
        /// when ti is null.
        /// </summary>
        public CmdPause CreatePause(TrackInfo ti)
        {
            URL trURL = sessionURL;
            if (ti != null) trURL = ti.AggreateURL;
            CmdPause msg = new CmdPause(trURL);
            AddBaseHeaders(msg);
            AddAuthorization(msg);
            return msg;
        }

        public CmdSetParameter CreateSetParameter()
        {
            CmdSetParameter msg = new CmdSetParameter(remoteURL);
            AddBaseHeaders(msg);
            return msg;
        }

        public CmdGetParameter CreateGetParameter()
        {
            CmdGetParameter msg = new CmdGetParameter(remoteURL);
            AddBaseHeaders(msg);
            AddAuthorization(msg);
            return msg;
        }
        #endregion

        #region RTSPSendMessage
        /// <summary>
        /// Sends a RTSP keep alive message to the server. 
        /// The OptionsAsKeepAlive determines if the message is 
        /// OPTIONS (true) or GET_PARAMETER (false)
        /// </summary>
        private void SendKeepAlive()
        {
            lock (lockSend)
            {
                if (OptionsAsKeepAlive)
                    Send(CreateOptions());
                else
                    Send(CreateGetParameter());
                // The timestamp is taken after sending, so the next interval counts from this
                // send.
                timeKeepAlive = DateTime.Now;
            }
        }

        /// <summary>
        /// The DESCRIBE reply is handled later in ProcessMessage, which fills the track list and
        /// session URL.
        /// </summary>
        public void SendDescribe()
        {
            CmdDescribe describe = CreateDescribe();
            bool ret = Send(describe);
        }

        public void SendOptions()
        {
            CmdOptions options = CreateOptions();
            bool ret = Send(options);
        }
        #endregion

        #region ParseData
        /// <summary>
        /// Returns and removes the pending request that a response answers. A response with a CSeq
        /// matches the request with the same sequence number; a response without a CSeq is paired
        /// with the oldest pending request. Returns null when nothing matches, so a duplicate reply
        /// finds no request the second time.
        /// </summary>
        protected RtspRequest FindRequest(RtspResponse msg)
        {
            //find the request that was the base for this response
            RtspRequest ret = null;
            HFCSeq cSeq = null;
            HFCSeq cSeqMsg = msg.GetCSeq();

            lock (requestList)
            {
                if (cSeqMsg == null)
                {
                    ret = requestList.FirstOrDefault();
                }
                else
                {
                    if (ret == null)
                    {
                        foreach (RtspRequest req in requestList)
                        {
                            cSeq = req.GetCSeq();
                            if (cSeq != null)
                            {

                                if (cSeq.SequenceNumber == cSeqMsg.SequenceNumber)
                                {
                                    ret = req;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (ret != null)
                    requestList.Remove(ret);
            }
            return ret;
        }

        /// <summary>
        /// Removes pending requests created more than six seconds ago and returns how many were
        /// removed. The index steps back after each removal so the element that slides into that
        /// slot is still checked. A null entry ends the scan early.
        /// </summary>
        protected int CleanOldReqest()
        {
            DateTime now = DateTime.Now;
            int removed = 0;

            if (requestList == null)
                return removed;

            // Send already holds this lock when it calls here; C# locks are reentrant on the same
            // thread, so this does not block.
            lock (requestList)
            {
                for (int i = 0; i < requestList.Count; i++)
                {
                    RtspRequest req = requestList[i];
                    if (req == null)
                        return removed;
                    if (req.TimestampCreated.AddSeconds(6) < now)
                    {
                        requestList.Remove(req);
                        i--;
                        removed++;
                    }
                }
            }

            return removed;
        }

        protected virtual void AddUserAgent(BaseMessage msg)
        {
            HFUserAgent uaHeader = new HFUserAgent();
            uaHeader.Name = UserAgentName;
            msg.AddBaseHeader(uaHeader);
        }

        /// <summary>
        /// Returns a CSeq header with the current number and then advances it, so requests built
        /// after Init get 1, 2, 3 and so on.
        /// </summary>
        protected HFCSeq GetNewSequence()
        {
            HFCSeq ret = new HFCSeq();
            ret.SequenceNumber = (int)seqNum;
            seqNum++;
            return ret;
        }

        /// <summary>
        /// Derives the session URL and the track list from a DESCRIBE reply. Content-Base sets the
        /// session URL first. A session-level SDP control attribute that is neither "*" nor empty
        /// and contains "//" then overrides it. Each media section with a control attribute becomes
        /// a TrackInfo holding that value as TrackID, plus a copy of the session URL as it stands;
        /// media sections without one are skipped.
        /// </summary>
        protected void ParseDescribeReply(RtspResponse response)
        {
            URL baseUrl = null;
            TrackInfo ti = null;

            HFContentBase baseURL = (HFContentBase)response.FindHeader(HeaderFieldTypes.ContentBase);
            if (baseURL != null)
                sessionURL = baseURL.Url.Clone();

            // With no SDP body only the Content-Base update applies and no tracks are added.
            if (!response.HasContent)
                return;

            SdpMessage sdp = response.Sdp;
            SdpAttribute controlAttr = sdp.FindAttribute("control");
            if (controlAttr != null &&
                (controlAttr.KeyValue.Value != "*" && controlAttr.KeyValue.Value != "") &&
                controlAttr.KeyValue.Value.IndexOf("//") != -1)
            {
                baseUrl = new URL(controlAttr.KeyValue.Value);
                sessionURL = baseUrl;
            }

            BaseField field = null;
            SdpMedia media = null;
            foreach (BaseField sdpField in sdp.Fields)
            {
                field = sdpField;
                switch (field.FieldType)
                {
                    case FieldTypes.Media:
                        media = (SdpMedia)field;                        
                       controlAttr = media.FindAttribute("control");
                        if (controlAttr != null)
                        {
                            ti = new TrackInfo();
                            ti.MediaAttribute = media;
                            ti.TrackID = controlAttr.KeyValue.Value;
                            // Each track gets its own clone rather than sharing the sessionURL
                            // object.
                            ti.AggreateURL = sessionURL.Clone();
                            trackList.Add(ti);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the Session header's ID for later requests and adopts its timeout only when it is
        /// positive; a reply without the header changes nothing.
        /// </summary>
        protected void ParseSetupReply(RtspResponse response)
        {
            HFSession session = (HFSession)response.FindHeader(HeaderFieldTypes.Session);
            if (session != null)
            {
                sessionID = session.SessionID;
                if (session.TimeoutSeconds > 0) Timeout = session.TimeoutSeconds;
            }
        }

        protected virtual void ParsePlayReply(RtspResponse response)
        {
        }
        #endregion

        #region ClientHelperFunctions
        /// <summary>
        /// Client helper function to authenticate a destination URI without having session
        /// </summary>
        /// <param name="request"></param>
        protected void AddAuthorization(RtspRequest request)
        {
            // Both SetCredentials and a stored 401 challenge are required; the header is computed
            // from the challenge, this request's request line and the credentials.
            if (credentialsAvailable == false || authenticationHeader == null)
                return;
            HFAuthorization auth = new HFAuthorization(authenticationHeader, request.RequestLine, username, password);
            request.AddBaseHeader(auth);
        }

        public event System.EventHandler AuthenticationFailed;
        protected virtual void OnAuthenticationFailed(EventArgs e)
        {
            if( AuthenticationFailed!=null) AuthenticationFailed(this,e);
        }

        #endregion

        #region BaseOverrides
        /// <summary>
        /// For a response, this links the matching request, keeps any 401 challenge and runs the
        /// parser for a DESCRIBE, SETUP or PLAY reply. All of this happens before the base class
        /// processes the message, so its handlers already see the updated tracks and session ID.
        /// Responses with no matching request, and all other messages, go straight to the base.
        /// </summary>
        protected override void ProcessMessage(RtspMessage msg)
        {
            if (msg.MessageType == MessageTypes.Response)
            {
                RtspRequest req = FindRequest(msg.Response);
                if (req != null)
                {
                    msg.Response.RelatedRequest = req;

                    // The new challenge replaces any earlier one; requests built or updated
                    // afterwards carry an Authorization header.
                    if ((int)msg.Response.ResponseLine.ResponseCode == 401)
                    {
                        authenticationHeader = (HFWwwAuth)msg.Response.FindHeader(HeaderFieldTypes.WWWAuthenticate);
                    }

                    if (req.MethodType == MethodTypes.Describe)
                        ParseDescribeReply(msg.Response);
                    if (req.MethodType == MethodTypes.Setup)
                        ParseSetupReply(msg.Response);
                    if (req.MethodType == MethodTypes.Play)
                        ParsePlayReply(msg.Response);
                }
                base.ProcessMessage(msg);
            }
            else
            {
                base.ProcessMessage(msg);
            
            }
        }
        /// <summary>
        /// Adds headers to the message BEFORE it is send if msg is RtspRequest
        /// </summary>
        /// <param name="msg"></param>
        public override void AddBaseHeaders(BaseMessage msg)
        {

            // CSeq goes first; this number is what FindRequest later uses to pair the reply with
            // the request.
            msg.AddBaseHeader(GetNewSequence());
            AddUserAgent(msg);
            base.AddBaseHeaders(msg);
        }

        /// <summary>
        /// Prepares an existing request for resending: its old CSeq is replaced with a fresh one
        /// and Authorization is added from the stored challenge. Returns false only when req is
        /// null.
        /// </summary>
        public bool UpdateRequest(ref RtspRequest req)
        {
            RtspRequest rtspRequest = req;
            if (rtspRequest != null)
            {

                rtspRequest.DeleteHeader(HeaderFieldTypes.CSeq);
                rtspRequest.AddBaseHeader(GetNewSequence());
                AddAuthorization(rtspRequest);
                return true;
            }
            return false;
        }
        #endregion

        #region OverrideBase
        /// <summary>
        /// Will send a message towards. If the message is a request, it cache
        /// the request so the client can understand the responses from the server.
        /// The cache of the request also make it possible for the server to do a authentication
        /// ( if username and password is provided with a SetCredentials
        /// 
        /// A initial setup like this is needed ( in code):
        /// 
        /// ClientSession rtsp = new ClientSession();
        /// rtsp.Init("127.0.0.1",0, url);
        /// rtsp.SetCredentials("root","pass");
        /// rtsp.SendDescribe();
        /// 
        /// Inside a callback from NewMessageEvent the following is needed when we get a describe respond 
        /// and need to send a Setup.
        /// 
        /// BaseMessage msg = e.RtspMessage;
        /// 
        /// if ( msg.MessageType == MessageTypes.Response && msg.RelatedMethodType==MethodTypes.Describe 
        /// {
        ///   CmdSetup setup= rtsp.CreateSetup(rtsp.TrackList[0],mediastreamport);
        ///   rtsp.Send(setup);
        /// }
        /// 
        /// The call to Send in the callback will be a nested call. A background thread will listen
        /// on the rtsp port and on the media port ( one for each media track in the session)
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override bool Send(BaseMessage msg)
        {
            if (msg == null)
                return false;
            if (msg.MessageType == MessageTypes.Request)
            {
                // The request is recorded before the base send so that a fast reply can already
                // find it; stale entries are pruned on every send.
                lock (requestList)
                {
                    requestList.Add((RtspRequest)msg);                    
                    CleanOldReqest();
                }
            }

            return base.Send(msg);
        }

        /// <summary>
        /// Combined DoSend and Listen. If any RTSP command has been sendt a Listen is performed
        /// this listen should return with the result af the command
        /// </summary>
        /// <returns></returns>
        public override bool DoSendReceive()
        {
            // Sends a keep-alive five seconds before the timeout would lapse, then runs the base
            // exchange. With Timeout 60 the interval is 55 seconds; with Timeout 3 the result is
            // -2, which is raised to 1 second. A keep-alive time in the future, such as after the
            // system clock is set back, also triggers one.
            if (DisableKeepAlive == false && Timeout > 0)
            {
                int TimeoutSubtract = Timeout - 5;
                if (TimeoutSubtract <= 0)
                    TimeoutSubtract = 1;

                if (timeKeepAlive.AddSeconds(TimeoutSubtract) < DateTime.Now || timeKeepAlive > DateTime.Now)
                    SendKeepAlive();
            }

            return base.DoSendReceive();
        }
        #endregion

        private static List<TcpClient> clients = new List<TcpClient>();
    }
}
