using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Globalization;

using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using Quasaren.Net.NvRTP.Rtsp;
using Quasaren.Net.NvRTP;
using System.Net;

namespace Quasaren.Net.RtspClient {
    public class RtspTrack : IDisposable {
        /// <summary>
        /// Shared by every track in the process; always lock on the set itself before reading or
        /// changing it.
        /// </summary>
        public static SortedSet<int> RESEVERD_UDP_PORTS = new SortedSet<int>();
        /// <summary>
        /// The parent that instantiated this stream
        /// </summary>
        protected RtspClient owner;
        /// <summary>
        /// The local UDP ports used to transmit RTP and RTCP, respectively, for this session
        /// In RTP over interleave streaming, the RTP port is overloaded to represent the RTP connection over Rtsp
        /// </summary>
        private PortPair mediaPorts;
        /// <summary>
        /// The session based RTP stream
        /// </summary>
        public RtpStream mediaStream;
        /// <summary>
        /// The codec type for this media stream
        /// </summary>
        private Codec codec;
        /// <summary>
        /// The type of stream represented by this object
        /// </summary>
        protected TrackType streamType;

        /// <summary>
        /// Get the RtspClient that owns this stream
        /// </summary>
        public RtspClient Owner { get { return owner; } }
        /// <summary>
        /// Get or set the local media UDP ports that will send/receive RTP and RTCP for this track
        /// </summary>
        public PortPair MediaPorts { get { return mediaPorts; } set { mediaPorts = value; } }

        /// <summary>
        /// Keyed by RTP timestamp and sorted ascending, so index 0 is the oldest frame; all access
        /// happens under a lock on this list.
        /// </summary>
        protected SortedList<uint, MediaFrame> frameBuffer = new SortedList<uint, MediaFrame>();

        /// <summary>
        /// Index to track which sequence number we were last at when setting up the RTSP connection
        /// </summary>
        public int cSeqSetupReq = 0;


        
        /// <summary>
        /// Initializes a new instance of the <see cref="RtspTrack"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="RtspClient"/> that instatiated this object.</param>
        public RtspTrack(RtspClient owner) { this.owner = owner; }

        /// <summary>
        /// Get the number of RTP Packets received by the media stream
        /// </summary>
        public long CountReceivedPackets { get { return (mediaStream != null) ? mediaStream.PacketsCounter : 0; } }

        /// <summary>
        /// When null, frames keep whatever header they already carry.
        /// </summary>
        private byte[] customHeader = null;
        /// <summary>
        /// Set the custom RTP Header to prepend onto each media RTP packet
        /// </summary>
        public byte[] CustomHeader { get { return customHeader; } set { customHeader = value; } }

        /// <summary>
        /// Get the track type
        /// </summary>
        public TrackType StreamType { get { return streamType; } }
        /// <summary>
        /// Get or set the codec representing the data inside this Rtp Stream
        /// </summary>
        public virtual Codec Codec {
            // Reads from the stream, so this is 0 until CreateStream runs; the setter keeps the
            // value in the field so CreateStream can apply it later.
            get { return (mediaStream != null) ? mediaStream.Codec : 0; }
            set {
                codec = value;
                if (mediaStream != null)
                    mediaStream.Codec = value;
            }
        }
        /// <summary>
        /// Determine if this track had been setup (not neccessarily armed)
        /// </summary>
        public bool IsInitialized { get { return mediaStream != null; } }
        /// <summary>
        /// Create the rtp streams for this track
        /// </summary>
        protected bool CreateStream(int localRtpPort, int remoteRtpPort) {
            // The stream and its BYE subscription are created once; later calls reuse it,
            // rebinding callbacks and reopening for the current mode.
            if (mediaStream == null) {
                mediaStream = new RtpStream(this);
                mediaStream.Codec = codec;
                mediaStream.ServerSendBYE += owner.OnServerSendBYE;


            }
            mediaStream.CompleteFrameReady = OnNewFrame;
            // Interleaved mode opens without endpoints and routes RTCP reports through the control
            // connection; UDP mode clears that callback.
            if (owner.rtspSession.StreamingMode == StreamingMode.RtpOverInterleaved) {
                mediaStream.RtcpReportReady = SendRtcpOverTcp;
                mediaStream.Open(null, null);

            } else {
                mediaStream.RtcpReportReady = null;
                mediaStream.Open(new IPEndPoint(owner.LocalIP, localRtpPort), new IPEndPoint(owner.RemoteIP, remoteRtpPort));
            }
            return true;
        }

        /// <summary>
        /// Callback from the RtpStream to send a (S)RTCP packet
        /// </summary>
        /// <param name="packet">The <see cref="RtcpCompoundPacket"/> to send.</param>
        /// <remarks>This method injects an RTCP packet from the RTP Stream into the RTSP libary using interleaved transport mechanics.</remarks>
        protected void SendRtcpOverTcp(RtcpCompoundPacket packet) {
            // Do not use RtspMessage.RTP_MAGIC for channel!
            byte[] rtpCtrl = packet.ToByteArray();
            RtspInterleaved rtpCtrlIL = new RtspInterleaved(mediaStream.InterleavedRTCP, rtpCtrl);
            bool result = owner.rtspSession.Send(rtpCtrlIL);
        }

