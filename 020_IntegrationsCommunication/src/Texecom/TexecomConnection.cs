/*
 * Drives a Texecom panel over a serial port, putting every request through a priority queue so
 * they run one at a time. OpenConnection opens the port, asks for panel access with the UDL
 * password, reads the panel identification and returns a status naming the first step that failed.
 * Requests are built in Commands and passed to GetRequestResult, which queues a closure. When that
 * closure runs, it sends the bytes, reads the reply status, updates the shared reply counters and
 * may raise events. The counters and events are shared by all requests on this instance.
 */
namespace IntegrationsCommunication.Texecom
{
    using System;
    using System.Text.RegularExpressions;
    using Translation;
    using Utilities;
    using Utilities.WorkingQueue;

    public class TexecomConnection
    {
        #region Public Static Constants

        public static readonly string ErrorLogFileName = "texecom.log";

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with the text "details : status" when a reply's status is ERROR or NOTREADY,
        /// after the reply counters have been updated.
        /// </summary>
        public event EventHandler<string> ErrorOrNotReadyReplyStatus;

        /// <summary>
        /// Raised when the count of invalid replies in a row reaches exactly five. A sixth failure
        /// does not raise it again; a valid reply must reset the count first.
        /// </summary>
        public event EventHandler LostConnection;

        #endregion

        #region Private Properties

        private TexecomLowLevelConnection LowLevelConnection
        {
            get;
            set;
        }

        private FuncWorkingQueue<TexecomRequestReplyResultAndStatus> RequestsQueue
        {
            get;
            set;
        }

        #endregion

        #region Public Properties

        public TexecomCommands Commands
        {
            get;
            private set;
        }

        public TexecomControlPanel ControlPanel
        {
            get;
            private set;
        }

        public bool IsOpen
        {
            get { return LowLevelConnection.IsOpen; }
        }

        #endregion

        #region Constructor/Destructor

        public TexecomConnection()
        {
            Initialize();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            LowLevelConnection = new TexecomLowLevelConnection(ErrorLogFileName);
            RequestsQueue = new FuncWorkingQueue<TexecomRequestReplyResultAndStatus>();
            // Created last because Commands is given this instance, so the queue and the low-level
            // connection must already exist.
            Commands = new TexecomCommands(this);
        }

        #endregion

        #region Public Methods

        public TexecomOpenConnectionStatus OpenConnection(string portName, string udlPassword)
        {
            if (string.IsNullOrEmpty(portName) || string.IsNullOrEmpty(udlPassword))
            {
                return TexecomOpenConnectionStatus.EmptyPortNameOrUDLPassword;
            }

            if (LowLevelConnection.SetConnection(portName, 19200))
            {
                if (Commands.RequestAccessControlPanel(udlPassword))
                {
                    PanelIdentification panelIdentification = Commands.ReadPanelIdentification();

                    // The panel is replaced before the checks below run, so ControlPanel changes
                    // even when this method then returns a failure status.
                    ControlPanel = TexecomControlPanel.GetControlPanel(panelIdentification);

                    if (panelIdentification != null)
                    {
                        if (panelIdentification.PanelType != TexecomPanelType.NotSupported)
                        {
                            // The firmware version must be 3 or higher; a panel reporting 2 gets
                            // WrongFirmwareVersion.
                            if (panelIdentification.FirmwareVersion >= 3)
                            {
                                return TexecomOpenConnectionStatus.Succeed;
                            }
                            else
                            {
                                return TexecomOpenConnectionStatus.WrongFirmwareVersion;
                            }
                        }
                        else
                        {
                            return TexecomOpenConnectionStatus.NotSupportedPanelType;
                        }
                    }
                    else
                    {
                        return TexecomOpenConnectionStatus.ReadPanelIdentificationFailed;
                    }
                }
                else
                {
                    return TexecomOpenConnectionStatus.RequestAccessControlPanelFailed;
                }
            }
            else
            {
                return TexecomOpenConnectionStatus.SetConnectionFailed;
            }
        }

        public void CloseConnection()
        {
            LowLevelConnection.CloseConnection();
        }

