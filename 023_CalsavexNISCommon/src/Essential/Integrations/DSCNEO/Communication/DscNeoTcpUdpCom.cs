/*
 * Runs one connection cycle to an alarm panel over a UDP polling channel, with a TCP notification
 * channel alongside. HandleCommunication registers the instance with shared per-port TCP and UDP
 * listeners, opens a UdpClient to the outgoing port and sends an unencrypted open-session frame.
 * It then runs the UDP read loop alongside the base read/write and watchdog loops, which start
 * only once initialization succeeds. Incoming UDP frames are decoded with the session key, checked
 * against stored sequence numbers, and then either advance the handshake flags in udpStatus or are
 * answered with a queued command or a simple ACK. When the loops stop, the listener registrations
 * are removed and the client is closed.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DscNeoTcpUdpCom : DscNeoBaseCom1, IDscTcpCom, IDscUdpCom
    {
        #region udp
        /// <summary>
        /// Set by setUdpCmd and cleared once msgUdpToSend is written, either by the idle branch of
        /// the read loop or as the reply to a panel frame on an established connection; a new batch
        /// replaces one not yet sent.
        /// </summary>
        private bool isSendAnyCmd = false;
        private FrameDSCPc[] msgUdpToSend;
        private UdpClient client;
        /// <summary>
        /// Handshake flags for the UDP session; InitUdpConnection reads them to decide which step
        /// an incoming frame may complete.
        /// </summary>
        protected StatusConnection udpStatus = new StatusConnection();
        /// <summary>
        /// Holds both counters: sequnceNumber is the panel's last accepted sequence, and
        /// remoteSequnceNumber is the sequence WriteUdp stamps on outgoing frames.
        /// </summary>
        protected SequnceSynchronization2 udpPanelSync = new SequnceSynchronization2();
        protected SequnceSynchronization2 udpPcSync = new SequnceSynchronization2();
        /// <summary>
        /// PanelSessionKey encrypts outgoing frames in WriteUdp, and the whole key object is passed
        /// to the decoder for incoming frames.
        /// </summary>
        protected SessionKey udpSessionKey = new SessionKey();

        /// <summary>
        /// Assigned only in InitUdp, so GetReadedFrame and TryReadUdpMsg depend on
        /// HandleCommunication having already run InitUdp.
        /// </summary>
        private volatile DSCUdpStream udpStream;
        #endregion
        public void GetReadedFrame(byte[] data)
        {
            udpStream.GetReadedFrame(data);
        }
        private string IpAddress { get; set; }
        private int PollingPort { get; set; }
        private int OutgoingPort { get; set; }
        private int NotificationPort { get; set; }

        /// <summary>
        /// The stored settings are compared with the central's live values in IsSettingChange, so
        /// changing any of them on the central ends the UDP loop.
        /// </summary>
        public DscNeoTcpUdpCom(IDSCNEO central, string ipAddress, int pollingPort, int outgoingPort, int notificationPort):base(central) 
        {
            IpAddress = ipAddress;
            PollingPort = pollingPort;
            OutgoingPort = outgoingPort;
            NotificationPort = notificationPort;
        }

        /// <summary>
        /// Order matters: status is reset and the listeners are registered before InitUdp sends the
        /// first open-session frame. Exceptions from either task surface through Task.WaitAll and
        /// are logged, and the cleanup after the using block runs in every case.
        /// </summary>
        public override void HandleCommunication()
        {
            udpStatus.ResetAll();
            status.ResetAll();
            AddCondition(PollingPort, NotificationPort);
            InitUdp();
            // The UDP loop starts at once and does not wait for initialization.
            using (Task taskUdp = Task.Factory.StartNew(() =>
            {
                HandleUdpConnection();
            }))
            using (Task task = Task.Factory.StartNew(() =>
            {
                // The base-class loops run only if WaitUntilInitialized returns true; otherwise
                // this task ends and only the UDP loop keeps the cycle alive.
                if (WaitUntilInitialized())
                {
                    using (Task t1 = Task.Factory.StartNew(() => ReadAndWriteUntilIsWorking()))
                    using (Task t2 = Task.Factory.StartNew(() => ControlIfWorking()))
                    {
                        Task.WaitAll(t1, t2);
                    }
                }
            }))
            {
                try
                {
                    Task.WaitAll(taskUdp, task);
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile(ex.ToString());
                }
            }
            // The central is marked as disconnected first. The TCP stream exists only if
            // InitByNetworkStrem was called, and an exception from closing the UDP client is
            // written to the console.
            dscNeo.SetLostConnection();
            if (stream != null)
                stream.CloseInterface();
            RemoveTcpElement(NotificationPort);
            RemoveUdpElement(PollingPort);
            try
            {
                client.Close();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Looks up the shared listener for the port and unregisters this instance, reversing
        /// AddCondition.
        /// </summary>
        private void RemoveTcpElement(int tcpPort)
        {
            var tcpListener = DSCPortTcpManagerInstance.Instance.getElement(tcpPort);
            tcpListener.remove(this);
        }
        private void RemoveUdpElement(int pollingPort)
        {
            var udpListener = DSCPortUdpManagerInstance.Instance.getElement(pollingPort);
            udpListener.remove(this);
        }

        #region udp
        /// <summary>
        /// A panel-initiated open session is accepted at any point. It resets both sequence
        /// trackers and the session key, then sends an unencrypted ACK that carries the frame's app
        /// sequence. Before hasConnection is set, frames drive the handshake. After it, a queued
        /// command is sent in place of the simple ACK that would otherwise answer the frame.
        /// </summary>
        protected void HandleUdpResponse(FrameDSCPanel frame)
        {
            #region UDP
            if (DSCTools.checkIfFrameIsOpenSessionInitiatedByPanel(frame))
            {
                udpStatus.GetOpenSession();
                udpPanelSync.ResetSequnce();
                udpPcSync.ResetSequnce();
                udpSessionKey.Reset();
                FrameDSCPc openSessionResultInPc = DSCTools.SendACKCommandResponse((byte)frame.AppSeq);
                openSessionResultInPc.IsNotEncrypted = true;
                WriteUdp(openSessionResultInPc);
                udpStatus.sendAckOnOpenSession = true;
            }
            else if (!udpStatus.hasConnection)
            {
                InitUdpConnection(frame);
            }
            else
            {
                if (isSendAnyCmd)
                {
                    WriteUdp(msgUdpToSend);
                    isSendAnyCmd = false;
                }
                else
                {
                    ResponseUdpSimpleAck(frame, false);
                }
            }
            #endregion
        }

        /// <summary>
        /// Gives each frame that still needs one an app sequence now and clears NeedAppSeq, so
        /// WriteUdp does not number it again. Passing several frames makes WriteUdp wrap them in
        /// one encapsulated frame.
        /// </summary>
        public void setUdpCmd(params FrameDSCPc[] cmd)
        {
            foreach (FrameDSCPc frame in cmd)
            {
                if (frame.NeedAppSeq)
                {
                    frame.AppSeq = dscNeo.GetAppSeq();
                    frame.NeedAppSeq = false;
                }
            }
            msgUdpToSend = cmd;
            isSendAnyCmd = true;
        }

        /// <summary>
        /// The ACK is built from the frame's own sequence pair. A failed write sets IsWorking to
        /// false, which ends the read loop.
        /// </summary>
        private void ResponseUdpSimpleAck(FrameDSCPanel frame, bool isNotEncrypted)
        {
            FrameDSCPc simpleAckResultInPc = DSCTools.sendSimpleACK(frame.RemoteSequenceNumber, frame.SequenceNumber);
            simpleAckResultInPc.IsNotEncrypted = isNotEncrypted;
            if (!WriteUdp(simpleAckResultInPc))
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// Each branch checks the flags, so a frame completes a step only when the previous step is
        /// done; a frame that matches no branch is ignored. Typical order: the PC opens a session,
        /// the panel responds positively, the PC sends a simple ACK, the panel opens a session, the
        /// PC ACKs, the panel sends a simple ACK, the panel requests access, the PC ACKs, the panel
        /// sends a simple ACK, the PC requests access, and a positive response completes the
        /// connection.
        /// </summary>
        private void InitUdpConnection(FrameDSCPanel result)
        {
            #region udp
            if (udpStatus.sendOpenSession && !udpStatus.receivedAckOnOpenSession)
            {
                // The positive response must carry the app sequence of the open-session frame the
                // PC sent.
                if (DSCTools.checkIfFrameIsPositiveResponse(result, (byte)udpStatus.sendOpenSessionFramePAcket.AppSeq))
                {
                    udpStatus.receivedAckOnOpenSession = true;
                    DisplayEngine.WriteLog("************************************************");
                    ResponseUdpSimpleAck(result, true);
                    DisplayEngine.WriteLog("********************************************");
                    udpStatus.sendSimpleAck1 = true;
                    return;
                }
            }
            if (udpStatus.sendSimpleAck1 && !udpStatus.receivedOpenSession && DSCTools.checkIfFrameIsOpenSession(result))
            {
                udpStatus.receivedOpenSession = true;
                FrameDSCPc openSessionResultInPc = DSCTools.SendACKCommandResponse((byte)result.AppSeq);
                openSessionResultInPc.IsNotEncrypted = true;
                WriteUdp(openSessionResultInPc);
                udpStatus.sendAckOnOpenSession = true;
                DisplayEngine.WriteLog("*****************************************************************");
                return;
            }
            // Handles the panel's simple ACK to the PC's open-session ACK. The PC sends its own
            // open session here only if none was sent earlier in this handshake.
            if (udpStatus.sendAckOnOpenSession && DSCTools.checkIfFrameIsSimpleAck(result) && !udpStatus.receivedSimpleAck1)
            {
                udpStatus.receivedSimpleAck1 = true;
                if (!udpStatus.sendOpenSession)
                {
                    udpStatus.receivedSimpleAck1 = true;
                    udpStatus.sendOpenSessionFramePAcket = DSCTools.sendOpenSesion((byte)dscNeo.GetAppSeq());
                    udpStatus.sendOpenSessionFramePAcket.IsNotEncrypted = true;
                    WriteUdp(udpStatus.sendOpenSessionFramePAcket);
                    udpStatus.sendOpenSession = true;
                }
            }
            else if (udpStatus.receivedSimpleAck1 && DSCTools.checkIfFrameIsRequestAccess(result))
            {
                udpStatus.receivedRequestAccess = true;
                byte[] keyHashPanel = result.Data;
                byte[] keyHash = DSCTools.get16ByteArray(dscNeo.IntegrationIdentificationNumber);
                if (keyHash.Length > 0)
                {
                    var requestAccessHelper = new RequestAccessHelper(keyHashPanel, keyHash);
                    udpSessionKey.PanelSessionKey = requestAccessHelper.sessionKey;
                    DisplayEngine.WriteLog2("panel sesion key received");
                    DisplayEngine.WriteLog("********************************************");
                    DisplayEngine.WriteLog("Mamy session key ");
                    DisplayEngine.WriteLog("Teraz trzeba wysłać potwierdzenie 0502 + app seq");
                    FrameDSCPc ack = DSCTools.SendACKCommandResponse((byte)result.AppSeq);
                    ack.IsNotEncrypted = true;
                    WriteUdp(ack);
                    udpStatus.sendAckOnRequestAccess = true;
                }
            }
            else if (udpStatus.sendAckOnRequestAccess && DSCTools.checkIfFrameIsSimpleAck(result))
            {
                udpStatus.receivedSimpleAck2 = true;
                byte[] keyHash = DSCTools.get16ByteArray(dscNeo.IntegrationAccessCode);
                if (keyHash.Length > 0)
                {

                    byte[] userIdentification = DSCTools.generateRandomArray();
                    udpSessionKey.PcSessionKey = DSCTools.generateRandomArray();
                    DisplayEngine.WriteLog2("pc sesion key generated");
                    udpStatus.requestAccessFrameFromPc = DSCTools.sendRequestAccessFrame(udpPcSync.sequnceNumber, udpPanelSync.sequnceNumber, dscNeo.GetAppSeq(),
                        keyHash, userIdentification, udpSessionKey.PcSessionKey);
                    udpStatus.requestAccessFrameFromPc.IsNotEncrypted = false;
                    WriteUdp(udpStatus.requestAccessFrameFromPc);
                    udpStatus.sendRequestAccess = true;
                }

            }
            else if (udpStatus.sendRequestAccess && DSCTools.checkIfFrameIsPositiveResponse(result, (byte)udpStatus.requestAccessFrameFromPc.AppSeq))
            {
                ResponseUdpSimpleAck(result, false);
                udpStatus.hasConnection = true;
                if (dscNeo.ShouldBeConnected())
                {
                    dscNeo.SetConnected();
                    Task.Run(() =>
                    {
                        dscNeo.SendUdpGeneralInfo();
                    }
                    );
                }
                else
                {
                    IsWorking = false;
                }
            }
            #endregion
        }

        /// <summary>
        /// A frame with both numbers zero belongs to session setup and skips all checks. A simple
        /// ACK must match both stored numbers exactly, or it is logged and dropped. Any other frame
        /// is always handled: a next sequence from IncreaseVal advances the stored value, a repeat
        /// of the current pair is handled without advancing, and anything else resynchronizes both
        /// stored numbers to the frame.
        /// </summary>
        protected void SyncPanelUdpFrameAndHandle(FrameDSCPanel frame)
        {
            if (frame.SequenceNumber == 0 && frame.RemoteSequenceNumber == 0)
            {
                DisplayEngine.WriteLog("poczatkowa ramka");
                HandleUdpResponse(frame);
            }
            else if (frame.SimpleACK)
            {
                if (frame.SequenceNumber == udpPanelSync.sequnceNumber && frame.RemoteSequenceNumber == udpPanelSync.remoteSequnceNumber)
                {
                    HandleUdpResponse(frame);
                }
                else
                {
                    DisplayEngine.WriteLog("error sync1 " + frame.SequenceNumber.ToString("x2") + " " + udpPanelSync.sequnceNumber.ToString("x2") + " " + frame.RemoteSequenceNumber.ToString("x2") + " " + udpPanelSync.remoteSequnceNumber.ToString("x2"));
                }
            }
            else
            {
                byte sequnceNumber = udpPanelSync.IncreaseVal(udpPanelSync.sequnceNumber);
                if (frame.SequenceNumber == sequnceNumber && frame.RemoteSequenceNumber == udpPanelSync.remoteSequnceNumber)
                {
                    udpPanelSync.sequnceNumber = sequnceNumber;
                    HandleUdpResponse(frame);
                }
                else if (frame.SequenceNumber == sequnceNumber)
                {
                    udpPanelSync.sequnceNumber = sequnceNumber;
                    HandleUdpResponse(frame);
                }
                else if (frame.SequenceNumber == udpPanelSync.sequnceNumber && frame.RemoteSequenceNumber == udpPanelSync.remoteSequnceNumber)
                {
                    DisplayEngine.WriteLog("error sync 2 " + frame.SequenceNumber.ToString("x2") + " " + udpPanelSync.sequnceNumber.ToString("x2") + " " + frame.RemoteSequenceNumber.ToString("x2") + " " + udpPanelSync.remoteSequnceNumber.ToString("x2"));

                    HandleUdpResponse(frame);
                }
                else
                {
                    DisplayEngine.WriteLog2("error sync 3 " + frame.SequenceNumber.ToString("x2") + " " + udpPanelSync.sequnceNumber.ToString("x2") + " " + frame.RemoteSequenceNumber.ToString("x2") + " " + udpPanelSync.remoteSequnceNumber.ToString("x2"));
                    udpPanelSync.sequnceNumber = frame.SequenceNumber;
                    udpPanelSync.remoteSequnceNumber = frame.RemoteSequenceNumber;
                    HandleUdpResponse(frame);
                }
            }
        }
        /// <summary>
        /// Runs until IsWorking is cleared, the central becomes inactive, or a setting changes. A
        /// null result from conversion means the bytes could not be decoded, so they are skipped.
        /// When no frame is read, queued commands are sent; otherwise the loop waits one second
        /// before polling again.
        /// </summary>
        private void HandleUdpConnection()
        {
            while (IsWorking && DscNeoIsActive() && !IsSettingChange())
            {
                if (TryReadUdpMsg(out var readedFrame))
                {
                    DisplayEngine.WriteLog("Odczytano wiadomość");
                    var result = DSCTools.ConvertByteToFrameDSCPanel(readedFrame, this.udpSessionKey);
                    if (result != null)
                    {
                        SyncPanelUdpFrameAndHandle(result);
                        // Every decoded frame goes through sequence tracking and the handshake
                        // first, then through the base class's ProcessResponse.
                        ProcessResponse(result);
                    }
                }
                else
                {
                    if (isSendAnyCmd)
                    {
                        WriteUdp(msgUdpToSend);
                        isSendAnyCmd = false;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        protected bool TryReadUdpMsg(out byte[] readedFrame)
        {
            return udpStream.readUntilEndFrame(out readedFrame);
        }

        #endregion

        #region tcp + udp
        /// <summary>
        /// mTcpBlocker is reset here and set again in InitByNetworkStrem. Each shared listener gets
        /// this instance as a condition and runs Listing on its own dedicated thread.
        /// </summary>
        private void AddCondition(int pollingPort, int notificationPort)
        {
            mTcpBlocker.Reset();
            var tcpListener = DSCPortTcpManagerInstance.Instance.getElement(notificationPort);
            tcpListener.AddCondition(this);
            Thread th = new Thread(delegate ()
            {
                tcpListener.Listing();
            });
            th.Start();
            var udpListener = DSCPortUdpManagerInstance.Instance.getElement(pollingPort);
            udpListener.AddCondition(this);
            Thread th1 = new Thread(delegate ()
            {
                udpListener.Listing();
            });
            th1.Start();
        }
        #endregion

        /// <summary>
        /// Connect fixes the default remote endpoint of the client, so the stream writes go to the
        /// configured IP and outgoing port. The open-session frame is sent as soon as the stream
        /// exists.
        /// </summary>
        private void InitUdp()
        {
            client = new UdpClient();
            IPEndPoint ip = new IPEndPoint(IPAddress.Parse(IpAddress), OutgoingPort);
            client.Connect(ip);
            udpStream = new DSCUdpStream(client);
            sendOpenSession();
            return;
        }


        /// <summary>
        /// Stores the TCP stream, passes the panel's open-session frame to the base handler, and
        /// only then sets mTcpBlocker, so code waiting on it sees the stream already in place.
        /// </summary>
        public void InitByNetworkStrem(DSCNetworkStream networkStream, FrameDSCPanel openSessionObejct)
        {
            stream = networkStream;
            HandleResponse(openSessionObejct);
            mTcpBlocker.Set();
        }

        /// <summary>
        /// NeedIncreaseSeq is false, so the first frame does not advance the outgoing sequence
        /// counter.
        /// </summary>
        protected override void sendOpenSession()
        {
            udpStatus.sendOpenSessionFramePAcket = DSCTools.sendOpenSesion((byte)dscNeo.GetAppSeq());
            udpStatus.sendOpenSessionFramePAcket.IsNotEncrypted = true;
            udpStatus.sendOpenSessionFramePAcket.NeedIncreaseSeq = false;
            WriteUdp(udpStatus.sendOpenSessionFramePAcket);
            udpStatus.sendOpenSession = true;
        }

        /// <summary>
        /// For a single frame, simple ACKs keep the sequence pair they were built with. Other
        /// frames first advance the outgoing counter if NeedIncreaseSeq is set, and then get the
        /// outgoing counter and the last panel sequence. Several frames are wrapped in one
        /// encapsulated frame that is always encrypted. An empty array writes nothing and returns
        /// false.
        /// </summary>
        private bool WriteUdp(params FrameDSCPc[] frame)
        {
            bool writeIsSuccess = false;
            if (frame.Length == 1)
            {
                if (!frame[0].SimpleACK)
                {
                    if (frame[0].NeedIncreaseSeq)
                    {
                        udpPanelSync.IncreaseRemoteSequenceNuber();
                    }
                    frame[0].SequenceNumber = udpPanelSync.remoteSequnceNumber;
                    frame[0].RemoteSequenceNumber = udpPanelSync.sequnceNumber;
                }
                if (frame[0].NeedAppSeq)
                {
                    frame[0].AppSeq = dscNeo.GetAppSeq();
                }
                DisplayEngine.WriteLog2("w: " + DisplayTool.getStingValueFromArray(frame[0].GetFrame()));
                DisplayEngine.WriteLog("-----Value of SEND CMD: " + DisplayTool.getStingValueFromArray(frame[0].GetOnlyData()));
                DisplayEngine.WriteLog("frame[0].SequenceNumber " + frame[0].SequenceNumber.ToString("x2") + " remote seq " + frame[0].RemoteSequenceNumber.ToString("x2"));
                byte[] frameToSend;
                // Frames flagged IsNotEncrypted go out as plain frames; all others are encrypted
                // with the panel session key.
                if (!frame[0].IsNotEncrypted)
                {
                    DisplayEngine.WriteLog("is encrypted");
                    frameToSend = frame[0].GetEncryptedData(udpSessionKey.PanelSessionKey);
                }
                else
                {
                    DisplayEngine.WriteLog("is  not encrypted");
                    frameToSend = frame[0].GetFrame();
                }
                DisplayEngine.WriteLog2("w encrypted: " + DisplayTool.getStingValueFromArray(frameToSend));
                DisplayEngine.WriteLog("write Frame " + DisplayTool.getStingValueFromArray(frameToSend));
                writeIsSuccess = udpStream.Write(frameToSend);
            }
            else if (frame.Length > 1)
            {
                var encapsulatedFrame = new EncapsulatedFramePc(frame);
                var frameToSend = encapsulatedFrame.getFrame();
                // Only the first frame's NeedIncreaseSeq is checked, and it is cleared, so the
                // batch advances the counter once.
                if (frame[0].NeedIncreaseSeq)
                {
                    udpPanelSync.IncreaseRemoteSequenceNuber();
                    frame[0].NeedIncreaseSeq = false;
                }
                frameToSend.SequenceNumber = udpPanelSync.remoteSequnceNumber;
                frameToSend.RemoteSequenceNumber = udpPanelSync.sequnceNumber;
                DisplayEngine.WriteLog2("w: " + DisplayTool.getStingValueFromArray(frameToSend.GetFrame()));
                byte[] data = frameToSend.GetEncryptedData(udpSessionKey.PanelSessionKey);
                DisplayEngine.WriteLog2("w encrypted: " + DisplayTool.getStingValueFromArray(data));
                writeIsSuccess = udpStream.Write(data);
            }
            return writeIsSuccess;
        }

        /// <summary>
        /// Any difference from the central's current ports, IP or communication type returns true
        /// and stops the UDP loop.
        /// </summary>
        protected override bool IsSettingChange()
        {
            return OutgoingPort != dscNeo.OutgoingPort ||
                PollingPort != dscNeo.PollingPort ||
                IpAddress != dscNeo.Ip ||
                NotificationPort != dscNeo.TcpPort ||
                dscNeo.CommunicationType != DscNeoCommunicationType.tcpUdp;
        }
    }
}
