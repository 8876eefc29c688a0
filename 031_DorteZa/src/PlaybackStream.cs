/*
 * PlaybackStream reads recorded frames for one camera through a reader opened on the playback or
 * export channel. PlayForward and PlayBackward set a frame budget and a direction, and when the
 * start time changes they restart the reader in the background through taskInitialize. The reader
 * thread's OnReading prefetches one frame into nextFrame. GetNextFrame hands that frame to the
 * session and releases the semaphore, which wakes the thread to fetch the next one. Prefetching
 * pauses when the budget is spent or while initializing, and ends when the reader returns nothing,
 * which sets State to Stop. The class also answers calendar queries about which days and hours
 * hold recordings.
 */
using Seldelor.Utilities.Threading;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.QuasarenLogger;
using Quasaren.Common.Static;
using DorteZa.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Seldelor.Utilities.Date;

namespace DorteZa
{
    public class PlaybackStream : SessionStream
    {
        /// <summary>
        /// record is the camera cast to IRecorderInfo. For a camera that does not implement it no
        /// reader is created, so IsReady and CanRead stay false.
        /// </summary>
        private IRecorderInfo record = null;
        private IReader reader = null;
        private int timeoutPlayRequest = 0;
        /// <summary>
        /// Remaining frames the client asked for. Video frames count against it only after the
        /// first full frame; text frames always count, and audio never does.
        /// </summary>
        private int framesCount = 0;
        private DateTime timeLastFrame = new DateTime();
        private Command.StreamDescribe streamInfo = null;
        TaskRefresh<DateTime> taskInitialize = null;

        public double LivingSeconds { get { return (DateTime.Now - timeCreate).TotalSeconds; } }

        public DateTime TimeInit { get; private set; }
        public DateTime TimeLastVideo { get; private set; }

        bool fullFrameOnly = false;
        /// <summary>
        /// Before the first full video frame has been read, and while playing backward, this
        /// reports true whatever value was set.
        /// </summary>
        public bool FullFrameOnly { get { if (!FirstVideoFrame || State == ECameraState.PlayBackward) return true; return fullFrameOnly; } set { fullFrameOnly = value; } }
        private bool FirstVideoFrame { get; set; } = false;

        bool audioEnable = false;
        public bool AudioEnable { get { return audioEnable; } set { audioEnable = value; } }

        private ECameraState state = ECameraState.Closed;
        public ECameraState State { get { return state; } set { state = value; } }

        DateTime timeCreate = DateTime.Now;

        /// <summary>
        /// One-slot semaphore used as a wake-up signal. OnReading waits on it for up to 100 ms per
        /// pass, and GetNextFrame releases it when it takes the prefetched frame, ignoring
        /// SemaphoreFullException when the slot is already free.
        /// </summary>
        SemaphoreSlim _sync = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards Initialize so the counters are reset and the init task is refreshed as one step.
        /// </summary>
        object _syncInit = new object();

        public double Speed { get; set; } = 1;

        public PlaybackStream(ICamera cam, string pathId, bool isExport = false) : base(cam)
        {
            PathId = pathId;
            record = (Camera as IRecorderInfo);
            if (record != null)
            {
                // isExport picks the export channel instead of the playback channel. Either call
                // may yield null, which leaves reader null.
                if (!isExport)
                    reader = Camera?.CreatePlaybackChannel()?.Reader;
                else
                    reader = Camera?.CreateExportChannel()?.Reader;

            }
            #region THREADS
            // taskInitialize runs InitReader with the requested start time. The reader thread is
            // only created here; InitReader is what starts it.
            taskInitialize = new TaskRefresh<DateTime>(InitReader);
            thReader = new ThreadRunner($"Playback source {cam}", OnReading, QuasarenLogger.Instance.Video);
            #endregion
        }

        public override bool IsReady
        {
            get
            {
                if (reader == null) return false;
                if (!IsPlay) return false;
                if (framesCount > 0 && !IsInitializing) return true;
                return false;
            }
        }

        public bool IsPlay
        {
            get
            {
                if (State == ECameraState.PlayForward || State == ECameraState.PlayBackward)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return reader?.IsInitialize ?? false;
            }
        }

        bool _initializing = false;
        /// <summary>
        /// _initializing covers the gap between Initialize and the task actually running, so
        /// CanRead is false during that gap too.
        /// </summary>
        private bool IsInitializing { get => taskInitialize.IsWorking || _initializing; }
        /// <summary>
        /// True when no initialization is in progress and the reader still does not report itself
        /// initialized.
        /// </summary>
        private bool InitFail { get => !IsInitializing && !IsInitialized; }


        DataFrame nextFrame = null;

        ThreadRunner thReader = null;

