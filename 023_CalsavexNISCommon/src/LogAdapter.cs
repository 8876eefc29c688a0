/*
 * Wraps one Log entry for WPF binding, flattening the concrete log kind (DeviceLog, UserLog,
 * ACLog, AccessEvent, Alarm) into display properties, and drives a short looping video replay
 * around the log's time. StartPlayback runs Initialize on a worker thread. Initialize resolves
 * each stream id of a DeviceLog into a PlaybackInfo and marshals PlaybackItems to the UI thread
 * through Dispatcher, where the first enabled item becomes SelectedPlayback. Selecting an item
 * stops the current replay and opens a PlaybackChannel on a worker thread. SetPlayback receives
 * that channel on the UI thread, and a version counter discards channels opened for selections
 * that are no longer current.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Seldelor.Utilities.Bindable;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Controller.Interfaces;
using Quasaren.Devices.DradeRa;
using Quasaren.Net.PlaybackServer.PlaybackCamera;
using Calsavex.NIS.Common.AccessEvents;
using Calsavex.NIS.Common.ClientSide;
using DorsaTor.CachedBitmapImages;
using Calsavex.Video.Devices;

namespace Calsavex.NIS.Common
{
    public class LogAdapter : BindableBase, ILogAdapter
    {
        /// <summary>
        /// Half-width of the replay window in milliseconds: a log at 12:00:00.000 replays from
        /// 11:59:57.500 to 12:00:02.500.
        /// </summary>
        public const double ReplayTimeMargin = 2500d;

        /// <summary>
        /// Set by StartPlayback and cleared by StopPlayback; AddPlayback drops items that arrive
        /// after a stop.
        /// </summary>
        private bool _isRunning;
        private bool _isPlaying;
        private bool _noPlayback;
        /// <summary>
        /// Raised on every change of SelectedPlayback; PlaybackAsync captures the value so
        /// SetPlayback can tell whether its channel still belongs to the current selection.
        /// </summary>
        private int _version;
        private LoopPlayer _player;
        private PlaybackItem _selectedPlayback;
        private ObservableCollection<PlaybackItem> _playbacks;
        private Visibility isPhotoVisible;
        private Visibility muteVisible;
        private bool isAlarmMuted;

        public LogAdapter(Log log)
        {
            // A log whose FontColor still holds the zero Color value gets Log.defaultFontColor
            // before it is wrapped.
            if (log.FontColor == default(Color))
                log.FontColor = Log.defaultFontColor;

            this.Log = log;
            isPhotoVisible = Visibility.Visible;
            // MuteVisible is computed once here from the alarm state and the user's right;
            // RefreshMuteVisibility raises a change notice for IsAlarmCanBeMuted but does not
            // recompute this property.
            MuteVisible = IsAlarmCanBeMuted ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool HasDescriptionWithAdditionaInfo
        {
            get { return Log != null && Log.HasDescriptionWithAdditionaInfo; }
        }

        public void RefreshMuteVisibility()
        {
            OnPropertyChanged("IsAlarmCanBeMuted");
        }

        public string Priority
        {
            get { return Log.Priority; }
            set { Log.Priority = value; }
        }

        public string StatusText
        {
            get { return Log.StatusText; }
        }

        public Log Log { get; private set; }

        public Dispatcher Dispatcher { get; set; }

        public AlarmPlaySoundElement AlarmSound { get; set; }

        public ObservableCollection<PlaybackItem> Playbacks
        {
            get { return _playbacks; }
            private set { SetProperty(ref _playbacks, value, "Playbacks"); }
        }

        public PlaybackItem SelectedPlayback
        {
            get { return _selectedPlayback; }
            set
            {
                // The body runs only on an actual change. The version bump invalidates any channel
                // still being opened for the previous item, and the old replay is stopped and its
                // channel released. A non-null item then starts a background open, with IsPlaying
                // false until SetPlayback succeeds; setting null, as StopPlayback does, only
                // stops.
                if (SetProperty(ref _selectedPlayback, value, "SelectedPlayback"))
                {
                    _version++;
                    EnsurePlayer();
                    _player.StopReplay();
                    if (_selectedPlayback != null)
                    {
                        IsPlaying = false;
                        PlaybackAsync(_selectedPlayback.PlaybackInfo, _version);
                    }
                }
            }
        }

        public LogStatus Status
        {
            get { return Log.Status; }
        }

        public bool CanPlayback
        {
            get
            {
                DeviceLog deviceLog = Log as DeviceLog;
                // True only for a DeviceLog with at least one stream id; whether any recording
                // exists is reported separately by Initialize through NoPlayback.
                return deviceLog != null && deviceLog.StreamIds != null && deviceLog.StreamIds.Count > 0;
            }
        }

        public bool HasDeviceElementInformation
        {
            get
            {
                DeviceLog deviceLog = Log as DeviceLog;
                return deviceLog != null && !string.IsNullOrEmpty(deviceLog.DeviceElementInformation);
            }
        }

        public string DeviceElementInformation
        {
            get
            {
                if (HasDeviceElementInformation)
                    return ((DeviceLog)Log).DeviceElementInformation;
                return "";
            }
        }

        public bool IsDeviceLog
        {
            // AccessEvent also counts, so DeviceName can come from its Device, while DevDesc and
            // DeviceElementInformation stay empty for it.
            get { return Log is DeviceLog || Log is AccessEvent; }
        }

        public long DeviceId
        {
            get
            {
                // AccessEvent makes IsDeviceLog true but is not a DeviceLog, so an access event
                // yields 0 here.
                if (Log is DeviceLog)
                    return ((DeviceLog)Log).DevId;
                return 0L;
            }
        }

        public string DeviceName
        {
            get
            {
                if (Log is DeviceLog)
                    return ((DeviceLog)Log).DevName;

                AccessEvent accessEvent = Log as AccessEvent;
                if (accessEvent != null && accessEvent.Device != null)
                    return accessEvent.Device.Name;

                return string.Empty;
            }
        }

        public bool IsUserLog
        {
            get
            {
                AccessEvent accessEvent = Log as AccessEvent;
                // An AccessEvent counts as a user log only when it carries an Operator, and
                // UserName then shows that operator's DisplayName.
                return Log is UserLog || (accessEvent != null && accessEvent.Operator != null);
            }
        }

        public string UserName
        {
            get
            {
                if (Log is UserLog)
                    return ((UserLog)Log).UserName;

                AccessEvent accessEvent = Log as AccessEvent;
                if (accessEvent != null && accessEvent.Operator != null)
                    return accessEvent.Operator.DisplayName;

                return string.Empty;
            }
        }

        public long CategoryId
        {
            get { return Log.CategoryId; }
        }

        public string Category
        {
            get { return Log.Category; }
        }

        public bool IsAlarm
        {
            get
            {
                Alarm alarm = Log as Alarm;
                // Confirmed alarms are not treated as alarms, which also turns off muting through
                // IsAlarmCanBeMuted.
                return alarm != null && !alarm.Confirmed;
            }
        }

        public bool IsAlarmCanBeMuted
        {
            // Reads the logged-in user's CanMuteAlarms right from LoggedUser.Instance on every
            // call.
            get { return IsAlarm && LoggedUser.Instance.CanMuteAlarms; }
        }

        public Visibility MuteVisible
        {
            get { return muteVisible; }
            set { SetProperty(ref muteVisible, value, "MuteVisible"); }
        }

        public bool IsAlarmMuted
        {
            // The getter reads the flag from the Alarm itself; the isAlarmMuted field only serves
            // the setter's comparison.
            get { return IsAlarmCanBeMuted && ((Alarm)Log).IsMuted; }
            set
            {
                // The field is first reloaded from the Alarm, so SetProperty compares the new
                // value with the alarm's current flag rather than with an older copy; only on a
                // real change is the alarm updated.
                isAlarmMuted = Log is Alarm && ((Alarm)Log).IsMuted;
                if (SetProperty(ref isAlarmMuted, value, "IsAlarmMuted") && Log is Alarm)
                {
                    ((Alarm)Log).IsMuted = value;
                    OnPropertyChanged("IsAlarmMuted");
                }
            }
        }

        public bool IsPhotoPath
        {
            get
            {
                ACLog acLog = Log as ACLog;
                // Covers ACLog only and does not check that the file exists; AccessEvent photos
                // are resolved in PhotoPath alone.
                return acLog != null && acLog.ACPhotoPath != null;
            }
        }

        public string PersonName
        {
            get
            {
                if (Log is ACLog)
                    return ((ACLog)Log).PersonName;

                AccessEvent accessEvent = Log as AccessEvent;
                // Joins first and last name with one space, so a missing part leaves a leading or
                // trailing space.
                if (accessEvent != null && accessEvent.CompsositePerson != null)
                    return accessEvent.CompsositePerson.FirstName + " " + accessEvent.CompsositePerson.LastName;

                return string.Empty;
            }
        }

        public string CardNumber
        {
            get
            {
                if (Log is ACLog)
                    return ((ACLog)Log).CardNumber;

                AccessEvent accessEvent = Log as AccessEvent;
                // A card number of zero or below is shown as an empty string.
                if (accessEvent != null && accessEvent.CardNumber > 0L)
                    return accessEvent.CardNumber.ToString();

                return string.Empty;
            }
        }

        public BitmapImage PhotoPath
        {
            get
            {
                // The path is either the ACLog's own or the Photos folder under the application
                // base directory plus the person's PhotoName. Otherwise it stays empty, which
                // fails File.Exists, so every other log kind falls through to the placeholder.
                string path = "";
                BitmapImage image;

                AccessEvent accessEvent = Log as AccessEvent;
                if (Log is ACLog)
                {
                    path = ((ACLog)Log).ACPhotoPath;
                }
                else if (accessEvent != null && accessEvent.CompsositePerson != null && accessEvent.CompsositePerson.HasPhoto)
                {
                    path = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + accessEvent.CompsositePerson.PhotoName;
                }

                if (System.IO.File.Exists(path))
                {
                    image = CachedBitmapImages.FromFile(path);
                }
                else
                {
                    // A missing file collapses the photo area as a side effect of reading this
                    // getter and returns a placeholder from CachedBitmapImages; nothing in this
                    // getter sets the visibility back to Visible.
                    IsPhotoVisible = Visibility.Collapsed;
                    image = CachedBitmapImages.FromUri("Client", "none");
                }
                return image;
            }
        }

        public Visibility IsPhotoVisible
        {
            get { return isPhotoVisible; }
            set { SetProperty(ref isPhotoVisible, value, "IsPhotoVisible"); }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                // IsWorking and Camera are derived from IsPlaying, so their change notices are
                // raised with it; Camera exposes the new channel once SetPlayback sets IsPlaying
                // true.
                if (SetProperty(ref _isPlaying, value, "IsPlaying"))
                {
                    OnPropertyChanged("IsWorking");
                    OnPropertyChanged("Camera");
                }
            }
        }

        public bool IsWorking
        {
            get { return !IsPlaying; }
        }

        public DateTime Time
        {
            get { return Log.ExecutionDate; }
        }

        public string DevDesc
        {
            get
            {
                DeviceLog deviceLog = Log as DeviceLog;
                if (deviceLog != null)
                    return deviceLog.DevName + " " + deviceLog.Description;
                return "";
            }
        }

        public string TypeDescription
        {
            get { return Log.TypeDescription; }
        }

        public string Name
        {
            get { return Log.Name; }
        }

        public string Details
        {
            get { return Log.DescriptionWithAdditionaInfo; }
        }

        public Brush FontBrushColor
        {
            get { return Log.FontBrushColor; }
        }

        public bool NoPlayback
        {
            get { return _noPlayback; }
            set { SetProperty(ref _noPlayback, value, "NoPlayback"); }
        }

        public ICamera Camera
        {
            get { return Channel; }
        }

        /// <summary>
        /// Null until the first selection creates the LoopPlayer and a channel arrives, and null
        /// again after StopReplay releases the channel.
        /// </summary>
        private PlaybackChannel Channel
        {
            get { return _player == null ? null : _player.Channel; }
        }

        /// <summary>
        /// Returns at once while already running. A fresh Playbacks collection is created before
        /// the worker starts, so AddPlayback always has a list to add to.
        /// </summary>
        public void StartPlayback()
        {
            if (_isRunning)
                return;

            _isRunning = true;
            Playbacks = new ObservableCollection<PlaybackItem>();
            InitializeAsync();
        }

        /// <summary>
        /// Clearing _isRunning first makes AddPlayback calls still queued on the dispatcher return
        /// early. When an item was selected, setting SelectedPlayback to null raises the version,
        /// so a channel still being opened is released when it arrives.
        /// </summary>
        public void StopPlayback()
        {
            if (!_isRunning)
                return;

            _isRunning = false;
            if (_player != null)
                _player.StopReplay();
            SelectedPlayback = null;
            Playbacks = null;
        }

        private void AddPlayback(PlaybackItem playbackItem)
        {
            // Called from the Initialize worker. When a Dispatcher is set and this is not its
            // thread, the call is re-posted at Background priority and returns; with no Dispatcher
            // the method runs on the caller's thread.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<PlaybackItem>(AddPlayback), DispatcherPriority.Background, playbackItem);
                return;
            }

            if (!_isRunning)
                return;

            Playbacks.Add(playbackItem);
            // Only the first enabled item is auto-selected. For items added as disabled, enabled,
            // enabled, only the second is selected, because when the third is added FirstOrDefault
            // still returns the second.
            if (Playbacks.FirstOrDefault(i => i.IsEnabled) == playbackItem)
                SelectedPlayback = playbackItem;
        }

        private Task InitializeAsync()
        {
            return Task.Run(new Action(Initialize));
        }

        private Task PlaybackAsync(PlaybackInfo playbackInfo, int version)
        {
            return Task.Run(() => Playback(playbackInfo, version));
        }

        /// <summary>
        /// Runs on a worker thread, so the blocking waits in EnsureDradeRa (up to 2000 ms) and
        /// EnsureCamera (three tries with 800 ms pauses) stay off the UI thread; a null channel is
        /// still passed on to SetPlayback.
        /// </summary>
        private void Playback(PlaybackInfo playbackInfo, int version)
        {
            PlaybackProvider provider = new PlaybackProvider();
            PlaybackChannel channel = provider.GetPlayback(playbackInfo.Stream, playbackInfo.Quasaren);
            SetPlayback(channel, version);
        }

        private void Initialize()
        {
            DeviceLog deviceLog = Log as DeviceLog;
            bool anyRecord = false;

            if (deviceLog != null && deviceLog.StreamIds != null && deviceLog.StreamIds.Count > 0)
            {
                // Streams whose stream, QUASAREN or device cannot be resolved are skipped; the rest are
                // listed even without a recording, but disabled.
                for (int index = 0; index < deviceLog.StreamIds.Count; index++)
                {
                    PlaybackProvider provider = new PlaybackProvider();
                    PlaybackInfo playbackInfo = provider.GetPlaybackInfo(deviceLog.StreamIds[index]);
                    if (playbackInfo == null)
                        continue;

                    // Asks the device for a recording of this stream at the log's exact time, not
                    // over the replay window.
                    bool recordExists = playbackInfo.RecordExists(Time);
                    anyRecord |= recordExists;
                    AddPlayback(new PlaybackItem(playbackInfo, recordExists));
                }
            }

            // True when no stream had a recording, including a log that is not a DeviceLog or has
            // no streams; set from the worker thread.
            NoPlayback = !anyRecord;
        }

        /// <summary>
        /// The player is created once per adapter with its window fixed from Time; later selections
        /// reuse it and only swap channels.
        /// </summary>
        private void EnsurePlayer()
        {
            if (_player == null)
                _player = new LoopPlayer(Time.AddMilliseconds(-ReplayTimeMargin), Time.AddMilliseconds(ReplayTimeMargin));
        }

        private void SetPlayback(PlaybackChannel channel, int version)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<PlaybackChannel, int>(SetPlayback), DispatcherPriority.Background, channel, version);
                return;
            }

            // A version mismatch means the selection changed while this channel was opening, so
            // the channel is played, stopped and released instead of being shown.
            if (_version != version)
            {
                if (channel != null)
                {
                    channel.PlayablePlay();
                    channel.PlayableStop();
                    channel.Release();
                }
            }
            else
            {
                // _player exists here because the SelectedPlayback setter created it before
                // starting the open. The previous replay is stopped before the new channel starts
                // looping, and IsPlaying true publishes Camera.
                _player.StopReplay();
                _player.StartReplay(channel);
                IsPlaying = true;
            }
        }

        private class PlaybackProvider
        {
            /// <summary>
            /// Set by OnDradeRaConnected to wake the wait in EnsureDradeRa. Every caller in this
            /// file creates a new PlaybackProvider per use, so the field serves one wait at a time.
            /// </summary>
            private ManualResetEventSlim resetEvent;

            public PlaybackChannel GetPlayback(Stream stream, QUASAREN quasaren)
            {
                // Returns null when the stream or QUASAREN is missing, the QUASAREN device cannot connect,
                // or the camera does not appear after the retries.
                if (stream != null && quasaren != null && EnsureDradeRa(quasaren) != null)
                {
                    ICamera camera = EnsureCamera(stream, quasaren);
                    if (camera != null)
                        return new PlaybackChannel(camera, 10, false);
                }
                return null;
            }

            public PlaybackInfo GetPlaybackInfo(long streamId)
            {
                // Walks from the stream id through MessagesSender to the stream, then from the
                // stream's ParentId to its QUASAREN, then to the registered DradeRa; a failure at
                // any step returns null.
                Stream stream = MessagesSender.Instance.GetAppObject(streamId) as Stream;
                if (stream == null)
                    return null;

                QUASAREN quasaren = MessagesSender.Instance.GetAppObject(stream.ParentId) as QUASAREN;
                if (quasaren == null)
                    return null;

                DradeRa device = EnsureDradeRa(quasaren);
                if (device == null)
                    return null;

                return new PlaybackInfo(stream, quasaren, device);
            }

            /// <summary>
            /// Registers the QUASAREN with DeviceManager on first use, going through the client's server
            /// IP and proxy ports when EnableProxy is set. Waits at most 2000 ms for the
            /// connection; after a timeout the device is still returned, connected or not.
            /// </summary>
            private DradeRa EnsureDradeRa(QUASAREN quasaren)
            {
                // Registration happens once per QUASAREN Id in the shared DeviceManager; later
                // calls reuse that device and its connection state, and a registered device of
                // another type yields null below.
                if (!DeviceManager.Instance.ContainsDevice(quasaren.Id))
                {
                    if (!quasaren.EnableProxy)
                        DeviceManager.Instance.AddDradeRa(quasaren.IP, quasaren.Login, quasaren.DecryptedPassword, quasaren.Port, quasaren.PortRtsp, quasaren.PortPlay, 560, quasaren.Id, false);
                    else
                        DeviceManager.Instance.AddDradeRa(ClientSide.ClientSide.Instance.ServerIP.ToString(), quasaren.Login, quasaren.DecryptedPassword, quasaren.QUASARENProxy, quasaren.RtspProxy, quasaren.PlayProxy, 560, quasaren.Id, false);
                }

                DradeRa device = DeviceManager.Instance.GetDevice(quasaren.Id) as DradeRa;
                if (device == null)
                    return null;

                if (!device.IsConnected)
                {
                    // The handler is attached before the wait and removed in finally, both after
                    // the connect signal and after a timeout.
                    resetEvent = new ManualResetEventSlim();
                    DeviceEventHandler handler = new DeviceEventHandler(OnDradeRaConnected);
                    device.Connected += handler;
                    try
                    {
                        resetEvent.Wait(TimeSpan.FromMilliseconds(2000d));
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    finally
                    {
                        device.Connected -= handler;
                        if (resetEvent != null)
                        {
                            resetEvent.Dispose();
                            resetEvent = null;
                        }
                    }
                }

                return DeviceManager.Instance.GetDevice(quasaren.Id) as DradeRa;
            }

            private ICamera EnsureCamera(Stream stream, QUASAREN quasaren)
            {
                // Polls up to three times with an 800 ms pause after each miss, so a camera that
                // never appears costs about 2.4 s; an exception from the delay ends the loop early
                // with null.
                for (int attempt = 0; attempt < 3; attempt++)
                {
                    ICamera camera = DeviceManager.Instance.GetCamera(quasaren.Id, stream.Path);
                    if (camera != null)
                        return camera;

                    try
                    {
                        Task.Delay(TimeSpan.FromMilliseconds(800d)).Wait();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                return null;
            }

            /// <summary>
            /// Only an IDeviceIP sender signals. resetEvent is read once into a local, so the null
            /// check and Set act on the same instance.
            /// </summary>
            private void OnDradeRaConnected(object sender, DeviceEventArgs e)
            {
                IDeviceIP device = e.Device as IDeviceIP;
                if (device == null)
                    return;

                device.Connected -= new DeviceEventHandler(OnDradeRaConnected);
                ManualResetEventSlim currentEvent = resetEvent;
                if (currentEvent != null)
                    currentEvent.Set();
            }
        }

        /// <summary>
        /// Groups a stream with its QUASAREN and a DradeRa that may or may not be connected; only
        /// RecordExists queries the device.
        /// </summary>
        public class PlaybackInfo
        {
            public PlaybackInfo(Stream stream, QUASAREN quasaren, DradeRa device)
            {
                Stream = stream;
                Quasaren = quasaren;
                Device = device;
            }

            public Stream Stream { get; private set; }
            public QUASAREN Quasaren { get; private set; }
            public DradeRa Device { get; private set; }

            public bool RecordExists(DateTime time)
            {
                if (Stream == null || Device == null)
                    return false;
                return Device.RecordExists(Stream.Path, time);
            }
        }

        /// <summary>
        /// Serves as the channel's player navigator and keeps replaying the Start to End window. A
        /// 40 ms timer advances the position while the channel's buffer stays filled and jumps back
        /// to Start after End. Every navigation command returns false and Speed stays 1, so the
        /// position changes only through Replay and Restart.
        /// </summary>
        private class LoopPlayer : IControllerPlayerNavigator, IPlayer
        {
            /// <summary>
            /// The advance per timer tick; when the buffer keeps up, one step per 40 ms period
            /// makes replay time follow real time, so a 5 s window takes 125 ticks.
            /// </summary>
            private static TimeSpan step = TimeSpan.FromMilliseconds(40d);

            private object syncRoot;
            /// <summary>
            /// Counts timer callbacks in flight; only the callback that raises the count to 1 does
            /// work, so a tick that fires while the previous one is still running is skipped.
            /// </summary>
            private int reentry;
            private Timer timer;
            private DateTime current;

            public LoopPlayer(DateTime start, DateTime end)
            {
                syncRoot = new object();
                Start = start;
                End = end;
            }

            public DateTime Start { get; private set; }
            public DateTime End { get; private set; }
            public PlaybackChannel Channel { get; private set; }

            public void StartReplay(PlaybackChannel channel)
            {
                lock (syncRoot)
                {
                    // The previous channel is only stopped here, not released; in this file
                    // SetPlayback calls StopReplay first, and StopReplay does the release.
                    if (Channel != null)
                        Channel.PlayableStop();

                    Channel = channel;
                    if (Channel != null)
                    {
                        Restart();
                        // The timer is created once and keeps its period across channel swaps;
                        // StopReplay disposes it, so the next StartReplay creates a new one.
                        if (timer == null)
                        {
                            timer = new Timer(new TimerCallback(Replay));
                            timer.Change(step, step);
                        }
                    }
                }
            }

            public void StopReplay()
            {
                lock (syncRoot)
                {
                    if (timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                    if (Channel != null)
                    {
                        Channel.Release();
                        Channel = null;
                    }
                }
            }

            private void Replay(object state)
            {
                if (Interlocked.Increment(ref reentry) == 1)
                {
                    lock (syncRoot)
                    {
                        // When the channel is gone or has left the Playing state, the tick tears
                        // the replay down itself, disposing the timer from inside its own
                        // callback.
                        if (Channel == null || Channel.State != ECameraState.Playing)
                        {
                            StopReplay();
                        }
                        else
                        {
                            // Moves the channel's displayed time to current, which advances by one
                            // step only when the buffer fill is above 50, so a starving buffer
                            // holds the position. With Start 11:59:57.5 and End 12:00:02.5,
                            // current reaches End after 125 advancing ticks and Restart rewinds.
                            Channel.MinMaxDateTime = current;
                            if (Channel.GetBufferFill() > 50)
                                current += step;
                            if (End <= current)
                                Restart();
                        }
                    }
                }
                // The decrement runs for every tick, skipped ones included, which keeps the
                // counter balanced.
                Interlocked.Decrement(ref reentry);
            }

            private void Restart()
            {
                // The reader opens 1500 ms before Start at whole-second resolution, so the frames
                // before the window's first moment are buffered: a Start of 11:59:57.5 gives a
                // reader start of 11:59:56.
                DateTime readerStart = Start.AddMilliseconds(-1500d);
                current = Start;
                Channel.Player = this;
                Channel.Speed = 1d;
                // Callers hold syncRoot and have a non-null Channel. The channel is paused, its
                // reader repositioned, its buffer cleared and play resumed, so stale frames from
                // the last pass are not shown.
                Channel.PlayablePause();
                Channel.InitializeReader(readerStart.Date, readerStart.Hour, readerStart.Minute, readerStart.Second, false);
                Channel.MinMaxDateTime = readerStart;
                Channel.DataBuffer.Clear();
                Channel.PlayablePlay();
            }

            public DateTime CurrentTime
            {
                get
                {
                    lock (syncRoot)
                    {
                        return current;
                    }
                }
                private set { current = value; }
            }

            /// <summary>
            /// Reports Disconnected while no channel is attached, and otherwise the channel's own
            /// state.
            /// </summary>
            public ECameraState State
            {
                get
                {
                    lock (syncRoot)
                    {
                        if (Channel == null)
                            return ECameraState.Disconnected;
                        return Channel.State;
                    }
                }
            }

            public bool OverwritePlayback { get; set; }

            public double Speed
            {
                get { return 1d; }
            }

            public void DeactivatePlayerNavigator()
            {
            }

            public void SetLastCameraState()
            {
            }

            public bool NextFrame() { return false; }
            public bool Pause() { return false; }
            public bool PlayForward() { return false; }
            public bool PlayReverse() { return false; }
            public bool PrevFrame() { return false; }
            public bool SpeedDown() { return false; }
            public bool SpeedReset() { return false; }
            public bool SpeedSet(int speed) { return false; }
            public bool SpeedUp() { return false; }
            public bool TimerGrafMove(double percent) { return false; }
            public bool TimerGrafNextDay() { return false; }
            public bool TimerGrafPrevDay() { return false; }
            public bool TimerGrafZoomIn() { return false; }
            public bool TimerGrafZoomMinusButton() { return false; }
            public bool TimerGrafZoomOut() { return false; }
            public bool TimerGrafZoomPlusButton() { return false; }
            public bool ToggleSkip() { return false; }

            public bool IsPtzOn()
            {
                return false;
            }

            public bool PtzToggle(bool on)
            {
                return false;
            }
        }

        /// <summary>
        /// A disabled item stands for a stream with no recording at the log time; Name is null when
        /// the stream is missing.
        /// </summary>
        public class PlaybackItem
        {
            public PlaybackItem(PlaybackInfo playbackInfo, bool isEnabled)
            {
                PlaybackInfo = playbackInfo;
                IsEnabled = isEnabled;
            }

            public PlaybackInfo PlaybackInfo { get; private set; }
            public bool IsEnabled { get; private set; }

            public string Name
            {
                get { return PlaybackInfo.Stream != null ? PlaybackInfo.Stream.Name : null; }
            }
        }
    }
}
