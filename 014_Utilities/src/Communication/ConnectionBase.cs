/*
 * Runs one framed TCP connection on background workers. Outgoing messages pass through a
 * prioritized sender queue, a long-running reader task pulls frames off the stream, and incoming
 * requests go to a handler queue built from the subclass's IHandleMessage. Replies are kept in a
 * Guid-keyed map that SendAndWait polls, and a separate thread sends an alive message every five
 * seconds. InitStream must come before Activate, and a failed read while active ends in Disconnect
 * and ConnectionLost.
 */
using Seldelor.Utilities.Bindable;
using Utilities.Enums;
using Utilities.WorkingQueue;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Utilities.Tools.Logs;
using Message = Utilities.Communication.Message;

namespace Utilities.Communication
{
    public abstract class ConnectionBase : BindableBase
    {
        ActionWorkingQueue<Message> messagesSenderWorker;
        ActionWorkingQueue<Message> messagesHandlingWorker;
        Task messagesReaderTask;
        readonly object sendAndReadLock = new object();
        Thread AliveThread;
        /// <summary>
        /// Polled by the alive thread; clearing it ends the loop only after the current sleep, so
        /// the thread may live up to five more seconds.
        /// </summary>
        bool AliveThreadWorkingFlag = true;

        TcpStream tcpStream;
        protected string name;

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Responses keyed by request Guid, filled by MessagesReader and drained by SendAndWait;
        /// null until Activate.
        /// </summary>
        ConcurrentDictionary<Guid, Message> responses;

        /// <summary>
        /// Milliseconds between polls of the responses map in SendAndWait.
        /// </summary>
        readonly int responseWaitInterval = 2;
        /// <summary>
        /// Counts consecutive failed sends; after 10 in a row further failures go unlogged until a
        /// successful send resets it.
        /// </summary>
        byte logToFileCounter = 0;
        readonly byte maxLoggedCount = 10;

        protected abstract IHandleMessage ObtainMessagesHandling();

        protected abstract void Disconnect();

        protected void InitStream(TcpClient tcpClient, IEncryptDecrypt encytptor)
        {
            // Wraps the client in a framed stream and attaches the encryptor used for encrypted
            // reads and writes.
            TcpStream newTcpStream = new TcpStream(tcpClient);
            InitStream(newTcpStream);
            tcpStream.SetEncryptor(encytptor);
        }

        protected void InitStream(TcpStream stream)
        {
            this.tcpStream = stream;
        }

        /// <summary>
        /// The responses map and both queues must exist before the reader starts, and the active
        /// flag is set first because the reader loop exits as soon as it sees it false.
        /// </summary>
        protected void Activate()
        {
            responses = new ConcurrentDictionary<Guid, Message>();
            messagesSenderWorker = new ActionWorkingQueue<Message>(msg => SendMessage(msg, true));
            var messagesHandling = ObtainMessagesHandling();
            messagesHandlingWorker = new ActionWorkingQueue<Message>(msg => messagesHandling.Handle(msg));
            SetActive(true);
            messagesReaderTask = new Task(MessagesReader, TaskCreationOptions.LongRunning);
            messagesReaderTask.Start();

            DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, "Activate Alive");
            AliveThreadWorkingFlag = true;
            AliveThread = new Thread(SendAliveMessageThr);
            AliveThread.Start();
        }

        private void SendAliveMessageThr()
        {
            DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, "Start Alive");
            while (AliveThreadWorkingFlag)
            {
                var time = DateTime.Now;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, $"Create Alive  {time}");
                Send(MessageType.alive, time, PriorityQueue.Low);

