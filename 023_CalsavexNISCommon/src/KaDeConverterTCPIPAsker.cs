using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Converters for KaDe device's poseidon
    /// </summary>
    public class KaDeConverterTCPIPAsker
    {
        /// <summary>
        /// Bool to enable or disable the force asking connection for the KaDeConverterTCPIP
        /// </summary>
        public bool ask;

        /// <summary>
        /// TCP/IP address
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Port number for the TCP connection
        /// </summary>
        public int PortNb { get; set; }

        /// <summary>
        /// Poseidon ID number
        /// </summary>
        public long KaDeId { get; set; }

        /// <summary>
        /// Poseidon password
        /// </summary>
        public List<int> PasswordsList { get; set; }

        /// <summary>
        /// Poseidon address
        /// </summary>
        public List<int> AddressesList { get; set; }

        /// <summary>
        /// Lock object shared by GetVersion and each pass of the ask loop, so a version request
        /// never interleaves with polling on the single shared TcpClient and stream.
        /// </summary>
        private object dual = new object();

        /// <summary>
        /// TcpClient to talk with Poseidon
        /// </summary>
        private System.Net.Sockets.TcpClient tcpClient;

        /// <summary>
        /// Class to get and send information with Poseidon
        /// </summary>
        private NetworkStream networkStream;

        /// <summary>
        /// Thread to be able to ask in parralel on many KaDeConverterTCPIP
        /// </summary>
        private Thread askThread;

        /// <summary>
        /// Employee code to add or remove to the KaDeConverterTCPIP
        /// </summary>
        private int employeeCode;

        /// <summary>
        /// Card number to add or remove to the KaDeConverterTCPIP
        /// </summary>
        private string cardNumber;

        /// <summary>
        /// Count of "no answer" from the KaDeConverterTCPIP
        /// </summary>
        private int[] checkCount;

        /// <summary>
        /// Constructor of class KaDeConverterTCPIPAsker
        /// </summary>
        public KaDeConverterTCPIPAsker()
        {

        }

        /// <summary>
        /// Constructor of class KaDeConverterTCPIPAsker
        /// </summary>
        public KaDeConverterTCPIPAsker(long kadeId, string ip, int address, int password)
        {
            // Single-address constructor: the lists hold one entry each, and index i in
            // AddressesList must match index i in PasswordsList because the ask loop pairs them by
            // position.
            AddressesList = new List<int>();
            AddressesList.Add(address);

            KaDeId = kadeId;
            IP = ip;
            // The port is always set to 50000 here; the parameterless constructor leaves PortNb at
            // 0 until it is assigned.
            PortNb = 50000;

            PasswordsList = new List<int>();
            PasswordsList.Add(password);
        }

        /// <summary>
        /// Read logs on KaDeConverterTCPIP and start by asking for the current information of the controler
        /// </summary>
        public void StartAsking()
        {
            ReadAlarmsEventsAndStartAsking();
        }

        /// <summary>
        /// Get the version of the KaDeConverterTCPIP.
        /// </summary>
        public bool GetVersion(AppObject cont, int address)
        {
            lock (dual)
            {
                // Short pause before sending, in line with the 20 to 50 ms gaps used around every
                // other exchange with the converter.
                Thread.Sleep(50);

                // Reading is given up to 1000 ms and the connection is closed afterwards, so the
                // next exchange opens a fresh socket.
                byte[] data = SendAndReadAswer(cont, KaDeProtocol.GetControlerVersion(address), 1000, true);

                if (data != null)
                {
                    var res = new KaDeVersion(data);
                    // A constructor result is never null, so this check always passes; the only
                    // way to return false is a null reply.
                    if (res != null)
                    {
                        ((cont as KaDeControllerConverterTCPIP)).Version = res.SoftwareVersion;
                        ((cont as KaDeControllerConverterTCPIP)).ControlerType = res.ContType.ToString();
                        ((cont as KaDeControllerConverterTCPIP)).InputNb = res.InputNb;
                        ((cont as KaDeControllerConverterTCPIP)).OutputNb = res.OutputNb;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Send a message and read the KaDeConverterTCPIP answer
        /// </summary>
        /// <param name="cont">Info from the KaDeConverterTCPIP</param>
        /// <param name="msg">The message to send</param>
        /// <param name="readTimeout">Read time out</param>
        /// <param name="closeConnection">Close the connection after the answer</param>
        private byte[] SendAndReadAswer(AppObject cont, byte[] msg, int readTimeout, bool closeConnection)
        {
            byte[] ret = null;

            try
            {
                // The connection is opened lazily and reused until CloseConnectionWithAsker clears
                // both fields, so both fields must be nulled together.
                if (tcpClient == null)
                {
                    tcpClient = new TcpClient(IP, PortNb);
                    // The socket receive timeout is 2000 ms, which bounds each blocking ReadByte
                    // separately from the readTimeout polling in ReadPacket.
                    tcpClient.Client.ReceiveTimeout = 2000;
                }

                if (networkStream == null)
                    networkStream = tcpClient.GetStream();

                if (networkStream != null && networkStream.CanWrite)
                {

                    // The pauses around the write give the device time before and after a command;
                    // the 50 ms after the write also precedes the first DataAvailable check.
                    Thread.Sleep(20);
                    networkStream.Write(msg, 0, msg.Length);
                    Thread.Sleep(50);
                    ret = ReadPacket(readTimeout);

                }
            }
            catch (Exception)
            {
                (cont as KaDeControllerConverterTCPIP).Disconnect();
                (cont as KaDeControllerConverterTCPIP).AllowAsk = false;
            }
            finally
            {
                // This runs on both success and failure, so a failed exchange with closeConnection
                // false still leaves the socket open for the next call.
                if (closeConnection)
                    CloseConnectionWithAsker();
            }

            return ret;
        }

        /// <summary>
        /// Wait and read the packet history sent by the KaDeConverterTCPIP
        /// </summary>
        /// <param name="timeout">Time out</param>
        private byte[] ReadPacket(int timeout)
        {
            try
            {
                byte[] ret = null;
                // Polls every 30 ms while no data is available; for example, a timeout of 2000
                // gives at most 66 waits, about 1980 ms. With a timeout of 50 there is only one
                // wait.
                for (int i = 1; networkStream != null && !networkStream.DataAvailable && (i * 30) < timeout; i++)
                {
                    Thread.Sleep(30);
                }

                if (networkStream != null && networkStream.DataAvailable)
                {
                    int data = 0;
                    List<byte> bytes = new List<byte>();

                    // Reads byte by byte until the packet ends with 0x45 0x0D. At least three
                    // bytes are required first, so a two-byte terminator alone does not end the
                    // packet.
                    while ((bytes.Count <= 2) || (bytes[bytes.Count - 2] != 0x45 || bytes[bytes.Count - 1] != 0x0d))
                    {
                        if (networkStream != null)
                        {
                            data = networkStream.ReadByte();
                            if (data != -1)
                            {
                                bytes.Add((byte)data);
                            }
                            else
                            {
                                // End of stream in the middle of a packet drops everything read so
                                // far, so the caller sees no answer rather than a partial one.
                                return null;
                            }
                        }
                    }
                    ret = bytes.ToArray();
                }
                return ret;
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("KaDeConverterTCPIPAsker.ReadPacket: " + ex.Message);
                // Any read error closes the connection, so the next send reconnects.
                CloseConnectionWithAsker();
                return null;
            }
        }

        /// <summary>
        /// Close the stream and the TCP connection with the KaDeConverterTCPIP
        /// </summary>
        private void CloseConnectionWithAsker()
        {
            if (networkStream != null)
            {
                networkStream.Close();
                networkStream = null;
            }

            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
        }

        /// <summary>
        /// Start the "ask thread" if it's not already running
        /// </summary>
        private void ReadAlarmsEventsAndStartAsking()
        {

            // Only one ask thread may run per instance; calling StartAsking again while it is
            // alive does nothing.
            if (askThread == null || !askThread.IsAlive)
            {
                askThread = new Thread(this.Ask);
                askThread.Name = "KaDe converter TCPIP asker " + IP.ToString();
                // As a background thread it does not keep the process alive at shutdown.
                askThread.IsBackground = true;
                askThread.Start();
            }
        }

        /// <summary>
        /// Get the employee code and card number to add or edit and send them to the queue command of the thread
        /// </summary>
        /// <param name="employeeCode">Employee code to add or remove to the Converter</param>
        /// <param name="cardNumber">Card number to add or remove to the Converter</param>
        public void SendingDeleteCard(int employeeCode, string cardNumber, int index)
        {
            // These values are stored on the instance and read later by SendAllCommands on the ask
            // thread, so a later call overwrites them before the queued commands are sent.
            this.employeeCode = employeeCode;
            this.cardNumber = cardNumber;

            foreach (int address in AddressesList)
            {
                var cont = GetControllerConverterTCPIP(address);
                if (cont != null)
                {
                    (cont as KaDeControllerConverterTCPIP).AllowAsk = false;
                    (cont as KaDeControllerConverterTCPIP).commandQueue.Enqueue(KaDeProtocol.GetExitMonitoringMode(address));
                    (cont as KaDeControllerConverterTCPIP).cardOperation = 0;
                    (cont as KaDeControllerConverterTCPIP).commandQueue.Enqueue(KaDeProtocol.DeleteCard(address, employeeCode, PasswordsList[index]));
                }
            }
        }

        /// <summary>
        /// Send the commands to Poseidon to edit or add a card
        /// </summary>
        /// <param name="cardParams">Employee information to add or edit to the Converter</param>
        /// <param name="operation">Operation (0x01 = "add or change", 0x02 = "Delete")</param>
        /// <param name="index">Index for pass words dictionary</param>
        public void SendingAddModifyCard(CardParameters cardParams, byte operation, int index)
        {
            for (int i = 0; i < AddressesList.Count; i++)
            {
                // The index argument is overwritten with the loop position, so the password used
                // is always the one paired with each address, not the one the caller passed.
                index = i;
                int address = AddressesList[i];

                AppObject cont = GetControllerConverterTCPIP(address);
                if (cont != null)
                {
                    // Polling for this controller stops and an exit-monitoring command is queued
                    // ahead of the card command, so the card command is sent after leaving
                    // monitoring mode.
                    ExitMonitoringModeAndStopAsking(cont);

                    (cont as KaDeControllerConverterTCPIP).cardOperation = operation;
                    cardNumber = cardParams.CardNumber;

                    employeeCode = int.Parse(cardParams.EmployeeId);
                    long cardNb = long.Parse(cardParams.CardNumber);
                    byte cardGroup = (byte)cardParams.CardAccessGroupId;
                    byte firstCard = (byte)((cardParams.FirstCard == true) ? 1 : 0);

                    // When no keypad is required, the value 16777215 (0xFFFFFF, the largest 24-bit
                    // value) is sent as the PIN.
                    int pinCode = cardParams.WaitForKeypad == "1" ? int.Parse(cardParams.KeypadCode) : 16777215;
                    // Flag byte: adds 16 for PermitDismissSecurity and 1 for using an end date;
                    // for example, both set gives 17.
                    byte validity = (byte)(((cardParams.PermitDismissSecurity) ? 16 : 0) + ((cardParams.UsingEndDate == "1") ? 1 : 0));

                    // Keeps the part of EndDate before the first colon and strips dashes and
                    // spaces; for example, "2030-12-31 23:59" becomes the integer 20301231. An
                    // EndDate without a colon makes Substring throw.
                    int firstDateIndex = cardParams.EndDate.IndexOf(":");
                    int firstDate = int.Parse(cardParams.EndDate.Substring(0, firstDateIndex).Replace("-", "").Replace(" ", ""));

                    // If readers are not allowed, the card is deleted instead of written. The flag
                    // is then reset, so each add needs ReadersAllowed set again.
                    if ((cont as KaDeControllerConverterTCPIP).ReadersAllowed)
                    {
                        (cont as KaDeControllerConverterTCPIP).commandQueue.Enqueue(KaDeProtocol.AddModifyCard(address, employeeCode, cardNb, cardGroup, firstCard, validity, firstDate, pinCode, PasswordsList[index]));
                    }
                    else
                    {
                        (cont as KaDeControllerConverterTCPIP).commandQueue.Enqueue(KaDeProtocol.DeleteCard(address, employeeCode, PasswordsList[index]));
                    }

                    (cont as KaDeControllerConverterTCPIP).ReadersAllowed = false;
                }
            }

        }

        /// <summary>
        /// Exit the monitoring mode of the Controler and stop asking
        /// </summary>
        /// <param name="cont">Controler to ask on</param>
        /// <returns></returns>
        private bool ExitMonitoringModeAndStopAsking(AppObject cont)
        {
            if (cont != null)
            {
                (cont as KaDeControllerConverterTCPIP).AllowAsk = false;
                (cont as KaDeControllerConverterTCPIP).commandQueue.Enqueue(KaDeProtocol.GetExitMonitoringMode((cont as KaDeControllerConverterTCPIP).Address));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ask for new alarms and events every 150 ms
        /// </summary>
        private void Ask()
        {
            // firstAsk and checkCount are sized once, so the address list must not change size
            // while the loop runs.
            bool[] firstAsk = new bool[AddressesList.Count()];
            checkCount = new int[AddressesList.Count()];

            for (int i = 0; i < AddressesList.Count(); i++)
            {
                var cont = GetControllerConverterTCPIP(AddressesList[i]);

                firstAsk[i] = true;
                Thread.Sleep(50);
                // Polling stops when ask becomes false; it is checked after each controller in the
                // loop.
                ask = true;

                // Puts every controller into monitoring mode once before polling starts, closing
                // the socket after each one.
                if (cont != null)
                    SendAndReadAswer(cont, KaDeProtocol.GetEnterMonitoringMode(AddressesList[i]), 2000, true);
            }

            while (ask)
            {
                for (int i = 0; i < AddressesList.Count(); i++)
                {

                    AppObject cont = GetControllerConverterTCPIP(AddressesList[i]);

                    if (cont != null)
                    {
                        lock (dual)
                        {
                            if ((cont as KaDeControllerConverterTCPIP).AllowAsk)
                            {
                                if ((cont as KaDeControllerConverterTCPIP).firstLostConnection && firstAsk[i])
                                {
                                    Thread.Sleep(50);
                                    firstAsk[i] = false;
                                }

                                List<Log> currentLogs = GetNewEventOrAlarm(i, AddressesList[i], PasswordsList[i]);

                                // A batch is dropped entirely if any entry is null, because
                                // GetEvent or GetAlarm may have produced a null.
                                if (!currentLogs.Contains(null))
                                {
                                    foreach (var ev in currentLogs)
                                    {
                                        Kernel.Instance.AddLog(ev);
                                    }
                                }
                            }

                            // Queued commands are sent even when AllowAsk is false; that is how
                            // card commands get through after polling stops.
                            SendAllCommands(cont);
                        }
                    }

                    if (!ask)
                        break;

                    Thread.Sleep(150);
                }
            }

            // On exit the address and password lists are cleared, so the instance needs new
            // addresses before it can be started again.
            AddressesList.Clear();
            PasswordsList.Clear();
            askThread = null;
        }

        /// <summary>
        /// Get the new events and alarms since the last one in the KaDeConverterTCPIP
        /// </summary>
        /// <param name="ind">In exporation asking "ind" is passed to "checkCount" index to check the connection</param>
        /// <param name="address">Address of the Converter</param>
        /// <param name="password">Password of the Converter</param>
        /// <param name="saveLatest">Save or not the last logs (to prevent to erase the last action in database)</param>
        /// <returns></returns>
        private List<Log> GetNewEventOrAlarm(int ind, int address, int password, bool saveLatest = true)
        {
            List<Log> events = new List<Log>();
            AppObject cont = GetControllerConverterTCPIP(address);

            if (cont != null)
            {
                var data = SendAndReadAswer(cont, KaDeProtocol.GetInformToSendState(address), 2000, false);

                if (data == null && (cont as KaDeControllerConverterTCPIP).AllowAsk)
                {
                    // Three missed answers in a row while asking is allowed disconnect the
                    // controller and stop asking; any answer resets the count.
                    checkCount[ind]++;
                    if (checkCount[ind] >= 3)
                    {
                        (cont as KaDeControllerConverterTCPIP).AllowAsk = false;
                        checkCount[ind] = 0;
                        CloseConnectionWithAsker();
                        (cont as KaDeControllerConverterTCPIP).Disconnect();
                    }
                }
                else
                    checkCount[ind] = 0;

                // Byte 3 of a packet selects its kind: 0xCA is an event and 0xB1 is an alarm.
                // Further packets already waiting are drained with a short 50 ms read.
                while (data != null && data.Length > 3)
                {
                    if (data[3] == 0xCA)
                    {
                        KaDeEventBase e = new KaDeEvent(data, 4, 0);

                        CheckIfNeedToSynchronizeTime(cont, address, password, e);

                        var l = (cont as KaDeControllerConverterTCPIP).GetEvent(e);
                        events.Add(l);
                        if (saveLatest)
                            (cont as KaDeControllerConverterTCPIP).LastEvent = e;
                    }
                    else if (data[3] == 0xB1)
                    {
                        KaDeAlarmBase a = new KaDeAlarm(data, 4, 0);

                        var l = (cont as KaDeControllerConverterTCPIP).GetAlarm(a);
                        events.Add(l);
                        if (saveLatest)
                            (cont as KaDeControllerConverterTCPIP).LastAlarm = a;
                    }
                    data = ReadPacket(50);
                }

                // The stream is kept open while draining and closed only after the last packet.
                CloseConnectionWithAsker();
            }
            return events;
        }

        /// <summary>
        /// Check and synchronize the hour if needed
        /// </summary>
        /// <param name="cont">Controler to check the hour</param>
        /// <param name="address">Address of the controler</param>
        /// <param name="password">Password of the controler</param>
        /// <param name="ev">New event to check (to get the difference between the hour of the software and the controler</param>
        private void CheckIfNeedToSynchronizeTime(AppObject cont, int address, int password, KaDeEventBase ev)
        {
            // The controller clock is reset when an event time is more than 30 seconds away from
            // local time in either direction.
            if (ev.EventTime < DateTime.Now.AddSeconds(-30) || DateTime.Now.AddSeconds(30) < ev.EventTime)
            {
                Thread.Sleep(50);
                SendAndReadAswer(cont, KaDeProtocol.GetAdjustTime(address, DateTime.Now, password), 2000, false);
            }
        }

        /// <summary>
        /// Read the events bases and queue them
        /// </summary>
        /// <param name="address">Address of the KaDeConverterTCPIP</param>
        /// <param name="password">Password of the KaDeConverterTCPIP</param>
        private void ReadEvents(int ind, int address, int password, List<Log> currentLogs)
        {
            List<KaDeEventBase> events = new List<KaDeEventBase>();
            List<KaDeEventBase> eventsPacket = null;
            int iter = 1;
            AppObject cont = GetControllerConverterTCPIP(address);

            if (cont != null)
            {
                do
                {
                    var data = SendAndReadAswer(cont, KaDeProtocol.GetEventQuestion(address, password), 4000, true);
                    if (data != null && StaticToolsProtocol.EventCheckCRC(data))
                    {
                        eventsPacket = KaDeProtocol.GetEventsFromPacket(data, ref iter);
                        events.AddRange(eventsPacket);
                    }
                    else
                        eventsPacket = null;

                    Thread.Sleep(50);
                    // Every time the total reaches a multiple of 100, live events are also polled,
                    // with saveLatest false so LastEvent is left alone. A total of 0 also matches,
                    // so an empty first packet triggers a poll too.
                    if (events.Count % 100 == 0)
                    {
                        List<Log> ev = GetNewEventOrAlarm(ind, address, password, false);
                        currentLogs.AddRange(ev);
                        Thread.Sleep(50);
                    }
                } while (eventsPacket != null && eventsPacket.Count == 10);

                (cont as KaDeControllerConverterTCPIP).AddNewEvents(events);
            }
        }

        /// <summary>
        /// Read the alarms base and queue them
        /// </summary>
        /// <param name="address">Address of the KaDeConverterTCPIP</param>
        /// <param name="password">Password of the KaDeConverterTCPIP</param>
        private void ReadAlarms(int ind, int address, int password, List<Log> currentEvents)
        {
            List<KaDeAlarmBase> alarms = new List<KaDeAlarmBase>();
            List<KaDeAlarmBase> alarmsPacket = null;
            int iter = 1;
            AppObject cont = GetControllerConverterTCPIP(address);

            if (cont != null)
            {
                do
                {
                    var data = SendAndReadAswer(cont, KaDeProtocol.GetAlarmQuestion(address, password), 4000, true);
                    if (data != null && StaticToolsProtocol.EventCheckCRC(data))
                    {
                        alarmsPacket = KaDeProtocol.GetAlarmsFromPacket(data, ref iter);
                        alarms.AddRange(alarmsPacket);
                    }
                    else
                        alarmsPacket = null;

                    Thread.Sleep(50);
                    if (alarms.Count % 100 == 0)
                    {
                        List<Log> ev = GetNewEventOrAlarm(ind, address, password, false);
                        currentEvents.AddRange(ev);
                        Thread.Sleep(50);
                    }
                } while (alarmsPacket != null && alarmsPacket.Count == 10);

                (cont as KaDeControllerConverterTCPIP).AddNewAlarms(alarms);
            }
        }

        /// <summary>
        /// Send all the queued commands of the controler
        /// </summary>
        /// <param name="cont">Controler to send the commands to</param>
        private void SendAllCommands(AppObject cont)
        {
            // Drains the queue completely, sending each command with its own connection and
            // checking each answer against the current employeeCode and cardNumber.
            while (!(cont as KaDeControllerConverterTCPIP).commandQueue.IsEmpty)
            {
                byte[] command;
                if ((cont as KaDeControllerConverterTCPIP).commandQueue.TryDequeue(out command))
                {
                    (cont as KaDeControllerConverterTCPIP).PreSendModifyDatabase(command, employeeCode, cardNumber);
                    byte[] answer = SendAndReadAswer(cont, command, 2000, true);
                    (cont as KaDeControllerConverterTCPIP).CheckIfCardSent(answer, command, employeeCode, cardNumber, cont);
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Get the controler of this converter with the given address
        /// </summary>
        /// <param name="address">Address of the controler</param>
        private AppObject GetControllerConverterTCPIP(int address)
        {
            // A controller is matched by parent KaDeId, IP and address; it returns null when there
            // is none, and every caller checks for that.
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(KaDeId)
                .Where(c => c is KaDeControllerConverterTCPIP
                    && (c as KaDeControllerConverterTCPIP).IP == IP
                    && (c as KaDeControllerConverterTCPIP).Address == address)
                .FirstOrDefault();
        }
    }
}