        /// <summary>
        /// Runs inside the queued closure, so only one request at a time uses the low-level
        /// connection.
        /// </summary>
        private TexecomRequestReplyResultAndStatus GetRequestReplyResultAndStatus(byte[] request, int expectedLength, string requestDetails, Func<byte[], object> getResultFunc)
        {
            var reply = LowLevelConnection.SendRequestAndGetReply(request, expectedLength);

            var  replyStatus = SimpleProtocol.GetReplyStatus(reply, expectedLength);

            // Counting and logging happen before the ERROR/NOTREADY event, so the counters already
            // include this reply when a handler reads them.
            VerifyReply(requestDetails, replyStatus);

            GenerateCommandReplyStatus(requestDetails, replyStatus);

            return new TexecomRequestReplyResultAndStatus(reply, replyStatus, requestDetails, getResultFunc);
        }

        /// <summary>
        /// These totals build up from construction onward across all requests. Nothing shown resets
        /// them, including reconnecting.
        /// </summary>
        private long totalReplies;
        private long validReplies;
        private int errorRepliesInARow;

        private void VerifyReply(string requestDetails, TexecomReplyStatus replyStatus)
        {
            totalReplies++;

            if (TexecomRequestReplyResultAndStatus.IsValid(replyStatus))
            {
                validReplies++;

                errorRepliesInARow = 0;
            }
            else
            {
                // totalReplies already counts this reply but validReplies does not. For example, 3
                // valid out of 4 total gives 75.00%. totalReplies is never zero here because it
                // was incremented first.
                double successRatePercentage = validReplies / (double)totalReplies * 100;

                errorRepliesInARow++;

                LogsTools.AddLogToFile($"{LowLevelConnection.PortName}: {requestDetails} {replyStatus} [{successRatePercentage.ToString("F2")}%] ", ErrorLogFileName);

                if (errorRepliesInARow == 5)
                {
                    RaiseLostConnection();
                }
            }
        }

        private void RaiseLostConnection()
        {
            // Copied to a local so a handler that unsubscribes between the null check and the call
            // cannot cause a null reference.
            EventHandler handler = LostConnection;

            handler?.Invoke(this, EventArgs.Empty);
        }

        private void GenerateCommandReplyStatus(string requestDetails, TexecomReplyStatus replyStatus)
        {
            if (replyStatus == TexecomReplyStatus.ERROR || replyStatus == TexecomReplyStatus.NOTREADY)
            {
                string message = $"{requestDetails} : {replyStatus}";

                EventHandler<string> handler = ErrorOrNotReadyReplyStatus;

                handler?.Invoke(this, message);
            }
        }

        internal T GetRequestResult<T>(byte[] request, PriorityQueue priority, bool ignoreResult, System.Action<TexecomRequestReplyResultAndStatus> callback, int expectedLength, string requestDetails, Func<byte[], object> getResultFunc)
        {
            Func<TexecomRequestReplyResultAndStatus> requestReplyStatus = () => GetRequestReplyResultAndStatus(request, expectedLength, requestDetails, getResultFunc);

            // Fire-and-forget: the request is queued and the caller gets default(T), such as null
            // or 0. Any result arrives only through callback.
            if (ignoreResult)
            {
                RequestsQueue.Enqueue(requestReplyStatus, priority, callback);

                return default(T);
            }
            else
            {
                // Blocks the caller until the queue has run this request. The reply is then
                // converted by getResultFunc through GetResult.
                TexecomRequestReplyResultAndStatus result = RequestsQueue.EnqueueAndWaitForResult(requestReplyStatus, priority, callback);

                return (result.GetResult<T>());
            }
        }
        #endregion

        public string PanelTypeFullName
        {
            get
            {
                if ((ControlPanel != null) && (ControlPanel.PanelType != TexecomPanelType.NotSupported))
                {
                    // Splits the enum name into the leading letters and the digits that follow
                    // them. A name like Abc48 gives "Premier Abc 48". If the name starts with a
                    // digit, the letter group is empty.
                    Regex regex = new Regex("(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");

                    Match match = regex.Match(ControlPanel.PanelType.ToString());

                    var alpha = match.Groups["Alpha"].Value;
                    var numeric = match.Groups["Numeric"].Value;

                    return $"Premier {alpha} {numeric}";
                }

                // Returned when there is no panel yet or its type is unsupported. The text comes
                // from the shared translation dictionary.
                return dictionary.Instance["Unknown"];
            }
        }
    }
}
