using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// One RTSP connection. A background thread reads it, splits the stream into messages and
    /// interleaved frames, and hands them to ProcessMessage and the callbacks. Unless
    /// IsExternalThread is set, a second thread calls DoSendReceive every 200 ms for the periodic
    /// work (keep-alive); with it set, the owner calls DoSendReceive itself.
    /// </summary>
    public class RtspSession : IDisposable
    {
        public delegate void RequestReceivedCallback(RtspRequest request);
        public delegate void ResponseReceivedCallback(RtspResponse response);
        public delegate void InterleavedFrameReceivedCallback(RtspInterleaved interleaved);

        private const int MaxLogs = 100;
        private const int MaxHeaderSize = 65536;
        private static readonly object logFileLock = new object();

        public RequestReceivedCallback OnRequestSend;
        public RequestReceivedCallback OnRequestReceived;
        public ResponseReceivedCallback OnResponseReceived;
        public InterleavedFrameReceivedCallback OnInterleavedReceived;
        public event EventHandler ConnectionClosed;

        /// <summary>
        /// First lines of the last messages sent ("> ") and received ("< ").
        /// </summary>
        protected List<string> logs = new List<string>();
        protected List<TrackInfo> trackList = new List<TrackInfo>();
        protected int interleavedChannels;
        protected string localAddress;
        protected int localPort;
        protected string remoteAddress;
        protected URL remoteURL;
        protected URL sessionURL;
        protected string sessionID = "";
        protected uint seqNum = 1;
        protected bool isTcpConnection = true;
        protected IPEndPoint localEndpoint;
        protected IPEndPoint remoteEndpoint;
        protected TCPSocket tcpSocket;
        protected UDPSocket udpSocket;
        protected string password;
        protected int maxAuthenticationAttempts;

        private Thread receiveThread;
        private Thread pumpThread;
        private volatile bool running;
        private int receivedCount;

        public RtspSession()
        {
            StreamingMode = StreamingMode.TCP;
        }

        /// <summary>
        /// Server side: the session of an accepted connection.
        /// </summary>
        public RtspSession(TcpClient client) : this()
        {
            tcpSocket = new TCPSocket(client.Client);
            remoteEndpoint = client.Client.RemoteEndPoint as IPEndPoint;
            localEndpoint = client.Client.LocalEndPoint as IPEndPoint;
        }

        public StreamingMode StreamingMode { get; set; }

        public bool IsExternalThread { get; set; }

        public string SessionID { get { return sessionID; } }

        public List<string> Logs { get { lock (logs) return new List<string>(logs); } }

        public uint GetTrackCount()
        {
            return (uint)trackList.Count;
        }

        public TrackInfo GetTrackInfo(uint index)
        {
            return index < trackList.Count ? trackList[(int)index] : null;
        }

        /// <summary>
        /// Writes a line to Logs/rtsp.log under the program folder; logging never throws.
        /// </summary>
        public static void AddLogToFile(string text, bool withTime)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(dir);
                lock (logFileLock)
                    File.AppendAllText(Path.Combine(dir, "rtsp.log"), (withTime ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") : "") + text + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds the Session header once the server has given one.
        /// </summary>
        public virtual void AddBaseHeaders(BaseMessage msg)
        {
            if (!string.IsNullOrEmpty(sessionID) && msg is RtspRequest && msg.FindHeader(HeaderFieldTypes.Session) == null)
                msg.AddBaseHeader(new HFSession { SessionID = sessionID });
        }

        public virtual bool Send(BaseMessage msg)
        {
            if (msg == null)
                return false;
            byte[] data = msg.ToBinary();
            RtspRequest request = msg as RtspRequest;
            if (request != null && OnRequestSend != null)
                OnRequestSend(request);
            if (!(msg is RtspInterleaved))
                AddLog("> " + FirstLine(msg.ToString()));
            if (tcpSocket != null)
                return tcpSocket.Send(data);
            if (udpSocket != null)
                return udpSocket.Send(data, remoteEndpoint);
            return false;
        }

        public void Start()
        {
            if (running || tcpSocket == null)
                return;
            running = true;
            receiveThread = new Thread(ReceiveLoop);
            receiveThread.IsBackground = true;
            receiveThread.Name = "RtspSession receive";
            receiveThread.Start();
            if (!IsExternalThread)
            {
                pumpThread = new Thread(() =>
                {
                    while (running)
                    {
                        try { DoSendReceive(); }
                        catch (Exception) { }
                        Thread.Sleep(200);
                    }
                });
                pumpThread.IsBackground = true;
                pumpThread.Name = "RtspSession pump";
                pumpThread.Start();
            }
        }

        public void Stop()
        {
            running = false;
            tcpSocket?.Close();
            udpSocket?.Close();
            foreach (Thread t in new[] { receiveThread, pumpThread })
                if (t != null && t != Thread.CurrentThread)
                    t.Join(1000);
        }

        /// <summary>
        /// The periodic work of the session. True when messages arrived since the last call.
        /// </summary>
        public virtual bool DoSendReceive()
        {
            return Interlocked.Exchange(ref receivedCount, 0) > 0;
        }

        protected virtual void ProcessMessage(RtspMessage msg)
        {
            if (msg.MessageType == MessageTypes.Response)
                OnResponseReceived?.Invoke(msg.Response);
            else if (msg.MessageType == MessageTypes.Request)
                OnRequestReceived?.Invoke(msg.Request);
        }

        private void ReceiveLoop()
        {
            // A later Init may replace the socket; this thread stays with the one it started on.
            TCPSocket socket = tcpSocket;
            byte[] chunk = new byte[65536];
            byte[] buffer = new byte[131072];
            int count = 0;
            while (running && socket == tcpSocket)
            {
                int n = socket.Receive(chunk);
                if (n <= 0)
                    break;
                if (count + n > buffer.Length)
                    Array.Resize(ref buffer, Math.Max(buffer.Length * 2, count + n));
                Array.Copy(chunk, 0, buffer, count, n);
                count += n;
                int used = ParseBuffer(buffer, count);
                if (used > 0)
                {
                    Array.Copy(buffer, used, buffer, 0, count - used);
                    count -= used;
                }
            }
            if (running && socket == tcpSocket)
            {
                running = false;
                ConnectionClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles every whole message or frame at the start of buffer and returns the bytes used.
        /// </summary>
        private int ParseBuffer(byte[] buffer, int count)
        {
            int pos = 0;
            while (pos < count)
            {
                if (buffer[pos] == '$')
                {
                    if (count - pos < 4)
                        break;
                    int length = (buffer[pos + 2] << 8) | buffer[pos + 3];
                    if (count - pos < 4 + length)
                        break;
                    byte[] data = new byte[length];
                    Array.Copy(buffer, pos + 4, data, 0, length);
                    RtspInterleaved frame = new RtspInterleaved(buffer[pos + 1], data);
                    pos += 4 + length;
                    Dispatch(() => OnInterleavedReceived?.Invoke(frame));
                    continue;
                }
                if (!char.IsLetter((char)buffer[pos]))
                {
                    pos++; // stray bytes between messages
                    continue;
                }
                int headerEnd = IndexOfHeaderEnd(buffer, pos, count);
                if (headerEnd < 0)
                {
                    if (count - pos > MaxHeaderSize)
                        pos = count;
                    break;
                }
                string head = BaseMessage.WireEncoding.GetString(buffer, pos, headerEnd - pos);
                int total = headerEnd - pos + ContentLength(head);
                if (count - pos < total)
                    break;
                string text = BaseMessage.WireEncoding.GetString(buffer, pos, total);
                pos += total;
                RtspMessage msg = (text.StartsWith("RTSP/") || text.StartsWith("HTTP/")) ? (RtspMessage)new RtspResponse() : new RtspRequest();
                if (msg.Parse(ref text) > 0)
                {
                    Interlocked.Increment(ref receivedCount);
                    AddLog("< " + FirstLine(msg.ToString()));
                    Dispatch(() => ProcessMessage(msg));
                }
            }
            return pos;
        }

        private static void Dispatch(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
            }
        }

        private static int IndexOfHeaderEnd(byte[] buffer, int start, int count)
        {
            for (int i = start; i + 3 < count; i++)
                if (buffer[i] == '\r' && buffer[i + 1] == '\n' && buffer[i + 2] == '\r' && buffer[i + 3] == '\n')
                    return i + 4;
            return -1;
        }

        private static int ContentLength(string head)
        {
            foreach (string line in head.Split('\n'))
            {
                int colon = line.IndexOf(':');
                int length;
                if (colon > 0 && string.Equals(line.Substring(0, colon).Trim(), "Content-Length", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(line.Substring(colon + 1).Trim(), out length))
                    return Math.Max(0, length);
            }
            return 0;
        }

        private static string FirstLine(string text)
        {
            int end = text.IndexOf('\r');
            return end < 0 ? text : text.Substring(0, end);
        }

        private void AddLog(string line)
        {
            lock (logs)
            {
                logs.Add(line);
                if (logs.Count > MaxLogs)
                    logs.RemoveAt(0);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Stop();
        }
    }
}
