/*
 * Connects to a remote playback server over TCP, logs in, and streams recorded frames into a local
 * buffer that the IReader methods read from. The server's messages come in through NewCommand and
 * NewSourceData. Those handlers set flags such as logged, cameraSetSent and startTimeSet, and
 * SendCommandSynchro and MakeSureIsLogged poll these flags to turn asynchronous replies into
 * blocking calls. The required order is Connect, then the login exchange, then Share_Media_File,
 * then Initialize, which seeks to a start time. After that, GetNextFrame, GetNextFullVideo and
 * GetPrevFullFrame top up the buffer with forward or backward requests and wait for a frame to
 * arrive. The outstanding-frame counter framesToDownload and the endOfData flag are written by
 * both the request methods and the receive handlers.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common.Net;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Interface;
using System.Net.Sockets;
using System.Threading;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Static;
using Quasaren.Common;
using Quasaren.NBuffer2;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces.Devices;
using Seldelor.Utilities.Date;
using Quasaren.Common.Enums.Devices;
using Newtonsoft.Json;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Crypt;
using Seldelor.Utilities.Serializers;

namespace Quasaren.Net.PlaybackServer.PlayBackClient
{
    public class PlaybackClient : IRecivePlayback, IReader
    {
        public static string text_disconnected = "Disconnected";
        public static string text_connecting = "Connecting";
        public static string text_connected = "Connected";
        public static string text_configuring = "Configuring";
        public static string text_configured = "Configured";
        public static string text_sendingDataRequest = "Sending data request";
        public static string text_downloadingData = "DownloadingData";
        public static string text_NoRecords = "No records";

        private IVirtualCamera cam;
        /// <summary>
        /// Set when the server reports ErrorItems.NoRecords, after which Info reports the
        /// no-records text.
        /// </summary>
        bool noRecords = false;
        private RecordInfo recordInfo;
        /// <summary>
        /// Null before the first connection and after a NoRecords error; IsConnected treats both
        /// null and dead sessions as disconnected.
        /// </summary>
        public PlaybackSession session;
        /// <summary>
        /// Becomes true when the server answers Share_Media_File with Success, so Initialize does
        /// not send that request again.
        /// </summary>
        bool bCameraReady = false;

        private Day day;
        public DateTime recordStart;
        public DateTime recordStop;
        bool useTrace = false;

        /// <summary>
        /// Once true, Connect returns at once, SendCommandSynchro fails and every frame getter
        /// returns null; it is set by a NoRecords error, Release and Dispose, and Initialize clears
        /// it.
        /// </summary>
        bool endOfData = false;
        /// <summary>
        /// Number of frames requested but not yet received: request methods add the count they
        /// asked for and NewSourceData subtracts one per packet, so it limits how many requests are
        /// in flight.
        /// </summary>
        int framesToDownload = 0;
        /// <summary>
        /// Set when the server confirms a ShareMediaTimeStamp seek with Success; Initialize copies
        /// it into isInitialize.
        /// </summary>
        bool bTimeSetOk = false;
        private string path;
        bool aviExport = false;
        bool accessDenied = false;

        protected List<DateTimeAndCount> availableDatesList;
        /// <summary>
        /// Time of the last usable GetAvailableDates answer; it starts at DateTime.MinValue, so the
        /// first SendCommandGetAvailableDates call always sends.
        /// </summary>
        private DateTime timeAvailableDatesUpdate;

        public int FramesToDownload { get => framesToDownload; set => framesToDownload = value; }
        public bool AviExport { get => aviExport; set => aviExport = value; }
        public bool AccessDenied { get => accessDenied; set => accessDenied = value; }
        private bool isForward;
        /// <summary>
        /// Shared by the receive path, which adds frames in NewSourceData, and the reader path,
        /// which takes frames in the Get methods.
        /// </summary>
        NBuffer3 buffer = new NBuffer3();
        int nothing = 0;
        string password = "pass";
        private string login = "root";
        DateTime timeLastGet;
        DateTime timeLastGetReq;

        /// <summary>
        /// Set to 90 by GetNextFrame and to 5 by the full-frame getters.
        /// </summary>
        private int minimalFramesCount = 90;
        private bool isLoggedIn = false;
        public bool NoRecords
        {
            get
            {
                return noRecords;
            }
            protected set
            {
                noRecords = value;
            }
        }
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }
        public string Login
        {
            get
            {
                return login;
            }
            set
            {
                login = value;
            }
        }
        public DateTime LastSetStartStamp
        {
            get
            {
                return DateTime.MinValue;
            }
        }
        public string SelectPath
        {
            get
            {
                return "";
            }
        }

        public int BufferCount
        {
            get
            {
                return buffer.BufferCount;
            }
        }
        public NBuffer3 Buffer
        {
            get
            {
                return buffer;
            }
        }
        public int DelayFrame
        {
            get
            {
                return buffer.DelayFrame;
            }
            set
            {
                buffer.DelayFrame = value;
            }
        }
        public RecordInfo RecordInfo
        {
            get
            {
                return recordInfo;
            }
            set
            {
                recordInfo = value;
            }
        }
        public Day Day
        {
            get
            {
                return day;
            }
            set
            {
                day = value;
            }
        }
        public DateTime GetSharedItemStamp()
        {
            return buffer.GetSharedItemStamp();
        }
        AddressIP address = new AddressIP("127.0.0.1");
        ConnectionType connectionType = ConnectionType.MediaServer;
        int port = 3333;
        /// <summary>
        /// A session counts as connected only while it exists and its IsDead is false.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (session == null) return false;
                if (session.IsDead) return false;
                return true;
            }
        }
        public bool IsLoggedIn
        {
            get
            {
                return isLoggedIn;
            }
            set
            {
                isLoggedIn = value;
            }
        }
        public AddressIP Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }
        public ConnectionType ConnectionType
        {
            get
            {
                return connectionType;
            }
            set
            {
                connectionType = value;
            }
        }
        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
        public string WWWSetupPath
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// With aviExport set, Connect runs on the calling thread and waits for login, then sends
        /// Share_Media_File itself; otherwise Connect runs on another thread and the login reply
        /// handler sends Share_Media_File.
        /// </summary>
        public PlaybackClient(AddressIP address, int port, string path, string log, string pass, IVirtualCamera camParent, bool aviExport)
        {
            Address = address;
            this.port = port;
            this.path = path;
            this.login = log;
            this.password = pass;
            this.cam = camParent;
            AviExport = aviExport;
            {
                if (!aviExport)
                {
                    AsyncConnect();
                }
                else
                    Connect(true);
            }
        }

        void AsyncConnect()
        {
            // Delegate BeginInvoke runs Connect on a pool thread with no callback, so the result
            // is never observed; failures end in Connect's own catch.
            new Action(() =>
            {
                Connect();
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Time of the last device-connection check in KeepAlive, which limits that check to once
        /// every 2 seconds.
        /// </summary>
        DateTime timeIsConected = DateTime.Now;
        /// <summary>
        /// Connects.
        /// </summary>
        /// <param name="waitToLogged">Wait Until Logged Or 5 sec.</param>
        public void Connect(bool waitToLogged = false)
        {
            try
            {
                // The lock makes concurrent Connect calls, such as AsyncConnect racing Initialize,
                // and Release run one at a time.
                lock (this)
                {
                    if (endOfData) return;
                    // A live session ends the call; with a null session the expression is null,
                    // not false, so a new connection is made.
                    if (session?.IsDead == false)
                        return;
                    session?.CloseSession();
                    address = new AddressIP(address.GetAddress());
                    // Cleared so that MakeSureIsLogged and the wait below see only the login of
                    // the new session.
                    logged = false;
                    IsLimitConnectionsExceeded = false;
                    // No socket is opened while the parent camera's device is offline; a device
                    // that is not IDeviceIP throws here and is caught below.
                    if (!((IDeviceIP)cam.Device).IsConnected)
                        return;
                    
                        // The TcpClient constructor connects synchronously; a refusal throws and
                        // is caught below, leaving session pointing at the old, closed session.
                        TcpClient src = new TcpClient(address.GetAddress(), port);
                        // The session reports back to this object and uses NJSON, which is why
                        // object payloads need ConvertJSONObject.
                        session = new PlaybackSession(src, this, SerializationMethod.NJSON);
                        if (waitToLogged)
                        {
                            DateTime start = DateTime.Now;
                            // Polls every 100 ms, for at most 5 seconds, for the Login Success
                            // reply that sets logged.
                            while (!logged)
                            {
                                if (start.IsTimeout(5000))
                                    break;
                                Thread.Sleep(100);
                            }
                            if (logged)
                            {
                                // In AVI-export mode the login handler does not send
                                // Share_Media_File, so it is sent here and the call waits up to 5
                                // s for cameraSetSent.
                                SendCommandSynchro(CommandParameters.Share_Media_File, CommandType.Command,path, ref cameraSetSent,5000);
                            }
                        }

                    
                }
            }
            catch (Exception e)
            {
            }
        }

        public List<DateTimeAndCount> AvailableDatesList { get => availableDatesList; set => availableDatesList = value; }

        bool IRecivePlayback.NewCommand(Command cmd)
        {
            // Command-type messages are prompts from the server asking for credentials;
            // Response-type messages answer requests this client sent.
            switch (cmd.CommandType)
            {
                #region Type_Command
                case CommandType.Command:
                    switch (cmd.Parameter)
                    {
                        // The server asks for the login name and then the password, and each is
                        // returned as a Response-type command.
                        case CommandParameters.Login:
                            SendCommandLogin();
                            break;
                        case CommandParameters.Password:
                            SendCommandPassword();
                            break;
                    }
                    break;
                #endregion
                #region Type_Response
                case CommandType.Response:
                    switch (cmd.Parameter)
                    {
                        case CommandParameters.Login:
                            // The value may arrive as an enum or as numeric text, and
                            // ConverToCommandValue accepts both.
                            CommandValue? v = ConverToCommandValue(cmd.ParameterValue);
                            if (v == CommandValue.Success)
                            {
                                logged = true;
                                // In normal mode this starts a chain of requests: login success
                                // sends Share_Media_File, its success sends GetAvailableDates, and
                                // that reply re-requests the last filled day if one exists.
                                if (!AviExport)
                                {
                                    Command cmd2 = new Command();
                                    cmd2.CommandType = CommandType.Command;
                                    cmd2.Parameter = CommandParameters.Share_Media_File;

                                    cmd2.ParameterValue = path;
                                    session.SendCommand(cmd2);
                                }
                            }
                            else if (v == CommandValue.Failed)
                            {
                                // After a failed login, logged stays false, so MakeSureIsLogged
                                // times out and requests are not sent.
                                accessDenied = true;
                            }
                            break;
                        case CommandParameters.GetAvailableDates:
                            this.ConvertJSONObject<List<DateTimeAndCount>>(cmd);
                            // If conversion did not produce a list, the `as` cast gives null, and
                            // neither the update time nor datesAvailableSent is set.
                            AvailableDatesList = cmd.ParameterValue as List<DateTimeAndCount>;
                            if (AvailableDatesList != null)
                            {
                                timeAvailableDatesUpdate = DateTime.Now;
                                datesAvailableSent = true;
                                if (!AviExport)
                                {
                                    // LastFillDay stays DateTime.MinValue until FillDay has run,
                                    // so the day detail is re-requested only after a day has been
                                    // chosen.
                                    if (LastFillDay != DateTime.MinValue)
                                    {
                                        Command cmd2 = new Command();
                                        cmd2.Parameter = CommandParameters.SetShareMediaStream;
                                        cmd2.CommandType = CommandType.Command;
                                        cmd2.ParameterValue = LastFillDay;
                                        session.SendCommand(cmd2);
                                    }
                                }
                            }
                            break;
                        case CommandParameters.GetRecordInfo:
                            this.ConvertJSONObject<RecordInfo>(cmd);
                            recordInfo = (RecordInfo)cmd.ParameterValue;
                            break;
                        case CommandParameters.SetShareMediaStream:
                            this.ConvertJSONObject<Day>(cmd);
                            Day temp = ((Day)cmd.ParameterValue);
                            // If the server leaves DayStamp at MinValue, the date from the last
                            // FillDay request is used in its place.
                            if (temp != null)
                                if (temp.DayStamp == DateTime.MinValue)
                                    temp.DayStamp = LastFillDay;
                            day = temp;
                            // Releases the SendCommandSynchro wait in FillDay.
                            dateDetailSent = true;
                            break;
                        case CommandParameters.Share_Media_File:
                            // Set before the result is checked, so a synchronous waiter returns
                            // true for a failure answer as well; only Success marks the camera
                            // ready.
                            cameraSetSent = true;
                            v = ConverToCommandValue(cmd.ParameterValue);
                            if (v == CommandValue.Success)
                            {
                                bCameraReady = true;
                                if (!AviExport)
                                {
                                    SendCommandGetAvailableDates();
                                }
                            }
                            break;
                        case CommandParameters.ShareMediaTimeStamp:
                            v = ConverToCommandValue(cmd.ParameterValue);
                            if (v == CommandValue.Success)
                            {
                                // A successful seek empties the buffer so that frames from before
                                // the new position are not returned.
                                buffer.ClearAll();
                                bTimeSetOk = true;
                                blockedGetingNewFrames = false;
                            }
                            // Set whatever the outcome, so Initialize's wait ends; Initialize
                            // reads bTimeSetOk to tell success from failure.
                            startTimeSet = true;
                            break;
                        case CommandParameters.TextMessage:
                            object o = cmd.ParameterValue;
                            if (o != null)
                            {
                                // A non-empty message takes priority over every other state in
                                // Info.
                                message = o.ToString();
                            }
                            break;
                        case CommandParameters.LimitConnectionsExceeded:
                            // The flag stops MakeSureIsLogged from waiting; Connect and Initialize
                            // clear it again.
                            IsLimitConnectionsExceeded = true;
                            session.AsyncCloseSession();
                            break;
                        case CommandParameters.Error:
                            object en = cmd.ParameterValue;
                            ErrorItems ei;
                            // Only an ErrorItems payload is handled; any other payload type leaves
                            // this case without effect.
                            if (en is ErrorItems)
                            {
                                ei = (ErrorItems)en;
                            }
                            else break;
                            ErrorItems er;
                            switch (er = ei)
                            {
                                case ErrorItems.NoRecords:
                                    // Marks the stream finished and drops the session, so reads
                                    // return null and Connect stops reconnecting until Initialize
                                    // clears endOfData.
                                    NoRecords = true;
                                    isInitialize = false;
                                    info = "";
                                    endOfData = true;
                                    try
                                    {
                                        session.CloseSession();
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                    session = null;
                                    break;
                            }
                            break;
                        case CommandParameters.AccessDenied:
                            // The stored flag is the inverse of a boolean payload: true gives
                            // AccessDenied false, false gives true, and a non-boolean payload
                            // gives false.
                            if (cmd.ParameterValue is bool) AccessDenied = !(bool)cmd.ParameterValue;
                            else AccessDenied = false;
                            break;
                    }
                    break;
                #endregion
            }
            // Every command is reported as handled, whether or not any case matched it.
            return true;
        }
        /// <summary>
        /// A JSON command's value arrives as a JSON object: read it as T.
        /// </summary>
        void ConvertJSONObject<T>(Command cmd)
        {
            // Only a JSON container is converted, so values that already have their target type
            // pass through; if ToObject returns null, the JSON object stays in ParameterValue.
            if (cmd.ParameterValue is Newtonsoft.Json.Linq.JContainer)
            {
                object json = ((Newtonsoft.Json.Linq.JContainer)cmd.ParameterValue).ToObject<T>();
                if (json != null)
                    cmd.ParameterValue = json;
            }
        }

        /// <summary>
        /// An enum is cast directly, and anything else is parsed from its text as an int (for
        /// example "1" becomes (CommandValue)1); a null value, or any cast or parse failure, yields
        /// null.
        /// </summary>
        CommandValue? ConverToCommandValue(object obj)
        {
            if (obj != null)
            {
                try
                {
                    if (obj is Enum) return (CommandValue)obj;
                    return (CommandValue)int.Parse(obj.ToString());
                }
                catch (Exception) { }
            }
            return null;
        }

        bool IRecivePlayback.NewSourceData(byte[] data)
        {
            // Each packet counts as one received frame, whether or not it decodes.
            framesToDownload--;
            DataFrame dataFrame = DataFrame.FromBinary(data);
            long checksum = 0;

            // A frame that cannot be decoded, or has null or empty data, marks the end of the
            // video stream; a decoded frame is still buffered.
            if (dataFrame != null)
            {
                if (dataFrame.data == null)
                {
                    endVideoStream = true;
                }
                else
                {
                    if (dataFrame.data.Length == 0)
                        endVideoStream = true;
                }

            }
            else
            {
                endVideoStream = true;
            }

            // The last eight bytes of the raw packet hold a DateTime in binary form; packets of
            // eight bytes or fewer keep 0, which DateTime.FromBinary turns into DateTime.MinValue.
            if (data != null && data.Length > 8)
            {
                byte[] csBtys = new byte[8];
                for (int i = 0; i < 8; i++)
                {
                    // For a 100-byte packet, i from 0 to 7 copies indices 92 through 99.
                    csBtys[i] = (byte)data.GetValue(data.Length + i - 8);
                }
                checksum = (long)Quasaren.Common.Serialize.BytesToType(csBtys, checksum.GetType());
            }


            if (dataFrame != null)
            {
                DateTime time = DateTime.FromBinary(checksum);
                // The time taken from the packet tail replaces whatever stamp the decoded frame
                // carried.
                dataFrame.DataTimeStamp = time;
                buffer.AddFrame(dataFrame);
            }
            // Records the buffer count as text; for example, 42 buffered frames gives "42 %".
            info = buffer.BufferCount.ToString() + " %";
            return true;
        }

        void IRecivePlayback.SetSession(PlaybackSession session)
        {
            this.session = session;
        }

        bool IRecivePlayback.NewConnection()
        {
            return true;
        }

        public void SendCommandPassword()
        {
            Command cmd = new Command();
            cmd.Parameter = CommandParameters.Password;
            cmd.CommandType = CommandType.Response;
            // The password is sent in the form produced by N_MD5.EncodePassword, not as typed.
            cmd.ParameterValue = N_MD5.EncodePassword(password);
            session.SendCommand(cmd);
        }
        public void SendCommandLogin()
        {
            Command cmd = new Command();
            cmd.Parameter = CommandParameters.Login;
            cmd.CommandType = CommandType.Response;
            cmd.ParameterValue = login;
            session.SendCommand(cmd);
        }

        /// <summary>
        /// These flags are set by the reply handlers in NewCommand and passed by ref to
        /// SendCommandSynchro, which waits on them.
        /// </summary>
        bool cameraSetSent = false;
        bool dateDetailSent = false;
        bool frameSent = false;
        /// <summary>
        /// true if logged.
        /// </summary>
        bool logged = false;
        bool aviExportCheck = false;
        /// <summary>
        /// Returns true only if the matching reply flag is set within timeMili; it polls every 20
        /// ms, so 5000 ms allows about 250 checks, and with no session it sets the flag and returns
        /// false.
        /// </summary>
        public bool SendCommandSynchro(CommandParameters param, CommandType type, object commandValue, ref bool semaphore, int timeMili)
        {
            if (session == null)
            {
                semaphore = true;
                return false;
            }

            if (session.IsDead)
            {
                return false;
            }

            if (endOfData)
            {
                return false;
            }
            if (!IsLogged) return false;
            // Cleared before sending so that a true left over from an earlier exchange cannot end
            // this wait early.
            semaphore = false;
            Command cmd = new Command();
            cmd.Parameter = param;
            cmd.CommandType = type;
            cmd.ParameterValue = commandValue;

            bool r = session.SendCommand(cmd);
            if (!r)
                return false;
            DateTime start = DateTime.Now;
            while (!semaphore)
            {
                if ((DateTime.Now - start).TotalMilliseconds > timeMili)
                {
                    break;
                }
                Thread.Sleep(20);
            }
            if (!semaphore)
                return false;
            return true;
        }

        public void SendCommandClose()
        {
            if (!IsConnected) return;
            Command cmd = new Command();
            cmd.Parameter = CommandParameters.DisconectIntExt;
            cmd.CommandType = CommandType.Command;
            session.SendCommand(cmd);
        }


        public void SendCommandSetTime(DateTime timeStamp)
        {
            if (MakeSureIsLogged())
            {
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.ShareMediaTimeStamp;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = timeStamp;
                // Clears the reply flag but does not wait; Initialize uses SendCommandSynchro for
                // a blocking seek.
                startTimeSet = false;
                session.SendCommand(cmd);
            }
        }

        /// <summary>
        /// Sends the command get next frame.
        /// </summary>
        /// <param name="timeMin">Time minimum.</param>
        public void SendCommandGetFullNextFrame(DateTime timeMin)
        {
            if (MakeSureIsLogged())
            {
                // Switching direction can block for up to the IsForward timeout and empties the
                // buffer.
                IsForward = true;
                // At most 11 requests are left outstanding: with 10 in flight one more is sent,
                // and with 11 the call returns.
                if (framesToDownload > 10)
                {
                    return;
                }
                if (blockedGetingNewFrames)
                {
                    return;
                }

                framesToDownload++;
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.GetFullNextFrame;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = timeMin;

                session.SendCommand(cmd);
            }
        }

        public void SendCommandGetFullPrevFrame(DateTime timeMax)
        {
            if (MakeSureIsLogged())
            {
                // Uses the same limit of 11 outstanding requests as the forward request; the
                // direction is set by FillBufferBack, not here.
                if (framesToDownload > 10)
                {
                    return;
                }
                if (blockedGetingNewFrames)
                {
                    return;
                }

                framesToDownload++;
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.GetFullPrevFrame;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = timeMax;

                session.SendCommand(cmd);
            }
        }
        public void SendCommandGetAvailableDates()
        {
            if (MakeSureIsLogged())
            {
                // Dates are fetched at most once an hour; for example, after an update at 10:00,
                // calls before 11:00 return without sending.
                if (timeAvailableDatesUpdate.AddHours(1) > DateTime.Now)
                    return;
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.GetAvailableDates;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = null;

                session.SendCommand(cmd);
            }
        }


        public void SendCommandPing()
        {
            if (session == null) return;
            if (IsLogged)
            {
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.PingCommand;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = null;

                session.SendCommand(cmd);
            }
        }
        public void KeepAlive()
        {
            // Meant to be called periodically: it pings after 10 s without a send, and every 2 s
            // it checks the device, closing the session if the device is offline.
            if (session != null)
            {
                if (!session.IsDead)
                {
                    if (session.LastSendFrameStamp.AddSeconds(10) < DateTime.Now)
                    {
                        SendCommandPing();
                    }
                    if (timeIsConected.AddSeconds(2) < DateTime.Now)
                    {
                        timeIsConected = DateTime.Now;
                        if (!((IDeviceIP)cam.Device).IsConnected)
                        {
                            session.AsyncCloseSession();
                        }
                    }
                }
            }
        }

        public void SendCommandGetRecordInfo()
        {
            if (session == null) return;
            if (IsLogged)
            {
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.GetRecordInfo;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = null;

                session.SendCommand(cmd);
            }
        }


        /// <summary>
        /// Forwards the command.
        /// </summary>
        /// <returns><c>true</c>, if command was fowarded, <c>false</c> otherwise.</returns>
        /// <param name="count">Count.</param>
        bool SendCommandGetFramesForward(int count)
        {
            // A batch is refused while more than count frames are outstanding; for example, with
            // count 10, 12 in flight is refused and 10 in flight goes to 20, and the counter grows
            // only when the send succeeds.
            if (session == null) return false;
            if (framesToDownload > count)
            {
                return false;
            }
            if (blockedGetingNewFrames)
            {
                return false;
            }
            if (IsLogged)
            {
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.GetNextFrame;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = count;

                if (session.SendCommand(cmd))
                {
                    framesToDownload += count;
                }
                return true;
            }
            return false;
        }
        bool SendCommandGetFramesBack(int count)
        {
            // Same limits as the forward batch, but this returns true only when the send succeeds.
            if (session == null) return false;
            if (framesToDownload > count)
            {
                return false;
            }
            if (blockedGetingNewFrames)
            {
                return false;
            }
            if (IsLogged)
            {
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.GetPrevFrame;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = count;
                if (session.SendCommand(cmd))
                {
                    framesToDownload += count;
                    return true;
                }
            }
            return false;
        }

        bool SendCommandSetReadingMode(bool overwrite)
        {
            // Sends the overwrite flag as a NewController command; without a login nothing is
            // sent.
            if (session == null) return false;
            if (IsLogged)
            {
                Command cmd = new Command();
                cmd.Parameter = CommandParameters.NewController;
                cmd.CommandType = CommandType.Command;
                cmd.ParameterValue = overwrite;
                session.SendCommand(cmd);
                return true;
            }
            return false;
        }



        public int GetPrevFrame(ref IDataItem item)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public int GetPrevFullFrame(ref IDataItem item)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public IDataItem GetPrevFullFrame()
        {
            // DateTime.MaxValue places every frame before timeMax, so the time filter in the
            // overload rejects nothing.
            return GetPrevFullFrame(DateTime.MaxValue);
        }

        public string ActiveFileName
        {
            get
            {
                return "";
            }
        }

        public long ActivePosition
        {
            get
            {
                return 0;
            }
        }
        int IReader.FillDay(DateTime date, ref Day SharedDay, bool onlyCache)
        {
            // Remembers the date for re-requests, waits up to 5 s for the day detail, requests
            // record info without waiting, then copies the stamp and hours into the caller's
            // SharedDay; if the wait times out, Day may still hold an earlier answer.
            if (MakeSureIsLogged())
            {
                LastFillDay = date;
                SendCommandSynchro(CommandParameters.SetShareMediaStream, CommandType.Command, date, ref dateDetailSent, 5000);
                SendCommandGetRecordInfo();
                if (Day != null)
                    if (Day.DayStamp == DateTime.MinValue)
                        Day.DayStamp = date;
                if (SharedDay != null && Day != null)
                {
                    SharedDay.DayStamp = Day.DayStamp;
                    SharedDay.Hours = Day.Hours;
                }
            }
            // Returns 1 whether or not the login or the request succeeded.
            return 1;
        }


        public int GetNextFrame(ref IDataItem item, DateTime minDateTime)
        {
            try
            {
                // Returns 1 even when the item is null; 0 means the overload threw.
                item = ((IReader)this).GetNextFrame(minDateTime);
                return 1;
            }
            catch
            {
                return 0;
            }
        }
        public int GetNextFullFrame(ref IDataItem item)
        {
            // Takes a full frame straight from the buffer without requesting or waiting.
            item = buffer.GetFullFrame();
            return 1;
        }

        /// <summary>
        /// Returns null when the stream has ended, the session is missing or dead, or
        /// FillBufferForward declines; otherwise it polls the buffer every 10 ms for up to 5 s.
        /// </summary>
        public IDataItem GetNextFrame(DateTime minDateTime)
        {
            minimalFramesCount = 90;
            try
            {
                if (endOfData) return null;
                if (session == null) return null;
                if (session.IsDead) return null;
                DateTime st = DateTime.Now;

                bool sentCommand = false;
                if (!FillBufferForward())
                    return null;

                IDataItem s = null;
                DateTime start = DateTime.Now;
                do
                {
                    s = buffer.GetFrame();
                    if (s == null)
                    {
                        if (start.AddSeconds(5) < DateTime.Now)
                        {
                            break;
                        }
                        Thread.Sleep(10);
                    }
                    else
                        break;
                } while (s == null);
                DateTime stop = DateTime.Now;

                long interval = stop.Ticks - st.Ticks;
                // A millisecond has 10,000 ticks, so 25,000,000 ticks gives 2500 ms.
                long intervalM = interval / 10000;

                return s;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true only when initialized, not at end of data, and the camera is recording,
        /// playing or paused, even if no request was sent.
        /// </summary>
        public bool FillBufferForward()
        {
            IsForward = true;
            if (isInitialize)
                if (!endOfData)
                {
                    if (cam.State == ECameraState.Recording)
                    {
                        // While recording, the buffer is kept near 100 frames with smaller batches
                        // as it fills: 50 buffered asks for 10, 92 for 5, 97 for 2, and 100 or
                        // more asks for none.
                        if (buffer.BufferCount < 100)
                        {
                            int count = 10;
                            if (buffer.BufferCount > 95)
                                count = 2;
                            else if (buffer.BufferCount > 90)
                                count = 5;
                            SendCommandGetFramesForward(count);
                        }
                        return true;
                    }
                    else if (cam.State == ECameraState.Playing || cam.State == ECameraState.Paused)
                    {                        
                            // While playing or paused, 5 more frames are requested once fewer than
                            // 10 are buffered.
                            if (buffer.BufferCount < 10)
                            {
                                SendCommandGetFramesForward(5);
                            }
                            return true;                    
                    }
                }
            return false;
        }

        bool IsForward
        {
            // Gives the direction of the frames now in the buffer.
            get
            {
                return isForward;
            }
            set
            {
                // A change of direction waits, in 10 ms steps, for outstanding frames to arrive or
                // for Time.IsTimeout(5, start), then clears the buffer so frames from the old
                // direction are dropped; setting the same value does nothing.
                if (isForward != value)
                {
                    isForward = value;
                    DateTime start = DateTime.Now;
                    while (framesToDownload > 0)
                    {
                        Thread.Sleep(10);
                        if (Quasaren.Common.Static.Time.IsTimeout(5, start))
                            break;
                    }
                    buffer.ClearAll();
                }
            }
        }
        public void FillBufferForwardFull(DateTime minTime)
        {
            IsForward = true;
            if (isInitialize)
                if (!endOfData)
                {
                    // Full frames are requested one at a time: while recording when fewer than 5
                    // are buffered, and while playing or paused only when the buffer is empty.
                    if (cam.State == ECameraState.Recording)
                    {
                        if (buffer.BufferCount < 5)
                        {
                            SendCommandGetFullNextFrame(minTime);
                        }
                    }
                    else if (cam.State == ECameraState.Playing || cam.State == ECameraState.Paused)
                    {
                            if (buffer.BufferCount < 1)
                            {
                                SendCommandGetFullNextFrame(minTime);
                            }
                    }
                }
        }


        public void FillBufferBack(DateTime timeMax)
        {
            // Unlike the forward fill, this does not check isInitialize.
            IsForward = false;
            if (!endOfData)
            {
                // While paused backward up to 5 frames are kept, and while playing one is
                // requested when the buffer is empty.
                if (cam.State == ECameraState.PausedBackward)
                {
                    if (buffer.BufferCount < 5)
                    {
                        // Servers below the version set in ServerVersion get small GetPrevFrame
                        // batches, and newer ones get one full previous frame before timeMax.
                        if (!isSupportedOneFullFramePrev)
                            SendCommandGetFramesBack(2);
                        else
                            SendCommandGetFullPrevFrame(timeMax);
                    }
                }
                else if (cam.State == ECameraState.Playing)
                {
                    if (buffer.BufferCount < 1)
                    {
                        if (!isSupportedOneFullFramePrev)
                            SendCommandGetFramesBack(1);
                        else
                            SendCommandGetFullPrevFrame(timeMax);
                    }
                }
            }
        }
        /// <summary>
        /// True only after Initialize's seek is confirmed; the forward fill methods do nothing
        /// until then.
        /// </summary>
        bool isInitialize = false;
        bool IReader.IsInitialize
        {
            get
            {
                return isInitialize;
            }
            set
            {
                isInitialize = value;
            }
        }

        Day IReader.OneDay
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        DateTime IReader.LastStamp { get => buffer.GetLastStamp(); }

        void IReader.Release()
        {
            try
            {
                // Runs under the same lock as Connect and sets endOfData before closing, so a
                // later Connect returns without reopening; exceptions are logged, not thrown.
                lock (this)
                {
                    endOfData = true;
                    Dispose();
                    session?.CloseSession();
                }
            }
            catch (Exception e)
            {
                Root.LogException(string.Format("Release playback session on client {0}", e));
            }
        }

        List<DateTimeAndCount> IReader.GetDatesAvaiableList()
        {
            // The answer arrives later through NewCommand, so this returns the list already held,
            // which is null until a first answer has arrived.
            SendCommandGetAvailableDates();
            return AvailableDatesList;
        }

        public bool IsRemoteReader
        {
            get { return true; }
        }

        public bool IsLogged
        {
            get { return logged; }
            set { logged = value; }
        }

        string message = "";

        /// <summary>
        /// Clears status and buffer, connects if needed, waits for login, makes sure
        /// Share_Media_File has been answered, then seeks to selectDay; isInitialize becomes true
        /// only when the seek is confirmed.
        /// </summary>
        public void Initialize(DateTime selectDay, int hour, int min, int sec)
        {
            IsLimitConnectionsExceeded = false;
            message = "";
            info = "";
            isInitialize = false;
            if (!IsConnected)
            {
                Connect();
                // This Connect call does not wait for login, so the pause gives the login exchange
                // time to start before MakeSureIsLogged waits.
                Thread.Sleep(100);
            }
            buffer.ClearAll();
            // The counter starts from zero because the cleared buffer and new position make
            // earlier requests irrelevant.
            framesToDownload = 0;

            endOfData = false;
            if (MakeSureIsLogged())
            {
                endVideoStream = false;
                if (!bCameraReady)
                {
                    // If the file share is not answered within 5 s, Initialize returns and
                    // isInitialize stays false.
                    if (SendCommandSynchro(CommandParameters.Share_Media_File, CommandType.Command,
                        path, ref cameraSetSent, 5000))
                    {
                        SendCommandGetRecordInfo();
                    }
                    else return;
                }

                DateTime start = selectDay;
                // Cleared so that a success from an earlier seek is not mistaken for this one.
                bTimeSetOk = false;
                if (SendCommandSynchro(CommandParameters.ShareMediaTimeStamp, CommandType.Command,
                    start, ref startTimeSet, 5000))
                {
                    isInitialize = bTimeSetOk;
                }
            }
        }

        public bool Dispose()
        {
            // Marks the stream finished without closing the session, which Release does.
            endOfData = true;
            return true;
        }

        public int GetBufferFill()
        {
            // Treats 100 buffered frames as full: 42 gives 42, and 130 is capped at 100.
            double f = ((double)buffer.BufferCount / 100) * 100;
            if (f > 100)
                return 100;
            return (int)f;
        }

        string info = "";
        public string Info
        {
            // Priority order: the server's text message, then no records, then a dead session,
            // otherwise empty.
            get
            {
                if (!string.IsNullOrEmpty(message))
                    return message;
                if (NoRecords)
                    return StaticTexts.text_NoRecords;
                if (session != null)
                {
                    if (session.IsDead)
                    {
                        return StaticTexts.text_disconnected;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// The date of the last FillDay call; MinValue means no day has been chosen yet.
        /// </summary>
        DateTime LastFillDay = DateTime.MinValue;

        public void FillMin(ref ISecInfoFrame[] secounds, DateTime time)
        {
        }




        /// <summary>
        /// Frames that are not full are skipped, and at speed 1 or below a frame more than 5 s
        /// older than minDateTime is skipped too; for example, with minDateTime 12:00:10 a frame at
        /// 12:00:03 (7 s older) is skipped and the loop continues. The wait lasts at most 500 ms.
        /// </summary>
        public IDataItem GetNextFullVideo(DateTime minDateTime)
        {
            IDataItem item = null;
            minimalFramesCount = 5;
            try
            {
                if (endOfData) return null;
                if (session == null) return null;
                if (session.IsDead) return null;
                FillBufferForwardFull(minDateTime);

                DateTime start = DateTime.Now;

                do
                {
                    item = buffer.GetFrame();
                    if (item == null)
                    {
                        if (start.AddMilliseconds(500) < DateTime.Now)
                        {
                            break;
                        }
                        Thread.Sleep(10);
                    }
                    else
                    {
                        // A skipped item has already been taken from the buffer, so it is lost,
                        // not kept for later.
                        if (!item.IsFullFrame)
                            item = null;
                        else if (cam.Speed <= 1)
                            if ((minDateTime - item.DataTimeStamp).TotalSeconds > 5)
                                item = null;
                    }
                } while (item == null);
            }
            catch
            {
            }
            // Keeps the requested time unless the returned frame is later than it, in which case
            // MinValue is stored.
            timeLastGetReq = minDateTime;
            if (item != null)
            {
                if ((item.DataTimeStamp - minDateTime).TotalSeconds > 0)
                    timeLastGetReq = DateTime.MinValue;
            }
            return item;
        }


        /// <summary>
        /// Mirrors GetNextFullVideo going backward: at speed 1 or below, full frames more than 5 s
        /// after timeMax are skipped, and waiting stops after 500 ms.
        /// </summary>
        public IDataItem GetPrevFullFrame(DateTime timeMax)
        {
            IDataItem item = null;
            minimalFramesCount = 5;
            try
            {
                if (endOfData) return null;
                if (session == null) return null;
                if (session.IsDead) return null;

                FillBufferBack(timeMax);
                item = null;
                DateTime start = DateTime.Now;

                do
                {
                    item = buffer.GetFrame();
                    if (item == null)
                    {
                        if (start.AddMilliseconds(500) < DateTime.Now)
                        {
                            break;
                        }

                        Thread.Sleep(10);
                    }
                    else
                    {
                        if (!item.IsFullFrame)
                            item = null;
                        else if (cam.Speed <= 1)
                            if ((item.DataTimeStamp - timeMax).TotalSeconds > 5)
                                item = null;
                    }
                } while (item == null);
            }
            catch
            {
            }
            // Same rule as the forward getter: MinValue is stored when the frame is later than
            // timeMax.
            timeLastGetReq = timeMax;
            if (item != null)
            {
                if ((item.DataTimeStamp - timeMax).TotalSeconds > 0)
                    timeLastGetReq = DateTime.MinValue;
            }
            return item;
        }

        public DateTime GetTimeNearFrame(DateTime time)
        {
            return DateTime.MinValue;
        }

        public void ClearNetBuffer()
        {
            buffer.ClearAll();
        }
        bool overwriteReading;
        /// <summary>
        /// Comes from the application root's current login, not from the server session.
        /// </summary>
        public User User { get { return Root.BaseQuasarenRoot.CurrentLogin.User; } }
        public bool OverwriteReading
        {
            get
            {
                return overwriteReading;
            }

            // Each assignment is sent to the server, but only while logged in; the local value
            // changes either way.
            set
            {
                overwriteReading = value;
                SendCommandSetReadingMode(value);
            }
        }

        /// <summary>
        /// Returns at once when logged in, and returns false with no live session or when over the
        /// connection limit; otherwise it re-checks logged continuously for up to 3 seconds.
        /// </summary>
        bool MakeSureIsLogged()
        {
            if (IsLogged)
                return true;
            if (!IsConnected)
                return false;
            if (IsLimitConnectionsExceeded)
                return false;
            DateTime start = DateTime.Now;
            while (true)
            {
                if (IsLogged)
                {
                    return true;
                }
                if (start.AddMilliseconds(3000) < DateTime.Now)
                {
                    return false;
                }
            }
        }
        System.Version serverVersion;

        public System.Version ServerVersion
        {
            get { return serverVersion; }
            // Setting a version newer than the built-in threshold enables one-full-frame backward
            // requests; a null value leaves the setting unchanged.
            set
            {
                serverVersion = value;
                if (serverVersion != null)
                {
                    isSupportedOneFullFramePrev = serverVersion > new System.Version(1, 26, 9);
                }
            }
        }

        public bool IsLimitConnectionsExceeded { get; set; }

        /// <summary>
        /// Chooses which request FillBufferBack sends.
        /// </summary>
        bool isSupportedOneFullFramePrev = false;

        public ICamera LiveStream => cam?.BaseCamera;

        public class PlaybackClientEventArgs : EventArgs
        {
            public string nothingImportant = "";
            public PlaybackClientEventArgs() : base() { }
        }
        public delegate void PlaybackClientEventHandler(object sender, PlaybackClientEventArgs e);
        /// <summary>
        /// Set when an empty or undecodable frame arrives, and cleared by Initialize.
        /// </summary>
        bool endVideoStream = false;
        bool datesAvailableSent = false;
        /// <summary>
        /// Used as the SendCommandSynchro flag for the seek and set by the ShareMediaTimeStamp
        /// reply.
        /// </summary>
        bool startTimeSet = false;
        /// <summary>
        /// While true, every frame request method returns without sending; a successful seek clears
        /// it.
        /// </summary>
        bool blockedGetingNewFrames = false;
        string text_Disconnected = "Disconnect";

        public object GetChecksumFromFileHeader(string path)
        {
            return null;
        }

        public bool SetNextStream()
        {
            return false;
        }

        public DateTime GetBeginTimeFromFileHeader(string path)
        {
            return DateTime.MinValue;
        }

        public DateTime GetEndTimeFromFileHeader(string path)
        {
            return DateTime.MinValue;
        }

        private string text_WaitingForDateDetail = "Waiting for date detail.";
    }


}
