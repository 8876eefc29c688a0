/*
 * Holds incoming DataFrames in three FrameBuffer queues (video, audio, and events plus alarms) and
 * hands them out one at a time, interleaved by time. AddFrame routes each frame by its stream
 * type. When flushing is on, it trims any queue longer than Delay plus 2000 ms. It marks the
 * buffer ready once video fills the Delay target, then lets UpdateReadyState tune StreamSpeed by
 * how far the video length is above or below Delay. NextFrame takes audio first, then events, then
 * video, and can stamp frames from a running streamTime advanced by one frame period. Clear drops
 * the ready state and speed timers, so the target must be refilled before playback is ready again.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Static;
using System;

namespace Quasaren.Video
{
    public class DecoderBuffer
    {
        /// <summary>
        /// Video frames; the TimeLength of this queue alone drives Load, TimeLoad, TimeOverload,
        /// IsFull and IsOverload.
        /// </summary>
        private FrameBuffer videoBuffer = new FrameBuffer();
        private FrameBuffer audioBuffer = new FrameBuffer();
        /// <summary>
        /// Receives both events and alarm frames.
        /// </summary>
        private FrameBuffer eventBuffer = new FrameBuffer();

        /// <summary>
        /// When true, NextFrame lets audio out while it is earlier than the video's current time
        /// plus Delay, rather than plus zero.
        /// </summary>
        public bool UseAudioDelay { get; set; } = false;
        /// <summary>
        /// Clear resets streamTime to this, and synthesized timestamps count up from it; before any
        /// Clear, streamTime starts at the DateTime default.
        /// </summary>
        private DateTime startTime = new DateTime(2000,1,1,0,0,0);
        /// <summary>
        /// When true, NextFrame stamps frames from the running streamTime instead of their own
        /// time, and AddFrame may reset the video FPS estimate.
        /// </summary>
        private bool calculateTimeStamp = false;
        private Average fpsAverage = new Average(3);

        /// <summary>
        /// Each of these timers is DateTime.MinValue while inactive; the speed-up and slow-down
        /// timers hold when video first went over or under Delay.
        /// </summary>
        private DateTime timestampSpeedUp;
        private DateTime timestampSlowDown;
        /// <summary>
        /// Set by Clear; for a short window afterwards, UpdateReadyState goes straight to 1.5 speed
        /// when over target.
        /// </summary>
        private DateTime timestampReset;
        private DateTime timestampLoad;
        /// <summary>
        /// Running presentation clock, advanced by 1000/fps ms per stamped video frame or copied
        /// from the frame's DataTimeStamp.
        /// </summary>
        private DateTime streamTime;

        public DecoderBuffer()
        {
            calculateTimeStamp = VideoSetup.CONFIG.CalculateStreamTime;
        }
        
        public bool CalculateTimeStamp
        {
            get { return calculateTimeStamp; }
            set { calculateTimeStamp = value; }
        }

        private Quasaren.Common.Base.DataStream.DataFrame lastVideoKey = null;

        /// <summary>
        /// Target buffered video length in milliseconds; zero or less turns buffering off, and
        /// IsReady then always reads true.
        /// </summary>
        private int delay = 500;
        public int Delay
        { 
            get { return delay; }
            set 
            { 
                // A new target forces a fresh fill before IsReady is true again. The overload test
                // uses the new value: e.g. 1200 ms buffered with Delay set to 500 gives
                // TimeOverload 700, which is over 100, so both timers are cleared and speed jumps
                // to 2.0 to drain the queue.
                if (delay != value) 
                {
                    delay = value;
                    IsReady = false;
                    if (this.TimeOverload > 100)
                    {
                        timestampSlowDown = DateTime.MinValue;
                        timestampSpeedUp = DateTime.MinValue;
                        StreamSpeed = 2.0d;
                    }
                }
            }
        }

        /// <summary>
        /// Fraction of the target held as video, clamped to 0..1; e.g. 250 ms with Delay 500 gives
        /// 0.5, and Delay 0 or less gives 1.
        /// </summary>
        public double Load
        {
            get
            {
                int val = delay;
                double result = 0.0d;
                if (val > 0)
                {
                    result = VideoBuffer.TimeLength.TotalMilliseconds / val;
                }
                else 
                    result = 1.0d;
                if (result < 0.0d)
                    result = 0.0d;
                else if (result > 1.0d)
                    result = 1.0d;
                return result;
            }
        }

        //if TimeOverload > 0 overload otherwise underload
        public int TimeOverload
        {
            // E.g. 300 ms buffered with Delay 500 gives -200, and 700 ms gives 200.
            get { return TimeLoad - Delay; }
        }
        //Count video duration in milliseconds
        public int TimeLoad
        {
            get 
            {
                int val = (int)VideoBuffer.TimeLength.TotalMilliseconds;
                if (val < 0)
                    return 0;
                else
                    return val;
            }
        }

        private int MaxTimeLoad
        {
            // Ceiling for flushing and overload; e.g. Delay 500 gives 2500 ms.
            get { return Delay + 2000; }
        }

        public bool IsOverload
        {
            get
            {
                // Needs more than two video frames and TimeOverload above Delay+2000, i.e. video
                // longer than 2*Delay+2000; e.g. Delay 500 needs over 3500 ms.
                if (videoBuffer.Count > 2)
                    if (TimeOverload > MaxTimeLoad)
                        return true;
                return false;
            }
        }

        public bool IsFull
        {
            get
            {
                // True as soon as video exceeds the target by at least 1 ms.
                if (TimeOverload > 0)
                    return true;
                else
                    return false;
            }
        }

        private bool isReady = false;

        public bool IsReady
        {
            get
            {
                // With buffering off, playback is allowed whatever the stored flag holds.
                if (delay > 0)
                    return isReady;
                else
                    return true; 
            }
            protected set 
            {
                isReady = value; 
            }
        }

        public FrameBuffer VideoBuffer
        {
            get { return videoBuffer; }
        }

        public FrameBuffer AudioBuffer
        {
            get { return audioBuffer; }
        }

        public FrameBuffer EventBuffer
        {
            get { return eventBuffer; }
        }

        public int Count
        {
            get { return this.videoBuffer.Count + this.audioBuffer.Count + this.eventBuffer.Count; }
        }

        /// <summary>
        /// Updated only for accepted frames whose stream type is video, audio, events or alarm.
        /// </summary>
        public DateTime LastFrameAdditionTime { get; private set; }

        public void AddFrame(IDataItem item)
        {
            // Items that are not DataFrames are dropped without touching readiness or speed.
            if (!(item is DataFrame))
                return;
            DataFrame frame = (DataFrame)item;
            bool makeFlush = false;
            switch (frame.head.StreamType)
            {
                case StreamType.video:
                    // While stamping and ready, a gap of more than 2 between CurrentFPS and
                    // TotalFPS resets the FPS tracking before the frame is added.
                    if (this.calculateTimeStamp && this.IsReady)
                    {
                        if (this.videoBuffer.TotalFPS > 0)
                        {
                            var fps = this.videoBuffer.CurrentFPS;
                            if (Math.Abs(fps - this.videoBuffer.TotalFPS) > 2)
                                this.videoBuffer.ResetFPS();
                        }
                    }
                    videoBuffer.AddFrame(frame);
                    if (frame.IsFullFrame)
                        lastVideoKey = frame;
                    this.LastFrameAdditionTime = DateTime.Now;
                    break;
                case StreamType.audio:
                    // An incoming audio frame older than the buffer's CurrentFrame is taken as a
                    // jump back, so the queue is emptied first; with no CurrentFrame, the lifted
                    // comparison is false.
                    if (audioBuffer.CurrentFrame?.DataTimeStamp > frame.DataTimeStamp)
                    {
                        audioBuffer.Clear();//flush buffer on rewind
                    }
                    audioBuffer.AddFrame(frame);
                    this.LastFrameAdditionTime = DateTime.Now;
                    // Audio and events ask for a flush when they alone exceed MaxTimeLoad; video
                    // asks through IsOverload below.
                    if (audioBuffer.TimeLength.TotalMilliseconds > MaxTimeLoad)
                        makeFlush = true;
                    break;
                case StreamType.events:
                case StreamType.alarm:
                    eventBuffer.AddFrame(frame);
                    this.LastFrameAdditionTime = DateTime.Now;
                    if (eventBuffer.TimeLength.TotalMilliseconds > MaxTimeLoad)
                        makeFlush = true;
                    break;
            }
            // A video overload triggers flushing whatever type of frame was just added.
            makeFlush |= IsOverload;
            // When flushing, all three queues are trimmed and IsReady is left alone. Otherwise
            // readiness is set once video fills the target (Load 1) or buffering is off. AddFrame
            // itself never clears IsReady.
            if (makeFlush && FlushOverloadingOn)
            {
                int videoTotal = FlushOverloadBuffer(videoBuffer);
                int audioTotal = FlushOverloadBuffer(audioBuffer);
                int eventsTotal = FlushOverloadBuffer(eventBuffer);
            }
            else if (this.Load == 1 || this.Delay <= 0)
            {
                IsReady = true;
            }
            UpdateReadyState();
        }

        /// <summary>
        /// Works only while ready. The sign of TimeOverload picks the active timer. Over target
        /// starts the speed-up timer once and cancels slow-down. Under target starts the slow-down
        /// timer, setting speed to 1.0 once, and cancels speed-up. Exactly on target cancels both
        /// and restores 1.0.
        /// </summary>
        private void UpdateReadyState()
        {
            if (IsReady)
            {
                int t = TimeOverload;
                DateTime now = DateTime.Now;
                if (t > 0)
                {
                    // The first time is kept, so later calls measure how long the overload has
                    // lasted.
                    if (timestampSpeedUp == DateTime.MinValue)
                    {
                        timestampSpeedUp = now;
                    }
                    timestampSlowDown = DateTime.MinValue;
                }
                else if (t < 0)
                {
                    if (timestampSlowDown == DateTime.MinValue)
                    {
                        timestampSlowDown = now;
                        StreamSpeed = 1.0d;
                    }
                    timestampSpeedUp = DateTime.MinValue;
                }
                else
                {
                    timestampSlowDown = DateTime.MinValue;
                    timestampSpeedUp = DateTime.MinValue;
                    StreamSpeed = 1.0d;
                }
                //ускорим показ до 150% после 5 секунд (или сразу после сброса), иначе после 2 секунд - не ниже 110%
                if (timestampSpeedUp != DateTime.MinValue)
                {
                    // Once 1.5 is set, it holds while overloaded: the 1.1 branch only raises lower
                    // speeds, and the over-target path sets no speed of its own.
                    if (Time.IsTimeout(5d, timestampSpeedUp, now) || !Time.IsTimeout(2d, timestampReset, now))
                    {
                        StreamSpeed = 1.5d;
                    }
                    else if (Time.IsTimeout(2d, timestampSpeedUp, now))
                        if (StreamSpeed < 1.1d)
                            StreamSpeed = 1.1d;
                }
                //замедлим показ до 90% или остановим через 6 сек, если буфер недогружен
                else if (timestampSlowDown != DateTime.MinValue)
                {
                    // An underfilled buffer (Load below 0.8) that stays under target past the
                    // longer wait drops IsReady, so AddFrame must refill to Load 1; otherwise,
                    // after the shorter wait, speed falls to 0.9.
                    if (Load < 0.8d && Time.IsTimeout(6d, timestampSlowDown, now))
                    {
                        IsReady = false;
                    }
                    else if (Time.IsTimeout(3d, timestampSlowDown, now))
                    {
                        StreamSpeed = 0.9d;
                    }
                }
            }
        }

        public bool FlushOverloadingOn
        {
            // With this off, AddFrame never trims queues and checks readiness on every frame.
            get { return flushOverloadingOn; }
            set { flushOverloadingOn = value; }
        }

        /// <summary>
        /// Calls NextFrame on the queue and discards the frames until its length is at most
        /// MaxTimeLoad or it yields null; e.g. Delay 500 trims to 2500 ms. Returns the number
        /// dropped.
        /// </summary>
        private int FlushOverloadBuffer(FrameBuffer buffer)
        {
            int result = 0;
            if (flushOverloadingOn)
            {
                while (buffer.TimeLength.TotalMilliseconds > MaxTimeLoad)
                {
                    if (buffer.NextFrame() == null)
                    {
                        break;
                    }
                    result++;
                }
            }
            return result;
        }

        private bool flushOverloadingOn = true;

        /// <summary>
        /// Audio goes first when there is no video or the audio is earlier than video time (plus
        /// Delay if UseAudioDelay is set). Events go next when there is no video, Delay is below 1,
        /// or they are earlier than video time plus 50 ms. Otherwise video is taken.
        /// </summary>
        public DataFrame NextFrame()
        {
            Quasaren.Common.Base.DataStream.DataFrame result = null;

            // Audio and event frames are stamped only when calculateTimeStamp is set; a video
            // frame without a head timestamp turns stamping on for itself.
            bool makeStamp = calculateTimeStamp;

            if (this.AudioBuffer.DataAvailable && 
                (!this.VideoBuffer.DataAvailable || 
                this.AudioBuffer.CurrentTime < this.VideoBuffer.CurrentTime.AddMilliseconds(this.UseAudioDelay ? this.Delay : 0)))
                result = this.AudioBuffer.NextFrame();
            else if (this.EventBuffer.DataAvailable &&
                (!(this.VideoBuffer.DataAvailable && this.Delay >= 1) || (this.EventBuffer.CurrentTime < this.VideoBuffer.CurrentTime.AddMilliseconds(50))))
                result = this.EventBuffer.NextFrame();
            else
            {
                result = videoBuffer.NextFrame();
                if (result != null)
                {
                    // The period comes from FPS, falling back to TotalFPS and then CurrentFPS when
                    // FPS is not positive. A positive FPS below 1 becomes 25, and anything still
                    // not positive becomes 1. E.g. FPS 25 advances streamTime by 40 ms.
                    if (calculateTimeStamp || result.head.TimeStamp == DateTime.MinValue)
                    {
                        double fps = this.VideoBuffer.FPS;
                        if (fps <= 0)
                        {
                            fps = this.VideoBuffer.TotalFPS;
                            if (fps < 1) fps = this.VideoBuffer.CurrentFPS;
                        }
                        else if (fps < 1)
                            fps = 25d;
                        if (fps <= 0)
                            fps = 1;
                        streamTime = streamTime.AddMilliseconds(1000 / fps);
                        makeStamp = true;
                    }
                    else
                        streamTime = result.DataTimeStamp;
                }
            }

            if (result != null)
            {
                if (makeStamp)
                {
                    // An existing DataTimeStamp is kept, but head.TimeStamp is always overwritten
                    // when stamping.
                    if(result.DataTimeStamp == DateTime.MinValue)
                        result.DataTimeStamp = streamTime;
                    result.head.TimeStamp = streamTime;
                }
            }
            return result;
        }

        /// <summary>
        /// Only Delay and UpdateReadyState set this, to 2.0, 1.5, 1.1, 1.0 or 0.9.
        /// </summary>
        private double streamSpeed = 1.0d;

        public double StreamSpeed
        {
            get { return streamSpeed; }
            private set 
            { 
                if (streamSpeed != value) 
                {
                    streamSpeed = value;
                }
            }
        }

        /// <summary>
        /// Delay, StreamSpeed and FlushOverloadingOn keep their values; timestampReset opens the
        /// short 1.5 speed window for the refill.
        /// </summary>
        public void Clear()
        {
            this.IsReady = false;
            this.videoBuffer.Clear();
            this.audioBuffer.Clear();
            this.timestampSlowDown = DateTime.MinValue;
            this.timestampSpeedUp = DateTime.MinValue;
            streamTime = startTime;
            timestampReset = DateTime.Now;
        }
    }
}
