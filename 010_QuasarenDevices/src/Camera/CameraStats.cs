/*
 * Collects per-camera statistics that other code writes and reads through properties. The FPS and
 * bandwidth setters keep the latest value and also feed an Average, whose Result is read back
 * through the matching ...Average property. Bandwidth and BandwidthAverage add the four bandwidth
 * streams together. Timestamps stay at zero ticks until assigned, and
 * IsTimeStampLastFrameReceivedOk compares the last-frame time with the clock. Assigning LastFrame
 * drives the GOP and VirtualGOP counters.
 */
using System;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.NBuffer;


namespace Quasaren.Devices.Camera
{
    public class CameraStats : Stats, ICameraStats
    {
        private HeadFrameVideo videoInfo;
        public HeadFrameVideo VideoInfo
        {
            get
            {
                return videoInfo;
            }
            set
            {
                videoInfo = value;
            }
        }

        private HeadFrameAudio audioInfo;
        public HeadFrameAudio AudioInfo
        {
            get
            {
                return audioInfo;
            }
            set
            {
                audioInfo = value;
            }
        }

        /// <summary>
        /// Buffer and FramesProccesed are plain stored values with no averaging or checks.
        /// </summary>
        private double buffer;
        public double Buffer
        {
            get
            {
                return buffer;
            }
            set
            {
                buffer = value;
            }
        }

        private int framesProccesed = 0;
        public int FramesProccesed
        {
            get
            {
                return framesProccesed;
            }
            set
            {
                framesProccesed = value;
            }
        }

        /// <summary>
        /// <para>Количество видеокадров в секунду для аудиоданных.</para>
        /// <para>Устанавливает среднее вычисленное количество видеокадров в секунду.</para>
        /// </summary>
        public int AudioFPS
        {
            get
            {
                return audioFPS;
            }
            set
            {
                // Every assignment adds one sample to the average, even a repeated value, so
                // AudioFPSAverage depends on how often this is set and not only on the values.
                audioFPS = value;
                audioFPSAverage.AddValue(value);
            }
        }
        private Average audioFPSAverage = new Average(5);

        /// <summary>
        /// Количество аудиокадров в секунду
        /// </summary>
        public double AudioFPSAverage { get { return audioFPSAverage.Result; } }

        /// <summary>
        /// <para>Количество видеокадров в секунду.</para>
        /// <para>Устанавливает среднее вычисленное количество видеокадров в секунду.</para>
        /// </summary>
        public int VideoFPS
        {
            get
            {
                return videoFPS;
            }
            set
            {
                // Works like AudioFPS: the raw value is kept, and each assignment is one sample
                // for VideoFPSAverage.
                videoFPS = value;
                videoFPSAverage.AddValue(value);
            }
        }
        private Average videoFPSAverage = new Average(5);

        /// <summary>
        /// Количество видеокадров в секунду
        /// </summary>
        public double VideoFPSAverage { get { return videoFPSAverage.Result; } }

        /// <summary>
        /// Количество общих кадоров в секунду.
        /// </summary>
        public int TotalFPS
        {
            get
            {
                return totalFPS;
            }
            // Unlike the audio and video rates, TotalFPS is stored without any averaging.
            set
            {
                totalFPS = value;
            }
        }


        /// <summary>
        /// Only the LastFrame setter changes this value, and it stays 0 until the first full video
        /// frame is assigned.
        /// </summary>
        public int GOP
        {
            get
            {
                return gop;
            }
        }

        /// <summary>
        /// Only the LastFrame setter changes this value, when a virtual key frame arrives that is
        /// not also a full frame.
        /// </summary>
        public int VirtualGOP
        {
            get
            {
                return gopVirtual;
            }
        }

        public int BandwidthVideo
        {
            get
            {
                return bandwidthVideo;
            }
            // The setter is internal, so only this assembly can record bandwidth; each write also
            // becomes one sample of bandwidthVideoAverage.
            internal set
            {
                bandwidthVideo = value;
                bandwidthVideoAverage.AddValue(value);
            }
        }

        public int BandwidthVideoAverage
        {
            // The cast truncates the averaged double, so 1234.9 is reported as 1234.
            get { return (int)bandwidthVideoAverage.Result; }
        }

        public int BandwidthAudio
        {
            get
            {
                return bandwidthAudio;
            }
            internal set
            {
                bandwidthAudio = value;
                bandwidthAudioAverage.AddValue(value);
            }
        }

        public int BandwidthAudioAverage
        {
            get { return (int)bandwidthAudioAverage.Result; }
        }

        public int BandwidthEvents
        {
            get
            {
                return bandwidthEvents;
            }
            internal set
            {
                bandwidthEvents = value;
                bandwidthEventsAverage.AddValue(value);
            }
        }

        public int BandwidthEventsAverage
        {
            get { return (int)bandwidthEventsAverage.Result; }
        }

        public int BandwidthUnknown
        {
            get
            {
                return bandwidthUnknown;
            }
            internal set
            {
                bandwidthUnknown = value;
                bandwidthUnknownAverage.AddValue(value);
            }
        }

        public int BandwidthUnknownAverage
        {
            get { return (int)bandwidthUnknownAverage.Result; }
        }

        public int Bandwidth
        {
            get
            {
                // Sums the latest raw values of the four streams, not their averages.
                return bandwidthAudio + bandwidthEvents + bandwidthUnknown + bandwidthVideo;
            }
        }

        public int BandwidthAverage
        {
            // The four averages are added as doubles and truncated once. With each at 10.6 the
            // total 42.4 becomes 42, whereas truncating each property first would give 40.
            get { return (int)(bandwidthAudioAverage.Result + bandwidthEventsAverage.Result + bandwidthUnknownAverage.Result + bandwidthVideoAverage.Result); }
        }