                // Five seconds is half the ten-second read timeout in TcpStream, so a peer reading
                // through TcpStream receives data before its read times out even when nothing else
                // is sent.
                Thread.Sleep(5000);
            }
            DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, "Destroy Alive");
        }

        private void SendAliveMessage(object state)
        {
            var time = DateTime.Now;
            DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, $"Create Alive  {time}");
            Send(MessageType.alive, time, PriorityQueue.Low);
        }
        /// <summary>
        /// Stops the queues and the alive loop but does not join the reader task, which leaves its
        /// loop once its current read returns; since IsActive is already false, that read does not
        /// raise ConnectionLost.
        /// </summary>
        protected void Deactivate()
        {
            SetActive(false);
            messagesSenderWorker.Stop();
            messagesHandlingWorker.Stop();

            AliveThreadWorkingFlag = false;
        }

        public event EventHandler ConnectionLost;

        /// <summary>
        /// Runs on the long-running task while IsActive holds. Replies go to the responses map for
        /// SendAndWait, and everything else is queued for the handler, so handling runs off the
        /// reader thread.
        /// </summary>
        void MessagesReader()
        {
            while (IsActive)
            {
                var msg = ReadMessage(isEncrypted: true);

                if (msg != null)
                {
                    if (msg.IsResponse)
                    {
                        responses.TryAdd(msg.IdGuid, msg);
                    }
                    else
                    {
                        messagesHandlingWorker.Enqueue(msg);
                    }
                }
                else if (IsActive)
                {
                    // A null message while still active comes from a timeout, a closed stream, a
                    // bad frame or an undecodable payload, and the connection is then treated as
                    // lost.
                    DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Temp, "MessagesReader - error");
                    SetActive(false);
                    Disconnect();
                    RaiseConnectionLostEvent();
                    return;
                }
            }
        }

        public void Send(MessageType msgType, object value, PriorityQueue priority = PriorityQueue.Medium)
        {
            var msg = new Message(msgType, value);
            Send(msg, priority);
        }

        public void Send(Message msg)
        {
            Send(msg, PriorityQueue.Medium);
        }

        /// <summary>
        /// Only queues the message, and the write happens later on the sender worker. Before
        /// Activate the worker is null and the message is dropped with a console note.
        /// </summary>
        protected void Send(Message msg, PriorityQueue priority)
        {
            try
            {
                if (messagesSenderWorker != null)
                    messagesSenderWorker.Enqueue(msg, priority);
                else if (msg != null)
                    Console.WriteLine("Worker is null, Message " + msg.Type.ToString());
                else
                    Console.WriteLine("Worker is null, unknown message " );
            }
            catch (Exception ex1)
            {

                LogsTools.AddLogWithInnerExceptions($" ({Name}) MessageType.{msg.Type} ConnectionBase.Send: ", ex1, LogSectionType.Communication, LogsType.Temp);
            }
        }

        protected Message ReadMessageUnecrypted()
        {
            return ReadMessage(false);
        }

        /// <summary>
        /// Tags the message with a fresh Guid, sends it at High priority and polls every 2 ms for a
        /// reply with that Guid, within a budget of TimeSpans.Default = 10000 ms, that is 5000
        /// polls. Sleeps can overrun, so the real wait can be longer, and null means no reply
        /// arrived.
        /// </summary>
        protected Message SendAndWait(Message msg)
        {
            var guid = msg.SetGuid();
            DiagnosticLogTools.Instance.AddLog(LogSectionType.System, LogsType.Information, $"Send And Wait: {msg.Type} guid: {guid}");
            Send(msg, PriorityQueue.High);

            int timeout = TimeSpans.Default;
            Message response = null;
            while (timeout > 0)
            {
                // Before Activate there is no map, so null returns at once.
                if (responses == null)
                {
                    return response;
                }
                if (responses.ContainsKey(guid))
                {
                    responses.TryRemove(guid, out response);
                    break;
                }
                Thread.Sleep(responseWaitInterval);
                timeout -= responseWaitInterval;
            }
            return response;
        }


        /// <summary>
        /// Returns null on a timeout, a closed stream, a bad frame or a failed decode.
        /// IOExceptions, which a read timeout produces, are logged as warnings, and other
        /// exceptions are written to the error file.
        /// </summary>
        Message ReadMessage(bool isEncrypted)
        {
            Message msg = null;
            try
            {
                msg = tcpStream.ReadMessage(isEncrypted);
                if (msg == null)
                {
                    string text = "Read message error - timeout: (IP:" + DisplayIPAddress + ", User: " + Name + ")";
                    LogsTools.AddLog(text
                         , LogSectionType.Communication, LogsType.Error);
                    DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, "Read message error IP: " + DisplayIPAddress + " " + text);
                }
                else
                {
                    OnReadMessage(msg);
                }
            }
            catch (System.IO.IOException ioex)
            {
                string text = "ReadMessage error: (IP:" + DisplayIPAddress + ", User: " + Name + ") " + ioex.Message;
                LogsTools.AddLog(text
                    , LogSectionType.Communication, LogsType.Warning);
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, text);
            }
            catch (Exception e)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("ReadMessage error: (IP:" + DisplayIPAddress + ", User: " + Name + ")", e);
            }
            return msg;
        }

        protected Message SendAndReadUnecrypted(Message msg)
        {
            // The lock keeps two callers from interleaving their requests and replies; a failed
            // send returns null without reading.
            lock (sendAndReadLock)
            {
                if (SendMessageUnencrypted(msg))
                    return ReadMessageUnecrypted();
                else
                    return null;
            }
        }

        protected bool SendMessageUnencrypted(Message message)
        {
            return SendMessage(message, false);
        }

        /// <summary>
        /// Success resets the failure counter. A failure is logged only while fewer than ten have
        /// happened in a row, and the caller just gets false.
        /// </summary>
        bool SendMessage(Message msg, bool isEncrypted)
        {
            bool result = false;
            try
            {
                var bytes = MessagesConverter.ToByte(msg);
                tcpStream.Write(bytes, isEncrypted);
                result = true;
                logToFileCounter = 0;
                OnSentMessage(msg);
            }
            catch (Exception ex)
            {
                if (logToFileCounter < maxLoggedCount)
                {
                    logToFileCounter++;
                    LogsTools.AddLog($"({Name}) [MessageType.{msg.Type}] ConnectionBase.SendMessage: " + ex.Message
                        , LogSectionType.Communication, LogsType.Information);
                }
            }
            return result;
        }
        protected void CloseTcpStream()
        {
            tcpStream.Close();
        }
        /// <summary>
        /// Volatile so the reader task's loop sees changes made by Activate and Deactivate on other
        /// threads.
        /// </summary>
        volatile bool isActive;
        protected bool IsActive
        {
            get { return isActive; }
        }

        void SetActive(bool newState)
        {
            isActive = newState;
            OnIsActiveHasChanged();
        }

        protected IPAddress IPAddress
        {
            get
            {
                return tcpStream.IpAddress;
            }
        }

        /// <summary>
        /// An IPv4 peer reached over the dual-mode IPv6 socket appears as an IPv4-mapped IPv6
        /// address, and this shows it in plain dotted IPv4 form.
        /// </summary>
        protected string DisplayIPAddress
        {
            get
            {
                if (IPAddress.ToString().Contains("::ffff:"))
                    return IPAddress.MapToIPv4().ToString();
                else
                    return IPAddress.ToString();
            }
        }

        void RaiseConnectionLostEvent()
        {
            var handler = ConnectionLost;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called on the reading thread for each decoded message, encrypted or not, before
        /// MessagesReader routes it.
        /// </summary>
        protected virtual void OnReadMessage(Message msg)
        {
            if (msg.Type == MessageType.alive)
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, $"Receive Alive IP: {DisplayIPAddress} ({msg.Value})");
            }
            else
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, $"Receive Message IP: {DisplayIPAddress} - {msg.Type}");
            }
        }
        protected virtual void OnSentMessage(Message msg)
        {
            if(msg.Type == MessageType.alive)
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Communication, LogsType.Information, $"Send Alive {msg.Value}");
            }
        }
        protected virtual void OnIsActiveHasChanged() { }
    }
}
