/*
 * Runs a session with a DSC NEO panel over a byte stream that a subclass supplies. A read loop
 * decodes each incoming frame, checks its sequence numbers against panelSync, then drives the
 * open-session and request-access handshake or, once connected, answers the frame and passes it on
 * for processing. A second loop wakes every 500 ms to send polls through dscNeo.SendGeneralInfo
 * and stops the session after 10 s without a frame. Commands from other threads go through
 * SendCmdSetUserBlockBefore: it puts them in msgToSend for the read loop to write, waits on
 * mreSend, and collects matching replies in a BlockResult. Both loops end once IsWorking is false
 * or the panel stops being active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System.Speech.Synthesis;
using System.Threading;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    /// <summary>
    /// klasa zawiera wszystkie najważniejsze metody potrzebna do komunikacji, 
    /// </summary>
    public class DscNeoBaseCom1
    {
        /// <summary>
        /// Potrzebna z powodu wysyłania loga z powrotem do DSC NEO (0508)
        /// </summary>
        protected SequnceSynchronization2 panelSync;
        /// <summary>
        /// pcSync is reset together with panelSync when the panel opens a new session, and its
        /// sequence number is read only when building the PC's request-access frame. All other
        /// numbering, both outgoing and incoming, goes through panelSync.
        /// </summary>
        protected SequnceSynchronization2 pcSync;
        /// <summary>
        /// Holds the panel key, which Write uses to encrypt outgoing frames, and the PC key. Both
        /// are set during the request-access steps of InitConnection and reset when the panel opens
        /// a new session. The same object is passed to ConvertByteToFrameDSCPanel for every
        /// incoming frame.
        /// </summary>
        protected SessionKey sessionKey;
        /// <summary>
        /// Assigned by subclasses (the serial stream in InitRs, or the network stream in
        /// InitByNetworkStrem on the listener's thread) and must be set before the read loop
        /// starts.
        /// </summary>
        protected volatile DSCStreamBase stream;

        /// <summary>
        /// Becomes true when ControlIfWorking sends a poll and false again when the connected
        /// branch of HandleResponse receives a frame, so only one unanswered poll is out at a time.
        /// </summary>
        private bool sendPoll = false;

        /// <summary>
        /// Commands handed over by SendCmdSetUserBlockBefore for the read-loop thread to write.
        /// SendWaitngMsg clears this field after writing, and keeps a copy in lastMsgSend.
        /// </summary>
        private FrameDSCPc[] msgToSend = null;
        private FrameDSCPc[] lastMsgSend = null;
        /// <summary>
        /// The block currently collecting replies to a command, or null when no command is waiting.
        /// Reads and writes are guarded by controlBlock.
        /// </summary>
        private BlockResult bl = null;

        /// <summary>
        /// Uses ordinary string equality against the panel's IntegrationIdentificationNumber, so
        /// the comparison is case-sensitive.
        /// </summary>
        public bool checkIIN(string iin)
        {
            return this.dscNeo.IntegrationIdentificationNumber == iin;
        }

        /// <summary>
        /// determinuje czy można jeszcze coś wysłać i od odebrać
        /// </summary>
        protected bool IsWorking = true;
        /// <summary>
        /// trzyma informację na temat tego co aktualnie się dzieje z komunikacją
        /// </summary>
        protected StatusConnection status = new StatusConnection();
        
        /// <summary>
        /// determinuje, że można wysłać komendę, po otrzymaniu pozytywnej odpowiedzi
        /// </summary>
        private ManualResetEvent mreSend = new ManualResetEvent(false);

        /// <summary>
        /// Reset before waiting for a TCP connection and set once a network stream is attached.
        /// WaitUntilInitialized waits on it.
        /// </summary>
        protected ManualResetEvent mTcpBlocker = new ManualResetEvent(false);
        /// <summary>
        /// Serialises callers of SendCmdSetUserBlockBefore, so only one command and its BlockResult
        /// are in flight at a time.
        /// </summary>
        private object blockWrite = new object();

        public DscNeoBaseCom1(IDSCNEO central)
        {
            this.dscNeo = central;
            this.panelSync = new SequnceSynchronization2();
            this.pcSync = new SequnceSynchronization2();
            this.sessionKey = new SessionKey();
        }

        /// <summary>
        /// referencja do dostawcy przeróżnych metod, interesujących nas w procesie komunikacji
        /// </summary>
        protected IDSCNEO dscNeo { get; set; }
        /// <summary>
        /// determinuje czas od ostatniej otrzymanej ramki (gdy czas przekracza 3s, należy ręcznie wysłać opytanie co się dzieje, w celu sprawdzenia czy nie ma zablokowanej komunikacji
        /// </summary>
        private Stopwatch stoperBetweenFrame = new Stopwatch();
        /// <summary>
        /// abstrakcji zarządzenie
        /// </summary>
        public virtual void HandleCommunication()
        {
        }

        /// <summary>
        /// ciągły watek, ktory:
        /// 1. Co 500 ms sprawdza czy trzeba wysłać sinal (wyczyście dobiciem serca odpowiada za to)
        /// 2. Wysłać signal po 3 sekundach od ostatniego odebrania ramki
        /// 3. Wysłać signal po 5 poprzednich dobiciach serca
        /// 4. kończy komunikację po 10 sekundach po poprzenim odebraniu ramki
        /// 
        /// 
        /// </summary>
        protected void ControlIfWorking()
        {
            // Counts 500 ms ticks while connected. It is not reset when frames arrive, so a poll
            // still goes out about every 2.5 s even while the panel is sending.
            int counterPoll = 0;
            while (IsWorking && dscNeo.checkIfActive())
            {
                Thread.Sleep(500);
                // A pending detail-info request takes that tick instead of the poll logic, and the
                // poll counter does not advance on it.
                if (dscNeo.needToSendDetailInfo)
                {
                    dscNeo.SendGeneralInfo();
                    dscNeo.needToSendDetailInfo = false;
                }
                else if (status.hasConnection)
                {
                    counterPoll++;
                    // Example: frames arrive once a second, so the stopwatch stays under 3000 ms,
                    // but the counter reaches 5 on the fifth tick and a poll is sent. While
                    // sendPoll is still set, the counter keeps growing, so a poll goes out on the
                    // first tick after the next frame clears the flag.
                    if ((counterPoll >= 5 || stoperBetweenFrame.ElapsedMilliseconds >= 3000) && !sendPoll)
                    {
                        counterPoll = 0;
                        sendPoll = true;
                        dscNeo.SendGeneralInfo();
                    }
                    else if (stoperBetweenFrame.ElapsedMilliseconds >= 10000)
                    {
                        IsWorking = false;
                    }
                }

            }
            // Also clears IsWorking when the loop ends because the panel went inactive, so the
            // read loop stops as well.
            IsWorking = false;
        }
        /// <summary>
        /// czyta komunikat tak długo, jak jest do tego możliwość, jest to ciągły proces
        /// </summary>
        protected void ReadAndWriteUntilIsWorking()
        {
            // Starts the 3 s and 10 s timers from the start of this loop and not from an earlier
            // session.
            stoperBetweenFrame.Restart();
            while (IsWorking && DscNeoIsActive())
            {
                byte[] readedFrame;
                // Reading comes first: a queued command is written only on a pass where no frame
                // was read.
                if (TryReadMsg(out readedFrame))
                {
                    DisplayEngine.WriteLog.Invoke("Odczytano wiadomość");
                    // A null result means the bytes did not yield a frame; they are dropped and
                    // nothing is answered.
                    FrameDSCPanel panelFrame = DSCTools.ConvertByteToFrameDSCPanel(readedFrame, sessionKey);
                    if (panelFrame != null)
                    {
                        SyncPanelFrameAndHandle(panelFrame);
                        // Called for every decoded frame, including frames that
                        // SyncPanelFrameAndHandle only logs and does not handle.
                        ProcessResponse(panelFrame);
                    }
                }
                else if (!SendWaitngMsg())
                {
                    // Sleeping 1 ms when there was nothing to read or send keeps the loop from
                    // spinning a core.
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Runs on the read-loop thread and sends queued commands only after the handshake has
        /// finished. msgToSend is cleared and mreSend set even when the write fails, so the waiting
        /// caller wakes up, while the failure itself ends the session. Returns true whenever it
        /// took a queued command.
        /// </summary>
        private bool SendWaitngMsg()
        {
            if (status.hasConnection && msgToSend != null)
            {
                lastMsgSend = msgToSend;
                if (!Write(msgToSend))
                {
                    IsWorking = false;
                }
                msgToSend = null;
                mreSend.Set();
                return true;
            }
            return false;
        }

        protected bool TryReadMsg(out byte[] readedFrame)
        {
            readedFrame = null;
            return stream.readUntilEndFrame(out readedFrame);
        }
        /// <summary>
        /// obsługuje wszystkie otrzymane komunikaty zgodne z poprzedzającymi komunikacjami
        /// </summary>
        /// <param name="frame"></param>
        protected void HandleResponse(FrameDSCPanel frame)
        {
            // A panel-initiated open session is accepted at any time. It resets both sequence
            // counters and the session key, answers with an unencrypted ACK, and sets
            // sendAckOnOpenSession so InitConnection can continue from the panel's next simple
            // ACK.
            if (DSCTools.checkIfFrameIsOpenSessionInitiatedByPanel(frame))
            {
                status.GetOpenSession();
                this.panelSync.ResetSequnce();
                this.pcSync.ResetSequnce();
                this.sessionKey.Reset();
                FrameDSCPc response = DSCTools.SendACKCommandResponse(frame.AppSeq.Value);
                response.IsNotEncrypted = true;
                this.Write(response);
                status.sendAckOnOpenSession = true;
            }
            else if (!status.hasConnection)
            {
                // Until the handshake sets hasConnection, every frame other than an open session
                // is routed to the handshake state machine.
                InitConnection(frame);
            }
            else
            {
                // Any frame received while connected counts as a sign of life: it restarts the
                // silence timer and allows the next poll.
                stoperBetweenFrame.Restart();
                sendPoll = false;
                DisplayEngine.WriteLog.Invoke("Wysłano proste potwierdzenie");
                // A frame that is not a simple ACK needs an answer. If a command is queued, that
                // command is written instead of a separate simple ACK, stamped with the current
                // numbers by Write.
                if(!frame.SimpleACK)
                {
                    if (!SendWaitngMsg())
                        ResponseSimpleAck(frame);
                }

                // Each command found by getEncapsulatedCommandforMultiplePackets in the frame is
                // offered to the waiting block, if there is one.
                foreach (var item in DSCTools.getEncapsulatedCommandforMultiplePackets(frame))
                {
                    this.checkAndAddBlock(item);
                }
                Thread.Sleep(1);

                
            }

        }

        private volatile object controlBlock = new object();
        private void checkAndAddBlock(FrameDSCPanel frame)
        {
            // The unlocked null test skips the lock when no command is waiting. The test is
            // repeated under the lock because unsetBlockObject may clear bl in between.
            if (this.bl != null)
            {
                lock (controlBlock)
                {
                    if (this.bl != null && this.bl.checkIfAppriateResponse(frame))
                    {
                        this.bl.addElement(frame);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first branch whose condition holds runs, and a frame that matches none is
        /// ignored. The order is: positive answer to our open session, then a simple ACK from us;
        /// the panel's open session, then our ACK; the panel's simple ACK; the panel's request
        /// access, from which the panel key is derived and ACKed; a simple ACK, then our encrypted
        /// request access with a new PC key; and finally a positive answer, which sets
        /// hasConnection.
        /// </summary>
        private void InitConnection(FrameDSCPanel result)
        {
            // Reads status.sendOpenSessionFramePAcket, which is filled in whenever sendOpenSession
            // is set (here or in sendOpenSession).
            if (status.sendOpenSession && !status.receivedAckOnOpenSession && DSCTools.checkIfFrameIsPositiveResponse(result, status.sendOpenSessionFramePAcket.AppSeq.Value))
            {
                status.receivedAckOnOpenSession = true;
                DisplayEngine.WriteLog.Invoke("************************************************");
                ResponseSimpleAck(result, true);
                DisplayEngine.WriteLog.Invoke("********************************************");
                status.sendSimpleAck1 = true;
            }
            else if (status.sendSimpleAck1 && !status.receivedOpenSession && DSCTools.checkIfFrameIsOpenSession(result))
            {
                status.receivedOpenSession = true;
                FrameDSCPc response = DSCTools.SendACKCommandResponse(result.AppSeq.Value);
                response.IsNotEncrypted = true;
                this.Write(response);
                status.sendAckOnOpenSession = true;
                DisplayEngine.WriteLog.Invoke("*****************************************************************");
            }
            else if (status.sendAckOnOpenSession && DSCTools.checkIfFrameIsSimpleAck(result) && !status.receivedSimpleAck1)
            {
                status.receivedSimpleAck1 = true;

                // If no open session has been sent yet, as when the panel opened first, the PC
                // sends its own at this point. Its positive answer then goes through the first
                // branch.
                if (!status.sendOpenSession)
                {
                    status.receivedSimpleAck1 = true;
                    status.sendOpenSessionFramePAcket = DSCTools.sendOpenSesion(dscNeo.GetAppSeq());
                    status.sendOpenSessionFramePAcket.IsNotEncrypted = true;
                    this.Write(status.sendOpenSessionFramePAcket);
                    status.sendOpenSession = true;
                }
            }
            else if (status.receivedSimpleAck1 && DSCTools.checkIfFrameIsRequestAccess(result))
            {
                status.receivedRequestAccess = true;
                // The panel key is derived from the request-access data and the 16-byte form of
                // IntegrationIdentificationNumber. If get16ByteArray returns an empty array,
                // nothing is sent and this frame does not move the handshake forward.
                byte[] forSessionKey = result.Data;
                byte[] accessCode = DSCTools.get16ByteArray(dscNeo.IntegrationIdentificationNumber);
                if (accessCode.Length != 0)
                {
                    RequestAccessHelper requestAccess = new RequestAccessHelper(forSessionKey, accessCode);
                    sessionKey.PanelSessionKey = requestAccess.sessionKey;
                    DisplayEngine.WriteLog2.Invoke("panel sesion key ustawiony");
                    DisplayEngine.WriteLog.Invoke("********************************************");
                    DisplayEngine.WriteLog.Invoke("Mamy session key ");
                    DisplayEngine.WriteLog.Invoke("Teraz trzeba wysłać potwierdzenie 0502 + app seq");
                    FrameDSCPc response = DSCTools.SendACKCommandResponse(result.AppSeq.Value);
                    response.IsNotEncrypted = true;
                    this.Write(response);
                    status.sendAckOnRequestAccess = true;
                }
            }
            else if (status.sendAckOnRequestAccess && DSCTools.checkIfFrameIsSimpleAck(result))
            {
                status.receivedSimpleAck2 = true;
                byte[] myOwnAccessCodeARR = DSCTools.get16ByteArray(dscNeo.IntegrationAccessCode);
                if (myOwnAccessCodeARR.Length != 0)
                {
                    // Each handshake makes a new random 16-byte PC session key and a second random
                    // 16-byte array, and both go into the request-access frame.
                    byte[] myOwnAccessCodeARR2 = DSCTools.generateRandomArray(16);
                    sessionKey.PcSessionKey = DSCTools.generateRandomArray(16);
                    DisplayEngine.WriteLog2.Invoke("pc sesion key ustawiony");

                    status.requestAccessFrameFromPc = DSCTools.sendRequestAccessFrame(pcSync.sequnceNumber, panelSync.sequnceNumber, dscNeo.GetAppSeq(),
                        myOwnAccessCodeARR, myOwnAccessCodeARR2, sessionKey.PcSessionKey);
                    // This is the first encrypted frame of the handshake; Write encrypts it with
                    // the panel key set in the previous step.
                    this.status.requestAccessFrameFromPc.IsNotEncrypted = false;
                    this.Write(status.requestAccessFrameFromPc);
                    status.sendRequestAccess = true;
                }
            }
            else if (status.sendRequestAccess)
            {
                // Once our request access has been sent, every frame reaches this branch, but only
                // a positive answer to that frame's AppSeq completes the connection.
                if (DSCTools.checkIfFrameIsPositiveResponse(result, status.requestAccessFrameFromPc.AppSeq.Value))
                {
                    ResponseSimpleAck(result, false);
                    status.hasConnection = true;
                    if (dscNeo.ShouldBeConnected())
                    {
                        // Task.Run returns at once, so these setup calls run while the read loop
                        // keeps reading and writing frames.
                        Task.Run(() =>
                        {
                            dscNeo.getUserConfiguration();
                            dscNeo.SendGeneralInfo();
                            dscNeo.SendEventReportingConfigurationWrite();
                        });
                    } else
                    {
                        // When the panel should not be connected, the session ends right after the
                        // handshake by stopping both loops.
                        IsWorking = false;
                    }

                }

            }
        }
        /// <summary>
        /// wysyła od razu 1 komunikat (nie ma kolejkowania jak w ui
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        private bool Write(params FrameDSCPc[] frame)
        {
            var record = false;
            if (frame.Length == 1)
            {
                // Simple ACKs keep the numbers ResponseSimpleAck copied from the panel frame.
                if (!frame[0].SimpleACK)
                {
                    if (frame[0].NeedIncreaseSeq)
                    {
                        // The counter is advanced before stamping, so a new command carries the
                        // next number and not the one last used.
                        this.panelSync.IncreaseRemoteSequenceNuber();
                    }
                    frame[0].SequenceNumber = this.panelSync.remoteSequnceNumber;
                    frame[0].RemoteSequenceNumber = this.panelSync.sequnceNumber;

                }
                if (frame[0].NeedAppSeq)
                {
                    // Frames still flagged NeedAppSeq get a new app sequence on every write.
                    // SendCmdSetUserBlockBefore clears the flag after assigning one, so its
                    // commands keep the same value.
                    frame[0].AppSeq = dscNeo.GetAppSeq();
                }

                DisplayEngine.WriteLog2.Invoke("w: " + frame[0].GetFrame().getStingValueFromArray());
                DisplayEngine.WriteLog.Invoke("-----Value of SEND CMD: " + frame[0].GetOnlyData().getStingValueFromArray());
                DisplayEngine.WriteLog.Invoke("frame[0].SequenceNumber " + frame[0].SequenceNumber.ToString("x2") + " remote seq " + frame[0].RemoteSequenceNumber.ToString("x2"));
                byte[] temporaryWrite;

                // Handshake frames marked IsNotEncrypted go out as plain frames; everything else
                // is encrypted with the panel session key.
                if (!frame[0].IsNotEncrypted)
                {
                    DisplayEngine.WriteLog.Invoke("is encrypted");
                    temporaryWrite = frame[0].GetEncryptedData(sessionKey.PanelSessionKey);
                }
                else
                {
                    DisplayEngine.WriteLog.Invoke("is  not encrypted");
                    temporaryWrite = frame[0].GetFrame();
                }
                DisplayEngine.WriteLog2.Invoke("w encrypted: " + temporaryWrite.getStingValueFromArray());
                DisplayEngine.WriteLog.Invoke("write Frame " + temporaryWrite.getStingValueFromArray());

                return this.stream.Write(temporaryWrite);
            }
            else if (frame.Length > 1)//w tym miejcu obecnie sa problemy logowania z paneum ST70 
            {
                EncapsulatedFramePc enc = new EncapsulatedFramePc(frame);
                FrameDSCPc framex = enc.getFrame();
                // Only the first frame's flag is consulted, and it is cleared, so writing the same
                // array again (as sendPreviousCmd does) reuses the sequence number and does not
                // advance it.
                if (frame[0].NeedIncreaseSeq)
                {
                    this.panelSync.IncreaseRemoteSequenceNuber();
                    frame[0].NeedIncreaseSeq = false;
                }
                framex.SequenceNumber = this.panelSync.remoteSequnceNumber;
                framex.RemoteSequenceNumber = this.panelSync.sequnceNumber;

                DisplayEngine.WriteLog2.Invoke("w: " + framex.GetFrame().getStingValueFromArray());
                byte[] temporaryWrite = framex.GetEncryptedData(this.sessionKey.PanelSessionKey);
                DisplayEngine.WriteLog2.Invoke("w encrypted: " + temporaryWrite.getStingValueFromArray());
                return this.stream.Write(temporaryWrite);
            }
            return record;
        }

        /// <summary>
        /// The PC side starts the handshake here. NeedIncreaseSeq is cleared so this frame does not
        /// advance the PC's sequence counter.
        /// </summary>
        protected virtual void sendOpenSession()
        {
            status.sendOpenSessionFramePAcket = DSCTools.sendOpenSesion(dscNeo.GetAppSeq());
            status.sendOpenSessionFramePAcket.IsNotEncrypted = true;
            status.sendOpenSessionFramePAcket.NeedIncreaseSeq = false;
            this.Write(status.sendOpenSessionFramePAcket);
            status.sendOpenSession = true;
        }

        /// <summary>
        /// determinuje czy można rozpocząć komunikację, często wykorzystawane do wstrzymania komunikacji, gdy zmieniło się ustawienie
        /// </summary>
        protected bool WaitUntilInitialized()
        {
            bool isActive;
            bool settingChanged;
            do
            {
                if (mTcpBlocker.WaitOne(2000))
                    return true;
                isActive = DscNeoIsActive();
                settingChanged = IsSettingChange();
            }
            while (isActive && !settingChanged);
            return false;
        }
        /// <summary>
        /// determinuje, czy centrala jest w systemie aktywna
        /// </summary>
        public bool DscNeoIsActive() { return dscNeo.checkIfActive(); }
        /// <summary>
        /// metoda pobiera otrzymywaną wartość a następnie zwraca na panel proste potwierdzenie
        /// </summary>
        /// <param name="frame"></param>
        private void ResponseSimpleAck(FrameDSCPanel frame, bool isNotEncrypted = false)
        {
            FrameDSCPc returned = DSCTools.sendSimpleACK(frame.RemoteSequenceNumber, frame.SequenceNumber);
            returned.IsNotEncrypted = isNotEncrypted;
            if (!Write(returned))
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// ramka ma warunek, że po potwierdzeniu odpowiedzi jeszcze wykoanach zostaje poprawna komunikacja dająca przykład 
        /// zmiany trybu
        /// </summary>
        /// <param name="con"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public BlockResult SendCmdSetUserBlockBefore(Func<List<FrameDSCPanel>, bool> con, params FrameDSCPc[] cmd)
        {
            BlockResult bl = new BlockResult(3000);

            lock (blockWrite)
            {
                if (status.hasConnection) { 
                
                    foreach (FrameDSCPc item in cmd)
                    {
                        if (item.NeedAppSeq)
                        {
                            item.AppSeq = this.dscNeo.GetAppSeq();
                            item.NeedAppSeq = false;
                        }
                    }
                    // The possible responses are set before the block is registered, so replies
                    // are matched against these commands from the first frame on.
                    bl.setPossibleResponse(cmd);
                    this.setBlockObject(bl);
                    // The reset comes before queuing so that a Set left over from an earlier
                    // command cannot release this wait early.
                    this.mreSend.Reset();
                    msgToSend =  cmd;
                    if (this.waitUntilCmdIsSendOrIsStop())
                    {
                        bl.blockUntilCondition(con);
                    }
                    this.unsetBlockObject();

                    return bl;
                }
            }
            return null;
        }

        private bool waitUntilCmdIsSendOrIsStop()
        {
            return mreSend.WaitOne(3000);
        }

        private void unsetBlockObject()
        {
            lock (controlBlock)
            {
                bl = null;
            }
        }
        /// <summary>
        /// Registers the block only when none is active; otherwise the existing block is kept and
        /// the new one gets no replies.
        /// </summary>
        private void setBlockObject(BlockResult b)
        {
            lock (controlBlock)
            {
                if (bl == null)
                {
                    bl = b;
                }
                else
                {
                    DisplayEngine.WriteLog.Invoke("cos poszlo nie tak");
                }
            }
        }

        /// <summary>
        /// A frame whose numbers are both zero is an initial frame and is handled without touching
        /// the counters. A simple ACK must match both stored numbers exactly or it is logged and
        /// dropped. Any other frame is handled: one carrying the next panel number (IncreaseVal of
        /// the stored one) advances the counter whatever its remote number. A repeat of the stored
        /// number is handled again without changes. Anything else makes the counters jump to the
        /// frame's own numbers.
        /// </summary>
        protected void SyncPanelFrameAndHandle(FrameDSCPanel frame)
        {
            if (frame.SequenceNumber == 0 && frame.RemoteSequenceNumber == 0)
            {
                DisplayEngine.WriteLog.Invoke("poczatkowa ramka");
                this.HandleResponse(frame);
                return;
            }
            else if (frame.SimpleACK)
            {
                if (frame.SequenceNumber == this.panelSync.sequnceNumber && frame.RemoteSequenceNumber == this.panelSync.remoteSequnceNumber)
                {
                    this.HandleResponse(frame);
                }
                else
                    DisplayEngine.WriteLog.Invoke("error sync1 " + string.Format("{0} {1} {2} {3}",
                        frame.SequenceNumber.ToString("x2"),
                        this.panelSync.sequnceNumber.ToString("x2"),
                        frame.RemoteSequenceNumber.ToString("x2"),
                        this.panelSync.remoteSequnceNumber.ToString("x2")));
            }
            else
            {
                byte nextVal = this.panelSync.IncreaseVal(this.panelSync.sequnceNumber);
                if (frame.SequenceNumber == nextVal && frame.RemoteSequenceNumber == this.panelSync.remoteSequnceNumber)
                {
                    // Accepting the expected next number here, and in the following branch
                    // whatever the remote number, means a panel frame that missed our last write
                    // still advances the counter.
                    this.panelSync.sequnceNumber = nextVal;
                    this.HandleResponse(frame);
                }
                else if (frame.SequenceNumber == nextVal)
                {
                    this.panelSync.sequnceNumber = nextVal;
                    this.HandleResponse(frame);
                }
                else if (frame.SequenceNumber == this.panelSync.sequnceNumber && frame.RemoteSequenceNumber == this.panelSync.remoteSequnceNumber)
                {
                    DisplayEngine.WriteLog.Invoke("error sync 2 " + string.Format("{0} {1} {2} {3}",
                        frame.SequenceNumber.ToString("x2"),
                        this.panelSync.sequnceNumber.ToString("x2"),
                        frame.RemoteSequenceNumber.ToString("x2"),
                        this.panelSync.remoteSequnceNumber.ToString("x2")));
                    this.HandleResponse(frame);
                }
                else
                {
                    DisplayEngine.WriteLog2.Invoke("error sync 3 " + string.Format("{0} {1} {2} {3}",
                        frame.SequenceNumber.ToString("x2"),
                        this.panelSync.sequnceNumber.ToString("x2"),
                        frame.RemoteSequenceNumber.ToString("x2"),
                        this.panelSync.remoteSequnceNumber.ToString("x2")));
                    // Resynchronising to the panel's numbers lets later frames pass the
                    // next-number check instead of each falling into this branch.
                    this.panelSync.sequnceNumber = frame.SequenceNumber;
                    this.panelSync.remoteSequnceNumber = frame.RemoteSequenceNumber;
                    this.HandleResponse(frame);
                }
            }
        }



        /// <summary>
        /// Passes every decoded frame, together with dscNeo, to DSCTools.ProcessFrame.
        /// </summary>
        protected void ProcessResponse(FrameDSCPanel frame)
        {
            DSCTools.ProcessFrame(frame, this.dscNeo);
        }

        /// <summary>
        /// The base version never reports a change. Subclasses compare their stored settings with
        /// dscNeo's current ones so that WaitUntilInitialized gives up.
        /// </summary>
        protected virtual bool IsSettingChange()
        {
            return false;
        }

        private void sendPreviousCmd()
        {
            // Writes the last batch handed to SendWaitngMsg again, with sequence numbers restamped
            // by Write.
            if (status.hasConnection && lastMsgSend != null)
            {
                this.Write(lastMsgSend);
            }
        }

        public void SetDisconnect()
        {
            // Written directly on the caller's thread, not through msgToSend, after which both
            // loops stop on their next check.
            this.Write(DSCTools.sendEndSession());
            this.IsWorking = false;
        }
    }
}
