/*
 * Runs a fire alarm panel over a serial port and copies its events onto the application's object
 * tree and logs. ForceConnect opens the port, probes the panel with CheckConnection, marks this
 * panel and the panels networked behind it as connected, hooks serialPort_DataReceived, asks for
 * states, and starts a 10-second timer. OnTimedEvent re-probes on that timer and reconnects after
 * a failure. Each receive runs ReadPacket's ENQ/SYN/block/ACK exchange, then
 * ConvertMessageToPolonPackage parses the frame. Set_FromPolonPackage then finds the target object
 * from the panel, loop and element numbers, AddPolonDeviceState updates states, and AddEvent
 * writes logs. The shared lock object dual keeps the receive handler, the timer probe and outgoing
 * commands off the port at the same time, and askTimer is paused around reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Windows.Threading;
using System.Windows;
using System.Xml.Serialization;
using System.Threading.Tasks;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Essential.Integrations.Polon;
using Torlaren.Integrations.Polon.P4000;
using Utilities;
using Utilities.Tools.Logs;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Fields marked NonSerialized (timer, encoder, queue, state lists, lock, handler) come back
    /// null after deserialization. That is why most methods re-create dual, encoder, commandQueue
    /// and the state lists when they find them null before use.
    /// </summary>
    [Serializable]
    public class Polon : SystemRS, DeviceTrouble.IDeviceTrouble
    {
        /// <summary>
        /// Drives the periodic connection probe. ForceConnect or OnTimedEvent creates it with a 10
        /// 000 ms interval, and Disconnect sets it back to null. It is disabled while bytes are
        /// read or written, so no new probe starts in the middle of an exchange.
        /// </summary>
        [NonSerialized]
        protected System.Timers.Timer askTimer;

        /// <summary>
        /// True when this panel owns the serial link itself. When false, ForceConnect does nothing,
        /// and Erase and Commit hand their packets to the panel whose Id is TransmisionId.
        /// SetAllChildrenInNetworkGroup also only touches panels with this flag false.
        /// </summary>
        private bool transmissionCentral = true; // type of central.

        /// <summary>
        /// ASCII decoder used to read the two header characters of short blocks in
        /// ConvertMessageToPolonPackage. It is rebuilt there when deserialization left it null.
        /// </summary>
        [NonSerialized]
        protected System.Text.ASCIIEncoding encoder = new System.Text.ASCIIEncoding();
        /// <summary>
        /// Pending outgoing command packets. TryToSendCommand drains this queue under lock(dual).
        /// </summary>
        [NonSerialized]
        protected Queue<PolonPacket> commandQueue = new Queue<PolonPacket>();

        /// <summary>
        /// Panel numbers whose alarms are cleared together with this panel's own when a clearAlarm
        /// event arrives (see EraseAlarmInCentralsInGroup). Unlike the state lists below, it is
        /// serialized with the object.
        /// </summary>
        private List<int> centralGroup;

        /// <summary>
        /// Active damage entries, one per device and description. For a panel the description is
        /// the GetDamageDesc text; for any other device it is the IONumber as text.
        /// RemovePolonDeviceState uses what is left in the list to decide whether the device's
        /// damage state stays on.
        /// </summary>
        [NonSerialized]
        private List<PolonDeviceState> polonDamage = new List<PolonDeviceState>();
        /// <summary>
        /// Filled on damageMask events and emptied per IO number on damageUnmask, for linear
        /// elements only. It decides whether State.damageUnmask stays set after one IO is cleared.
        /// </summary>
        [NonSerialized]
        private List<PolonDeviceState> polonDamageUnmasked = new List<PolonDeviceState>();
        /// <summary>
        /// Technical-alarm entries per linear element and IO number. Added on technicalAlarm,
        /// removed on technicalAlarmReset.
        /// </summary>
        [NonSerialized]
        private List<PolonDeviceState> polonTechAlarm = new List<PolonDeviceState>();
        /// <summary>
        /// First-level fire alarm entries, used only for PolonEWK4001 and PolonUCS6000 inputs. The
        /// device-level alarm state clears only when its last input entry is removed.
        /// </summary>
        [NonSerialized]
        private List<PolonDeviceState> polonAlarm = new List<PolonDeviceState>();
        /// <summary>
        /// Entries are added on manualLogSlidingOff and removed on manualLogSlidingOn, matching how
        /// AddPolonDeviceState sets and clears State.bypass.
        /// </summary>
        [NonSerialized]
        private List<PolonDeviceState> polonBypass = new List<PolonDeviceState>();
        /// <summary>
        /// Entries are added on inputControlOff and removed on inputControlOn, the same inverted
        /// pairing the switch uses for State.on.
        /// </summary>
        [NonSerialized]
        private List<PolonDeviceState> polonOnOff = new List<PolonDeviceState>();
        /// <summary>
        /// Entries are added on testModeOff and removed on testModeOn, matching how State.test is
        /// set true and false.
        /// </summary>
        [NonSerialized]
        private List<PolonDeviceState> polonTest = new List<PolonDeviceState>();

        /// <summary>
        /// The handler most recently attached by AddDataRecievedEvent, kept so
        /// RemoveDataReceivedEvent can detach exactly that delegate.
        /// </summary>
        [NonSerialized]
        private SerialDataReceivedEventHandler dataRecievedEv;
        /// <summary>
        /// Serializes port access by CheckConnection, AskForStates, ReadPacket, SendControlChar and
        /// TryToSendCommand. Monitor locks are re-entrant, so SendControlChar can take this lock
        /// again from inside ReadPacket on the same thread.
        /// </summary>
        [NonSerialized]
        private object dual = new object();
        /// <summary>
        /// Controls how often connection errors are logged. ForceConnect and OnTimedEvent write the
        /// ConnectionError log while this is true, then clear it. A successful probe sets it back
        /// to true, so each new outage is logged once rather than on every retry.
        /// </summary>
        private bool firstStart = true;

        /* Steering Control */
        private static class PMC_Control
        {
            // Commands
            public const byte STX = 0x02;
            /// <summary>
            /// ETX ends a data block; ReadDataBlock then reads two more bytes after it.
            /// </summary>
            public const byte ETX = 0x03;
            public const byte EOT = 0x04;
            public const byte ENQ = 0x05;
            public const byte ACK = 0x06;
            public const byte NAK = 0x15;
            public const byte DC3 = 0x13;
            /// <summary>
            /// SYN is the reply that CheckConnection, AskForStates and TryToSendCommand wait for
            /// after sending ENQ. DC3 is treated in CheckConnection as the panel reporting a full
            /// buffer.
            /// </summary>
            public const byte SYN = 0x16;

            // meassages
            public static byte[] StateQuestion = { (byte)0x02, (byte)('S'), (byte)('?'), (byte)0x03, (byte)('6'), (byte)('F') };
        }

        public Polon() : base() { }

        public Polon(string name, int comNb, int baudRate) : base(name, comNb, baudRate) { }

        /// <summary>
        /// Works only on the panel that owns the link. It opens the port and probes. On success it
        /// marks everything connected, hooks the receive handler, queries states and arms the
        /// timer. On a failed probe it logs once per outage. Any exception logs the message, calls
        /// Disconnect (which also drops the timer) and waits 100 ms before returning.
        /// </summary>
        protected override bool ForceConnect()
        {
            bool isConnected = false;

            if (TransmissionCentral)
            {
                try
                {
                    // Applies the port settings from the base class; they must be in place before
                    // Open.
                    SetSerialSettings();
                    serialport.Open();

                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"SerialPort is open on port COM{serialport.PortName} with baud rate {serialport.BaudRate}");

                    // CheckConnection takes the dual lock itself and returns false on a closed
                    // port, a wrong reply byte or any read exception.
                    if (CheckConnection())
                    {
                        // The rest of the setup runs only when SetConnectedState(true) returns
                        // true; its result comes from Kernel.SetState for State.connected.
                        if (SetConnectedState(true))
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.CommunicationCorrection, this, Name, Translation.dictionary.Instance["Connection has been made"] + ": " + PortName, DateTime.Now));

                            // Marks this panel's own children connected first, then the panels
                            // reached through this link together with their children.
                            SetAllChildrenDefaultState();
                            SetAllChildrenDefaultStateInNetworkGropu();

                            // The receive handler is attached only after the probe has read its
                            // reply, so the probe's reply byte is consumed by CheckConnection and
                            // not by ReadPacket.
                            AddDataRecievedEvent(serialPort_DataReceived);

                            System.Threading.Thread.Sleep(500);

                            // dual is NonSerialized and may be null after deserialization; every
                            // locker re-creates it the same way before locking.
                            if (dual == null)
                                dual = new object();
                            // Holding dual here makes a DataReceived call that fires during the
                            // state query wait in ReadPacket's lock, so it cannot take bytes meant
                            // for AskForStates.
                            lock (dual)
                            {
                                AskForStates();
                            }

                            // Re-arms one-time error logging for the next outage.
                            firstStart = true;

                            // The timer and its Elapsed subscription are created only once.
                            // Re-running ForceConnect while the timer exists only re-enables it
                            // and does not add a second handler.
                            if (askTimer == null)
                            {
                                askTimer = new System.Timers.Timer();
                                askTimer.Interval = 10000; // mills seconds
                                askTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);

                            }
                            askTimer.Enabled = true;

                        }
                    }
                    else
                    {
                        // SetConnectedState(false) clears the trouble caches. The error is logged
                        // when that call returns true, or on the first failure since the last
                        // success.
                        if (SetConnectedState(false) || firstStart)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ConnectionError, this, Name, Translation.dictionary.Instance["Connection error"], DateTime.Now));
                            firstStart = false;
                            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "Connection error ");
                        }
                    }
                }
                catch (Exception e)
                {
                    // Reached on Open failures, such as a missing or busy port, and on any
                    // exception from the setup steps above.
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"ForceConnect error {e.Message}");

                    LogsTools.AddErrorToFileWithInnerExceptions("Polon ForceConnect error " + e.Message, e);
                    if (SetConnectedState(false) || firstStart)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ConnectionError, this, Name, e.Message, DateTime.Now));
                        firstStart = false;
                    }
                    // Disconnect closes the port, detaches handlers and sets askTimer to null, so
                    // a later successful connect starts a fresh timer.
                    Disconnect();
                    System.Threading.Thread.Sleep(100);
                }
            }

            return isConnected;
        }


        /// <summary>
        /// Timer callback. It disables the timer first so that a slow, blocking probe is not
        /// overlapped by the next tick. On a failed probe it marks this panel, its children and the
        /// networked panels disconnected, then calls Connect. On success it only re-arms error
        /// logging.
        /// </summary>
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            askTimer.Enabled = false;
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "Start time event");
            if (!CheckConnection())
            {
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"central connection error");

                // Logs the connection error only on the first failed probe of an outage;
                // firstStart stays false until a probe succeeds again.
                if (firstStart)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ConnectionError, this, Name, Translation.dictionary.Instance["Connection error"], DateTime.Now));
                    firstStart = false;
                }

                SetCentral_Disconnected();
                SetAllChildrenDisconnectedInNetworkGroup();

                Connect();

            }
            else
            {
                firstStart = true;
            }
            // If askTimer was set to null in the meantime (Disconnect does this), a new timer is
            // built here, so probing continues after a failed reconnect.
            if (askTimer == null)
            {
                askTimer = new System.Timers.Timer();
                askTimer.Interval = 10000; // mills seconds
                askTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);

            }
            askTimer.Enabled = true;

        }

        private void serialErrorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e)
        {
        }

        /// <summary>
        /// SerialPort raises DataReceived on a worker thread. ReadPacket returns null when the
        /// first byte is not ENQ or a read throws, and an empty array when the panel sends EOT.
        /// ConvertMessageToPolonPackage ignores both.
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] packet = ReadPacket();
            ConvertMessageToPolonPackage(packet);
        }

        /// <summary>
        /// Probe sequence: send ENQ and read one byte. SYN or ENQ gets an EOT reply and returns
        /// true. DC3 is re-probed up to two more times, and only SYN is accepted then. Any other
        /// byte, a closed port or an exception returns false. Example: DC3, DC3, SYN gives true;
        /// DC3, DC3, DC3 gives false after three ENQs.
        /// </summary>
        public bool CheckConnection()
        {
            if (dual == null)
                dual = new object();

            lock (dual)
            {
                bool isConnected = false;
                try
                {
                    if (serialport != null && serialport.IsOpen)
                    {
                        // ReadByte blocks until a byte arrives. If the port has a read timeout, a
                        // silent panel throws TimeoutException, and the catch below turns that
                        // into false.
                        byte status = CheckConnectionStatus();
                        DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"received connection status byte {status}");

                        if (status == PMC_Control.SYN || status == PMC_Control.ENQ)
                        {
                            // Ends the probe exchange with EOT before reporting success.
                            serialport.Write(new byte[] { PMC_Control.EOT }, 0, 1);
                            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "Send EOT ");
                            return true;
                        }

                        // retries-- is tested before the decrement, so the loop body runs at most
                        // twice: 2>0 runs with retries 1, 1>0 runs with retries 0, and 0>0 stops.
                        int retries = 2;
                        while (status == PMC_Control.DC3 && retries-- > 0)
                        {
                            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "device has full buffer ");
                            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "Next probe to check connection ");

                            status = CheckConnectionStatus();
                            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"received connection status byte {status}");

                            if (status == PMC_Control.SYN)
                            {
                                serialport.Write(new byte[] { PMC_Control.EOT }, 0, 1);
                                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "Send EOT ");
                                return true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Error, e.Message);
                    Console.WriteLine("CheckConnection: " + e.Message);
                }

                return isConnected;
            }
        }

        /// <summary>
        /// Sends one ENQ and returns the single reply byte. The caller must hold dual and have an
        /// open port; a read exception goes back to the caller.
        /// </summary>
        private byte CheckConnectionStatus()
        {
            serialport.Write(new byte[] { PMC_Control.ENQ }, 0, 1);
            return (byte)serialport.ReadByte();
        }

        /// <summary>
        /// Runs under the caller's dual lock. The first loop sends ENQ up to five times and stops
        /// at the first reply that is not SYN. The second loop sends the StateQuestion frame until
        /// the panel answers ACK. It sends at most six frames (counter 5 counts down past 0) and
        /// stops early on an ENQ reply. If the first loop already ended on ACK, no StateQuestion is
        /// sent.
        /// </summary>
        private void AskForStates()
        {
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "Start asking for states");

            int response = 0;
            int counter = 5;
            for (; counter > 0; counter--)
            {
                serialport.Write(new byte[] { PMC_Control.ENQ }, 0, 1);
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"sending ENQ   {counter}");

                response = serialport.ReadByte();
                if (response != PMC_Control.SYN)
                {
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"received byte: {response}");
                    break;
                }
            }

            if (counter >= 0)
            {
                counter = 5;
                while (response != PMC_Control.ACK)
                {
                    SendCommand_WithStopTimer(PMC_Control.StateQuestion);
                    response = serialport.ReadByte();
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"received message after send {response}");

                    if (--counter < 0 || response == PMC_Control.ENQ)
                    {
                        if (response == PMC_Control.ENQ)
                            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "break from loop because received message is ENQ");
                        else
                            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "break from loop because counter is less than 0");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Frames longer than 24 bytes are parsed into a packet and applied. Shorter blocks are
        /// checked by the two characters after the first byte: headers "SA" and "SE" are dropped
        /// quietly, and any other header drains the port's input buffer. For example, a 10-byte
        /// block STX 'S' 'A' … is ignored with only a diagnostic line.
        /// </summary>
        private void ConvertMessageToPolonPackage(byte[] buff)
        {
            if (buff != null && buff.Length != 0)
            {
                if (encoder == null)
                    encoder = new System.Text.ASCIIEncoding();

                if (buff.Length > 24)
                {
                    PolonPacket packet = PolonPacket.ConvertToPolonPacket(buff);
                    AddLog("Received: " + packet.ToString());
                    Set_FromPolonPackage(packet);
                }
                else
                {
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ConvertMessageToPolonPackage: buffer length is less than 24 ");

                    // Skips index 0, which holds STX in a block from ReadDataBlock, and reads the
                    // two characters that follow.
                    string header = encoder.GetString(buff, 1, 2);
                    if (header != "SA" && header != "SE")
                    {
                        // ClearBuffor discards whatever bytes are waiting on the port at this
                        // moment.
                        ClearBuffor();
                        Console.WriteLine(header);
                        LogsTools.AddLogToFile("HandleMsg, polon");
                    }
                }
            }
        }

        /// <summary>
        /// Pauses the timer, then reads one byte; a leading ACK is skipped by reading the next
        /// byte. On ENQ it replies SYN and reads a block. A non-empty block is NAKed and read again
        /// until PMC_4000.CheckBCC accepts it, then ACKed. An EOT block returns empty without an
        /// ACK. Any other first byte returns null. Exceptions are logged, and the timer is
        /// re-enabled in every case.
        /// </summary>
        private byte[] ReadPacket()
        {
            if (dual == null)
                dual = new object();

            lock (dual)
            {
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadPacket: Start reading packet");

                byte[] data = null;
                try
                {
                    if (askTimer != null)
                        askTimer.Enabled = false;

                    int received = serialport.ReadByte();
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"ReadPacket: Read byte {received}");

                    if (received == PMC_Control.ACK)
                    {
                        DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"ReadPacket: Read next byte {received}");
                        received = serialport.ReadByte();
                    }

                    if (received == PMC_Control.ENQ)
                    {
                        // SendControlChar locks dual again on this same thread; Monitor locks are
                        // re-entrant, so this does not deadlock.
                        SendControlChar(PMC_Control.SYN);
                        data = ReadDataBlock();

                        if (data.Length != 0)
                        {
                            // Each failed check sends NAK and reads a fresh block. The loop ends
                            // when a block passes CheckBCC or a read throws into the catch below.
                            while (!PMC_4000.CheckBCC(data))
                            {
                                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadPacket: Wrong BCC ");
                                LogsTools.AddLogToFile("Polon - bad packet");
                                AddLog("Polon - bad packet");
                                SendControlChar(PMC_Control.NAK);
                                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadPacket: Next probe to read data ");
                                data = ReadDataBlock();
                            }
                            SendControlChar(PMC_Control.ACK);
                        }
                    }
                }
                catch (Exception e)
                {
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Error, e.Message + " " + (e.StackTrace != null ? e.StackTrace : ""));
                    Console.WriteLine("Read packet:  " + e.Message);
                }

                // Runs after the catch as well, so a failed read still leaves the timer probing.
                if (askTimer != null)
                    askTimer.Enabled = true;

                return data;
            }
        }

        /// <summary>
        /// Reads one byte; EOT returns an empty array. Otherwise it discards bytes until STX, then
        /// collects STX, the body, ETX and the two bytes after ETX. For example, STX 'S' 'E' ETX b1
        /// b2 gives a six-byte array. A trailing byte that itself equals ETX restarts the two-byte
        /// count.
        /// </summary>
        private byte[] ReadDataBlock()
        {
            List<byte> block = new List<byte>();

            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadDataBlock: Read byte ");
            int received = serialport.ReadByte();

            if (received == PMC_Control.EOT)
            {
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadDataBlock: Return empty array because byte is EOT ");
                return block.ToArray();
            }

            while (received != PMC_Control.STX)
            {
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadDataBlock: Trying to read STX ");
                received = serialport.ReadByte();
            }

            block.Add((byte)received);

            bool endOfText = false;
            // The initial 2 has no effect before ETX, because endOfText keeps the loop running; it
            // matters only once ETX resets it.
            int bytesToRead = 2;
            while (!endOfText || bytesToRead > 0)
            {
                bytesToRead--;
                received = serialport.ReadByte();
                block.Add((byte)received);
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"ReadDataBlock: Read Data {received}");

                if (received == PMC_Control.ETX)
                {
                    endOfText = true;
                    bytesToRead = 2;
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadDataBlock: End read data block");
                }
            }

            byte[] result = block.ToArray();
            // The block goes to the log with its last four bytes left out; see AddLog(byte[]).
            AddLog(result);
            return result;
        }

        /// <summary>
        /// Wraps a single control byte in the dual lock. Callers such as ReadPacket already hold
        /// it, which is allowed because the lock is re-entrant.
        /// </summary>
        private void SendControlChar(byte data)
        {
            if (dual == null)
                dual = new object();

            lock (dual)
            {
                SendCommand_WithStopTimer(new byte[] { data });
            }
        }

        /// <summary>
        /// Writes a whole buffer with the timer paused and re-enables it straight after the write.
        /// The caller is expected to hold dual; this method takes no lock.
        /// </summary>
        private void SendCommand_WithStopTimer(byte[] buff)
        {
            if (askTimer != null)
                askTimer.Enabled = false;

            // string.Join on bytes writes their decimal values with no separator. For example, {2,
            // 83} is logged as "283".
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "SendCommand_WithStopTimer: data array " + string.Join<byte>("", buff));

            serialport.Write(buff, 0, buff.Length);

            string text = Encoding.ASCII.GetString(buff, 0, buff.Length);
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "SendCommand_WithStopTimer: Send data " + text);

            if (askTimer != null)
                askTimer.Enabled = true;
        }

        /// <summary>
        /// Reads and discards one byte at a time while BytesToRead is above zero. Bytes that arrive
        /// after the count reaches zero stay in the buffer.
        /// </summary>
        private void ClearBuffor()
        {
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ClearBuffor: clearing buffor ");

            while (serialport.BytesToRead > 0)
            {
                serialport.ReadByte();
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ClearBuffor: clear ");
            }

            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ClearBuffor: buffor is empty ");
        }

        /// <summary>
        /// Detaches the handler stored by AddDataRecievedEvent and forgets it, so a second call
        /// does nothing.
        /// </summary>
        private void RemoveDataReceivedEvent()
        {
            if (dataRecievedEv != null)
            {
                serialport.DataReceived -= dataRecievedEv;
                dataRecievedEv = null;
            }
        }

        /// <summary>
        /// Logs a read block as ASCII. Blocks longer than four bytes lose their last four. For
        /// example, a 10-byte block logs its first 6 bytes, and a 3-byte block is logged whole.
        /// </summary>
        private static void AddLog(byte[] result)
        {
            string message;
            if (result.Length > 4)
                message = Encoding.ASCII.GetString(result, 0, result.Length - 4);
            else
                message = Encoding.ASCII.GetString(result, 0, result.Length);

            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "ReadDataBlock: message " + message);
            AddLog("R: " + message);
        }

        /// <summary>
        /// Writes text to the PolonProtocol diagnostic section with a "LOG: " prefix; the byte[]
        /// overload adds "R: " before that.
        /// </summary>
        public static void AddLog(string text)
        {
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "LOG: " + text);
        }

        /// <summary>
        /// Remembers the receive handler for later removal and subscribes both DataReceived and
        /// ErrorReceived on the current port object.
        /// </summary>
        private void AddDataRecievedEvent(SerialDataReceivedEventHandler serialDataReceivedEventHandler)
        {
            dataRecievedEv = serialDataReceivedEventHandler;
            serialport.DataReceived += serialDataReceivedEventHandler;
            serialport.ErrorReceived += new SerialErrorReceivedEventHandler(serialErrorReceivedEventHandler);
        }

        /// <summary>
        /// Sets every object returned as a child of this panel's Id to connected and logs how many
        /// there were.
        /// </summary>
        private void SetAllChildrenDefaultState()
        {
            List<AppObject> children = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(Id);

            foreach (var item in children)
	        {
                item.SetConnectedState(true);
            }

            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"SetAllChildrenDefaultState to true   ChildrenCount: {children.Count}");
        }

        /// <summary>
        /// Appends an entry with no duplicate test; callers check CheckIfPolonStateRegistered
        /// first. A null list is created here, and ref passes the new list back to the field.
        /// </summary>
        private void AddPolonDeviceState(ref List<PolonDeviceState> polonState, long id, string name, string description)
        {
            if (polonState == null)
                polonState = new List<PolonDeviceState>();

            polonState.Add(new PolonDeviceState(id, name, description));
        }

        /// <summary>
        /// Builds the description with GetDamageDesc(ElemNb, IONumber), where IONumber is passed in
        /// as a panel number. Code 107 ("No communication with the control panel!") also marks the
        /// panel numbered IONumber disconnected. On the link owner, a ring 1 fault (55) and a ring
        /// 2 fault (56) both recorded for the same device mark all panels networked under that Id
        /// disconnected.
        /// </summary>
        private void AddPolonDeviceState(ref List<PolonDeviceState> polonState, long id, string name, PolonPacket packet)
        {
            if (polonState == null)
                polonState = new List<PolonDeviceState>();

            polonState.Add(new PolonDeviceState(id, name, GetDamageDesc(packet.ElemNb, packet.IONumber)));

            if(packet.ElemNb == 107)
            {
                SetPolon_OtherCentral_Disconnected(packet.IONumber);
            }

            if(TransmissionCentral)
            {
                if(packet.ElemNb == 55)
                {
                    // The new entry is already in the list, so the check looks for the other ring.
                    // For example, 55 is already stored when 56 arrives, so the networked panels
                    // go offline at the second fault.
                    if (polonState.Exists(a => a.DevId == id && a.Description == GetDamageDesc(56, packet.IONumber)))
                    {
                        SetPolon_CentralsInNetwork_Disconnected(id); 
                    }
                }
                else if (packet.ElemNb == 56)
                {
                    if (polonState.Exists(a => a.DevId == id && a.Description == GetDamageDesc(55, packet.IONumber)))
                    {
                        SetPolon_CentralsInNetwork_Disconnected(id);
                    }    
                }
            }
            
        }

        /// <summary>
        /// Removes the first entry that matches Id, name and description; List.Remove(null) does
        /// nothing when there is none. value is set true while any entry for the same device
        /// remains, otherwise false. Example: damage is stored for IO 3 and IO 5, a reset of 3
        /// leaves 5, so value stays true and the device stays damaged.
        /// </summary>
        private void RemovePolonDeviceState(ref List<PolonDeviceState> polonState, AppObject ob, string descr, ref bool value)
        {
            polonState.Remove(polonState.Where(b => b.DevId == ob.Id && b.DevName == ob.Name && b.Description == descr).FirstOrDefault());
            
            if (polonState.Where(ps => ps.DevId == ob.Id && ps.DevName == ob.Name).FirstOrDefault() == null)
                value = false;
            else
                value = true;
        }

        /// <summary>
        /// Same removal, with a few panel-level side effects first. Code 107 reconnects the panel
        /// numbered IONumber. On the link owner, a reset of ring fault 55 or 56 reconnects the
        /// networked panels only while both ring entries are still present. The check runs before
        /// the removal, so the first of the two resets triggers it.
        /// </summary>
        private void RemovePolonDeviceState(ref List<PolonDeviceState> polonState, AppObject ob, string descr, ref bool value, PolonPacket packet)
        {
            if(packet.ElemNb == 107)
            {
                SetPolon_OtherCentral_Connected(packet.IONumber);
            }

            if(TransmissionCentral)
            {
                if((packet.ElemNb == 55 || packet.ElemNb == 56)
                && polonState.Exists(a => a.DevId == ob.Id && a.Description == GetDamageDesc(55, packet.IONumber)) 
                && polonState.Exists(a => a.DevId == ob.Id && a.Description == GetDamageDesc(56, packet.IONumber)))
                {
                    SetPolon_CentralsInNetwork_Connected(ob.Id);
                }
            }
            RemovePolonDeviceState(ref polonState, ob, descr, ref value);
        }

        /// <summary>
        /// Returns whether an entry with this device's Id, name and description exists. A null list
        /// is created first, so later adds through ref see it.
        /// </summary>
        private bool CheckIfPolonCentralStateRegistered(ref List<PolonDeviceState> polonState, AppObject ob, string descr)
        {
            if (polonState == null)
                polonState = new List<PolonDeviceState>();

            if (polonState.Where(ps => ps.DevId == ob.Id && ps.DevName == ob.Name && ps.Description == descr).FirstOrDefault() == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Same test as the panel variant; used for sensors and linear elements, whose description
        /// is the IONumber as text.
        /// </summary>
        private bool CheckIfPolonStateRegistered(ref List<PolonDeviceState> polonState, AppObject ob, string descr)
        {
            if (polonState == null)
                polonState = new List<PolonDeviceState>();

            if (polonState.Where(ps => ps.DevId == ob.Id && ps.DevName == ob.Name && ps.Description == descr).FirstOrDefault() == null)
                return false;
            else
                return true;
        }


        /// <summary>
        /// Maps one event onto object states. newState starting at State.connected means "no
        /// device-level change", and the closing SetState runs only if a case picks another state.
        /// stateValue becomes true for set events, or reflects whether list entries remain after a
        /// removal. Events named "On" for input control, test, sliding, unmask and technical reset
        /// clear their state, and the matching "Off" or set events raise it.
        /// </summary>
        private void AddPolonDeviceState(PolonPacket packet, AppObject ob, Calsavex.NIS.Common.Polon central)
        {
            State newState = State.connected;
            bool stateValue = false;


            switch (packet.EvKind)
            {
                #region damage
                // Panels key their entries by the translated fault text, so different fault codes
                // on one panel are tracked separately; other devices key by IO number.
                case PolonEventStateType.damage:
                    newState = State.damage;
                    
                    if (ob is Calsavex.NIS.Common.Polon)
                    {
                        // aktywna uszkodzona centrala
                        if (!CheckIfPolonCentralStateRegistered(ref polonDamage, ob, GetDamageDesc(packet.ElemNb, packet.IONumber)))
                            AddPolonDeviceState(ref polonDamage, ob.Id, ob.Name, packet);
                    }
                    else 
                    {
                        // aktywny uszkodzony czujnik
                        if (!CheckIfPolonStateRegistered(ref polonDamage, ob, packet.IONumber.ToString()))
                            AddPolonDeviceState(ref polonDamage, ob.Id, ob.Name, packet.IONumber.ToString());
                       
                    }

                    // The device-level damage state is set true even when the entry was already
                    // registered.
                    stateValue = true;
                    SetStateChildLinearIO(ob, packet.IONumber, State.damage, true);
                    break;

                case PolonEventStateType.damageReset:
                    // When polonDamage is null, newState stays State.connected, so only the child
                    // IO is cleared and the device-level damage state is left as it is.
                    if (polonDamage != null)
                    {
                        newState = State.damage;
                        if (ob is Calsavex.NIS.Common.Polon)
                            RemovePolonDeviceState(ref polonDamage, ob, GetDamageDesc(packet.ElemNb, packet.IONumber), ref stateValue, packet);
                        else
                            RemovePolonDeviceState(ref polonDamage, ob, packet.IONumber.ToString(), ref stateValue, packet);

                    }
                    SetStateChildLinearIO(ob, packet.IONumber, State.damage, false);
                    break;
                #endregion

                #region alarm
                // Second-level alarm: State.alarm is set true at the end, and alarmProgram is
                // raised unless the object is in test.
                case PolonEventStateType.firstAlarm2LevelOn:
                    newState = State.alarm;
                    stateValue = true;
                    if (!ob.HasActive(State.test))
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.alarmProgram, Tools.BoolToInt(true));
                    break;

                case PolonEventStateType.firstAlarm1LevelOn:
                    newState = State.alarm;
                    stateValue = true;

                    // PolonEKS4001 and PolonEWS4001 get no alarmProgram at device level; their
                    // alarm is recorded only through State.alarm at the end of the method.
                    if (!(ob is PolonEKS4001 || ob is PolonEWS4001) && !ob.HasActive(State.test))
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.alarmProgram, Tools.BoolToInt(true));

                    // For these multi-input devices the alarm is kept per IO number. The input and
                    // the zone with packet.ZoneNb under the packet's panel are alarmed as well.
                    if (ob is PolonEWK4001 || ob is PolonUCS6000)
                    {
                        // Fire Alarms (Level I Fire)
                        if (!CheckIfPolonStateRegistered(ref polonAlarm, ob, packet.IONumber.ToString()))
                            AddPolonDeviceState(ref polonAlarm, ob.Id, ob.Name, packet.IONumber.ToString());

                        SetStateChildLinearIO(ob, packet.IONumber, State.alarm, true);
                        SetAlarmInZone(central.Id, ob, packet.IONumber, packet.ZoneNb);
                    }

                    // Detectors and PolonUCS4000 raise alarm on their parent object when that
                    // parent is a PolonZone.
                    if (ob is FireDetector || ob is PolonUCS4000)
                        SetAlarmInZone(ob);
                    break;

                case PolonEventStateType.firstAlarm1LevelOff:
                    // The alarm clears for the device only when no other input entry for it
                    // remains, and the zone clears only if nothing in it is still in alarm.
                    if (ob is PolonEWK4001 || ob is PolonUCS6000)
                    {
                        if (polonAlarm != null)
                        {
                            newState = State.alarm;
                            RemovePolonDeviceState(ref polonAlarm, ob, packet.IONumber.ToString(), ref stateValue);
                            SetStateChildLinearIO(ob, packet.IONumber, State.alarm, false);

                            ResetAlarmInZone(central.Id, ob, packet.IONumber, packet.ZoneNb);
                        }
                    }
                    else
                    {
                        stateValue = false;
                        newState = State.alarm;

                        // The alarm is cleared here immediately. Because newState is now
                        // State.alarm, the closing call sets it false once more.
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, newState, Tools.BoolToInt(stateValue));

                        if (ob is FireDetector || ob is PolonUCS4000)
                            ResetAlarmInZone(ob);
                    }
                    break;
                #endregion

                #region inputControl
                case PolonEventStateType.inputControlOn:
                    // Only linear elements keep per-IO entries. Other objects take stateValue
                    // false straight away.
                    if (ob is PolonLinearElement)
                    {
                        if (polonOnOff != null)
                            RemovePolonDeviceState(ref polonOnOff, ob, packet.IONumber.ToString(), ref stateValue);

                        SetStateChildLinearIO(ob, packet.IONumber, State.on, false);
                        // For a PolonEKS4001 the on state is also mirrored onto its output number
                        // 1.
                        SetEKS4001OutputOnOff(ob, false);
                    }
                    else
                        stateValue = false;
                    newState = State.on;
                    break;

                case PolonEventStateType.inputControlOff:
                    if (ob is PolonLinearElement)
                    {
                        if (!CheckIfPolonStateRegistered(ref polonOnOff, ob, packet.IONumber.ToString()))
                            AddPolonDeviceState(ref polonOnOff, ob.Id, ob.Name, packet.IONumber.ToString());

                        SetStateChildLinearIO(ob, packet.IONumber, State.on, true);
                        SetEKS4001OutputOnOff(ob, true);
                    }
                    newState = State.on;
                    stateValue = true;
                    break;
                #endregion

                #region testMode
                case PolonEventStateType.testModeOn:
                    // Clears the test entry for this IO. The device stays in test while other IO
                    // entries remain.
                    if (ob is PolonLinearElement)
                    {
                        if (polonTest != null)
                            RemovePolonDeviceState(ref polonTest, ob, packet.IONumber.ToString(), ref stateValue);

                        SetStateChildLinearIO(ob, packet.IONumber, State.test, false);
                    }
                    else
                        stateValue = false;
                    newState = State.test;
                    break;

                case PolonEventStateType.testModeOff:
                    if (ob is PolonLinearElement)
                    {
                        if (!CheckIfPolonStateRegistered(ref polonTest, ob, packet.IONumber.ToString()))
                            AddPolonDeviceState(ref polonTest, ob.Id, ob.Name, packet.IONumber.ToString());

                        SetStateChildLinearIO(ob, packet.IONumber, State.test, true);
                    }
                    newState = State.test;
                    stateValue = true;
                    break;
                #endregion

                #region manualLogSliding
                case PolonEventStateType.manualLogSlidingOn:
                    if (ob is PolonLinearElement)
                    {
                        if (polonBypass != null)
                            RemovePolonDeviceState(ref polonBypass, ob, packet.IONumber.ToString(), ref stateValue);

                        SetStateChildLinearIO(ob, packet.IONumber, State.bypass, false);
                        // IONumber 0 stands for the whole element: on a PolonEKS4001 every input
                        // and output gets the bypass change.
                        if (packet.IONumber == 0)
                            SetStateLinearIO_All(ob, State.bypass, false);
                        else
                            SetStateChildLinearIO(ob, packet.IONumber, State.bypass, false);
                    }
                    else
                        stateValue = false;
                    newState = State.bypass;
                    break;

                case PolonEventStateType.manualLogSlidingOff:
                    if (ob is PolonLinearElement)
                    {
                        if (!CheckIfPolonStateRegistered(ref polonBypass, ob, packet.IONumber.ToString()))
                            AddPolonDeviceState(ref polonBypass, ob.Id, ob.Name, packet.IONumber.ToString());

                        // Same whole-element rule for setting bypass: 0 covers all EKS inputs and
                        // outputs, and any other number covers one child IO.
                        if (packet.IONumber == 0)
                            SetStateLinearIO_All(ob, State.bypass, true);
                        else
                            SetStateChildLinearIO(ob, packet.IONumber, State.bypass, true);
                    }
                    newState = State.bypass;
                    stateValue = true;
                    break;
                #endregion

                #region technicalAlarm
                case PolonEventStateType.technicalAlarm:// alarm
                    // Technical alarms are tracked per IO number for linear elements; other
                    // objects only get the device-level state set true.
                    if (ob is PolonLinearElement)
                    {
                        if (!CheckIfPolonStateRegistered(ref polonTechAlarm, ob, packet.IONumber.ToString()))
                            AddPolonDeviceState(ref polonTechAlarm, ob.Id, ob.Name, packet.IONumber.ToString());

                        SetStateChildLinearIO(ob, packet.IONumber, State.techAlarm, true);
                    }
                    newState = State.techAlarm;
                    stateValue = true;
                    break;

                case PolonEventStateType.technicalAlarmReset:
                    if (ob is PolonLinearElement)
                    {
                        if (polonTechAlarm != null)
                            RemovePolonDeviceState(ref polonTechAlarm, ob, packet.IONumber.ToString(), ref stateValue);

                        SetStateChildLinearIO(ob, packet.IONumber, State.techAlarm, false);
                    }
                    else
                        stateValue = false;
                    newState = State.techAlarm;
                    break;
                #endregion

                #region damageMask
                // Clears the masked entry for this IO. State.damageUnmask stays true while other
                // entries for the device remain.
                case PolonEventStateType.damageUnmask:
                    if (ob is PolonLinearElement)
                    {
                        if (polonDamageUnmasked != null)
                            RemovePolonDeviceState(ref polonDamageUnmasked, ob, packet.IONumber.ToString(), ref stateValue);

                        SetStateChildLinearIO(ob, packet.IONumber, State.damageUnmask, false);
                    }
                    else
                        stateValue = false;
                    newState = State.damageUnmask;
                    break;

                case PolonEventStateType.damageMask:
                    if (ob is PolonLinearElement)
                    {
                        if (!CheckIfPolonStateRegistered(ref polonDamageUnmasked, ob, packet.IONumber.ToString()))
                            AddPolonDeviceState(ref polonDamageUnmasked, ob.Id, ob.Name, packet.IONumber.ToString());

                        SetStateChildLinearIO(ob, packet.IONumber, State.damageUnmask, true);
                    }
                    newState = State.damageUnmask;
                    stateValue = true;
                    break;
                #endregion

                // Clears alarm on the object and on each child that supports and has an active
                // alarm, then on the other panels in its CentralGroup. newState stays connected,
                // so no closing SetState follows. ob is cast to Polon in
                // EraseAlarmInCentralsInGroup, so this case expects a panel object.
                case PolonEventStateType.clearAlarm:
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.alarm, Tools.BoolToInt(false));

                    foreach (AppObject obItem in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(ob.Id))
                    {
                        if (Enumerable.Contains(obItem.PossibleStates, State.alarm) && obItem.HasActive(State.alarm))
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obItem, State.alarm, Tools.BoolToInt(false));
                    }

                    EraseAlarmInCentralsInGroup(ob);
                    break;

                // Unknown event kinds only reach the file log; no state changes.
                default:
                    LogsTools.AddLogToFile("SetStateFromPacket, polon: " + packet.EvKind.ToString());
                    break;
            }

            // Skipped for clearAlarm, unknown kinds and the null-list reset paths, where newState
            // stays at its initial value.
            if (newState != State.connected)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, newState, Tools.BoolToInt(stateValue));
        }

        /// <summary>
        /// Only PolonEKS4001 is affected: its direct child PolonOutput with OutNb 1, if one exists,
        /// gets State.on set to the given value.
        /// </summary>
        private void SetEKS4001OutputOnOff(AppObject ao, bool state)
        {
            if(ao is PolonEKS4001)
            {
                AppObject outOb = GetChildLinearOutput(1, ao.Id);

                if (outOb != null)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(outOb, State.on, state);
            }
        }

        /// <summary>
        /// Looks up the panel by its number among the panels of the same MasterId and marks it and
        /// its children disconnected. An unknown number is only written to the file log.
        /// </summary>
        private void SetPolon_OtherCentral_Disconnected(int CentralNr)
        {
            Polon centEWK = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentral(CentralNr, this.MasterId);
            if (centEWK != null)
            {
                centEWK.SetCentral_Disconnected();
            }
            else
            {
                LogsTools.AddLogToFile("Message about Central which is not add to TORLAREN - Disconect central nr." + CentralNr.ToString());
            }
        }


        /// <summary>
        /// Counterpart of the disconnect lookup: the panel found by number is marked connected
        /// along with its direct children.
        /// </summary>
        private void SetPolon_OtherCentral_Connected(int CentralNr)
        {
            Polon centEWK = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentral(CentralNr, this.MasterId);
            if (centEWK != null)
            {
                centEWK.SetCentral_Conected();
            }
            else
            {
                LogsTools.AddLogToFile("Message about Central which is not add to TORLARENConnect central nr." + CentralNr.ToString());
            }
        }

        /// <summary>
        /// TransCentralNr is an object Id, not a panel number. Every panel the repository lists in
        /// that network under MasterId is marked disconnected with its children.
        /// </summary>
        private void SetPolon_CentralsInNetwork_Disconnected(long TransCentralNr)
        {
            var centralsInNetwork = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentralsInNetwork(this.MasterId, TransCentralNr); // TransCentralNr - Id central
            foreach (Polon cent in centralsInNetwork)
            {
                cent.SetCentral_Disconnected();
            }
        }

        /// <summary>
        /// Reconnects every panel in the same network list, each with its own children.
        /// </summary>
        private void SetPolon_CentralsInNetwork_Connected(long TransCentralNr)
        {
            var centralsInNetwork = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentralsInNetwork(this.MasterId, TransCentralNr); // TransCentralNr - Id central
            foreach (Polon cent in centralsInNetwork)
            {
                cent.SetCentral_Conected();
            }
        }

        /// <summary>
        /// Marks the panels reached through this link, and their children, connected.
        /// </summary>
        private void SetAllChildrenDefaultStateInNetworkGropu()
        {
            SetAllChildrenInNetworkGroup(true);
        }

        /// <summary>
        /// Marks the panels reached through this link, and their children, disconnected.
        /// </summary>
        private void SetAllChildrenDisconnectedInNetworkGroup()
        {
            SetAllChildrenInNetworkGroup(false);
        }

        /// <summary>
        /// Asks the repository for the panels in this panel's network and updates only those that
        /// do not own a link (TransmissionCentral false). Each such panel and every child it has
        /// get the same connected value, so a link owner listed there is left alone.
        /// </summary>
        private void SetAllChildrenInNetworkGroup(bool value)
        {
            var centralsInNetwork = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentralsInNetwork(this.MasterId, this.Id);
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"Centrals in network count: {centralsInNetwork.Count()}");
            foreach (Calsavex.NIS.Common.Polon central in centralsInNetwork)
            {
                if (central != null && !central.TransmissionCentral)
                {
                    central.SetConnectedState(value);
                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"set connection state {(value ? "true" : "false")} {central.Name}");
                    var childrenlist = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(central.Id);

                    DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"{central.Name} central elements count: {childrenlist.Count}");
                    foreach (AppObject childElement in childrenlist)
                    {
                        childElement.SetConnectedState(value);
                    }
                }
            }
        }

        /// <summary>
        /// For each number in the panel's CentralGroup, skipping its own CentNb and numbers with no
        /// configured panel, clears alarm on that panel and on each of its children with an active
        /// alarm. Example: a group of {1, 2, 3} on panel 2 clears panels 1 and 3.
        /// </summary>
        private void EraseAlarmInCentralsInGroup(AppObject ob)
        {
            foreach (int centralNumber in (ob as Polon).CentralGroup)
            {
                Polon pnCentr = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentral(centralNumber, this.MasterId);
                if (centralNumber != (ob as Polon).CentNb && pnCentr != null)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(pnCentr, State.alarm, Tools.BoolToInt(false));

                    foreach (AppObject obItem in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(pnCentr.Id))
                    {
                        if (Enumerable.Contains(obItem.PossibleStates, State.alarm) && obItem.HasActive(State.alarm))
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(obItem, State.alarm, Tools.BoolToInt(false));
                    }
                }
            }
        }

        /// <summary>
        /// SetConnectedState(false) also clears the trouble caches. SetAllChildrenDisconnected then
        /// handles the children.
        /// </summary>
        public void SetCentral_Disconnected()
        {
            SetConnectedState(false);

            SetAllChildrenDisconnected();

            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"All elements has disconnected ");
        }

        /// <summary>
        /// Reconnects this panel and its own children only. Networked panels are handled separately
        /// by SetPolon_CentralsInNetwork_Connected.
        /// </summary>
        public void SetCentral_Conected()
        {
            SetConnectedState(true);

            List<AppObject> children = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(Id);

            foreach (var item in children)
            {
                item.SetConnectedState(true);
            }

        }

        /// <summary>
        /// Returns true only when parentOb is a PolonZone and any of its direct children, or any
        /// object in the extra input list, supports alarm and has it active. The search stops at
        /// the first such object. A null or non-zone parent gives false.
        /// </summary>
        private bool CheckIfZoneIsInAlarm(AppObject ob, AppObject parentOb, List<AppObject> inputsEWKUCS6000List)
        {
            bool isAlarmInZone = false;
            if (parentOb != null && parentOb is PolonZone)
            {
                List<AppObject> inputsInZoneAndInputBelongingToUcs = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(parentOb.Id);
                // The extra inputs are appended to the list the repository returned before it is
                // scanned.
                inputsInZoneAndInputBelongingToUcs.AddRange(inputsEWKUCS6000List);

                foreach (AppObject obItem in inputsInZoneAndInputBelongingToUcs)
                {
                    if (Enumerable.Contains(obItem.PossibleStates, State.alarm) && obItem.HasActive(State.alarm))
                    {
                        isAlarmInZone = true;
                        break;
                    }
                }
            }

            return isAlarmInZone;
        }

        /// <summary>
        /// ob must be a SystemElem, otherwise the cast throws and Set_FromPolonPackage's catch logs
        /// it. If the parent is a zone, its alarm is set, and alarmProgram is set too unless ob is
        /// in test.
        /// </summary>
        private void SetAlarmInZone(AppObject ob)
        {
            AppObject parentOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)ob).ParentId);
            if (parentOb != null && parentOb is PolonZone)
            {
                if(!ob.HasActive(State.test))
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(parentOb, State.alarmProgram, Tools.BoolToInt(true));
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(parentOb, State.alarm, Tools.BoolToInt(true));
            }
        }

        /// <summary>
        /// Finds the zone numbered zoneNb among the panel's children and input number inputNb under
        /// ob. The zone is alarmed only when the input's name contains the zone's name, an ordinal,
        /// case-sensitive match. An input in test leaves the zone untouched. A missing zone or
        /// input, or a name mismatch, is written to the file log.
        /// </summary>
        private void SetAlarmInZone(long id, AppObject ob, int inputNb, int zoneNb)
        {
            AppObject zone = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(ao => ao is PolonZone && (ao as PolonZone).Nb == zoneNb).FirstOrDefault();
            AppObject input = GetChildLinearInput(inputNb, ob.Id);
            if (zone != null && zone is PolonZone && input != null && input.Name.Contains(zone.Name))
            {
                if(!input.HasActive(State.test))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarmProgram, Tools.BoolToInt(true));
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarm, Tools.BoolToInt(true));
                }
            }
            else
            {
                LogsTools.AddLogToFile($"SetAlarmInZone failed ({id}, {ob}, {inputNb}, {zoneNb})");
            }
        }

        /// <summary>
        /// Clears the zone alarm only when nothing connected to the zone is still in alarm. The
        /// extra inputs are looked up among the zone's siblings: PolonInputEWK whose name contains
        /// the zone's name, or PolonInputUCS6000 whose ZoneNb equals the zone's Nb. In the Where,
        /// &amp;&amp; binds tighter than ||, so these are two separate alternatives.
        /// </summary>
        private void ResetAlarmInZone(AppObject ob)
        {
            AppObject parentOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)ob).ParentId);
            if (parentOb != null && parentOb is PolonZone)
            {
                List<AppObject> inputsEWKUCS6000List = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId((parentOb as PolonZone).ParentId).Cast<AppObject>().Where(euiz => euiz is PolonInputEWK && (euiz as PolonInputEWK).Name.Contains(parentOb.Name) || euiz is PolonInputUCS6000 && (euiz as PolonInputUCS6000).ZoneNb == (parentOb as PolonZone).Nb).ToList();

                if (inputsEWKUCS6000List != null)
                {
                    bool isAlarmInZone = CheckIfZoneIsInAlarm(ob, parentOb, inputsEWKUCS6000List);

                    if (parentOb != null && !isAlarmInZone)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(parentOb, State.alarm, Tools.BoolToInt(false));
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the single-argument form, but the zone is found by number under the given
        /// panel Id. A missing zone leaves everything as it is.
        /// </summary>
        private void ResetAlarmInZone(long id, AppObject ob, int inputNb, int zoneNb)
        {
            AppObject zone = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(ao => ao is PolonZone && (ao as PolonZone).Nb == zoneNb).FirstOrDefault();
            if (zone != null)
            {
                List<AppObject> inputsEWKUCS6000List = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId((zone as PolonZone).ParentId).Cast<AppObject>().Where(euiz => euiz is PolonInputEWK && (euiz as PolonInputEWK).Name.Contains(zone.Name) || euiz is PolonInputUCS6000 && (euiz as PolonInputUCS6000).ZoneNb == (zone as PolonZone).Nb).ToList();

                if (inputsEWKUCS6000List != null)
                {
                    if (inputsEWKUCS6000List != null)
                    {
                        bool isAlarmInZone = CheckIfZoneIsInAlarm(ob, zone, inputsEWKUCS6000List);

                        if (!isAlarmInZone)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(zone, State.alarm, Tools.BoolToInt(false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a PolonUCS6000 passes even with ioNumber 0. EKS and
        /// EWK elements, and any alarm change, act on the input with that number. Other elements
        /// act on the output with that number, and only when ioNumber &gt; 0. Example: damage on IO
        /// 2 of an EWS4001 goes to output 2, while an alarm on IO 2 goes to input 2.
        /// </summary>
        private void SetStateChildLinearIO(AppObject ob, int ioNumber, State newState, bool stateValue)
        {
            if (ioNumber > 0 && ob is PolonLinearElement || ob is PolonUCS6000)
            {
                if ((ob is PolonEKS4001 || ob is PolonEWK4001) || newState == State.alarm)
                {
                    AppObject linearElement = GetChildLinearInput(ioNumber, ob.Id);
                    if (linearElement != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(linearElement, newState, Tools.BoolToInt(stateValue));
                        // Raising an alarm on an input also sets its alarmProgram, unless that
                        // input is in test.
                        if (newState == State.alarm && stateValue == true && !linearElement.HasActive(State.test))
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(linearElement, State.alarmProgram, Tools.BoolToInt(stateValue));
                    }
                }
                else
                {
                    if (ioNumber > 0)
                    {
                        AppObject outElement = GetChildLinearOutput(ioNumber, ob.Id);
                        if (outElement != null)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(outElement, newState, Tools.BoolToInt(stateValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only PolonEKS4001 is affected. Its inputs and outputs (GetChildLinearInputs returns both
        /// kinds) all get the same state.
        /// </summary>
        private void SetStateLinearIO_All(AppObject ob, State newState, bool stateValue)
        {
            if (ob is PolonEKS4001)
            {
                foreach (AppObject linearInput in GetChildLinearInputs(ob.Id))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(linearInput, newState, Tools.BoolToInt(stateValue));
                }
            }
        }

        /// <summary>
        /// EWK and EKS elements resolve to an input; everything else is tried as an output, which
        /// is null for types GetChildLinearOutput does not accept.
        /// </summary>
        private AppObject GetChildLinearIO(AppObject ob, int ioNumber)
        {
            AppObject linearElement = null;
            if (ob is PolonEWK4001 || ob is PolonEKS4001)
            {
                linearElement = GetChildLinearInput(ob, ioNumber);
            }
            else
            {
                linearElement = GetChildLinearOutput(ob, ioNumber);
            }
            return linearElement;
        }

        /// <summary>
        /// Returns null for any type other than EKS4001, EWK4001 and UCS6000, so callers must
        /// handle a missing child.
        /// </summary>
        private AppObject GetChildLinearInput(AppObject ob, int ioNumber)
        {
            AppObject linearInput = null;
            if (ob is PolonEKS4001 || ob is PolonEWK4001 || ob is PolonUCS6000)
            {
                linearInput = GetChildLinearInput(ioNumber, ob.Id);
            }
            return linearInput;
        }

        /// <summary>
        /// Searches only the direct children of parentId and returns the first PolonOutput whose
        /// OutNb matches, or null.
        /// </summary>
        private AppObject GetChildLinearOutput(int outNb, long parentId)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(parentId).Where(output => output is PolonOutput && (output as PolonOutput).OutNb == outNb).FirstOrDefault();
        }

        /// <summary>
        /// Only EKS4001, EWS4001, UCS4000 and UCS6000 have outputs looked up; other types return
        /// null.
        /// </summary>
        private AppObject GetChildLinearOutput(AppObject ob, int ioNumber)
        {
            AppObject linearOutput = null;
            if (ob is PolonEKS4001 || ob is PolonEWS4001 || ob is PolonUCS4000 || ob is PolonUCS6000)
            {
                linearOutput = GetChildLinearOutput(ioNumber, ob.Id);
            }
            return linearOutput;
        }

        /// <summary>
        /// First direct child that is a PolonInput with a matching InpNb, or null.
        /// </summary>
        private AppObject GetChildLinearInput(int inpNb, long parentId)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(parentId).Where(input => input is PolonInput && (input as PolonInput).InpNb == inpNb).FirstOrDefault();
        }

        /// <summary>
        /// Despite the name, the result includes PolonOutputEKS children as well as PolonInputEKS,
        /// so bypass changes reach both.
        /// </summary>
        private List<AppObject> GetChildLinearInputs(long parentId)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(parentId).Where(children => children is PolonInputEKS || children is PolonOutputEKS).ToList();
        }

        /// <summary>
        /// Returns the first linear element among the panel's children with this loop and element
        /// number, or null.
        /// </summary>
        private PolonLinearElement GetChildLinear(long id, int loopNb, int elemNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(linear => linear is PolonLinearElement && (linear as PolonLinearElement).LoopNb == loopNb && (linear as PolonLinearElement).Nb == elemNb).Select(linear => linear as PolonLinearElement).FirstOrDefault();
        }

        /// <summary>
        /// Relays are matched on LoopNb alone, which here holds the relay number taken from the
        /// packet's loop value.
        /// </summary>
        private PolonCentralOutputRelay GetChildOutputRelay(long id, int loopNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(output => output is PolonCentralOutputRelay && (output as PolonCentralOutputRelay).LoopNb == loopNb).Select(output => output as PolonCentralOutputRelay).FirstOrDefault();
        }

        private PolonCentralOutputPotential GetChildOutputPotential(long id, int loopNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(output => output is PolonCentralOutputPotential && (output as PolonCentralOutputPotential).LoopNb == loopNb).Select(output => output as PolonCentralOutputPotential).FirstOrDefault();
        }

        /// <summary>
        /// Control inputs are matched on LoopNb alone, which holds the number derived from the
        /// 22001–22008 range.
        /// </summary>
        private PolonInputControl GetChildInputControl(long id, int loopNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(inputControl => inputControl is PolonInputControl && (inputControl as PolonInputControl).LoopNb == loopNb).Select(inputControl => inputControl as PolonInputControl).FirstOrDefault();
        }

        /// <summary>
        /// Searches direct children only, unlike the loop lookups around it, and matches on the
        /// element number.
        /// </summary>
        private PolonTSR GetChildTSR(long id, int elemNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(id).Cast<AppObject>().Where(tsr => tsr is PolonTSR && (tsr as PolonTSR).Nb == elemNb).Select(tsr => tsr as PolonTSR).FirstOrDefault();
        }

        /// <summary>
        /// First of four lookups tried in turn for loops 1001–1008: detector, then ROP, ADC and
        /// ACR, each matched on loop and element number.
        /// </summary>
        private PolonFireDetector GetChildFireDetector(long id, int loopNb, int elemNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(det => det is PolonFireDetector && (det as PolonFireDetector).Nb == elemNb && (det as PolonFireDetector).LoopNb == loopNb).Select(det => det as PolonFireDetector).FirstOrDefault();
        }

        private PolonROP GetChildROP(long id, int loopNb, int elemNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(rop => rop is PolonROP && (rop as PolonROP).Nb == elemNb && (rop as PolonROP).LoopNb == loopNb).Select(rop => rop as PolonROP).FirstOrDefault();
        }

        private PolonADC4001 GetChildADC(long id, int loopNb, int elemNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(adc => adc is PolonADC4001 && (adc as PolonADC4001).Nb == elemNb && (adc as PolonADC4001).LoopNb == loopNb).Select(adc => adc as PolonADC4001).FirstOrDefault();
        }

        private PolonACR4001 GetChildACR(long id, int loopNb, int elemNb)
        {
            return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(id).Cast<AppObject>().Where(acr => acr is PolonACR4001 && (acr as PolonACR4001).Nb == elemNb && (acr as PolonACR4001).LoopNb == loopNb).Select(acr => acr as PolonACR4001).FirstOrDefault();
        }



        /// <summary>
        /// Applies one parsed packet: finds the object, updates states, then writes logs. Time
        /// synchronization runs even when no object matched. Any exception is written to the file
        /// log, so a bad packet does not escape to the serial receive thread.
        /// </summary>
        private void Set_FromPolonPackage(PolonPacket packet)
        {
            try
            {
                Console.WriteLine("polon packet " + packet.ToString());
                Polon central;
                // central comes back null when the packet's panel number is not configured, and ob
                // is then null too.
                AppObject ob = SetStateFromPacketAndGetObject(packet, out central);

                if (ob != null)
                {
                    AddPolonDeviceState(packet, ob, central);
                    AddEvent(ob, packet);

                    // A first-level alarm from a detector (manual call points excluded) is also
                    // raised on the panel, but only when the panel's cached alarm value is unset
                    // (-1) or off (0). A panel that is already in alarm does not log again.
                    if (packet.EvKind == PolonEventStateType.firstAlarm1LevelOn && ob is FireDetector && !(ob is PolonROP))
                    {
                        var alarmCachedStateValue = central.GetStateValue(State.alarm);
                        if (alarmCachedStateValue == -1 || alarmCachedStateValue == 0)
                        {
                            AddPolonDeviceState(packet, central, central);
                            AddEvent(central, packet);
                        }
                    }
                }

                // Passes the panel's event time and the value 60 to the base class's time check.
                CheckTimeSynchronization(packet.EvTime, 60);
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("Set State from Package - Error: " + e.ToString());
            }

        }

        /// <summary>
        /// Panel number 0 means this panel; other numbers are looked up under MasterId. LoopNb
        /// selects the object kind. For example, 1003 with element 12 is a device on loop 3, 3005
        /// is linear loop 5, 20007 is relay 7, 21002 is output 2, 22004 is control input 4, and
        /// 3032 is a TSR by element number. Loops 0 and 1 mean the panel itself. Other values only
        /// write a file log and return null.
        /// </summary>
        private AppObject SetStateFromPacketAndGetObject(PolonPacket packet, out Calsavex.NIS.Common.Polon central)
        {
            AppObject ob = null;
            central = null;
            if (packet.CentNb == 0)
                central = this;
            else
                central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentral(packet.CentNb, this.MasterId);

            if (central != null)
            {
                if (packet.LoopNb == 0 || packet.LoopNb == 1) // Central unit error 
                {
                    if (packet.CentNb == 0)
                        ob = this;
                    else
                        ob = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentral(packet.CentNb, this.MasterId);
                }
                else if (1001 <= packet.LoopNb && packet.LoopNb <= 1008) // fire detectors
                {
                    if (packet.ElemNb == 0) // cent nr - fireDet  ip 0
                    {
                        if (packet.CentNb == 0)
                            ob = this;
                        else
                            ob = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentral(packet.CentNb, this.MasterId);
                        // Element 0 on a detector loop means the line itself. Rewriting ElemNb to
                        // -1 makes GetDamageDesc produce the line-break text. AddEvent later
                        // passes LoopNb - 1000 as the line number, so loop 1004 becomes "Break in
                        // detection line no. 4".
                        packet.ElemNb = -1; // set -1 to match error "Break in detection line (sabotage)"
                    }
                    else
                    {
                        // LoopNb % 100 turns 1001–1008 into loop numbers 1–8.
                        ob = GetChildFireDetector(central.Id, packet.LoopNb % 100, packet.ElemNb);
                        if (ob == null)
                        {
                            ob = GetChildROP(central.Id, packet.LoopNb % 100, packet.ElemNb);
                            if (ob == null)
                            {
                                ob = GetChildADC(central.Id, packet.LoopNb % 100, packet.ElemNb);
                                if (ob == null)
                                {
                                    ob = GetChildACR(central.Id, packet.LoopNb % 100, packet.ElemNb);
                                }
                            }
                        }

                    }
                }
                else if (3001 <= packet.LoopNb && packet.LoopNb <= 3008) // linear elements
                {
                    // LoopNb % 1000 turns 3001–3008 into linear loop numbers 1–8.
                    ob = GetChildLinear(central.Id, packet.LoopNb % 1000, packet.ElemNb);
                }
                else if (20001 <= packet.LoopNb && packet.LoopNb <= 20016) // output relay
                {
                    ob = GetChildOutputRelay(central.Id, packet.LoopNb % 20000);
                }
                else if (21001 <= packet.LoopNb && packet.LoopNb <= 21016) // output potential
                {
                    ob = GetChildOutputPotential(central.Id, packet.LoopNb % 21000);
                }
                else if (22001 <= packet.LoopNb && packet.LoopNb <= 22008) // input control
                {
                    ob = GetChildInputControl(central.Id, packet.LoopNb % 22000);
                }
                else if (packet.LoopNb == 3032)
                {
                    ob = GetChildTSR(central.Id, packet.ElemNb);
                }
                else
                {
                    LogsTools.AddLogToFile("SetStateFromPacket, " + packet.LoopNb.ToString() + ", " + packet.EvKind.ToString());
                }
            }
            else
            {
                LogsTools.AddLogToFile("SetStateFromPacket, no object: " + packet.CentNb.ToString());
            }

            return ob;
        }


        /// <summary>
        /// Writes the log entry for one event, and only for objects currently marked connected.
        /// Linear elements with IONumber &gt; 0 log against the child IO, and nothing is logged
        /// when that child is missing. Because Set_FromPolonPackage calls AddPolonDeviceState
        /// first, the states checked here, such as test or alarm, already include this packet.
        /// </summary>
        private void AddEvent(AppObject ob, PolonPacket packet)
        {
            if (ob != null && ob.IsConnected)
            {
                switch (packet.EvKind)
                {
                    #region damage
                    case PolonEventStateType.damage:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Damage(LogType.SetDamage, linearElement, linearElement.Name, Translation.dictionary.Instance["Damage"], packet.EvTime));
                            }
                        }
                        else
                        {
                            string desc = Translation.dictionary.Instance["Damage"];
                            if (ob is Calsavex.NIS.Common.Polon)
                            {
                                Polon pp = ob as Calsavex.NIS.Common.Polon;
                                // For panel damage the text comes from the fault code. LoopNb -
                                // 1000 supplies the line number used only by the -1 line-break
                                // case.
                                desc = GetDamageDesc(packet.ElemNb, packet.IONumber, packet.LoopNb - 1000);
                                // The flag marks the trouble as set (true) or cleared (false).
                                // executeTrouble updates the status cache, whose change events
                                // push the trouble to the server cache.
                                PolonDamageInfo info = new PolonDamageInfo(packet.ElemNb, packet.IONumber, this.MasterId, true, desc, packet.LoopNb);
                                pp.executeTrouble(info);
                            }
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Damage(LogType.SetDamage, ob, ob.Name, desc, packet.EvTime));
                        }
                        break;

                    // The "End of" prefix is added only for panels; other devices get the plain
                    // "End of damage" text.
                    case PolonEventStateType.damageReset:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ResetDamage, linearElement, linearElement.Name, Translation.dictionary.Instance["End of damage"], packet.EvTime));
                            }
                        }
                        else
                        {
                            string desc = Translation.dictionary.Instance["End of damage"];
                            if (ob is Calsavex.NIS.Common.Polon)
                            {
                                Calsavex.NIS.Common.Polon pp = ob as Calsavex.NIS.Common.Polon;
                                desc = Translation.dictionary.Instance["End of"] + ": " + GetDamageDesc(packet.ElemNb, packet.IONumber, packet.LoopNb - 1000);
                                PolonDamageInfo info = new PolonDamageInfo(packet.ElemNb, packet.IONumber, this.MasterId, false, desc, packet.LoopNb);
                                pp.executeTrouble(info);
                            }
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ResetDamage, ob, ob.Name, desc, packet.EvTime));
                        }
                        break;
                    #endregion

                    #region alarm
                    // While the object is in test, a second-level alarm is logged as a test alarm
                    // instead of a fire alarm.
                    case PolonEventStateType.firstAlarm2LevelOn:
                        if (ob.HasActive(State.test))
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.SecondAlarmTest, ob, ob.Name, Translation.dictionary.Instance["Test alarm"], packet.EvTime));
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.FireAlarm, ob, ob.Name, Translation.dictionary.Instance["Second level fire alarm"], packet.EvTime));
                        break;

                    case PolonEventStateType.firstAlarm1LevelOff:
                        // The input path covers linear elements with an IO number and every
                        // PolonUCS6000. The log type and text follow whether that input is in
                        // test.
                        if (ob is PolonLinearElement && packet.IONumber > 0 || ob is PolonUCS6000)
                        {
                            AppObject linearElement = GetChildLinearInput(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(linearElement.HasActive(State.test) ? LogType.EndOfSecondAlarmTest : LogType.EndOfFireAlarm, linearElement, linearElement.Name, linearElement.HasActive(State.test) ? Translation.dictionary.Instance["End of test alarm"] : Translation.dictionary.Instance["End of fire alarm"], packet.EvTime, true));
                            }
                        }
                        else if (ob is PolonEKS4001 || ob is PolonEWS4001)
                        {
                            if (ob.HasActive(State.test))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.EndOfSecondAlarmTest, ob, ob.Name, Translation.dictionary.Instance["End of test alarm"], packet.EvTime, true));
                            else
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.EndOfFireAlarm, ob, ob.Name, Translation.dictionary.Instance["End of fire alarm"], packet.EvTime, true));
                        }
                        else
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(ob.HasActive(State.test) ? LogType.EndOfSecondAlarmTest : LogType.EndOfFireAlarm, ob, ob.Name, ob.HasActive(State.test) ? Translation.dictionary.Instance["End of test alarm"] : Translation.dictionary.Instance["End of fire alarm"], packet.EvTime, true));
                        }
                        break;

                    case PolonEventStateType.firstAlarm1LevelOn:
                        if (ob is PolonLinearElement && packet.IONumber > 0 || ob is PolonUCS6000)
                        {
                            AppObject linearElement = GetChildLinearInput(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                if (!linearElement.HasActive(State.test))
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.FireAlarm, linearElement, linearElement.Name, Translation.dictionary.Instance["Fire alarm"], packet.EvTime));
                                else
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.SecondAlarmTest, linearElement, linearElement.Name, Translation.dictionary.Instance["Test alarm"], packet.EvTime));
                            }
                        }
                        else if (ob is Calsavex.NIS.Common.Polon)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.FireAlarm, ob, ob.Name, Translation.dictionary.Instance["Fire alarm"], packet.EvTime));
                        }
                        else if (ob is PolonEKS4001 || ob is PolonEWS4001)
                        {
                            if (ob.HasActive(State.test))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.SecondAlarmTest, ob, ob.Name, Translation.dictionary.Instance["Test alarm"], packet.EvTime));
                            else
                            {
                                if (ob.HasActive(State.alarmProgram) || ob.HasActive(State.alarm))
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.FireAlarm, ob, ob.Name, Translation.dictionary.Instance["Fire alarm"], packet.EvTime));
                            }
                        }
                        else
                        {
                            if (!ob.HasActive(State.test))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.FireAlarm, ob, ob.Name, Translation.dictionary.Instance["Fire alarm"], packet.EvTime));
                            else
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.SecondAlarmTest, ob, ob.Name, Translation.dictionary.Instance["Test alarm"], packet.EvTime));
                        }
                        break;
                    #endregion

                    #region inputControl
                    // inputControlOn is logged as "Output off", the same inversion as the state
                    // handling. Linear elements log against the output with that IO number.
                    case PolonEventStateType.inputControlOn:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearOutput(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ControlOff, linearElement, linearElement.Name, Translation.dictionary.Instance["Output off"], packet.EvTime));
                            }
                        }
                        else if (ob is PolonOutput || ob is PolonEKS4001 || ob is PolonSAL4001)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ControlOff, ob, ob.Name, Translation.dictionary.Instance["Output off"], packet.EvTime));
                            // For a PolonEKS4001 the same entry is also written against its output
                            // 1.
                            AddLogEKS4001OutputOnOff(ob, LogType.ControlOff, Translation.dictionary.Instance["Output off"], packet.EvTime);
                        }
                        break;

                    case PolonEventStateType.inputControlOff:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearOutput(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ControlOn, linearElement, linearElement.Name, Translation.dictionary.Instance["Output on"], packet.EvTime));
                            }
                        }
                        else if (ob is PolonOutput || ob is PolonEKS4001 || ob is PolonSAL4001)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ControlOn, ob, ob.Name, Translation.dictionary.Instance["Output on"], packet.EvTime));
                            AddLogEKS4001OutputOnOff(ob, LogType.ControlOn, Translation.dictionary.Instance["Output on"], packet.EvTime);
                        }
                        break;
                    #endregion

                    #region testMode
                    // testModeOn is logged as the end of test, matching the state handling, which
                    // clears State.test on this event.
                    case PolonEventStateType.testModeOn:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.TestTerminated, linearElement, linearElement.Name, Translation.dictionary.Instance["End of test"], packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.TestTerminated, ob, ob.Name, Translation.dictionary.Instance["End of test"], packet.EvTime));
                        break;

                    case PolonEventStateType.testModeOff:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.TestOn, linearElement, linearElement.Name, Translation.dictionary.Instance["Test"], packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.TestOn, ob, ob.Name, Translation.dictionary.Instance["Test"], packet.EvTime));
                        break;
                    #endregion

                    #region manualLogSliding
                    // manualLogSlidingOn is logged as unblocked and manualLogSlidingOff as
                    // blocked.
                    case PolonEventStateType.manualLogSlidingOn:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.UnblockG, linearElement, linearElement.Name, Translation.dictionary.Instance["Unblocked"], packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.UnblockG, ob, ob.Name, Translation.dictionary.Instance["Unblocked"], packet.EvTime));
                        break;

                    case PolonEventStateType.manualLogSlidingOff:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.BlockG, linearElement, linearElement.Name, Translation.dictionary.Instance["Blocked"], packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.BlockG, ob, ob.Name, Translation.dictionary.Instance["Blocked"], packet.EvTime));
                        break;
                    #endregion

                    #region technicalAlarm
                    // Technical alarm texts come from the packet's AdditionalDesc rather than the
                    // translation table.
                    case PolonEventStateType.technicalAlarm:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.TA, linearElement, linearElement.Name, packet.AdditionalDesc, packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.TA, ob, ob.Name, packet.AdditionalDesc, packet.EvTime));
                        break;

                    case PolonEventStateType.technicalAlarmReset:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.RT, linearElement, linearElement.Name, packet.AdditionalDesc, packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.RT, ob, ob.Name, packet.AdditionalDesc, packet.EvTime));
                        break;
                    #endregion

                    #region damageMask
                    case PolonEventStateType.damageUnmask:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ZUN, linearElement, linearElement.Name, packet.AdditionalDesc, packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ZUN, ob, ob.Name, packet.AdditionalDesc, packet.EvTime));
                        break;

                    case PolonEventStateType.damageMask:
                        if (ob is PolonLinearElement && packet.IONumber > 0)
                        {
                            AppObject linearElement = GetChildLinearIO(ob, packet.IONumber);
                            if (linearElement != null)
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ZMN, linearElement, linearElement.Name, packet.AdditionalDesc, packet.EvTime));
                            }
                        }
                        else
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ZMN, ob, ob.Name, packet.AdditionalDesc, packet.EvTime));
                        break;
                    #endregion

                    case PolonEventStateType.clearAlarm:
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.DeleteAlarm, ob, ob.Name, Translation.dictionary.Instance["Alarm erased"], packet.EvTime));
                        break;

                    case PolonEventStateType.commit:
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.AllRecommitted, ob, ob.Name, Translation.dictionary.Instance["All commited"], packet.EvTime));
                        break;

                    // Any other event kind is logged with LogType.Null and the kind's name as
                    // text.
                    default:
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.Null, ob, ob.Name, packet.EvKind.ToString(), packet.EvTime));
                        break;
                }
            }
        }

        /// <summary>
        /// Only PolonEKS4001 qualifies: its output 1, if present, gets the same log entry as the
        /// element.
        /// </summary>
        private void AddLogEKS4001OutputOnOff(AppObject ao, Logs.Enum.LogType logType, string description, DateTime dateTime)
        {
            if (ao is PolonEKS4001)
            {
                AppObject outOb = GetChildLinearOutput(ao, 1);

                if (outOb != null)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, outOb, outOb.Name, description, dateTime));
            }
        }

        /// <summary>
        /// p is the fault code. centNb is a panel number used only to prefix codes 101–107 with
        /// that panel's name. lineNb is used only for code -1. Unknown codes come back as the
        /// number itself; for example, 44 gives "44". Every other text goes through the translation
        /// dictionary.
        /// </summary>
        private string GetDamageDesc(int p, int centNb, int lineNb = 0)
        {
            string centName = "";
            Polon pol = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetPolonCentral(centNb, this.MasterId);
            if (pol != null)
                centName = pol.Name + ":  ";



            switch (p)
            {
                // central internal error codes
                case -1: return Translation.dictionary.Instance["Break in detection line no."] + " " + lineNb;
                case 0: return Translation.dictionary.Instance["Microprocessor system uP1"];
                case 1: return Translation.dictionary.Instance["Microprocessor system uP2"];
                #region case 5
                case 5: return Translation.dictionary.Instance["EPROM memory processor uP1"];
                case 6: return Translation.dictionary.Instance["Configuration memory SETUP uP1"];
                case 7: return Translation.dictionary.Instance["Ram memory uP1"];
                case 8: return Translation.dictionary.Instance["EPROM memory processor uP2"];
                case 9: return Translation.dictionary.Instance["Configuration memory SETUP uP2"];
                case 10: return Translation.dictionary.Instance["Ram memory uP2"];
                case 13: return Translation.dictionary.Instance["EPROM memory MSI48"];
                case 14: return Translation.dictionary.Instance["EPROM memory MSL1"];
                case 15: return Translation.dictionary.Instance["EPROM memory MSL2"];
                case 17: return Translation.dictionary.Instance["Undeclared package MSI-48"];
                case 18: return Translation.dictionary.Instance["Undeclared package MSL-1"];
                case 19: return Translation.dictionary.Instance["Undeclared package MSL-2"];
                case 20: return Translation.dictionary.Instance["Undeclared package PPW-49"];
                case 21: return Translation.dictionary.Instance["Communication with the processor uP1"];
                case 22: return Translation.dictionary.Instance["Communication with the processor uP2"];
                case 23: return Translation.dictionary.Instance["Communication with uPW"];
                case 24: return Translation.dictionary.Instance["Communication with the module MSL-1"];
                case 25: return Translation.dictionary.Instance["Communication with the module MSL-2"];
                case 26: return Translation.dictionary.Instance["Communication with the module PPW-49"];
                case 27: return Translation.dictionary.Instance["Communication with the module MSI-48"];
                case 28: return Translation.dictionary.Instance["No package PPW-48/PPW-49"];
                case 29: return Translation.dictionary.Instance["WAR 11,12,13 - No group A or B"];
                case 30: return Translation.dictionary.Instance["Power 230V"];
                case 31: return Translation.dictionary.Instance["The battery charging system"];
                case 32: return Translation.dictionary.Instance["Battery"];
                case 33: return Translation.dictionary.Instance["Inverter +5V"];
                case 34: return Translation.dictionary.Instance["Reduction of battery voltage <22V"];
                case 35: return Translation.dictionary.Instance["Power to external devices"];
                case 36: return Translation.dictionary.Instance["Temperature probe"];
                case 37: return Translation.dictionary.Instance["Reduction (<26,5V)or absence of voltage 27V"];
                case 38: return Translation.dictionary.Instance["Increase (>28V) volts 27V"];
                case 39: return Translation.dictionary.Instance["Grounding the control"];
                case 40: return Translation.dictionary.Instance["Grounding the loop MSL-48"];
                case 41: return Translation.dictionary.Instance["Grounding line MIK-48, MSI-48"];
                case 42: return Translation.dictionary.Instance["Defective battery 1 on PSC-49"];
                case 43: return Translation.dictionary.Instance["Defective battery 2 on PSC-49"];
                case 45: return Translation.dictionary.Instance["The printer mechanism"];
                case 46: return Translation.dictionary.Instance["Printer is not connected"];
                case 47: return Translation.dictionary.Instance["No paper in the printer"];
                case 48: return Translation.dictionary.Instance["Printer not responding"];
                case 50: return Translation.dictionary.Instance["Communication through the port 1"];
                case 51: return Translation.dictionary.Instance["Communication through the port 2"];
                case 53: return Translation.dictionary.Instance["Communication through the port TSR-4000"];
                case 54: return Translation.dictionary.Instance["NR MSI-48 Inconsistent with the declaration"];
                case 55: return Translation.dictionary.Instance["Network - A combination of ring number 1"];
                case 56: return Translation.dictionary.Instance["Network - A combination of ring number 2"];
                case 57: return Translation.dictionary.Instance["Faulty connection rings"];
                case 60: return Translation.dictionary.Instance["Turned the key number 1 SW1 on PSC-49"];
                case 61: return Translation.dictionary.Instance["Turned the key number 2 SW1 on PSC-49"];
                case 62: return Translation.dictionary.Instance["Turned the key number 3 SW1 on PSC-49"];
                case 63: return Translation.dictionary.Instance["Turned the key number 4 SW1 on PSC-49"];
                case 64: return Translation.dictionary.Instance["Turned the key number 5 SW1 on PSC-49"];
                case 65: return Translation.dictionary.Instance["Turned the key number 6 SW1 on PSC-49"];
                case 66: return Translation.dictionary.Instance["Turned the key number 7 SW1 on PSC-49"];
                case 67: return Translation.dictionary.Instance["Turned the key number 8 SW1 on PSC-49"];
                #endregion

                // light errors
                case 101: return centName + Translation.dictionary.Instance["Short circuit or break in the ring!"];
                case 102: return centName + Translation.dictionary.Instance["Has repeated number!"];
                case 103: return centName + Translation.dictionary.Instance["Not declared!"];
                case 105: return centName + Translation.dictionary.Instance["No communication MSI-48 with PSC-49!"];
                case 106: return centName + Translation.dictionary.Instance["Package MSI-48 undeclared!"];
                case 107: return centName + Translation.dictionary.Instance["No communication with the control panel!"];

                default: return p.ToString();
            }

        }

        /// <summary>
        /// Runs the base disconnect, then detaches the receive and timer handlers and closes the
        /// port on a thread-pool task, so this method does not wait for Close. It then marks this
        /// panel and the networked panels disconnected and drops the timer. It returns true only
        /// when a port object existed and no exception occurred before that point.
        /// </summary>
        public override bool Disconnect()
        {
            bool isDisconnected = false;

            try
            {
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"Disconnecting > > ");
                base.Disconnect();

                if (serialport != null)
                {

                    // Removing a newly created delegate works because delegates compare equal by
                    // target and method.
                    serialport.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceived);
                    if (askTimer != null)
                    {
                        askTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimedEvent);
                    }

                    Task.Run(serialport.Close);
                    isDisconnected = true;

                    SetCentral_Disconnected();
                    SetAllChildrenDisconnectedInNetworkGroup();

                    if (askTimer != null)
                    {
                        // Disabling before dropping the reference stops further ticks from this
                        // timer instance.
                        askTimer.Enabled = false;
                        askTimer = null;
                    }
                }

                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"Disconnected > > ");
            }
            catch (Exception e)
            {
                DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"Disconnect error ", e.Message);
                LogsTools.AddLogToFile("Com error: " + e.Message);
            }

            return isDisconnected;
        }

        /// <summary>
        /// Builds fireDetectorNb / loopNb detectors on each loop with integer division, so any
        /// remainder is dropped. Example: 10 detectors over 3 loops gives 3 per loop, 9 in all,
        /// named "Fire detector1/1" … "Fire detector3/3". With loopNb 0 the outer loop never runs,
        /// so no division happens.
        /// </summary>
        protected AppObject[] GenerateChildren(int fireDetectorNb, int loopNb)
        {
            List<AppObject> children = new List<AppObject>();
            for (int n = 1; n <= loopNb; n++)
            {
                for (int i = 1; i <= fireDetectorNb / loopNb; i++)
                {
                    children.Add(new PolonFireDetector(Translation.dictionary.Instance["Fire detector"] + i.ToString() + "/" + n.ToString(), i, this.Id, n));
                }
            }
            return children.ToArray();
        }

        #region Commands
        /// <summary>
        /// Commit and erase are offered only when the license setting allows panel control;
        /// otherwise the list is empty.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> orders = new List<Order>();
                if (Calsavex.NIS.Common.ClientSide.CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order>
                    {
                        new Order(OrderKind.commit),
                        new Order(OrderKind.erase)
                    };
                }
                return orders;
            }
        }

        /// <summary>
        /// Checks the same license flag again, so an order arriving without that permission is
        /// ignored. Kinds other than commit and erase do nothing.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (Calsavex.NIS.Common.ClientSide.CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.commit:
                        Commit();
                        break;
                    case OrderKind.erase:
                        Erase();
                        break;
                }
            }
        }

        /// <summary>
        /// Sends a clearAlarm packet for this panel's number. A panel without its own link hands
        /// the packet to the object whose Id is TransmisionId. If that object is missing or not a
        /// panel, nothing is sent.
        /// </summary>
        public void Erase()
        {
            PolonPacket pp = new PolonPacket(PolonEventStateType.clearAlarm);
            pp.CentNb = this.CentNb;

            if (TransmissionCentral)
                TryToSendCommand(pp);
            else
            {
                AppObject AppOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(TransmisionId);
                if (AppOb != null && AppOb is Calsavex.NIS.Common.Polon)
                    ((Calsavex.NIS.Common.Polon)AppOb).TryToSendCommand(pp);
            }
        }

        /// <summary>
        /// Same routing as Erase, with a commit packet.
        /// </summary>
        public void Commit()
        {
            PolonPacket pp = new PolonPacket(PolonEventStateType.commit);
            pp.CentNb = this.CentNb;

            if (TransmissionCentral)
                TryToSendCommand(pp);
            else
            {
                AppObject AppOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(TransmisionId);
                if (AppOb != null && AppOb is Calsavex.NIS.Common.Polon)
                    ((Calsavex.NIS.Common.Polon)AppOb).TryToSendCommand(pp);
            }
        }

        /// <summary>
        /// Overwrites the packet's panel number with centId before queuing, so the caller's packet
        /// object is changed.
        /// </summary>
        public void TryToSendCommandFromChildren(PolonPacket pp, int centId)
        {
            pp.CentNb = centId;
            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"PolonPacket  {pp.ToString()}");
            TryToSendCommand(pp);
        }

        /// <summary>
        /// Queues the packet, then under dual sends every queued packet. For each one it repeats
        /// ENQ until SYN comes back, then repeats the frame until ACK comes back. response carries
        /// over between packets, so the next packet starts again at the ENQ step. Nothing here
        /// catches a read exception, which goes to the caller.
        /// </summary>
        protected void TryToSendCommand(PolonPacket pp)
        {
            int response = 0;

            if (commandQueue == null)
                commandQueue = new Queue<PolonPacket>();

            commandQueue.Enqueue(pp);

            if (dual == null)
                dual = new object();

            // lock(dual) keeps two senders from draining the queue at the same time, and keeps the
            // poll probe and the receive handler off the port meanwhile. The enqueue happens
            // outside this lock.
            lock (dual)
            {
                while (commandQueue.Count > 0)
                {
                    PolonPacket packet = commandQueue.Dequeue();

                    while (response != PMC_Control.SYN)
                    {
                        SendCommand_WithStopTimer(new byte[] { PMC_Control.ENQ });
                        response = serialport.ReadByte();
                        Console.WriteLine("first loop syn: " + response.ToString());
                        DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "first loop syn: " + response.ToString());
                    }

                    while (response != PMC_Control.ACK)
                    {
                        SendCommand_WithStopTimer(packet.ToFrame());
                        response = serialport.ReadByte();
                        Console.WriteLine("second loop ack: " + response.ToString());
                        DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, "second loop ack: " + response.ToString());
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Combines the panel's own log types with the base ones and removes the first
        /// LogType.Normal entry.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> types = new List<LogType>
                {
                    LogType.FireAlarm, LogType.SetDamage, LogType.ResetDamage, LogType.DeleteAlarm, LogType.AllRecommitted, LogType.Null, LogType.Write
                };

                types.AddRange(base.PossibleLogTypes);
                types.Remove(LogType.Normal);
                return types;
            }
        }

        /// <summary>
        /// Adds alarm and damage ahead of the base states. A new list is built on every read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>
                {
                    State.alarm, State.damage
                };

                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        /// <summary>
        /// Untranslated keys of the panel fault texts, built anew on each read. They are the same
        /// strings GetDamageDesc looks up in the translation dictionary.
        /// </summary>
        [XmlIgnore]
        public static IEnumerable<string> PossibleDamages
        {
            get
            {
                return new List<string>
                {
                    "Microprocessor system uP1", "Microprocessor system uP2", "EPROM memory processor uP1", "Configuration memory SETUP uP1", "Ram memory uP1", "EPROM memory processor uP2", "Configuration memory SETUP uP2", "Ram memory uP2", "EPROM memory MSI48", "EPROM memory MSL1", "EPROM memory MSL2", "Undeclared package MSI-48", "Undeclared package MSL-1", "Undeclared package MSL-2", "Undeclared package PPW-49", "Communication with the processor uP1", "Communication with the processor uP2", "Communication with uPW", "Communication with the module MSL-1", "Communication with the module MSL-2", "Communication with the module PPW-49", "Communication with the module MSI-48", "No package PPW-48/PPW-49", "WAR 11,12,13 - No group A or B", "Power 230V", "The battery charging system", "Battery", "Inverter +5V", "Reduction of battery voltage <22V", "Power to external devices", "Temperature probe", "Reduction (<26,5V)or absence of voltage 27V", "Increase (>28V) volts 27V", "Grounding the control", "Grounding the loop MSL-48", "Grounding line MIK-48, MSI-48", "Defective battery 1 on PSC-49", "Defective battery 2 on PSC-49", "The printer mechanism", "Printer is not connected", "No paper in the printer", "Printer not responding", "Communication through the port 1", "Communication through the port 2", "Communication through the port TSR-4000", "NR MSI-48 Inconsistent with the declaration", "Network - A combination of ring number 2", "Network - A combination of ring number 1", "Faulty connection rings", "Turned the key number 1 SW1 on PSC-49", "Turned the key number 2 SW1 on PSC-49", "Turned the key number 3 SW1 on PSC-49", "Turned the key number 4 SW1 on PSC-49", "Turned the key number 5 SW1 on PSC-49", "Turned the key number 6 SW1 on PSC-49", "Turned the key number 7 SW1 on PSC-49", "Turned the key number 8 SW1 on PSC-49",
                    
                    "Short circuit or break in the ring!", "Has repeated number!", "Not declared!", "No communication MSI-48 with PSC-49!", "Package MSI-48 undeclared!", "No communication with the control panel!",
                };
            }
        }

        /// <summary>
        /// Plain access to transmissionCentral, which decides whether this panel drives the port or
        /// forwards through TransmisionId.
        /// </summary>
        public bool TransmissionCentral
        {
            get 
            { 
                return transmissionCentral; 
            }
            set 
            { 
                transmissionCentral = value; 
            }
        }

        /// <summary>
        /// Panel number as sent in packets. 0 in a packet means the receiving panel, and
        /// EraseAlarmInCentralsInGroup skips this number in the group.
        /// </summary>
        public int CentNb { get; set; }
        public int NetworkCentralType { get; set; }
        public Int64 TransmisionId { get; set; }
        /// <summary>
        /// Scope for every panel lookup by number or network, so panels under different masters are
        /// kept apart.
        /// </summary>
        public Int64 MasterId { get; set; }
        /// <summary>
        /// Created empty on first read, so callers never see null unless null is assigned through
        /// the setter.
        /// </summary>
        public List<int> CentralGroup
        {
            get
            {
                if (centralGroup == null)
                    centralGroup = new List<int>();
                return centralGroup;
            }
            set { centralGroup = value; }
        }

        /// <summary>
        /// Returns 0 here; a derived class may override it.
        /// </summary>
        public virtual int GetPolonLines
        {
            get { return 0; }
        }

        /// <summary>
        /// Permanent disconnection is offered only for the panel that owns the serial link.
        /// </summary>
        [XmlIgnore]
        public override bool PermamentDisconnectionAvailable
        {
            get
            {
                return TransmissionCentral;
            }
        }

        #region Trouble Management

        /// <summary>
        /// Created on first use for this panel's Id. SetConnectedState and
        /// TroubleCache_TroubleChanged use it to update troubles on the server.
        /// </summary>
        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                if (_troubleCahe == null)
                    _troubleCahe = new PolonDeviceTroubleCache(Id);
                return this._troubleCahe;
            }
        }

        /// <summary>
        /// Created on first use, and its TroubleChanged event is subscribed only then, so the
        /// handler is attached once per cache instance. Being NonSerialized, it is rebuilt and
        /// subscribed again after deserialization.
        /// </summary>
        [XmlIgnore]
        PolonTroubleStatusCache TroubleStatusCache
        {
            get
            {
                if (this.polonTroubleCache == null)
                {
                    this.polonTroubleCache = new PolonTroubleStatusCache();
                    this.polonTroubleCache.TroubleChanged += new TroubleChangedEventHandler(TroubleCache_TroubleChanged);
                }
                return this.polonTroubleCache;
            }
        }

        /// <summary>
        /// Copies each add or remove from the status cache to the server-side cache; other actions
        /// are ignored.
        /// </summary>
        void TroubleCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
        {
            switch (e.action)
            {
                case TroubleAction.add:
                    this.troubleCahe.setTroubleOnServer(e.value);
                    break;
                case TroubleAction.remove:
                    this.troubleCahe.unsetTroubleOnServer(e.value);
                    break;
            }
        }

        private DeviceTrouble.BaseTroubleCache _troubleCahe = null;

        [NonSerialized]
        private PolonTroubleStatusCache polonTroubleCache;

        /// <summary>
        /// Feeds one damage set or reset into the status cache, which raises TroubleChanged for any
        /// addition or removal.
        /// </summary>
        public void executeTrouble(PolonDamageInfo info)
        {
            this.TroubleStatusCache.Update(info);
        }

        #endregion

        /// <summary>
        /// Going offline clears the local trouble status first and then the server's list, so no
        /// trouble stays reported for a disconnected panel. The Kernel.SetState result is returned,
        /// and ForceConnect uses it to decide whether to continue or log.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if(!value)
            {
                this.TroubleStatusCache.clear();
                this.troubleCahe.clearOnServer();
            }

            DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.PolonProtocol, Utilities.Enums.LogsType.Information, $"SetConnectedState {(value ? "true" : "false")}");

            return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, value);
        }
    }
}
