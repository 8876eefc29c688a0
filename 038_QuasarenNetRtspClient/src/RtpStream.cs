using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.NvRTP.Rtsp;

namespace Quasaren.Net.RtspClient
{
    /// <summary>
    /// Rtp Stream за единичен поток за матјaтa Stream.cs.
    /// </summary>
    public class RtpStream : IDisposable
    {
        /// <summary>
        /// Frames older than this many milliseconds are dropped, and the same value spaces the
        /// cleanup passes, so a stale frame can linger up to about twice this long.
        /// </summary>
        private const int FRAME_TTL = 4000;     //  time in millisecond

        #region ==================  Пропертиз  ================
        /// <summary>
        ///  един ТРание се споделени меѓу клиентт и сервер на StreamBase (RtspTrack.cs), k.k. Owner vrakja togo.
        /// </summary>
        internal RtspTrack owner;
        /// <summary>
        /// Пролазен прозорца за респонзе пакетите
        /// </summary>
        SortedList<uint, RtpFrame> frameBuffer;
        /// <summary>
        /// RtpSeesion е за работи со единичен синхронизирачки Source header.
        /// </summary>
        private RtpSession rtpSession;
        /// <summary>
        ///RtpParticipant e lokal sotrojaek za pakietot RTCP.   
        /// </summary>
        private RtpParticipant rtpParticipant;

        /// <summary>
        ///RtpReceiver е kontenjerot за RTPSession.   
        /// </summary>
        private RtpReceiver rtpReceiver;
        /// <summary>
        /// Last receives frame
        /// </summary>
        private RtpFrame lastFrame;
        private DateTime keepAliveStart = DateTime.Now;
        /// <summary>
        /// Контрол на Sequence broj
        /// </summary>
        private ExtendedSequenceNumber extSeq = new ExtendedSequenceNumber();
        /// <summary>
        /// Codec za raboten stream
        /// </summary>
        private Codec codec = Codec.NoDefined;
        /// <summary>
        /// portot na koj server odnosno Rtp broadcast se vrsi
        /// </summary>
        private uint rtpPort = 4445;
        /// <summary>
        /// rtcpRemoteEP e АВ на oddaleczen del od RTCP - od srana na serverot
        /// </summary>
        private IPEndPoint rtcpRemoteEP = null;
        /// <summary>
        /// rtcpLocalEP e АВ на lokalen  del od RTCP - od srana na klientot
        /// </summary>
        private IPEndPoint rtcpLocalEP = null;
        /// <summary>
        /// SSRC identifikator od stranata na serverot
        /// </summary>
        public uint serverSSRC = 0;
        /// <summary>
        /// монитор за синхронизирано Rtcp 
        /// </summary>
        private Object lockRtcp = new Object();
        /// <summary>
        /// Poslednata pristigla SR paketot
        /// </summary>
        private RtcpSR lastSR = null;
        /// <summary>
        /// последно пристигла последователен број
        /// </summary>
        private uint lastSeq = 0;
        /// <summary>
        /// последно пристигла последователен број (кй Интервален извештај)
        /// </summary>
        private uint lastIntervalSeq = 0;
        /// <summary>
        /// вртед на последнй пристигла последователен број SR правиг сламп
        /// </summary>
        private uint timeLSR = 0;
        /// <summary>
        /// време на интервал од примањето на последнй пристигла последователен број SR правиг сламп
        /// </summary>
        private uint tiemDLSR = 0;
        /// <summary>
        /// времето на пристигнување на последниот SR крај на примачот
        /// </summary>
        DateTime timeLastSR = DateTime.MinValue;
        /// <summary>
        /// Br na RTP packetot pristignat
        /// </summary>
        private uint rtpPacketReceived = 0;
        /// <summary>
        /// Br na RTP packetot pristignat на интервалот
        /// </summary>
        private uint rtpPacketReceivedInterval = 0;
        /// <summary>
        /// Set by the first RTP packet after Open so startExtSeq holds that packet's extended
        /// sequence number; InitRtcpStat clears both.
        /// </summary>
        bool isFirstPAcketReceived = false;
        uint startExtSeq = 0;

        public int interleavedRTP = 0;
        public int InterleavedRTCP = 0;
        public event EventHandler ServerSendBYE;
        bool isOverUDP = false;
        DateTime timestampClean = DateTime.MinValue;
        long packetsCounter = 0;        //  added for Log purposes
        public long PacketsCounter { get { return packetsCounter; } }
        #endregion ==================  Пропертиз  ================