        /// <summary>
        /// Respond to a fully reconstructed Av <see cref="RtpFrame"/>
        /// </summary>
        /// <param name="frame">The <see cref="RtpFrame"/>.</param>
        /// <remarks>Handles sorting and buffering of frames.</remarks>
        protected virtual void OnNewFrame(RtpFrame frame) {
            // add the frame to an internal queue...
            lock(frameBuffer) {
                // Two frames sharing a timestamp would collide as keys, so the incoming one is
                // shifted up until free: a second frame at 9000 is stored and retimed as 9001, a
                // third as 9002.
                while (frameBuffer.ContainsKey(frame.Timestamp)) {
                    frame.SetTimestamp(frame.Timestamp + 1);
                }
                if(!frameBuffer.ContainsKey(frame.Timestamp)) {
                    // Caps the buffer at 31 frames: with 31 held, the lowest timestamp is dropped
                    // before the new one is added, so the count stays at 31.
                    if(frameBuffer.Count > 30) {
                        //drop frames that accrue during a lack of consumption
                        frameBuffer.Remove(frameBuffer.Keys[0]);
                    }
                    frameBuffer.Add(frame.Timestamp, new MediaFrame(codec, frame));
                    
                }
            }
        }
        /// <summary>
        /// Prepares the stream to accept connections from the transport negotiated in the setup phase of the RTSP negotiation.
        /// </summary>
        /// <param name="transport">The <see cref="HFTransport"/> negotiated type.</param>
        public bool PrepareStream(HFTransport transport) {
            uint ssrc = 0;
            // Ssrc is parsed as hex, so "1A2B" becomes 0x1A2B; a missing or unparsable value
            // leaves 0.
            UInt32.TryParse(transport.Ssrc, NumberStyles.AllowHexSpecifier, null, out ssrc);
            int serverRtpPort = transport.ServerRtpPort;
            int serverRtcpPort = transport.ServerRtcpPort;
            // Without a server RTP port in UDP mode no stream is created, and the method returns
            // false unless one already exists.
            if (serverRtpPort > 0 || owner.rtspSession.StreamingMode==StreamingMode.RtpOverInterleaved) {
                CreateStream(mediaPorts.rtp, serverRtpPort);
            }
            if (mediaStream != null) {
                mediaStream.serverSSRC = ssrc;
                if (owner.rtspSession.StreamingMode == StreamingMode.RtpOverInterleaved) {
                    mediaStream.IsOverUDP = false;
                    // if streaming over RTSP, we have to prepare our stream to receive over interleaved
                    mediaStream.interleavedRTP = transport.InterleavedRtp;
                    mediaStream.InterleavedRTCP = transport.InterleavedRtcp;

                } else {
                mediaStream.IsOverUDP = true;
                
                    // In UDP mode one small RTP packet is sent to the server right after setup,
                    // before any media arrives.
                    RtpParticipant par = mediaStream.Participiant;
                    RtpPacket penm = new RtpPacket();
                    penm.DataPointer = new byte[] { 0xCE, 0xFA, 0xED, 0xFE };
                    par.Send(penm);
                }
                return true; // Was able to setup stream
            }
            return false; // unable to initialize stream
        }

        /// <summary>
        /// Get the next frame that is ready to go
        /// </summary>
        public virtual MediaFrame GetNextFrame() {
            lock(frameBuffer) {
                if (frameBuffer.Count > 0) {
                    MediaFrame topFrame = frameBuffer[frameBuffer.Keys[0]];
                    bool canSendFrame = false;
                    // An incomplete head frame blocks later complete ones until it goes stale,
                    // keeping output in timestamp order.
                    if (topFrame.Frame.FrameComplete && frameBuffer.Count > 0)
                        canSendFrame = true;
                    // if the top frame has grown stale and we have a newer frame available, send it anyways
                    else if ((topFrame.Frame.Age > 100 && frameBuffer.Count > 1) || topFrame.Frame.Age>500) {
                        // consider this an error frame
                        canSendFrame = true;
                        topFrame.IsErrorFrame = true;
                    }
                    if(canSendFrame) {
                        frameBuffer.Remove(topFrame.Timestamp);
                        // The header is applied when a frame is taken out, so a change also
                        // affects frames already buffered.
                        if (CustomHeader != null)
                            topFrame.Header = CustomHeader;
                        return topFrame;
                    }
                }
            }
            return null;
        }
        public void ClearBuffer() {
            lock(frameBuffer) {
                frameBuffer.Clear();
            }
        }
        /// <summary>
        /// Closes all streams
        /// </summary>
        public void Close() {
            // Taking the buffer lock keeps closing from overlapping frame insertion or retrieval.
            lock(frameBuffer) {
                if (mediaStream != null)
                    mediaStream.Close();
            }


            // Frees both local ports so other tracks can reserve them again.
            lock (RESEVERD_UDP_PORTS) {
                if (RESEVERD_UDP_PORTS.Contains(mediaPorts.rtp))
                    RESEVERD_UDP_PORTS.Remove(mediaPorts.rtp);
                if (RESEVERD_UDP_PORTS.Contains(mediaPorts.rtcp))
                    RESEVERD_UDP_PORTS.Remove(mediaPorts.rtcp);
            }
            // Resets the setup sequence index so a later setup starts from 0.
            cSeqSetupReq = 0;

        }
        #region IDisposable implementation

        /// <summary>
        /// Releases all resources used by this <see cref="RtspTrack"/> object.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ///<summary>
        /// Dispose Object
        ///</summary>
        protected virtual void Dispose(bool disposing) {
            // Only the media stream is disposed here; reserved ports are released by Close.
            if (disposing) {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (mediaStream != null)
                    mediaStream.Dispose();
            }
        }
        #endregion
    }
}
