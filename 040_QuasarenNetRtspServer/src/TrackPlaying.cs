/*
 * Reads RTP packets for one client from a track's packet buffer, with its own read position and
 * frame and packet cursor. GetNextPacket starts at the newest key frame for video, or the newest
 * frame otherwise, then walks frames in order, returning one packet per call stamped with this
 * reader's SSRC. After a gap in frame ids it drops frames until a key frame arrives. Reset, which
 * also runs on leaving pause, sends the next call back to that start; both methods lock the
 * instance.
 */
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using System;
using System.Linq;

namespace Quasaren.Net.RtspServer
{
    public class TrackPlaying
    {
        IRtpMediaTrack track;
        int bufferPos = 0;
        int buffBegin = 0;
        uint packetsGenerated = 0;
        int interleaved = 0;
        bool isBegin = true;

        int pktId = 0;
        RtpPacketizedFrame packetizedFrame;
        public uint LastRtpTime { get { return lastRtpTime; } }

        long lastFrameId = 0;
        /// <summary>
        /// Starts true so output begins with a key frame; Reset and frame-id gaps set it again.
        /// </summary>
        bool bWaitForKeyFrame = true;
        int framesGet = 0;
        bool isPause = false;

        uint lastRtpTime = 0;
        /// <summary>
        /// Random per instance, from 100 up to but not including int.MaxValue; the setter can
        /// replace it.
        /// </summary>
        uint ssrc = (uint)new Random().Next(100, int.MaxValue);
        public uint Ssrc
        {
            get { return ssrc; }
            set { ssrc = value; }
        }
        internal bool IsPaused
        {
            get { return isPause; }
            set
            {
                // Only the switch from paused to playing calls Reset, so playback resumes from the
                // newest key frame.
                if (value != isPause)
                {
                    if (!value)
                        Reset();
                }
                isPause = value;
            }
        }
        public int FramesGet { get { return framesGet; } }
        public int InterleavedChannel { get { return interleaved; } }
        public IRtpMediaTrack Track { get { return track; } }
        public uint TotalPacketsGenerated { get { return packetsGenerated; } }
        public bool IsVideo { get { return Track is RtpMediaTrackVideo; } }
        public bool IsAudio { get { return Track is RtpMediaTrackAudio; } }
        public double Position { get { return track.Packets.IsFreeProcent(this.bufferPos); } }
        public TrackPlaying(IRtpMediaTrack track, int id)
        {
            this.track = track;
            this.interleaved = id;
        }

        public RtpPacket GetNextPacket()
        {
            lock (this)
            {
                // Video first tries the last key frame's index. An index below 1, and every
                // non-video track, falls back to LastAddFrame - 1. packetizedFrame is cleared so
                // the loop fetches from that position.
                if (isBegin)
                {
                    this.bufferPos = 0;
                    if (IsVideo)
                    {
                        this.bufferPos = track.Packets.GetIndexLastKeyFrame();
                        if (bufferPos < 1)
                            packetizedFrame = track.Packets.LastKeyFrame;
                    }
                    if (bufferPos < 1)
                        this.bufferPos = track.Packets.LastAddFrame - 1; //ставим на последний пакет
                    packetizedFrame = null;
                    this.buffBegin = bufferPos;
                    isBegin = false;
                    this.pktId = 0;
                }
                do
                {
                    if (packetizedFrame == null || pktId >= packetizedFrame.Packets.Count)
                    {
                        pktId = 0;
                        // bufferPos goes by reference so the buffer can move this reader's
                        // position; a null frame means none is ready, and the caller gets null.
                        packetizedFrame = track.Packets.GetFrame(ref bufferPos);
                        var l = Position;
                        if (packetizedFrame == null)
                            return null;
                        if (!bWaitForKeyFrame) framesGet++;
                        // lastFrameId stays 0 until a packet is returned. Example: after frame 41,
                        // receiving frame 43 means 42 was skipped, so the wait for a key frame
                        // begins again.
                        if (lastFrameId != 0 && (lastFrameId + 1 != packetizedFrame.Id))
                        {
                            bWaitForKeyFrame = true;
                        }
                    }
                    if (bWaitForKeyFrame)
                    {
                        // While waiting, non-key frames are dropped; the null frame makes the loop
                        // fetch the next one.
                        if (packetizedFrame.IsKeyFrame)
                        {
                            bWaitForKeyFrame = false;
                            framesGet++;
                        }
                        else packetizedFrame = null;
                    }
                    if (packetizedFrame != null)
                    {
                        var i = pktId;
                        if (packetizedFrame.Packets.Count <= i)
                        {
                            packetizedFrame = null;
                        }
                        else
                        {
                            var pkt = packetizedFrame.Packets[i];
                            pktId++;
                            // A null slot is still returned, but only real packets update
                            // lastFrameId, the counter, SSRC and lastRtpTime.
                            if (pkt != null)
                            {
                                lastFrameId = packetizedFrame.Id;
                                packetsGenerated++;
                                pkt.SSRC = this.Ssrc;
                                this.lastRtpTime = pkt.Timestamp;
                            }
                            return pkt;
                        }
                    }
                } while (packetizedFrame == null);
                return null;
            }
        }
        public void Reset()
        {
            lock (this)
            {
                bWaitForKeyFrame = true;
                isBegin = true;
            }
        }
    }
}