        public DelegateCompleteFrame CompleteFrameReady = null;
        public DelegateCompoundPacket RtcpReportReady = null;

        /// <summary>
        /// Creates a new instance of the <see cref="RtpStream"/> class.
        /// </summary>
        public RtpStream(RtspTrack owner) // Sekoja streem e sam za sebe.
        {
            this.owner = owner;
            rtpSession = new RtpSession();                                  // kreiranje na objekt RtpSession
            rtpReceiver = new RtpReceiver();                                // kreiranje na objekt RtpReceiver
            rtpSession.NewRTPPacket = new RtpSession.NewRTPPacket_Callback(this.ReceiveStreamRTP);         // NewRTP paket da zema od RtpSession
            rtpSession.NewRTCPPacket = new RtpSession.NewRTCPPacket_Callback(this.ReceiveStreamRTCP);
        }

        #region =======================  Пропертиз  =============
        public bool IsOverUDP { get { return isOverUDP; } set { isOverUDP = value; } }
        public Codec Codec { get { return codec; } set { codec = value; } }

        /// <summary>
        /// Null se vraka dokolku nemame parnter.
        /// </summary>
        public RtpParticipant Participiant { get { return rtpParticipant; } }


        /// <summary>
        /// true if time for cleaning FRAME_TTL
        /// </summary>
        protected bool IsRequestToClean { get { return timestampClean.AddMilliseconds(FRAME_TTL) < DateTime.Now; } }

        #endregion =======================  Пропертиз  =============

        #region =======================  FRAME ASSEMBLY  =============

        /// <summary>
        /// Измешта сите фрејмови чјашто времници го тафанат дефинирано времеме
        /// </summary>
        protected void RemoveOldFrames()
        {
            // Keys are collected first and removed afterwards because a SortedList cannot be
            // changed while its Values are being enumerated.
            lock (frameBuffer)
            {
                List<uint> frToRemove = new List<uint>();
                foreach (RtpFrame fr in frameBuffer.Values)
                {
                    if (fr.Age > FRAME_TTL)
                        frToRemove.Add(fr.Timestamp);
                }
                for (int i = 0; i < frToRemove.Count; i++)
                {
                    frameBuffer.Remove(frToRemove[i]);
                }
                timestampClean = DateTime.Now;
            }
        }

        /// <summary>
        /// The buffer is keyed by RTP timestamp, so Values[0] is always the oldest frame and frames
        /// leave in timestamp order. The loop stops when the buffer is empty or the oldest frame
        /// still has to wait.
        /// </summary>
        protected void ProcessCompleteFrames()
        {
            lock (frameBuffer)
            {
                if (frameBuffer.Count > 0)
                {
                    do
                    {
                        RtpFrame frMin = frameBuffer.Values[0];
                        if (frMin.FrameComplete)
                            OnNewCompleteFrame(frMin);
                        else if ((frameBuffer.Count > 1) && (!IsOverUDP))
                        {
                            if (owner is RtspTrackVideo)
                                RtspSession.AddLogToFile("Frame is not completed " + frMin.ToString(), true);
                            OnNewCompleteFrame(frMin);
                        }
                        else if ((frameBuffer.Count > 1) && (frMin.Age > 1000))
                            OnNewCompleteFrame(frMin);
                        else
                            break;
                    }
                    while (frameBuffer.Count > 0);
                }
            }
        }

        /// <summary>
        /// The frame is removed before the listener runs, and the listener runs inside the
        /// frameBuffer lock. Monitor locks are reentrant, so calls from AddPacketToBuffer do not
        /// deadlock.
        /// </summary>
        protected void OnNewCompleteFrame(RtpFrame frame)
        {
            lock (frameBuffer)
            {
                frameBuffer.Remove(frame.Timestamp);
                if (CompleteFrameReady != null)
                    CompleteFrameReady(frame);
            }
        }

