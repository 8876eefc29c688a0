/*
 * Runs a request/response session with a controller over a serial port. Connect opens the port and
 * reads the detector count and the controller state. After that, SendFrame encodes a request, Send
 * writes it and remembers it in MessageToSend, and Receive is polled until the reply packet is
 * complete, has failed, or 10 seconds have passed. Receive buffers raw bytes in rxPending, and
 * Parse cuts out one frame that starts with STX and passes the length and CRC checks.
 * CheckPacketStatus assembles multi-part replies by asking for each next part or repeating the
 * request. rxPending and MessageToSend hold the state of the current exchange.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGUSBConfigurationConnectorBase : IDisposable
    {
        /// <summary>
        /// Last frame written by Send. Receive checks each reply against it, and CheckPacketStatus
        /// reads the command tag and requested part number from it and sends it again on a
        /// mismatch. It is null until the first Send, and in that case Receive ends in its catch
        /// with PS_ERROR.
        /// </summary>
        private byte[] MessageToSend;
        /// <summary>
        /// Version of controller
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// Base Logger
        /// </summary>
        public ILogger Logger { get; private set; }
        /// <summary>
        /// Port Name
        /// </summary>
        public string PortName { get; private set; }

        private SerialPort port;

        /// <summary>
        /// Bytes received but not yet cut into a complete frame. Send empties it before each
        /// request, and Receive empties it once Parse returns a frame.
        /// </summary>
        private List<byte> rxPending = new List<byte>();

        private Thread receiveThread;

        /// <summary>
        /// In some moments needs to use Bool that explanes that is CDG detector or not
        /// </summary>
        public bool IsCDG { get; private set; }
        /// <summary>
        /// Set by the derived connector, which compares it against 16 to choose the form of the
        /// configuration request.
        /// </summary>
        public byte SuggestedDetectorsCount { get; protected set; }
        /// <summary>
        /// Builds request frames and decodes replies. Only the parameterised constructor creates
        /// it, and Connect copies the detector count into it.
        /// </summary>
        public FrameMaker maker;

        /// <summary>
        /// Constructor
        /// </summary>
        public CDGUSBConfigurationConnectorBase()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CDGUSBConfigurationConnectorBase(ILogger l, string portName, bool cdg = true) : this()
        {
            // Stays 0 until Connect reads the version from the state reply.
            Version = 0;
            IsCDG = cdg;
            Logger = l;
            PortName = portName;
            maker = new FrameMaker(Logger);
        }

        /// <summary>
        /// Runs CheckSession on a background thread, so the thread does not keep the process alive.
        /// Disconnect joins it after closing the port.
        /// </summary>
        private void InitSession()
        {
            sessionThread = new Thread(CheckSession);
            sessionThread.IsBackground = true;
            sessionThread.Start();
        }

        /// <summary>
        /// True when more than miliseconds have passed since date, or when date lies after
        /// relativeTo. With a start time T and 10000 ms, T plus 11 s is a timeout, T plus 9 s is
        /// not, and T minus 1 s is a timeout as well.
        /// </summary>
        private bool IsTimeout(DateTime date, int miliseconds, DateTime relativeTo)
        {
            DateTime dt = relativeTo;
            if (date.AddMilliseconds(miliseconds) < dt || date > dt)  // в случае перевода часов
                return true;
            return false;
        }

        /// <summary>
        /// Sends one request and waits for its decoded reply, returning null if encoding, sending,
        /// receiving or decoding fails. T must match the type that MakeResponse builds for the
        /// reply command, otherwise the final cast throws.
        /// </summary>
        protected T SendFrame<T>(FrameRequestBase f) where T : FrameResponseBase
        {
            Logger?.Information("Start operation");
            FrameResponseBase response = null;
            if (f != null)
            {
                Logger?.Information("Start encoding frame Command " + f.Cmd.ToString());
                if (f.Encode())
                {
                    Logger?.Information("Frame encoded " + f.Cmd.ToString());
                    if (Send(f.FullFrame))
                    {
                        Logger?.Information("frame was sent " + f.Cmd.ToString());
                        List<byte> arr = new List<byte>();
                        PACKET_STATUS status = PACKET_STATUS.PS_COLLECTING;
                        // Starts as the request command and is replaced by the command byte of
                        // each received frame, so the reply is decoded by the command the device
                        // answered with.
                        COMMAND cmdResp = f.Cmd;
                        int reqNbr = 0;
                        DateTime now = DateTime.Now;
                        // Polls Receive back to back, without sleeping, until the status leaves
                        // PS_COLLECTING.
                        while (status == PACKET_STATUS.PS_COLLECTING)
                        {
                            Receive(ref arr, ref status, ref cmdResp, ref reqNbr);
                            // Checked even after a Receive that completed the packet, so a reply
                            // finished after 10 seconds still counts as an error.
                            if (IsTimeout(now, 10000, DateTime.Now))
                            {
                                status = PACKET_STATUS.PS_ERROR;
                                Logger?.Information("Command " + cmdResp.ToString() + ". Error");
                                break;
                            }
                        }
                        if (status == PACKET_STATUS.PS_OK)
                        {
                            Logger?.Information("Command " + cmdResp.ToString() + ". Packet data returned");
                            // The empty list goes in as the second argument, and the payload
                            // assembled from all parts goes in as the third.
                            response = maker.MakeResponse(cmdResp, new List<byte>(), arr);
                            if (response != null)
                            {
                                Logger?.Information("Command " + cmdResp.ToString() + ". Response maked");
                            }
                            else
                            {
                                Logger?.Information("Command " + cmdResp.ToString() + ". Response making ERROR");
                            }
                        }
                    }
                    else
                    {
                        Logger?.Information("frame not sent " + f.Cmd.ToString());
                    }
                }
                else
                {
                    Logger?.Information("frame not encoded " + f.Cmd.ToString());
                }
            }
            Logger?.Information("End operation" + Environment.NewLine);
            // A null response casts to null, which is what callers test to detect failure.
            return (T)response;
        }

        public StateResponse SendForRequestState()
        {
           // Connect uses this reply to learn the controller version and the configuration length.
           return SendFrame<StateResponse>(this.maker.SendForRequestState());
        }
        private void CheckSession()
        {
        }

        /// <summary>
        /// Start-of-text byte that marks the first byte of every frame.
        /// </summary>
        private long STX = 0x02;
        /// <summary>
        /// Cuts one frame out of a copy of data, so the caller's list is left as it was. COMM_EMPTY
        /// drops bytes until it finds an STX. COMM_BUSY reads the big-endian length from bytes 1
        /// and 2 and waits for more than that many bytes before checking the CRC. COMM_FULL ends
        /// the loop. When the CRC passes, it returns every buffered byte from the STX on; when the
        /// frame is incomplete, too long or fails the CRC, it returns an empty list.
        /// </summary>
        private List<byte> Parse(List<byte> data)
        {
            int nFullLen = 0;
            List<byte> arr = new List<byte>();
            COMM_STATUS status = COMM_STATUS.COMM_EMPTY;
            List<byte> arrParser = new System.Collections.Generic.List<byte>();
            arrParser.AddRange(data);
            while (arrParser.Count > 0)
            {
                Logger?.Information("Parsing Status: " + status.ToString() + " " + string.Join<byte>(" ", arrParser));
                switch (status)
                {
                    case COMM_STATUS.COMM_EMPTY:
                        if (arrParser.ElementAt<byte>(0) == this.STX)
                        {
                            status = COMM_STATUS.COMM_BUSY;
                            nFullLen = 0;
                            // Continues without removing the STX, so COMM_BUSY still finds the
                            // frame at index 0.
                            continue;
                        }
                        arrParser.RemoveRange(0, 1);
                        break;
                    case COMM_STATUS.COMM_BUSY:
                        if (arrParser.Count < 3)
                        {
                            Logger?.Information("Data length is small than 3");
                            // Not enough bytes to read the length yet. The caller keeps the bytes
                            // for the next read.
                            return arr;
                        }
                        if (nFullLen == 0)
                        {
                            // Byte 1 is the high byte, so 0x01 followed by 0x10 gives 256 + 16 =
                            // 272.
                            nFullLen = arrParser.ElementAt<byte>(1) * 256 + arrParser.ElementAt<byte>(2);
                            // An oversized length throws away the whole buffer rather than
                            // searching for a later STX.
                            if (nFullLen > 2048)
                            {
                                status = COMM_STATUS.COMM_EMPTY;
                                nFullLen = 0;
                                Logger?.Information("Data length is too big");
                                arrParser.Clear();
                                continue;
                            }
                        }
                        // A length of 272 needs at least 273 buffered bytes before the CRC is
                        // checked.
                        if (arrParser.Count > nFullLen)
                        {
                            if (CDGFrameArrayBuilder.Check_CRC(arrParser.ToArray(), nFullLen))
                            {
                                status = COMM_STATUS.COMM_FULL;
                                // Copies the whole buffer, so any bytes after the end of the frame
                                // travel with it.
                                foreach (byte b in arrParser)
                                {
                                    arr.Add(b);
                                }
                                Logger?.Information("CRC is ok Status: " + status.ToString() + " Full frame " + string.Join<byte>(" ", arr));
                                continue;
                            }
                            // A bad CRC discards all buffered bytes, including any later frame
                            // start.
                            status = COMM_STATUS.COMM_EMPTY;
                            nFullLen = 0;
                            Logger?.Information("Error in CRC Status: " + status.ToString());
                            arrParser.Clear();
                            continue;
                        }
                        // The frame is incomplete. This read returns empty, and the caller keeps
                        // the partial data for the next read.
                        return arr;
                    // Reached only after a good frame, and clearing the buffer ends the while loop
                    // with arr filled.
                    case COMM_STATUS.COMM_FULL:
                        arrParser.Clear();
                        status = COMM_STATUS.COMM_EMPTY;
                        Logger?.Information("Parsing is ended");
                        break;
                    default:
                        break;
                }
            }
            return arr;
        }

        public byte DetectorsCount { get; private set; }

        /// <summary>
        /// Handles one decoded reply payload, where byte 0 is the total number of parts and byte 1
        /// is this part's number. FrameList is the last request sent: byte 4 is its command tag and
        /// byte 6 is the part number it asked for. A matching part is appended to packetData
        /// without its two header bytes, and the next part is requested while more remain, so the
        /// following call reads the new number from the new request. A non-matching part makes it
        /// send the same request again and keep collecting. An empty FrameList returns PS_OK
        /// without changing packetData.
        /// </summary>
        private PACKET_STATUS CheckPacketStatus(COMMAND cmd, List<byte> data, ref List<byte> packetData, byte[] FrameList, ref int reqNbr)
        {
            PACKET_STATUS ret_val = PACKET_STATUS.PS_OK;
            List<byte> tempBytes = new List<byte>();
            List<byte> tempError = new List<byte>();
            int temp = 0;
            int total = 0;
            // A payload shorter than two bytes throws here, and Receive's catch turns that into
            // PS_ERROR.
            temp = data.ElementAt<byte>(1);
            if (FrameList.Length != 0)
            {
                reqNbr = FrameList.ElementAt<byte>(6);
                COMMAND tag = (COMMAND)FrameList.ElementAt<byte>(4);
                total = data.ElementAt<byte>(0);
                Logger?.Information("Requested Command " + tag.ToString() + " Received number: " + temp.ToString() + " Requested number " + reqNbr.ToString() + " total " + total.ToString());
                if (data.Count < 2 || cmd == COMMAND.CMD_COMMAND_ERROR)
                {
                    return PACKET_STATUS.PS_ERROR;
                }
                // Part 0 starts a new packet, so data left from an earlier exchange is dropped.
                if (temp == 0)
                {
                    packetData.Clear();
                }
                if (temp == reqNbr)
                {
                    tempError.Add((byte)total);
                    // Builds the request for the next part, keeping the total and raising the part
                    // number by one.
                    tempError.Add((byte)++temp);
                    byte err = 0;
                    CDGFrameArrayBuilder.PrepareFrameData(tag, tempError, ref tempBytes, ref err);
                    // With total 3 and part 0, the request for part 1 is sent; at part 2 the
                    // number becomes 3 and nothing is sent. ACK replies never trigger a further
                    // request.
                    if (temp < total && cmd != COMMAND.ACK && cmd != COMMAND.ACK_ZONE_TIME)
                    {
                        Logger?.Information("Command " + cmd.ToString() + " send for next frame");
                        if (!Send(tempBytes.ToArray()))
                        {
                            Logger?.Information("Command " + cmd.ToString() + " send for next frame Error");
                            ret_val = PACKET_STATUS.PS_ERROR;
                            return ret_val;
                        }
                    }
                    // Last-part test: total 3 with part 2 passes, so PS_OK is returned, while
                    // total 3 with part 0 keeps collecting.
                    if (data.ElementAt<byte>(0) != data.ElementAt<byte>(1) + 1)
                    {
                        ret_val = PACKET_STATUS.PS_COLLECTING;
                        Logger?.Information("Command " + cmd.ToString() + " collecting frames");
                    }
                    // Removes the total and part-number bytes before the payload is appended.
                    data.RemoveRange(0, 2);
                    packetData.AddRange(data);
                    return ret_val;
                }
                Logger?.Information("Command " + cmd.ToString() + " send for next frame because requested number is not equal with received number");
                // Repeats the original request unchanged, so the device is asked for the same part
                // again.
                if (!Send(FrameList.ToArray()))
                {
                    Logger?.Information("Command " + cmd.ToString() + " send for next frame Error");
                    ret_val = PACKET_STATUS.PS_ERROR;
                    return ret_val;
                }
                ret_val = PACKET_STATUS.PS_COLLECTING;
            }
            else
            {
                Logger?.Information("Command " + cmd.ToString() + " Frame list is empty");
            }
            return ret_val;
        }

      
        /// <summary>
        /// False before Connect creates the port and after Disconnect closes it.
        /// </summary>
        public bool IsPortOpen
        {
            get
            {
                if (port == null)
                {
                    return false;
                }
                return port.IsOpen;
            }
        }
        /// <summary>
        /// Reads whatever bytes are buffered now. Bytes of an incomplete frame are kept for the
        /// next read.
        /// </summary>
        private bool Receive(ref List<byte> packetData, ref PACKET_STATUS ps, ref COMMAND cmdResp, ref int current)
        {
            // Returns true only when CheckPacketStatus reports the whole packet complete. When no
            // full frame has arrived yet, ps is left unchanged and the caller keeps polling.
            bool ret_val = false;
            List<byte> bytes = new List<byte>();
            try
            {
                // Drains every byte the port has already buffered, without waiting for more.
                while (IsPortOpen && port.BytesToRead > 0)
                {
                    int read = port.ReadByte();
                    bytes.Add(Convert.ToByte(read));
                }
                // Only chooses the log message, and it is true when more bytes arrived during the
                // drain.
                if (IsPortOpen && port.BytesToRead > 0)
                {
                    Logger?.Information("Command " + cmdResp.ToString() + " Received bytes " + string.Join<byte>(" ", bytes));
                }
                else
                {
                    Logger?.Information("Command " + cmdResp.ToString() + "Port is not open or is not ready to read. Received bytes " + string.Join<byte>(" ", bytes));
                }
                // Without a remembered request there is nothing to match a reply against, so the
                // exchange fails.
                if (MessageToSend.Length == 0)
                {
                    ps = PACKET_STATUS.PS_ERROR;
                    return false;
                }
                if (IsPortOpen)
                {
                    rxPending.AddRange(bytes);
                    // rxPending keeps growing across calls until Parse returns a frame, and then
                    // it is cleared.
                    List<byte> arrParser = Parse(rxPending);
                    if (arrParser.Count > 0)
                    {
                        rxPending.Clear();
                    }
                    if (arrParser != null)
                    {
                        if (arrParser.Count > 0)
                        {
                            List<byte> vs = new System.Collections.Generic.List<byte>();
                            // Checks the frame against the request that was sent and unwraps its
                            // payload into vs, where a return of 0 means success.
                            int ret = CDGFrameArrayBuilder.GetFrameFromRawDataWithoutCMD(arrParser.ToArray(), ref vs, MessageToSend);
                            if (ret == 0)
                            {
                                // The command byte sits at offset 4 of the raw frame, the same
                                // offset GetConfiguration uses for stored files.
                                cmdResp = (COMMAND)arrParser[4];
                                ps = CheckPacketStatus(cmdResp, vs, ref packetData, MessageToSend, ref current);
                                if (ps == PACKET_STATUS.PS_ERROR)
                                {
                                    Logger?.Error("Command " + cmdResp.ToString() + " Error in building packet", null);
                                    Logger?.Information("Command " + cmdResp.ToString() + " Error in building packet");
                                    return false;
                                }
                                if (ps == PACKET_STATUS.PS_OK)
                                {
                                    Logger?.Information("Command " + cmdResp.ToString() + " Pacekt returned ok");
                                    ret_val = true;
                                }
                            }
                            else
                            {
                                // Code 3 is logged as a data error, and every other nonzero code
                                // is logged as a CRC error.
                                if (ret == 3)
                                {
                                    Logger?.Error("Command " + cmdResp.ToString() + " DataError", null);
                                }
                                else
                                {
                                    Logger?.Error("Command " + cmdResp.ToString() + " CRCDataError", null);
                                }
                                ps = PACKET_STATUS.PS_ERROR;
                            }
                        }
                    }
                    else
                    {
                        ps = PACKET_STATUS.PS_ERROR;
                    }
                }
                else
                {
                    ps = PACKET_STATUS.PS_ERROR;
                    bytes = new List<byte>();
                }
            }
            catch (Exception ex)
            {
                ps = PACKET_STATUS.PS_ERROR;
                Logger?.Error("CDGUSBConfigurationConnectorBase error ", ex);
            }
            return ret_val;
        }

        /// <summary>
        /// Opens the port and reads the detector count and the controller state before returning
        /// true. If either reply is missing, the port is closed again and false is returned.
        /// Exceptions, including one from opening the port, are logged and also give false.
        /// </summary>
        public bool Connect()
        {
            try
            {
                port = new SerialPort(PortName);
                port.Open();
                if (IsPortOpen)
                {
                    // Cleared only once the port is open, and set again on every failure path
                    // before Disconnect.
                    isClosing = false;
                    InitSession();
                    // Waits 100 ms after opening before sending the first request.
                    Thread.Sleep(100);
                    DetectorsVersionResponse response = SendForRequestDetectorsVersion();
                    if (response != null)
                    {
                        DetectorsCount = response.DetectorsCount;
                        // The count is handed to the maker for the frames it builds later.
                        maker.DetectorsCount = DetectorsCount;
                    }
                    else
                    {
                        isClosing = true;
                        Disconnect();
                        Logger.Information("CDGUSBConfigurationConnector cannot receive Detectors count");
                        return false;
                    }
                    StateResponse s_resp = SendForRequestState();
                    if (s_resp != null)
                    {
                        Version = s_resp.Ver;
                        // CONFIG_LEN is static, so this value applies to every later configuration
                        // decode in the process, not only to this connection.
                        CDGConfigurationCreator.CONFIG_LEN = s_resp.ConfigLen;
                    }
                    else
                    {
                        isClosing = true;
                        Disconnect();
                        this.Logger.Information("CDGUSBConfigurationConnector cannot receive request state");
                        return false;
                    }
                }
                else
                {
                    isClosing = true;
                    Disconnect();
                    Logger.Information("CDGUSBConfigurationConnector port is not opened");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger?.Error("CDGUSBConfigurationConnector connect error ", ex);
            }
            return false;
        }

        public DetectorsVersionResponse SendForRequestDetectorsVersion()
        {
            return SendFrame<DetectorsVersionResponse>(maker.SendForRequestDetectorsVersion());
        }

        private Thread sessionThread;
        /// <summary>
        /// Set when the connection is being shut down and cleared after a successful open. It is
        /// protected so that derived connectors can read it.
        /// </summary>
        protected bool isClosing;

        /// <summary>
        /// Closes the port before joining the session thread. The port object is kept, so
        /// IsPortOpen reports false afterwards. Exceptions are logged, not rethrown.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (this.port != null)
                {
                    isClosing = true;
                    this.port.Close();
                    if (this.sessionThread != null && this.sessionThread.IsAlive)
                        this.sessionThread.Join();
                }
            }
            catch (Exception ex)
            {
                Logger?.Error("CDGUSBConfigurationConnector disconnect error ", ex);
            }
        }

        /// <summary>
        /// Clears rxPending so that leftover bytes cannot be parsed as part of the reply. It
        /// records arr in MessageToSend before writing, so Receive checks replies against this
        /// request. Returns false when the port is closed or the write throws.
        /// </summary>
        private bool Send(byte[] arr)
        {
            bool ret_val = false;
            try
            {
                if (IsPortOpen)
                {
                    rxPending.Clear();
                    MessageToSend = arr;
                    port.Write(arr, 0, arr.Length);
                    ret_val = true;
                }
            }
            catch (Exception ex)
            {
                Logger?.Error("CDGUSBConfigurationConnector send error ", ex);
            }
            return ret_val;
        }

        public void Dispose()
        {
            // Disposal is the same as Disconnect, so a disposed connector can be opened again with
            // Connect, which creates a new port.
            Disconnect();
        }
    }
}
