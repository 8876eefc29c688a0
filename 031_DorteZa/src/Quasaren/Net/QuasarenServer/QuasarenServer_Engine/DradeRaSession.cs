/*
 * Serves one connected TCP client: a background listener thread decodes the client's commands and
 * hands them to a receive element, and the same loop pulls frames from the session's live and
 * playback streams and writes them back as commands. The first command also sets the serialization
 * format, BSON or binary, used from then on unless SerializationType changes it. Live and playback
 * streams are kept per camera path; opening a playback stream closes the camera's live streams,
 * and a live request may close its playback streams. Outgoing commands go through SendCommand,
 * which marks the session dead on write failures, and CloseSession stops the listener and closes
 * every stream. Run must be called after construction to start listening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Quasaren.Common.Base.DataStream;
using DorteZa;
using DorteZa.Command;
using System.Threading;
using Quasaren.Common;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Structs;
using Quasaren.Common.Base;
using SYS = System;
using System.IO;
using Seldelor.Utilities.Serializers;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Enums.Devices;
using Interface = DorteZa.Interface;
using Static = Quasaren.Common.Static;

namespace Quasaren.Net.QuasarenServer.QuasarenServer_Engine
{
    /// <summary>
    /// Quasaren сессия устройства
    /// </summary>
    public class DradeRaSession : IServerSession, IBandwidthInfo
    {		
		/// <summary>
		/// Counter behind NextCommandId; it starts at 0.
		/// </summary>
		private long cmdId;        
        
        private TcpClient _client = null;
        
        /// <summary>
        /// Receives every decoded command; when it is an IReciveElementServer it also supplies User
        /// and IsAuthorized, and the Send* event methods forward through it.
        /// </summary>
        protected Interface.IReciveElement _reciveElement = null;

        /// <summary>
        /// Byte totals taken from the command streams; they are written only through SendTotal and
        /// ReciveTotal so the Bandwidth stats below stay in step.
        /// </summary>
        private long sendTotal;
        private long reciveTotal;

        private string endPointAddress;

        /// <summary>
        /// Set at construction and on each command received from the client, not on camera frames.
        /// </summary>
        private DateTime lastRecivingFrameStamp;

        private DateTime connectionStamp; //Время инициализации сессии

        private NetworkStream networkStream = null;

        /// <summary>
        /// Wraps the same network stream that the listener reads from; all outgoing commands are
        /// serialized into it.
        /// </summary>
        private CommandStream outputStream = null;

        [NonSerialized]
        private Thread thrListen = null;//Слушает и отвечает на клиентские команды

        /// <summary>
        /// Keyed by the requested camera path and guarded by locking the dictionary itself, because
        /// the listener thread enumerates it in ProcessSessions while request handlers add and
        /// remove entries.
        /// </summary>
        private Dictionary<string, LiveStream> liveStreams = new Dictionary<string, LiveStream>();

        /// <summary>
        /// Keyed by playback path, which may carry a "/n" suffix when the same path is opened more
        /// than once; same locking rule as liveStreams.
        /// </summary>
        private Dictionary<string, PlaybackStream> playbackStreams = new Dictionary<string, PlaybackStream>();

        /// <summary>
        /// Separate instances for writing and reading, but SetSerializationType always switches
        /// both together.
        /// </summary>
        private CalviMexSerializer serializer = new CalviMexSerializer(SerializationMethod.Binary);

        private CalviMexSerializer deserializer = new CalviMexSerializer(SerializationMethod.Binary);

        /// <summary>
        /// Listener loop flag: Listen sets it true when it starts, and CleanListen, CloseSession or
        /// an exception in the loop set it false to end the loop.
        /// </summary>
        [NonSerialized]
        private bool work = false;

        /// <summary>
        /// Set when the listener ends or a send fails with a non-serialization error; IsDead also
        /// reports dead when the socket is disconnected.
        /// </summary>
        private bool dead = false;

        private Bandwidth statSendTotal = new Bandwidth();
        private Bandwidth statReceiveTotal = new Bandwidth();

        public string ClientType { get; set; } = null;

        /// <summary>
        /// Once a client type is set, the request handlers stop creating playback streams on demand
        /// and live requests no longer close playback streams.
        /// </summary>
        public bool IsClientManagesSessions { get => ClientType != null; }


        /// <summary>
        /// The remote endpoint text is taken at construction, while the socket is connected. The
        /// 5000 ms write timeout makes a write to a stalled client give up after five seconds
        /// instead of blocking the sender.
        /// </summary>
        public DradeRaSession(TcpClient	client, Interface.IReciveElement reciveElement)
		{
			this._client = client;
			this.endPointAddress = client.Client.RemoteEndPoint.ToString();
			this._reciveElement = reciveElement;

			lastRecivingFrameStamp = DateTime.Now;

			connectionStamp = DateTime.Now;

			networkStream = client.GetStream();

			if (networkStream != null)
				networkStream.WriteTimeout = 5000;

			outputStream = new CommandStream(networkStream);
		}

		/// <summary>
		/// Run Methods
		/// </summary>
		public void Run()
		{
            // Starts the listener thread and returns once it is running or after 500 ms, whichever
            // comes first.
            RunListen();
		}

        public void SetSerializationType(SerializationMethod method)
        {
            // Reader and writer must agree on the format, so both are switched together.
            serializer.Method = method;
            deserializer.Method = method;
        }

        public SerializationMethod SerializationType
        {
            get => serializer.Method;
            set => SetSerializationType(value);
        }

        public bool IsAuthorized
        {
            get
            {
                // Only a server-side receive element carries authorization; any other element
                // leaves the session unauthorized.
                var rc = _reciveElement as Interface.IReciveElementServer;
                if (rc != null)
                    return rc.IsAuthorized;
                else
                    return false;
            }
        }

      
        private static object syncLog = new object();

        public static void AddDebugLog(string log)
        {
            // Logging runs only when the DebugLogger setup flag is on; a missing Setup counts as
            // off.
            if (Root.Setup?.DebugLogger ?? false)
            {
                // Any failure while writing the log is swallowed, so logging does not throw into
                // the caller.
                try
                {
                    var logFile = Path.Combine(Static.Paths.GetLogPath("QuasarenSession.txt"));
                    var fi = new FileInfo(logFile);
                    // Appends only to a log file that already exists and is below 10 MB (10 × 1024
                    // × 1024 = 10,485,760 bytes); this code never creates the file, and once the
                    // file reaches the limit writing stops.
                    if (fi.Exists && fi.Length < 10 * 1024 * 1024)
                    {
                        // The lock is static, so entries from all sessions are written one at a
                        // time.
                        lock (syncLog)
                        {
                            using (var writer = File.AppendText(fi.FullName))
                            {
                                writer.WriteLine("######## " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff"));
                                writer.WriteLine(log);
                                writer.Write(Environment.NewLine);
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        
        /// <summary>
		/// Отправка команды клиенту
		/// </summary>

		public bool SendCommand(Command cmd, Command request = null)
		{
            // Refuses null commands, an unwritable stream, and a session that is both dead and
            // unauthorized.
            if ((IsDead && !IsAuthorized) || cmd == null || !networkStream.CanWrite)
				return false;

			// Serializing and flushing one command happen under the session's lock, so concurrent
			// senders such as the listener thread and request handlers don't interleave their
			// bytes on the stream.
			lock(this)
			{
                try
                {
                    // An answer takes the Id of the request it replies to.
                    if (request != null)
                        cmd.Id = request.Id;

                    serializer.Serialize(outputStream, cmd);
                    // The byte total is read from the output stream after serializing and before
                    // flushing.
                    SendTotal = outputStream.TotalDataWrited;
                    outputStream.Flush();
                    AddDebugLog(string.Format("SendCommand {0} val: {1}", cmd.Parameter, cmd.ParameterValue));
                }
                catch (SYS.Exception ex)
                {
                    // Exceptions whose type name contains SerializationException only fail this
                    // one command; any other failure, such as a write error or timeout, marks the
                    // session dead.
                    if (!ex.GetType().ToString().Contains("SerializationException"))
                        dead = true;

                    // ThreadAbortException is not logged as an error; it arises when CleanListen
                    // aborts the listener thread in the middle of a send from ProcessSessions.
                    if (!(ex is ThreadAbortException))
                        Root.LogException("DradeRaSession::SendCommand: " + cmd.Parameter + ", erorr: " + ex);
                    AddDebugLog(string.Format("SendCommand {0}", ex));
                    return false;
                }
			}

            return true;
		}

        public void SendEvent(CurrentLog log)
        {
            // Each Send* event forwarder passes the event to the receive element only while the
            // session is alive and authorized; otherwise the event is dropped silently.
            if (!IsDead && IsAuthorized)
                _reciveElement.SendEvent(log);
        }

        public void SendActionCountersListUpdate(object o)
        {
            if (!IsDead && IsAuthorized)
                _reciveElement.SendCountersUpdateList(o);
        }

        public void SendPosUpdate()
        {
            if (!IsDead && IsAuthorized)
                _reciveElement.SendPosUpdate();
        }

        public void SendPlaybackClosed(string path)
        {
            if (!IsDead && IsAuthorized)
            {
                var cmd = Command.CreateAnswer(CommandParameters.PlaybackCloseSession, new PlaybackResponse() { Path = path });
                SendCommand(cmd); 
            }
        }

        public void SendPosTextUpdate(object o)
        {
            if (!IsDead && IsAuthorized)
                _reciveElement.SendPosTextUpdate(o);
        }

        public void SendAnalyticsUpdate(object o)
        {
            if (!IsDead && IsAuthorized)
                _reciveElement.SendAnalyticsUpdate(o);
        }

        public void SendThermalUpdate(object o)
        {
            if (!IsDead && IsAuthorized)
                _reciveElement.SendThermalUpdate(o);
        }

        public void SendActionCountersValueUpdate(object o)
        {
            if (!IsDead && IsAuthorized)
                _reciveElement.SendActionCountersValueUpdate(o);
        }
        
        public void SendIOStateChange(Quasaren.Common.Base.DIO.DIO io)
        {
            if (!IsDead && IsAuthorized)
                _reciveElement.SendIOStateChange(io);
        }

        private void CleanListen()
		{
            // Clearing the flag first lets Listen leave its loop on its own; the thread gets one
            // second to do so before being aborted.
            work = false;
            if (thrListen != null)
			{
				try
				{
                    if (thrListen.IsAlive)
                        if (!thrListen.Join(1000))
                            thrListen.Abort();
				}
				catch {}
                // The reference is dropped whether or not the join or abort succeeded.
                thrListen = null;
			}
		}

        private void RunListen()
        {
            // CleanListen clears work and the new Listen sets it back to true when it starts, so
            // WaitForListen sees the new thread rather than the old one.
            CleanListen();
            ThreadStart job = new ThreadStart(Listen);
            thrListen = new Thread(job);
            // A background thread does not keep the process alive on exit.
            thrListen.IsBackground = true;
            thrListen.Name = "DradeRaSession: ->Listen()"; 
            thrListen.Start();
            WaitForListen(500);
        }

        private bool WaitForListen(int time)
        {
            var begin = DateTime.Now;
            while (!work)
            {
                // The wait is passed as fractional seconds: 500 ms becomes 0.5.
                if (Static.Time.IsTimeout(time / 1000.0, begin))
                    return false;
                // Polls every 10 ms until Listen sets work; on timeout it returns false and the
                // listener thread is left running.
                Thread.Sleep(10);
            }

            return true;
        }

        private void Listen()
        {
            // Becomes true once the first command has been decoded through ReadFistCommand; until
            // then each incoming packet goes through the format probe.
            bool fistPackNotRecive = false;
            work = true;
            AddDebugLog("Listen start");
            // A separate read-side CommandStream over the same socket stream, disposed when the
            // loop ends.
            using (CommandStream baseStream = new CommandStream(networkStream))
            {
                // Holds whether ProcessSessions sent any data frame this pass; when no frames were
                // sent and no input is waiting, the loop sleeps 10 ms so it doesn't spin.
                bool isSleep = true;
                Command cmd = null;
                while (work)
                {
                    try
                    {
                        isSleep = false;
                        // While the stream is unreadable or the socket disconnected, each pass
                        // only sleeps 100 ms; the loop exits only when work is cleared, the first
                        // packet can't be decoded, or an exception occurs.
                        if (networkStream.CanRead && _client.Connected)
                        {
                            if (networkStream.DataAvailable)
                            {
                                if (!fistPackNotRecive)
                                {
                                    // If neither BSON nor binary decodes the first packet, the
                                    // loop breaks and the session is marked dead.
                                    cmd = ReadFistCommand(baseStream);
                                    if (cmd != null)
                                        fistPackNotRecive = true;
                                    else break;
                                }
                                else
                                    cmd = deserializer.Deserialize<Command>(baseStream, false);

                                // A null command or a missing receive element skips the clear, the
                                // byte count and the timestamp update.
                                if (cmd != null && _reciveElement != null)
                                {
                                    baseStream.Clear();
                                    ReciveTotal = baseStream.TotalDataRead;
                                    lastRecivingFrameStamp = DateTime.Now;
                                    // A handler exception is logged and swallowed here so one bad
                                    // command doesn't stop the listener; exceptions elsewhere in
                                    // the pass end the loop.
                                    try
                                    {
                                        AddDebugLog(string.Format("cmd: {0} val: {1}", cmd.Parameter, cmd.ParameterValue));
                                        _reciveElement.NewMessage(cmd);
                                    }
                                    catch (SYS.Exception ex)
                                    {
                                        Root.LogException("DradeRaSession::NewMessage: " + ex);
                                    }
                                }
                            }

                            // Streams are serviced on every pass whether or not a command arrived,
                            // so frame delivery runs on this thread.
                            isSleep = ProcessSessions(liveStreams);
                            isSleep |= ProcessSessions(playbackStreams);

                            if (!networkStream.DataAvailable && !isSleep)
                                Thread.Sleep(10);
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                    catch (SYS.Exception ex)
                    {
                        // Any unhandled exception ends the loop; a ThreadAbortException from
                        // CleanListen is not logged as an error.
                        work = false;
                        if (!(ex is ThreadAbortException))
                            Root.LogException("DradeRaSession::Listen: " + ex);
                        AddDebugLog(string.Format("DradeRaSession::Listen: {0}", ex));
                    }
                }
            }

            AddDebugLog("Listen end");
            // Once the loop ends for any reason, IsDead reports true from here on.
            dead = true;
        }

        private bool ProcessSessions<T>(Dictionary<string,T> sessions) where T: SessionStream
        {
            // True when at least one data frame was sent; a StreamDescribe alone doesn't count.
            bool send = false;
            // The dictionary itself is the lock, matching the request handlers that add and remove
            // streams.
            lock (sessions)
            {
                foreach (var stream in sessions.Values)
                {
                    SessionStream s = stream as SessionStream;
                    if (s.IsReady)
                    {
                        // The frame is taken before the describe check, so a changed stream's
                        // StreamDescribe answer goes out ahead of the frame taken in the same
                        // pass.
                        DataFrame df = s.NextFrame();

                        if (s.StreamChanged)
                        {
                            // The flag is cleared before sending, so a failed send doesn't repeat
                            // the describe.
                            s.StreamChanged = false;
                            var ii = Command.CreateAnswer(CommandParameters.StreamDescribe, s.StreamInfo);
                            SendCommand(ii);
                        }

                        if (df != null)
                        {
                            var cmd = s.CreateDataMessage(s.PathId, df);

                            if (SendCommand(cmd))
                                send = true;
                        }
                    }
                }

                // Closed streams are removed after the enumeration; ToList copies the entries
                // first because removing from a Dictionary inside its foreach would throw.
                sessions.Where(p => p.Value.IsClosed).ToList().ForEach(p => sessions.Remove(p.Key));

            }

            return send;
        }

        /// <summary>
        /// Probes the first packet: it rewinds to position 0 and tries BSON, and if that gives
        /// nothing, rewinds again and tries binary. The format tried last stays set on both
        /// serializers, so a client whose first packet decodes as BSON keeps BSON for the session
        /// and any other client is left on binary. A null return means neither format decoded the
        /// packet.
        /// </summary>
        private Command ReadFistCommand(CommandStream ms)
        {
            Command cmd = null;

            try
            {
                SetSerializationType(SerializationMethod.Bson);
                ms.Position = 0;
                cmd = deserializer.Deserialize<Command>(ms, false);
            }
            catch (SYS.Exception ex)
            {
                AddDebugLog(string.Format("ReadFistCommand BSON {0}", ex));
                Thread.Sleep(1);
            }

            if (cmd == null)
            {
                try
                {
                    SetSerializationType(SerializationMethod.Binary);
                    ms.Position = 0;
                    cmd = deserializer.Deserialize<Command>(ms, false);
                }
                catch (SYS.Exception ex)
                {
                    AddDebugLog(string.Format("ReadFistCommand Binary {0}", ex));
                    Thread.Sleep(1);
                }
            }

            return cmd;
        }

		/// <summary>
		/// Время получения последнего кадра с камеры 
		/// </summary>
		public DateTime LastRecivingFrame
		{
			get
			{
				return lastRecivingFrameStamp;
			}
		}
		
        /// <summary>
        /// Dead when there is no client, the socket reports disconnected, or the dead flag was set
        /// by the listener or a failed send.
        /// </summary>
        public bool IsDead
		{
			get
			{
                if (_client == null)
                    return true;
                if (!_client.Connected)
					return true;
                if (dead)
                    return true;
                return false;
			}
		}

		/// <summary>
		/// Время инициализации сессии.
		/// </summary>
		public DateTime ConnectionStamp
		{
			get
			{
				return this.connectionStamp;
			}
		}


		/// <summary>
		/// Clears work so the listener loop stops, closes the client and streams, joins or aborts
		/// the listener, closes every live and playback stream, then disposes the serializers. Each
		/// step has its own catch, so a failure in one still lets the later ones run.
		/// </summary>
		public virtual void CloseSession() 
		{
            // Logs only when the listener is still marked as running.
            if (work)
                AddDebugLog("CloseSession");

            work = false;

            try
            {
                _client?.Close();
                outputStream?.Close();
                networkStream?.Close();
            }
            catch { }

            try
            {
                CleanListen();
            }
            catch { }

            try
            {
                foreach (var ls in liveStreams.Values)
                {
                    ls.Close();
                }
                liveStreams.Clear();
            }
            catch { }

            try
            {
                foreach (var ps in playbackStreams.Values)
                {
                    ps.Close();
                }
                playbackStreams.Clear();
            }
            catch { }

            // The serializers are disposed last, after the listener that uses the deserializer has
            // been told to stop.
            serializer?.Dispose();
            deserializer?.Dispose();
        }

        public TcpClient TcpClient { get { return _client; } }


        /// <summary>
        /// Creates a live stream for the path on the first request, then forwards the timeout, FPS
        /// and audio settings to it for new and existing streams alike. A camera that is unknown,
        /// lacks monitoring permission for the user, or is refused by the RTSP server leaves no
        /// stream, and the request is dropped.
        /// </summary>
        public void RequestLiveData(LiveDataRequest req)
        {
            if (!liveStreams.ContainsKey(req.Path))
            {
                var cam = Root.BaseQuasarenRoot.Devices.GetCameraByPath(req.Path);
                if (cam != null)
                {
                    // A missing user counts as no permission: the null-conditional result is null,
                    // which is not true.
                    if (User?.OwnerGroup.AccessPermision(cam.QuasarenId, AccessPermissionType.Monitoring) != true)
                        return;

                    if (!IsClientManagesSessions) 
                    {
                        if (IsPlaybackStream(cam))
                        {
                            // Looks for a playback session on the camera's own path, then on its
                            // main stream when the camera is a division stream.
                            var ps = FindPlaybackSession(cam);
                            if (ps == null && cam.IsDivisionStream)
                                ps = FindPlaybackSession(cam.StreamMain);

                            //последний запрос плейбэк был 3-е или менее сек, подождем 
                            if (ps?.LivingSeconds < 3) 
                            {
                                // Reached only for a session younger than 3 s, e.g. 2 s; a 5 s
                                // session, or no session at all (null < 3 is false), falls through
                                // and the playback streams of both the main and division streams
                                // are removed.
                                return;
                            }
                            //на стрим есть плейбэк сессия, выключим 
                            RemovePlaybackStream(cam);
                        }
                    }

                    // The stream is stored only if the RTSP server accepts its adapter; a refused
                    // stream is closed and nothing is recorded.
                    lock (liveStreams)
                    {
                        var stream = new LiveStream(cam);
                        if (Root.QuasarenRtspServer.InjectExternalSession(new LiveSessionAdapter(stream, this)))
                            liveStreams[req.Path] = stream;
                        else
                        {
                            stream.Close();
                            return;
                        }
                    }
                }
                else
                    return;
            }

            // Audio stays requested only when the camera is an RTP media source with RTSP audio
            // enabled; any other camera turns it off.
            if (req.EnableAudio)
                req.EnableAudio = (liveStreams[req.Path]?.Camera as NvRTP.Rtp.IRtpMediaSource)?.RTSPAudioStreamEnable ?? false;

            // For a path that already has a stream this is the only step taken: the request's
            // parameters are passed to the existing stream.
            liveStreams[req.Path].RequestData(req.Timeout, req.FPS, req.EnableAudio);
        }

        /// <summary>
        /// The path a camera's stream is asked for by (its RTP media source path).
        /// </summary>
        private static string PathOf(ICamera cam)
        {
            return (cam as NvRTP.Rtp.IRtpMediaSource)?.Path ?? "";
        }

        /// <summary>
        /// Closes the live streams of both the main and the division stream of a camera, removing
        /// each by its PathId.
        /// </summary>
        private void RemoveLiveStream(ICamera cam)
        {
            lock (liveStreams)
            {
                LiveStream ls = null;
                if (liveStreams.TryGetValue(PathOf(cam.StreamMain), out ls))
                {
                    ls.Close();
                    liveStreams.Remove(ls.PathId);
                }
                if (liveStreams.TryGetValue(PathOf(cam.StreamDivision), out ls))
                {
                    ls.Close();
                    liveStreams.Remove(ls.PathId);
                }
            }
        }

        private void RemovePlaybackStream(ICamera cam)
        {
            // Both the main and the division paths are cleared, whichever of them has a playback
            // stream.
            RemovePlaybackStream(PathOf(cam.StreamMain));
            RemovePlaybackStream(PathOf(cam.StreamDivision));
        }

        private void RemovePlaybackStream(string path)
        {
            // Close and removal happen under the lock, so the listener can't service the stream
            // between them.
            lock (playbackStreams)
            {
                PlaybackStream ps = null;
                if (playbackStreams.TryGetValue(path, out ps))
                {
                    ps.Close();
                    playbackStreams.Remove(path);
                }
            }
        }

        private bool IsPlaybackStream(ICamera cam)
        {
            // True when either the main or the division stream of the camera has a playback
            // stream.
            return playbackStreams.ContainsKey(PathOf(cam.StreamMain)) || playbackStreams.ContainsKey(PathOf(cam.StreamDivision));
        }

        private PlaybackStream FindPlaybackSession(ICamera cam)
        {
            PlaybackStream ps = null;
            // Looks up only the camera's own path, not its main or division stream.
            if (playbackStreams.TryGetValue(PathOf(cam), out ps))
                return ps;
            return null;
        }
        /// <summary>
        /// Opens a playback or export stream for the path unless one already exists, which counts
        /// as Ok. The camera comes from the first '/' segment, so "cam1/2" resolves camera "cam1"
        /// while the stream is stored under the full path. A missing camera gives NoData, no
        /// monitoring permission gives AccessDenied, and a refused adapter gives LimitExceeded.
        /// </summary>
        private PlaybackResponseCode CreatePlaybackStream(string path, bool isExport = false)
        {
            lock (playbackStreams)
            {
                if (!playbackStreams.ContainsKey(path))
                {
                    var pathId = path.Split('/').First();
                    var cam = Root.BaseQuasarenRoot.Devices.GetCameraByPath(pathId);
                    if (cam != null)
                    {
                        if (User?.OwnerGroup.AccessPermision(cam.QuasarenId, AccessPermissionType.Monitoring) != true)
                            return PlaybackResponseCode.AccessDenied;

                        // The camera's live streams are closed before its playback stream is
                        // opened.
                        RemoveLiveStream(cam);
                        var stream = new PlaybackStream(cam, path, isExport);
                        if (Root.PlayBackServer.InjectExternalSession(isExport ? (IServerSession)new VideoExportSessionAdapter(stream, this) : (IServerSession)new PlaybackSessionAdapter(stream, this)))
                            playbackStreams[path] = stream;
                        else
                        {
                            stream.Close();
                            return PlaybackResponseCode.LimitExceeded;
                        }

                    }
                    else
                        return PlaybackResponseCode.NoData;
                }
            }

            return PlaybackResponseCode.Ok;
        }

        private PlaybackStream GetPlaybackStream(string path)
        {
            PlaybackStream ps = null;
            lock (playbackStreams)
            {
                playbackStreams.TryGetValue(path, out ps);
                return ps;
            }
        }

        public PlaybackResponseCode OpenPlaybackStream(string path, out PlaybackStream ps, bool IsExport = false)
        {
            lock (playbackStreams)
            {
                // When the path is already open, the streams whose PathId starts with it are
                // counted and "/count" is appended, so with two matches a request for "cam1"
                // becomes "cam1/2". The lock taken again in CreatePlaybackStream is the same lock
                // re-entered on this thread, which Monitor allows.
                if (playbackStreams.ContainsKey(path))
                {
                    int nn = playbackStreams.Values.Where(x => x.PathId.StartsWith(path)).Count();
                    path += string.Format("/{0}", nn);
                }

                var p = CreatePlaybackStream(path, IsExport);
                if (p == PlaybackResponseCode.Ok)
                    ps = playbackStreams[path];
                else
                    ps = null;

                return p;
            }
        }
        public void ClosePlaybackStream(string path)
        {
            RemovePlaybackStream(path);
        }

        public void PlaybackAlive(string path)
        {
            // Calls Alive on the stream at this path; an unknown path is ignored.
            GetPlaybackStream(path)?.Alive();
        }

        /// <summary>
        /// Applies a forward-play, reverse-play or stop request to the path's playback stream and
        /// returns null in every case. When the client doesn't manage sessions the stream is
        /// created here first, and a creation failure ends the request.
        /// </summary>
        public Command RequestPlaybackData(PlaybackDataRequest req)
        {
            if (!IsClientManagesSessions) //сессии не созданы в адаптере, создадим при необходимости
                if (CreatePlaybackStream(req.Path) != PlaybackResponseCode.Ok)
                    return null;

            lock (playbackStreams)
            {
                var ps = GetPlaybackStream(req.Path);
                if (ps != null)
                {
                    if (req.State == ECameraState.Playing)
                    {
                        ps.PlayForward(req.Time, req.Count);

                        // Audio is kept only if the camera is an RTP source with RTSP audio
                        // enabled; audio, speed and full-frame settings are applied only for
                        // forward play.
                        if (req.EnableAudio)
                            req.EnableAudio = (ps.Camera as NvRTP.Rtp.IRtpMediaSource)?.RTSPAudioStreamEnable ?? false;
                        ps.AudioEnable = req.EnableAudio;
                        ps.Speed = req.Speed;
                        ps.FullFrameOnly = req.FullFrameOnly;
                    }
                    else if (req.State == ECameraState.PlayBackward)
                        ps.PlayBackward(req.Time, req.Count);
                    else if (req.State == ECameraState.Stoped)
                    {
                        // Stopping closes and removes the stream; RemovePlaybackStream re-enters
                        // the lock already held here.
                        RemovePlaybackStream(req.Path);
                    }
                }
            }

            return null;
        }
        public Command RequestPlaybackPicture(PlaybackPictureRequest req)
        {
            if (playbackStreams.ContainsKey(req.Path))
            {
            }
            return null;
        }

        /// <summary>
        /// Returns a PlaybackDaysList answer for the path, or null when the stream can't be created
        /// or found or returns no day list.
        /// </summary>
        public Command RequestPlaybackDaysList(PlaybackRequest req)
        {
            if (!IsClientManagesSessions) //сессии не созданы в адаптере, создадим при необходимости
                if (CreatePlaybackStream(req.Path) != PlaybackResponseCode.Ok)
                    return null;

            var ps = GetPlaybackStream(req.Path);
            if (ps != null)
            {
                var list = ps.GetDaysWithRecodrs();
                if (list != null)
                {
                    var cmd = new PlaybackDaysListResponse();
                    cmd.Path = req.Path;
                    cmd.RecordsDays = list;
                    return Command.CreateAnswer(CommandParameters.PlaybackDaysList, cmd);
                }
            }

            return null;

        }
        public Command RequestPlaybackRecordsList(PlaybackRecordsListRequest req)
        {
            if (!IsClientManagesSessions) //сессии не созданы в адаптере, создадим при необходимости
                if (CreatePlaybackStream(req.Path) != PlaybackResponseCode.Ok)
                    return null;

            var ps = GetPlaybackStream(req.Path);
            if (ps != null)
            {
                // Each hourly record in the From–To range is added to the answer's RecRange
                // through AddHour; a null list gives a null result.
                var list = ps.GetRecordsList(req.From, req.To);
                if (list != null)
                {
                    var cmd = new PlaybackRecordsListResponse();
                    cmd.Path = req.Path;
                    cmd.RecordsRange = new RecRange();
                    foreach (var rh in list)
                        cmd.RecordsRange.AddHour(rh);
                    var result = Command.CreateAnswer(CommandParameters.PlaybackRecordsList, cmd);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Answers without opening a stream and checks only the camera's main-stream record. Ok
        /// requires the time to lie within RecordFrom..RecordTo inclusive and IsRecordExist to
        /// agree; an unknown camera gives Error with state Hibernated, and any other miss gives
        /// NoData with the camera's state.
        /// </summary>
        public Command RequestPlaybackRecordExists(PlaybackRecordExistsRequest request)
        {
            var cm = new PlaybackResponse();
            Command cmd = Command.CreateAnswer(CommandParameters.PlaybackRecordExists, cm);
            var cam = Root.BaseQuasarenRoot.Devices.GetCameraByPath(request.Path);
            if (cam == null)
            {
                cm.Code = PlaybackResponseCode.Error;
                cm.State = ECameraState.Hibernated;
                return cmd;
            }

            var rec = cam.StreamMain.Record;
            if (rec != null && rec.RecordFrom <= request.Time && request.Time <= rec.RecordTo && rec.IsRecordExist(request.Time))
            {
                cm.Code = PlaybackResponseCode.Ok;
            }
            else
                cm.Code = PlaybackResponseCode.NoData;

            cm.State = cam.State;
            return cmd;
        }
        
        public User User
        {
            get
            {
                // Null unless the receive element is a server element; the permission checks treat
                // null as denied.
                var rc = _reciveElement as Interface.IReciveElementServer;
                if (rc != null)
                    return rc.User;
                else
                    return null;
            }
        }

        public long ReciveTotal
        {
            get
            {
                return reciveTotal;
            }
            protected set
            {
                // Each total is mirrored into its Bandwidth object, so SendingStats and
                // ReceivingStats follow it.
                reciveTotal = value;
                statReceiveTotal.TotalBytes = value;
            }
        }

        public long SendTotal
        {
            get
            {
                return sendTotal;
            }
            protected set
            {
                sendTotal = value;
                statSendTotal.TotalBytes = value;
            }
        }

        public long NextCommandId()
        {
            // Returns the current value, then increments: the first call gives 0, the next 1.
            return cmdId++;
        }
        public Bandwidth SendingStats
        {
            get
            {
                return statSendTotal;
            }
        }

        public Bandwidth ReceivingStats
        {
            get
            {
                return statReceiveTotal;
            }
        }


        /// <summary>
        /// A MemoryStream whose Close and Dispose overrides only call the base versions.
        /// </summary>
        public class MemStream : MemoryStream
        {
            public MemStream() { }
            public MemStream(byte[] buff, int index, int cnt) : base(buff, index, cnt) { }

            public override void Close()
            {
                base.Close();
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }
        }
    }

    /// <summary>
    /// Session variant that, after the base close, also disposes the receive element when it
    /// implements IDisposable.
    /// </summary>
    public class QuasarenServerSession : DradeRaSession
    {
        public QuasarenServerSession(TcpClient client, Interface.IReciveElement reciveElement) : base(client, reciveElement) 
        {
        }

        public override void CloseSession()
        {
            base.CloseSession();
            if (_reciveElement is IDisposable)
            {
                ((IDisposable)_reciveElement).Dispose();
            }
        }
    }

    
}