        private void AddPacketToBuffer(RtpPacket packet)
        {
            if (packet == null)
                return;
            lock (frameBuffer)
            {
                // Every AAC packet is treated as the end of a frame.
                if (codec == Codec.AAC)
                    packet.Marker = true;
                packetsCounter++;       //  added for Log purposes

                // Cleanup runs at most once per FRAME_TTL because RemoveOldFrames resets
                // timestampClean.
                if (IsRequestToClean)//   Если прашале да - обриши тие.
                    RemoveOldFrames();

                if (frameBuffer.ContainsKey(packet.Timestamp))
                {
                    RtpFrame frTmp = frameBuffer[packet.Timestamp];
                    lastFrame = frTmp;
                }
                else
                {
                    RtpFrame currFrame = null;
                    switch (codec)
                    {
                        case Codec.H264: currFrame = new H264Frame(); break;
                        case Codec.H265: currFrame = new HevcFrame(); break;
                        case Codec.JPEG: currFrame = new MjpegFrame(); break;
                        case Codec.G726: currFrame = new G726Frame(); break;
                        default: currFrame = new RtpFrame(); break;
                    }

                    // A packet with a new timestamp closes the previous frame, so a frame can
                    // complete without a marker packet.
                    if (lastFrame != null)
                        lastFrame.FrameComplete = true;

                    lastFrame = currFrame;
                    frameBuffer[packet.Timestamp] = lastFrame;
                }
                if (lastFrame != null)
                    lastFrame.AddPacket(packet);

                if (frameBuffer.Count > 0)
                    ProcessCompleteFrames();
            }
        }

        #endregion =======================  FRAME ASSEMBLY  =============

        #region =======================  POVIK OD LOKALNI METODI  =============

        /// <summary>
        /// Raises the Server Sent Bye event. 
        /// </summary>
        /// <param name="e"> </param>
        protected virtual void OnServerSendBYE(EventArgs e)
        {
            if (ServerSendBYE != null)
                ServerSendBYE(this, e);
        }
        #endregion =======================  POVIK OD LOKALNI METODI  =============



        //  Primen RTP paket.
        bool ReceiveStreamRTP(RtpPacket packet, byte[] rawBuffer)
        {
            RtpPacket pckTmp = null;
            if (codec == Codec.PCMU)             // koga Codec e PCMU
                pckTmp = new Rtp4629(packet);           // pravi priemen Rtp4629 paket
            else if (codec == Codec.JPEG)
                pckTmp = new MjpegPacket(packet);
            else
                pckTmp = packet;                    // vo privremeni paket pišuvi go aktuklniot paket
            // A packet without a data pointer is ignored before any sequence or receive counter
            // changes.
            if ((pckTmp == null) || (pckTmp.DataPointer == null)) //  Vo slucai koga Rtp e prazen 
                return false;

            // Extends the 16-bit RTP sequence number across wraparound, so 65535 followed by 0
            // becomes 65536 and the loss arithmetic below stays monotonic.
            pckTmp.SequenceNumber = extSeq.GetNextSequenceNumber((ushort)pckTmp.SequenceNumber);
            lastSeq = pckTmp.SequenceNumber;
            rtpPacketReceived++;
            rtpPacketReceivedInterval++;

            if (!isFirstPAcketReceived)
            {
                startExtSeq = pckTmp.SequenceNumber;
                isFirstPAcketReceived = true;
            }
            // The counters above were already updated, so a packet with an empty payload still
            // counts as received.
            if (packet != null && packet.DataSize > 0)
            {
                AddPacketToBuffer(pckTmp);
                return true;
            }
            return false;
        }

        /// <summary>
        ///  Pripadni RTCP patket i za hendlanje
        /// </summary>
        /// <param name="packet"></param>
        void ReceiveStreamRTCP(RtcpCompoundPacket packet)
        {
            bool srUsed = false;
            foreach (RtcpPacket pack in packet.Packets)
                if (pack.PacketType == RtcpPacketType.SR)
                {
                    if (srUsed)
                        continue;
                    lock (lockRtcp)
                    {
                        lastSR = (RtcpSR)pack;
                        timeLastSR = DateTime.Now;
                    }
                    // Only the first SR in a compound packet is used, and later SRs in it are
                    // skipped.
                    srUsed = true;
                }
                else if (pack.PacketType == RtcpPacketType.BYE)
                {
                    OnServerSendBYE(new EventArgs());
                }
        }

        private void InitRtcpStat()
        {
            serverSSRC = 0;
            lastSeq = 0;
            lastIntervalSeq = 0;
            timeLSR = 0;
            tiemDLSR = 0;
            timeLastSR = DateTime.MinValue;
            rtpPacketReceived = 0;
            rtpPacketReceivedInterval = 0;
            isFirstPAcketReceived = false;
            startExtSeq = 0;
        }