        private bool CanRead
        {
            get
            {
                if (reader == null) return false;
                if (!IsPlay) return false;
                if (framesCount > 0 && !IsInitializing) return true;
                return false;
            }
        }
        /// <summary>
        /// Starts the reader thread, then positions the reader at the start time, passing hour,
        /// minute and second separately. _initializing is cleared only after positioning returns.
        /// </summary>
        private void InitReader(DateTime timeStart)
        {
            thReader?.Run();
            reader?.Initialize(timeStart, timeStart.Hour, timeStart.Minute, timeStart.Second);
            _initializing = false;
        }

        /// <summary>
        /// Resets the budget, the prefetched frame and the first-frame flag before handing the time
        /// to the refresh task. PlayForward and PlayBackward set framesCount again after this call.
        /// </summary>
        private void Initialize(DateTime time)
        {
            lock (_syncInit)
            {
                _initializing = true;
                TimeInit = time;
                framesCount = 0;
                nextFrame = null;
                FirstVideoFrame = false;
                taskInitialize.Refresh(time);
            }
        }

        private bool IsForwardDirection { get => State != ECameraState.PlayBackward; }

        /// <summary>
        /// One pass of the reader thread: read a frame only when the slot is empty and reading is
        /// allowed, then wait for GetNextFrame to take it. An exception pauses the pass for 100 ms.
        /// </summary>
        void OnReading()
        {
            try
            {
                if (CanRead && nextFrame == null)
                {
                    nextFrame = ReadNextFrame();
                }

                _sync.Wait(100);
            }
            catch (Exception ex)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// nextFrame is a single-slot handoff. Taking the frame empties the slot, so OnReading may
        /// fill it again.
        /// </summary>
        protected override DataFrame GetNextFrame()
        {
            if (nextFrame != null)
            {
                DataFrame df = nextFrame;
                nextFrame = null;
                try { _sync.Release(); } catch (SemaphoreFullException) { }
                return df;
            }
            return null;
        }

        private DataFrame ReadNextFrame()
        {
            DataFrame df = null;
            do
            {
                // After a failed initialization with frames still requested, a black video frame
                // stamped with the init time is returned in place of reader output.
                if (InitFail && framesCount > 0)
                {
                    df = new DataFrame(new HeadFrameVideo() { FrameType = FrameType.Black }, null);
                    df.DataTimeStamp = TimeInit;
                }
                else if (State == ECameraState.PlayForward)
                {
                    // Going forward reads only full frames until the first full video frame has
                    // arrived; after that it reads every frame unless FullFrameOnly was set.
                    if (FullFrameOnly)
                        df = reader.GetNextFullVideo(DateTime.MinValue) as DataFrame;
                    else
                        df = reader.GetNextFrame(DateTime.MinValue) as DataFrame;

                }
                else if (State == ECameraState.PlayBackward)
                    df = reader.GetPrevFullFrame(DateTime.MaxValue) as DataFrame;


                // Video and text frames return at once. Audio returns only when AudioEnable is
                // set; otherwise the loop reads the next frame, as it does for any other stream
                // type.
                if (df != null)
                {
                    switch (df.head.StreamType)
                    {
                        case StreamType.Video:
                            timeLastFrame = df.DataTimeStamp;
                            if (df.IsFullFrame)
                            {
                                FirstVideoFrame = true;
                                UpdateStreamInfo(df);
                            }
                            // Example: PlayForward(t, 3) sets framesCount to 3. After the first
                            // full frame and two more video frames the count is 0, CanRead turns
                            // false and prefetching pauses until the next play call.
                            if (FirstVideoFrame) framesCount--;
                            TimeLastVideo = df.DataTimeStamp;
                            return df;
                        case StreamType.Audio:
                            if (AudioEnable)
                            {
                                UpdateStreamInfo(df);
                                return df;
                            }
                            break;
                        case StreamType.Text:
                            framesCount--;
                            return df;
                    }
                }
                else
                {
                    // An empty read sets State to Stop, which makes IsPlay and CanRead false until
                    // the next play call; the loop then exits because df is null.
                    State = ECameraState.Stop;
                }
            } while (df != null);
            return null;
        }

        #region StreamInfo / Handling of stream describe refreshing
        /// <summary>
        /// Metoda proverava da li je doslo do promene u parametrima levea ili videa
        /// </summary>
        /// <param name="df">Primljeni frame, from whom we take important NSD infomation (changes)</param>
        private void UpdateStreamInfo(DataFrame df)
        {
            bool parChanged = false;
            if (streamInfo != null)
            {
                if (df.IsVideoFrame)
                {
                    if (df.VideoHeader.Resolution.Width != streamInfo.VideoWidth
                    || df.VideoHeader.Resolution.Height != streamInfo.VideoHeight
                    || df.VideoHeader.Codec != streamInfo.VideoCodec) parChanged = true;
                }
                else if (df.head.StreamType == StreamType.Audio)
                {
                    if (df.AudioHeader.BitsPerSample != streamInfo.AudioBits
                    || df.AudioHeader.Codec != streamInfo.AudioCodec
                    || df.AudioHeader.SamplingFrequency != streamInfo.AudioSampling
                    || df.AudioHeader.Channel != streamInfo.AudioChannels)
                    {
                        parChanged = true;
                    }
                }
            }
            else parChanged = true;

            if (parChanged)
            {
                // Starting from the inherited StreamInfo keeps the other media type's fields, and
                // assigning it sets StreamChanged.
                var s = StreamInfo ?? new Command.StreamDescribe();
                if (df.IsVideoFrame)
                {
                    s.Path = PathId;
                    s.VideoCodec = df.VideoHeader.Codec;
                    s.VideoWidth = df.VideoHeader.Resolution.Width;
                    s.VideoHeight = df.VideoHeader.Resolution.Height;
                }
                else if (df.head.StreamType == StreamType.Audio)
                {
                    s.AudioBits = df.AudioHeader.BitsPerSample;
                    s.AudioCodec = df.AudioHeader.Codec;
                    s.AudioChannels = df.AudioHeader.Channel;
                    s.AudioSampling = df.AudioHeader.SamplingFrequency;
                }
                StreamInfo = s;
            }
        }
        #endregion

        public void PlayForward(DateTime timeStart, int count)
        {
            // MinValue or MaxValue start times skip reinitialization. The reader is reinitialized
            // when the time differs from TimeInit, when count is 0 or after a failed init;
            // otherwise the same time with a new count continues from the current position. A
            // count of 0 is raised to 1, so at least one frame is read.
            if (!timeStart.IsMinOrMax())
                if (timeStart != TimeInit || count == 0 || InitFail)
                {
                    Initialize(timeStart);
                    if (count < 1) count = 1;
                    IRemoteReader remoteReader = reader as IRemoteReader;
                    // Only forward playback puts a remote reader into DownloadMode.
                    if (remoteReader != null) remoteReader.DownloadMode = true;
                }
            TimestampDataRequest = DateTime.Now;
            framesCount = count;
            State = ECameraState.PlayForward;
        }

        public void PlayBackward(DateTime timeStart, int count)
        {
            if (!timeStart.IsMinOrMax())
                if (timeStart != TimeInit || count == 0 || InitFail)
                {
                    Initialize(timeStart);
                    if (count < 1) count = 1;
                }
            TimestampDataRequest = DateTime.Now;
            framesCount = count;
            State = ECameraState.PlayBackward;
        }

        /// <summary>
        /// Metoda za generisanje PlaybackDataPackage na osnovu prosledjenog Base.DataStream.DataFrame
        /// </summary>
        /// <param name="path">Ulazni argument je putanja streama koji se isporucuje</param>
        /// <param name="df">Ulazni podatak frame, od njega se generise MSV DataMessage</param>
        /// <returns></returns>
        public override Command.Command CreateDataMessage(string path, DataFrame df)
        {
            PlaybackDataPackage dp = Command.PlaybackDataPackage.Create(df);
            dp.StreamPath = path;
            Command.Command com = Command.Command.CreateAnswer(Command.CommandParameters.PlaybackData, dp);
            return com;
        }

        /// <summary>
        /// Returns the Stamp of every date the reader reports, or null when the reader returns no
        /// list.
        /// </summary>
        public List<DateTime> GetDaysWithRecodrs()
        {
            var dates = reader.GetDatesAvaiableList();
            if (dates != null)
            {
                var times = new List<DateTime>();
                foreach (var dt in dates)
                {
                    times.Add(dt.Stamp);
                }
                return times;
            }
            return null;
        }

        /// <summary>
        /// Returns one RecHour per hour from from to to inclusive, or null when from is later than
        /// to. Day data is fetched only when the hour falls on a different date than the last
        /// fetched Day. Example: 22:00 to 02:00 the next day yields 5 entries and fetches 2 days.
        /// </summary>
        public List<RecHour> GetRecordsList(DateTime from, DateTime to)
        {
            if(from <= to)
            {
                List<RecHour> recordsHours = new List<RecHour>();
                Day day = new Day();
                for (DateTime d = from; d <= to; d = d.AddHours(1))
                {
                    if (Date.ClipToDay(d) != Date.ClipToDay(day.DayStamp))
                    {
                        day = new Day();
                        reader.FillDay(d, ref day);
                        day.DayStamp = d;
                    }
                    RecHour rec = new RecHour();
                    rec.Time = d;
                    int hour = d.Hour;
                    // All 60 minutes are checked; an hour or minute with no data leaves that
                    // minute unset in the RecHour.
                    for (int min = 0; min < 60; min++)
                    {
                        if (day.Hours[hour] != null)
                            if (day.Hours[hour].minuts[min] != null)
                                rec.SetMinute(day.Hours[hour].minuts[min], min);
                            
                    }
                    recordsHours.Add(rec);
                }
                return recordsHours;
            }
            return null;
        }

        /// <summary>
        /// The reader thread is stopped before the reader is released and cleared; a null reader
        /// then keeps CanRead and IsReady false.
        /// </summary>
        public override void Close()
        {
            thReader?.Stop();
            if (reader != null) reader.Release();
            reader = null;
            base.Close();
        }
    }
}
