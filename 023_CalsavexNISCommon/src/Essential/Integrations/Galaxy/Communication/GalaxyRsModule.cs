/*
 * Talks to a Galaxy panel over a serial port. SetModule stores the port settings and the password,
 * and it must run before SetConnection, which reopens the port and starts a background reader
 * thread. The reader appends incoming bytes to rawData under _responsesModificationLock and cuts
 * them into packets by header length. Events are paired and raised through TriggerGalaxyEvent, and
 * other packets are queued in responses. SendAndReadByMainChannel writes a request and polls
 * responses for up to a second for a reply that the protocol matches to it. When the panel asks
 * for the password, the reader runs checkConnection again on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Utilities;

namespace Calsavex.NIS.Common.Essential.Integrations.Galaxy.Communication
{
    public class GalaxyRsModule : GalaxyModuleBase
    {
        private int baudRate { get; set; }
        private int comNumber { get; set; }
        private int dataBits { get; set; }
        private StopBits stopBit { get; set; }
        private Parity parity { get; set; }
        /// <summary>
        /// Set from the login reply by setSiaLevelFromDevice; only digits below 5 are accepted.
        /// </summary>
        private int siaLevel { get; set; }
        /// <summary>
        /// Password reused for the automatic re-login when the panel requests it.
        /// </summary>
        public string decryptedPassword {get;set;}
        private SerialPort serialport;
        /// <summary>
        /// Shared between callers and the reader thread; volatile so that the reader loop sees a
        /// false written by CloseConnection or PermanentlyDisconnect.
        /// </summary>
        private volatile bool isActive;


        private Thread serialPortWorkerThread;
        /// <summary>
        /// Bytes received but not yet cut into packets; cleared by SetConnection and after a
        /// request times out.
        /// </summary>
        private byte[] rawData = new byte[0];
        private byte[] response = new byte[0];
        private System.IO.Stream baseStream;
        private GalaxyLogType errorLogType;
        /// <summary>
        /// First part of an event, held until its long description arrives.
        /// </summary>
        private byte[] eventData;
        /// <summary>
        /// True while SerialPortWorker is running; SetConnection starts a new reader only when it
        /// is false.
        /// </summary>
        private bool serialPortReaderWorks;
        private byte[] passwordPacket;

        public string PortName(int i) { return "COM" + i; }
        /// <summary>
        /// Non-event packets waiting to be claimed by SendAndReadByMainChannel. The list is guarded
        /// by _responsesModificationLock, and entries older than 15 seconds are pruned whenever a
        /// new one is added.
        /// </summary>
        private List<MessageWithTimeStamp> responses = new List<MessageWithTimeStamp>();

        /// <summary>
        /// Lets only one request at a time wait for its reply, so replies cannot be claimed by the
        /// wrong caller.
        /// </summary>
        private object sendAndReadSync = new object();
        /// <summary>
        /// Accepted values for the second byte of a packet; ProcessData drops the buffer when that
        /// byte is not in this list.
        /// </summary>
        private List<byte> blockCodes = new List<byte> { 0x30, 0x38, 0x39, 0x43, 0x4E, 0x4F, 0x40, 0x3F, 0x23, 0x41, 0x58 };
        private object _responsesModificationLock = new object();
        /// <summary>
        /// Serialises writes to the port, including acks sent from the reader thread while a caller
        /// is sending.
        /// </summary>
        private object sendSync = new object();

        public GalaxyRsModule()
        {

        }
        /// <summary>
        /// Stores the settings that SetConnection applies; it does not open the port.
        /// </summary>
        public void SetModule(int baudRate, int comNumber, int dataBits, StopBits stopBit, Parity parity, GalaxyLogType lt, string password)
        {
            this.baudRate = baudRate;
            this.comNumber = comNumber;
            this.dataBits = dataBits;
            this.stopBit = stopBit;
            this.parity = parity;
            errorLogType = lt;
            decryptedPassword = password;
        }
        /// <summary>
        /// Returns 1 when the reply's second byte is 0x40, after reading the SIA level from that
        /// reply. It returns 2 when that byte is 0x39, and 0 otherwise. A timeout yields an empty
        /// array, which fails the Length &gt; 1 check and gives 0.
        /// </summary>
        public override short checkConnection(string Password)
        {
            short res = 0;
            var sendCode = GalaxyProtocol.sendCode(Password);
            passwordPacket = sendCode;
            var recResult = SendAndReadByMainChannel(sendCode);
            if (recResult != null && recResult.Length > 1 && recResult[1] == 0x40)
            {
                setSiaLevelFromDevice(recResult);
                res = 1;
            }
            else if (recResult != null && recResult.Length > 1 && recResult[1] == 0x39)
                res = 2;


            return res;
        }

        /// <summary>
        /// Runs the SIA parsing on the given buffer and returns siaLevel, which keeps its previous
        /// value if nothing in the buffer matches.
        /// </summary>
        public int setSiaTest(byte[] configResponse)
        {
            setSiaLevelFromDevice(configResponse);
            return siaLevel;
        }

        /// <summary>
        /// Scans for byte 0x41 followed by 0x4C and reads the next byte as a single ASCII digit;
        /// the first digit below 5 becomes siaLevel and ends the scan. Example: 0x41, 0x4C, then
        /// ASCII "3" give level 3. A non-digit, a digit of 5 or more, or a pair at the very end is
        /// skipped, and the scan resumes after that 0x41.
        /// </summary>
        private void setSiaLevelFromDevice(byte[] configResponse)
        {
            List<byte> config = new List<byte>(configResponse);
            int start = 0;
            bool end = false;
            while (end == false || start == config.Count)
            {
                int sia = config.IndexOf(0x41, start);
                // Stops when no 0x41 remains or the match is the last byte, which also prevents
                // reading past the end at sia + 1.
                if (sia == -1 || sia + 1 >= config.Count)
                    break;
                start = sia + 1;
                if (config[sia + 1] == 0x4c)
                {
                    try
                    {
                        if (Convert.ToInt32(System.Text.Encoding.ASCII.GetString(new byte[] { config[sia + 2] })) < 5)
                        {
                            siaLevel = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(new byte[] { config[sia + 2] }));
                            end = true;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }


            }
        }
        /// <summary>
        /// Clearing isActive first makes the reader loop exit and stops new sends before the port
        /// is released.
        /// </summary>
        public override void CloseConnection()
        {
            isActive = false;
            disposeSerialPort();
        }

        public override void PermanentlyDisconnect()
        {
            isActive = false;
            disposeSerialPort();
        }

        /// <summary>
        /// Always releases any current port first, which takes 2 seconds. It then reapplies the
        /// settings with 10-second read and write timeouts and discards buffered bytes.
        /// </summary>
        public override void SetConnection()
        {
            disposeSerialPort();

            if (serialport == null)
                serialport = new SerialPort();
            serialport.BaudRate = baudRate;
            serialport.PortName = PortName(comNumber);
            serialport.DataBits = dataBits;
            serialport.StopBits = stopBit;
            serialport.Parity = parity;
            serialport.ReadTimeout = 10000;
            serialport.WriteTimeout = 10000;
            rawData = new byte[0];
            if (!serialport.IsOpen)
            {
                try
                {
                    serialport.Open();
                    baseStream = serialport.BaseStream;
                }
                catch (Exception e)
                {
                    log("Open port error: " + e.ToString(), GalaxyLogType.detailed);
                    // When the open fails, isActive is not set, so later sends are refused until a
                    // successful SetConnection.
                    Disconnect();
                    return;
                }
                isActive = true;
            }

            // A Thread object cannot be started twice, so a fresh one is created and started
            // whenever the reader is not running.
            if (serialPortWorkerThread == null)
                serialPortWorkerThread = new Thread(SerialPortWorker);

            if (!serialPortReaderWorks)
            {
                serialPortWorkerThread.Abort();
                serialPortWorkerThread = new Thread(SerialPortWorker);
                serialPortWorkerThread.Start();
            }
        }

        /// <summary>
        /// Each request is preceded by a sleep of sequenceDelay ms, while the inner call uses the
        /// default of 0. Example: a sequenceDelay of 200 adds 200 ms before each of the two
        /// requests.
        /// </summary>
        public override Tuple<byte[], byte[]> SendAndReadByMainChannel(byte[] request1, byte[] request2, int sequenceDelay)
        {
            Thread.Sleep(sequenceDelay);//<!internal sleep
            byte[] rec1 = SendAndReadByMainChannel(request1);

            Thread.Sleep(sequenceDelay);//<!internal sleep
            byte[] rec2 = SendAndReadByMainChannel(request2);
            return new Tuple<byte[], byte[]>(rec1, rec2);
        }

        /// <summary>
        /// After sleeping sequenceDelay ms, writes the request under sendAndReadSync and checks
        /// responses every 50 ms for up to 1 second. It takes and removes the first queued packet
        /// that passes checkIfResponseIsOk and matches the request.
        /// </summary>
        public override byte[] SendAndReadByMainChannel(byte[] request, int sequenceDelay = 0)
        {
            Thread.Sleep(sequenceDelay);//<!internal sleep
            lock (sendAndReadSync)
            {
                if (isActive)
                {
                    SendPackage(request);
                    if (!isPasswordPacket(request))
                        log("Package sent: " + System.Text.Encoding.UTF8.GetString(request) + " bytes: " + GalaxyTool.ConvertByteArrayToString(request), GalaxyLogType.service);

                    var waitForResponseTime = DateTime.Now.AddMilliseconds(1000);

                    var response = new byte[0];
                    while (waitForResponseTime > DateTime.Now)
                    {
                        lock (_responsesModificationLock)
                        {
                            var messageResponse = responses.Where(r => GalaxyProtocol.checkIfResponseIsOk(r.Data) && GalaxyProtocol.checkIfDataIsResponseOnLastMsg(request, r.Data)).FirstOrDefault();
                            if (messageResponse != null)
                            {
                                response = messageResponse.Data;
                                responses.Remove(messageResponse);
                            }
                        }
                        if (response.Length != 0)
                            return response;

                        Thread.Sleep(50);
                    }
                }

                // Reached on a timeout or when the module is inactive. Clearing the queue and
                // rawData keeps stale data from answering the next request, and the caller
                // receives an empty array rather than null.
                if (!isPasswordPacket(request))
                    log("Package timeout: " + System.Text.Encoding.UTF8.GetString(request) + " bytes: " + GalaxyTool.ConvertByteArrayToString(request), GalaxyLogType.detailed);
                lock (_responsesModificationLock)
                {
                    responses.Clear();
                    rawData = new byte[0];
                }

            }
            return new byte[0];
        }

        private bool isPasswordPacket(byte[] data)
        {
            return data != null && passwordPacket != null && data.SequenceEqual(passwordPacket);
        }

        /// <summary>
        /// Disposes the base stream, closes the port and then always sleeps 2 seconds, so each
        /// close or reconnect blocks the caller for that long.
        /// </summary>
        private void disposeSerialPort()
        {
            try
            {
                baseStream?.Dispose();
            }
            catch (Exception ex)
            {
                log("GalaxyRS BaseStream dispose error " + ex.ToString(), GalaxyLogType.detailed);
            }
            serialport?.Close();
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Loops while isActive. When bytes are waiting, it reads up to 1500 of them, appends them
        /// to rawData and parses the buffer. A closed port or an unexpected error calls Disconnect
        /// and pauses 10 ms, but the loop keeps running; a read timeout only discards the driver's
        /// input buffer. The finally clears serialPortReaderWorks so that SetConnection can start a
        /// new reader.
        /// </summary>
        private void SerialPortWorker()
        {
            serialPortReaderWorks = true;
            log("Serial port reader started", GalaxyLogType.detailed);

            try
            {
                while (isActive)
                {
                    byte[] buffer = new byte[1500];
                    int bytesReaded = 0;
                    try
                    {
                        if (serialport.IsOpen)
                        {
                            if (serialport.BytesToRead > 0)
                            {
                                bytesReaded = baseStream.Read(buffer, 0, 1500);
                                byte[] value = new byte[bytesReaded];
                                System.Buffer.BlockCopy(buffer, 0, value, 0, bytesReaded);
                                lock (_responsesModificationLock)
                                {
                                    rawData = GalaxyTool.ConcatenateArrays(rawData, value);
                                    // The panel asked for the password, so login is sent again on
                                    // a pool thread and any data in the buffer is processed.
                                    if (GalaxyProtocol.passwordRequest(rawData))
                                    {
                                        ThreadPool.QueueUserWorkItem(_ => checkConnection(decryptedPassword));
                                        ProcessData();
                                    }

                                    // Parsing waits for more than two bytes because ProcessData
                                    // reads the second byte and the header length.
                                    if (rawData.Length > 2)
                                        ProcessData();
                                }

                            }
                        }
                        else
                        {
                            log("Error Serial port is closed", GalaxyLogType.detailed);
                            Disconnect();
                            Thread.Sleep(10);
                        }
                    }
                    catch (TimeoutException ex)
                    {
                        log("SerialPortWorker timeout " + ex.ToString(), GalaxyLogType.service);
                        log("------------------- ", GalaxyLogType.detailed);
                        serialport.DiscardInBuffer();
                    }
                    catch (Exception ex)
                    {
                        log("SerialPortWorker exception " + ex.ToString(), GalaxyLogType.detailed);
                        Disconnect();
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception ex)
            {
                log("SerialPortWorker error " + ex.ToString(), GalaxyLogType.detailed);
            }
            finally
            {
                log("Serial port reader stopped", GalaxyLogType.detailed);
                serialPortReaderWorks = false;
                Thread.Sleep(5);
            }
        }
        /// <summary>
        /// Runs with _responsesModificationLock held by the caller and loops while rawData holds at
        /// least one whole packet by its header length. A packet with a listed second byte and a
        /// correct checksum is cut off and handled. Otherwise the whole buffer is dropped, and
        /// parsing waits for new bytes.
        /// </summary>
        private void ProcessData()
        {
            log("Data in buffor :" + rawData.Count().ToString() + " " + System.Text.Encoding.UTF8.GetString(rawData) + " bytes: " + GalaxyTool.ConvertByteArrayToString(rawData), GalaxyLogType.service);
            while (rawData.Length != 0 && rawData.Length >= GalaxyTool.GetPacketLengthFromHeader(rawData))
            {
                if (GalaxyTool.IsAckPacket(rawData))
                {
                    log("Odebrałem pakiet ACK :" + rawData.Count().ToString() + " " + System.Text.Encoding.UTF8.GetString(rawData) + " bytes: " + GalaxyTool.ConvertByteArrayToString(rawData), GalaxyLogType.service);
                    GalaxyProtocol.sendPositiveAck();
                }


                // This is checked on every pass of the loop, so each pass that still sees the
                // request in the buffer queues another login.
                if (GalaxyProtocol.passwordRequest(rawData))
                {
                    ThreadPool.QueueUserWorkItem(_ => checkConnection(decryptedPassword));
                }

                if (blockCodes.Contains(rawData[1]) && GalaxyTool.IsCheckSumCorrect(rawData))
                {
                    var message = ExtractPacketFromRawData();
                    ProcessPacket(message);
                    log("Handled: " + System.Text.Encoding.UTF8.GetString(message), GalaxyLogType.detailed);
                }
                else
                {
                    log("Package handling ERROR: " + System.Text.Encoding.UTF8.GetString(rawData) + " bytes: " + GalaxyTool.ConvertByteArrayToString(rawData), GalaxyLogType.service);
                    SkipOneByte();
                    rawData = new byte[0];
                    break;

                }
            }
        }

        /// <summary>
        /// Splits rawData at the header length, returning the first packet and keeping the rest.
        /// Example: 12 buffered bytes with a header length of 8 return 8 bytes and leave 4.
        /// </summary>
        private byte[] ExtractPacketFromRawData()
        {
            int messageLenght = GalaxyTool.GetPacketLengthFromHeader(rawData);
            var message = new byte[messageLenght];
            Array.Copy(rawData, message, messageLenght);

            var newBuf = new byte[rawData.Length - message.Length];
            Array.Copy(rawData, message.Length, newBuf, 0, rawData.Length - message.Length);
            rawData = newBuf;

            return message;
        }

        /// <summary>
        /// Drops the first buffered byte; rawData must not be empty.
        /// </summary>
        private void SkipOneByte()
        {
            var newBuf = new byte[rawData.Length - 1];
            Array.Copy(rawData, 1, newBuf, 0, rawData.Length - 1);
            rawData = newBuf;
        }

        /// <summary>
        /// Sends an ack first when one is required, then routes the packet. Event messages are held
        /// in eventData. A long description raises the event with the held part and clears it.
        /// Anything else is queued in responses for a waiting request.
        /// </summary>
        private void ProcessPacket(byte[] message)
        {
            if (message.Length == 0)
                return;

            sendAck(message);
            if (GalaxyProtocol.checkIfDataIsEventMsg(message))
            {
                eventData = message;
                log("Event part1: " + System.Text.Encoding.UTF8.GetString(message), GalaxyLogType.detailed);
            }
            else if (GalaxyProtocol.checkIfDataIsLongEventDescription(message))
            {
                log("Event part2: " + System.Text.Encoding.UTF8.GetString(message), GalaxyLogType.detailed);
                TriggerGalaxyEvent(new GalaxyEventData() { Data = eventData, Description = message });
                eventData = null;
            }
            else
            {
                lock (_responsesModificationLock)
                {
                    // Pruning replies older than 15 seconds keeps unclaimed replies from piling up
                    // in the list.
                    var oldDataToClean = responses.Where(r => r.Created < DateTime.Now.AddSeconds(-15)).ToList();
                    if (oldDataToClean.Count > 0)
                        oldDataToClean.ForEach(tr => responses.Remove(tr));

                    responses.Add(new MessageWithTimeStamp(message));
                }
            }
        }


        /// <summary>
        /// Sends nothing while the module is inactive or the port is closed. Write errors are
        /// logged and swallowed, so the caller simply waits out its reply timeout.
        /// </summary>
        private void SendPackage(byte[] data)
        {
            lock (sendSync)
            {
                if (isActive && serialport.IsOpen)
                {
                    try
                    {
                        if (!isPasswordPacket(data))
                            log("Packet sent: " + System.Text.Encoding.UTF8.GetString(data, 0, data.Length), GalaxyLogType.detailed);
                        serialport.Write(data, 0, data.Length);
                    }
                    catch (Exception e)
                    {
                        log("Package sending error: " + e.ToString(), GalaxyLogType.detailed);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The ack is written through SendPackage, so it shares sendSync with request writes.
        /// </summary>
        private void sendAck(byte[] message)
        {
            if (GalaxyProtocol.checkIfDataNeedToSendAck(message))
                SendPackage(GalaxyProtocol.sendPositiveAck());
        }

        /// <summary>
        /// Filters like the Ethernet module's log: a service setting also admits detailed messages.
        /// </summary>
        private void log(string message, GalaxyLogType logType)
        {
            if (errorLogType == logType || (errorLogType == GalaxyLogType.service && logType == GalaxyLogType.detailed))
            {
                LogsTools.AddLogToFile(message);
                Console.WriteLine(DateTime.Now.ToLongTimeString() + " " + message);
            }
                
        }
    }
}