        /// <summary>
        /// Otvorena instanca na RtpStream
        /// </summary>
        /// <param name="localEP"></param>
        /// <param name="remoteEP"></param>
        /// <returns></returns>
        public bool Open(IPEndPoint localEP, IPEndPoint remoteEP)   // izvikuvaneto sto ke go otvori klientot/serverot na stream - predava
        {
            packetsCounter = 0;     //  added for Log purposes
            // Clears the previous session's counters so the first report after reopening does not
            // mix in old data.
            InitRtcpStat();
            // Open must run before packets arrive, because AddPacketToBuffer locks on this field
            // and lock throws on null.
            this.frameBuffer = new SortedList<uint, RtpFrame>();// informacijata za ednoj pomest na RTPClient ili RTPServer
            // An existing participant is reused, and only Close sets it back to null.
            if (rtpParticipant == null)
            {
                if (localEP != null && remoteEP != null) //  Rabotime so IP kolekcija 
                    rtpParticipant = new RtpParticipant(localEP, remoteEP, new IPEndPoint(localEP.Address, localEP.Port + 1), new IPEndPoint(remoteEP.Address, remoteEP.Port + 1));
                else // Rabotime so Rtp Streams
                    rtpParticipant = new RtpParticipant(!owner.Owner.QuasarenClientMode);

                rtpParticipant.OnRTCPTimer = new RtpParticipant.RTCPTimerCallBack(RTCPTimerCallBack);
            }
            rtpReceiver.AddParticipant(rtpParticipant);
            rtpSession.AddReceiver(rtpReceiver);

            return true;
        }

        //  Prati RTCP.
        bool RTCPTimerCallBack(RtpParticipant participant)
        {
            RtcpCompoundPacket comp = new RtcpCompoundPacket();
            RtcpRR rr = new RtcpRR();
            RtcpReportBlock rep = new RtcpReportBlock();
            lock (lockRtcp)
            {
                if (lastSR != null)
                {
                    serverSSRC = lastSR.SSRC;
                    rep.SSRC = lastSR.SSRC;
                    // Takes the middle 32 bits of the 64-bit NTP time, the low 16 bits of the
                    // integer part and the high 16 bits of the fraction. Integer 0x0001ABCD with
                    // fraction 0x12345678 gives 0xABCD1234.
                    rep.LastSRTimestamp = (lastSR.NtpTimestampIntegerPart << 16) | (lastSR.NtpTimestampFractionPart >> 16);
                    rep.DelayLastSR = 0;
                    rep.CumulativePacketLost = 0U;

                    rep.ExtendedHighestSequenceNumberReceived = lastSeq;
                    // Loss is the number of packets expected in the interval minus the number
                    // received. With lastSeq 1100, lastIntervalSeq 1000 and 90 received, 10 are
                    // lost and FractionLost is 10 * 256 / 100 = 25.
                    int lost = (int)(lastSeq - lastIntervalSeq - rtpPacketReceivedInterval);
                    if (lost > 0)
                        rep.FractionLost = (uint)((lost) * 256.0 / (lastSeq - lastIntervalSeq));
                    else
                        rep.FractionLost = 0;
                }
                // The interval counters reset on every timer tick, even before any SR has arrived,
                // so each report covers only the packets since the previous tick.
                lastIntervalSeq = lastSeq;
                rtpPacketReceivedInterval = 0;

                rr.SSRC = participant.SSRC;
                rr.Length = 1;
                rr.AddReportBlock(rep);

                RtcpSDES sdes = new RtcpSDES();
                RtcpSDESChunk schunk = new RtcpSDESChunk();
                schunk.CNAME = Environment.MachineName;
                schunk.SSRC = serverSSRC;
                sdes.AddChunk(schunk);


                comp.AddPacket(rr);
                comp.AddPacket(sdes);
            }
            // When a handler is attached, for example for interleaved transport, it takes the
            // report instead of the participant's own socket.
            if (RtcpReportReady != null)
                RtcpReportReady(comp);
            else
                participant.Send(comp);
            return true;
        }

        /// <summary>
        /// Затвране на инстанцата за RtpStream
        /// </summary>
        public void Close() // go zatvara Streamot
        {
            // The participant is detached from the receiver before the receiver leaves the
            // session, and only then is it disposed. Setting it to null makes the next Open create
            // a fresh participant.
            if (rtpParticipant != null)
                rtpReceiver.RemoveParticipant(rtpParticipant);
            if (rtpReceiver != null)
                rtpSession.RemoveReceiver(rtpReceiver);
            if (rtpParticipant != null)
                ((IDisposable)rtpParticipant).Dispose();
            rtpParticipant = null;
            lastFrame = null;
        }

        /// <summary>
        /// Release all resources used by the <see cref="RtpStream"/> object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release all unamaneged resources used by the <see cref="RtpStream"/> object.
        /// Close the stream if needed.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Close();
        }
    }
}