        public bool IsTimeStampLastFrameReceivedOk
        {
            get
            {
                // True while no more than deltaSec (10) seconds have passed since the last frame:
                // a frame at 12:00:00 counts as fresh up to 12:00:10 and stale at 12:00:11. The
                // check uses local DateTime.Now, so the stored time must be local too. The
                // zero-tick default reads as stale.
                DateTime d = timeStampLastFrameReceived.AddSeconds(deltaSec);
                if (d < DateTime.Now)
                    return false;
                return true;
            }
        }
        public DateTime TimeStampLastFrameReceived
        {
            get
            {
                return timeStampLastFrameReceived;
            }
            set
            {
                timeStampLastFrameReceived = value;
            }
        }
        
        public DateTime TimeStampLastVideoFrameReceived
        {
            get
            {
                return timeStampLastVideoFrameReceived;
            }
            set
            {
                timeStampLastVideoFrameReceived = value;
            }
        }
        
        /// <summary>
        /// Zero ticks is the earliest DateTime value; these timestamps hold it until a setter
        /// assigns a real time.
        /// </summary>
        DateTime timestampWatching = new DateTime(0);
        public DateTime TimestampWatching
        {
            get
            {
                return timestampWatching;
            }
            set
            {
                timestampWatching = value;
            }
        }

        DateTime timeStampLastPlayStart = new DateTime(0);
        public DateTime TimeStampLastPlayStart
        {
            get
            {
                return timeStampLastPlayStart;
            }
            set
            {
                timeStampLastPlayStart = value;
            }
        }

        DateTime timeStampLastStopPlaying = new DateTime(0);
        public DateTime TimeStampLastStopPlaying
        {
            get
            {
                return timeStampLastStopPlaying;
            }
            set
            {
                timeStampLastStopPlaying = value;
            }
        }

        private DateTime timeStampLastMotion = new DateTime(0);
        public DateTime TimeStampLastMotion
        {
            get { return timeStampLastMotion; }
            set
            {
                timeStampLastMotion = value;
            }
        }

        DateTime timeStampLastComunicate = new DateTime(0);
        public DateTime TimeStampLastComunicate
        {
            get
            {
                return timeStampLastComunicate;
            }
            set
            {
                timeStampLastComunicate = value;
            }
        }


        private DateTime timeStampLastFrameRecorded = new DateTime(0);
        public DateTime TimeStampLastFrameRecorded
        {
            get
            {
                return timeStampLastFrameRecorded;
            }
            set
            {
                timeStampLastFrameRecorded = value;
            }
        }



        DateTime timeStampLastVideoFrameReceived = new DateTime(0);
        /// <summary>
        /// These are the backing fields for the two frame-received properties;
        /// timeStampLastFrameReceived also feeds IsTimeStampLastFrameReceivedOk.
        /// </summary>
        DateTime timeStampLastFrameReceived = new DateTime(0);

        DateTime timeStampSettingsChanged = new DateTime(0);
        public DateTime TimeStampSettingsChanged
        {
            get
            {
                return timeStampSettingsChanged;
            }
            set
            {
                timeStampSettingsChanged = value;
            }
        }

        public DateTime TimeStampStreamRecovered
        {
            get { return timeStampStreamRecovered; }
            set { timeStampStreamRecovered = value; }
        }

        public DateTime TimeStampAlarmActivated
        {
            get { return timeStampAlarmActivated; }
            set { timeStampAlarmActivated = value; }
        }

        DateTime timeStampStreamRecovered = new DateTime(0);
        DateTime timeStampAlarmActivated = new DateTime(0);


        int bandwidthVideo;
        int bandwidthAudio;
        int bandwidthEvents;
        int bandwidthUnknown;
        int totalFPS;
        int videoFPS;
        int audioFPS;

        Average bandwidthVideoAverage = new Average(5);
        Average bandwidthAudioAverage = new Average(5);
        Average bandwidthEventsAverage = new Average(5);
        Average bandwidthUnknownAverage = new Average(5);


        // Интервал проверки потока в секундах
        const int deltaSec = 10;

        /// <summary>
        /// gop and gopVirtual hold the last completed group lengths. The two counters count video
        /// frames since the last full frame and since the last virtual key frame.
        /// </summary>
        int gop = 0;
        int gopVirtual = 0;
        int gopVirtualCounter = 0;
        int videoGOPCounter = 0;

        IDataItem lastFrame = null;
        public IDataItem LastFrame
        {
            get { return lastFrame; }
            set
            {
                // A null assignment is ignored, so LastFrame and the counters keep their previous
                // state.
                if (value == null) return;
                lastFrame = value;
                // Non-video frames are stored as LastFrame but leave all GOP counters untouched.
                if (lastFrame.IsVideoFrame)
                {
                    videoGOPCounter++;
                    // Both counters grow on every video frame, full frames included. Example: the
                    // sequence full, P, P, P, full sets gop to 1 at the first full frame (the
                    // counter was 0) and to 4 at the second, so the count includes the closing key
                    // frame.
                    gopVirtualCounter++;

                    if (lastFrame.IsFullFrame)
                    {
                        gop = videoGOPCounter;
                        videoGOPCounter = 0;
                    }
                    else if (lastFrame.IsVirtualKeyFrame)
                    {
                        // This branch is an else-if, so a frame marked both full and virtual key
                        // resets only the real GOP counter, and gopVirtualCounter keeps growing
                        // across full frames.
                        gopVirtual = gopVirtualCounter;
                        gopVirtualCounter = 0;
                    }
                }


            }
        }
    }
}
