/*
 * Plays recorded video in step across the display windows of one panel and draws a day timeline of
 * recording states for the cameras being played. Starting playback wraps one window's live camera,
 * or every window's camera, in a PlaybackChannel and points all windows with the same QuasarenId
 * at it; releasing swaps the base camera back. UI handlers only set PlayerActualOperation and
 * raise IsNewPlayerCommand; a background worker applies that command to every channel, advances
 * CurrentGraphTime every 40 ms and pushes it to the channels. A second thread refills day records
 * once a second until PlaybackList is empty. Drawing maps times to pixels through scale, division
 * and the visible window, and all canvas work is posted to the dispatcher.
 */
using Quasaren.Common;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Controller.Interfaces;
using Quasaren.Devices.VirtualCamera;
using Quasaren.Net.PlaybackServer.PlaybackCamera;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
    public partial class PlayControl : UserControl, IControllerPlayerNavigator, IPlayer
    {
        /// <summary>
        /// Commands the worker applies to every channel; NextFrame and BackFrame also stop the
        /// automatic time advance until a play, pause or stop command follows.
        /// </summary>
        enum PlayerActOperation { PlayingForward, PlayingBackward, Pause, Stop, NextFrame, BackFrame }
        /// <summary>
        /// Gives the panel and the default display window; most methods read it and its
        /// ParentShownPanel without checking for null, so it must be set before playback starts.
        /// </summary>
        public PlayElement MyCurrentPlayElement = null;
        public PlayElement CurrentPlayElement { set { MyCurrentPlayElement = value; } }
        /// <summary>
        /// Only stored and returned through State; no playback step in this class reads it.
        /// </summary>
        ECameraState state = Quasaren.Common.Enums.Devices.ECameraState.NotAvaible;
        /// <summary>
        /// Start of the visible part of the day as an offset from midnight; visibleEnd is always
        /// set to this plus division periods.
        /// </summary>
        TimeSpan visibleBegining;
        TimeSpan visibleEnd;
        /// <summary>
        /// Zoom level from 1 to 8 and the key for GetTimePeriod; ZoomIn and ZoomOut keep it in that
        /// range.
        /// </summary>
        int scale;
        /// <summary>
        /// Number of label columns across the timeline; at scale 1 each column is 2 hours, so 12
        /// columns show the whole 24-hour day.
        /// </summary>
        int division = 12;
 
        /// <summary>
        /// Brush that DrawRect picks from the state flags before filling each rectangle.
        /// </summary>
        System.Windows.Media.Brush drawingPen = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Active playback channels in the order they were added; timeline rows follow this order,
        /// and RefreshRecords keeps running only while the list is non-empty. Both worker threads
        /// read it while UI handlers change it.
        /// </summary>
        List<Quasaren.Net.PlaybackServer.PlaybackCamera.PlaybackChannel> PlaybackList = new List<Quasaren.Net.PlaybackServer.PlaybackCamera.PlaybackChannel>();
        List<Quasaren.Common.Base.DateTimeAndCount> RecordedDays = new List<Quasaren.Common.Base.DateTimeAndCount>();
        /// <summary>
        /// Last command chosen by the UI; the worker also reads it every tick to decide whether
        /// time moves forward, backward or not at all.
        /// </summary>
        PlayerActOperation PlayerActualOperation = PlayerActOperation.Stop;
        Thread ThreadPlayerWorker = null;
        Thread timerRefreshRecordsGraph = null;
        /// <summary>
        /// Playback position shared by the worker, the timeline marker and reader initialization;
        /// it starts at the moment the control is created.
        /// </summary>
        DateTime CurrentGraphTime = DateTime.Now;
        /// <summary>
        /// Set by the UI whenever every channel should be told the current command again; the
        /// worker clears it after applying the command once.
        /// </summary>
        bool IsNewPlayerCommand = false;
        /// <summary>
        /// True after a frame step, so the worker stops advancing CurrentGraphTime by itself until
        /// a play, pause or stop command applied to a channel clears it.
        /// </summary>
        bool FrameBlocker = false;
        /// <summary>
        /// taka linia robi pasek ktory pokazuje czas w grafie czasowym
        /// </summary>
        Line l = new Line();
        /// <summary>
        /// Multiplier for the 40 ms step of each worker tick: 2.0 moves the time 80 ms per tick,
        /// 0.5 moves it 20 ms. Set from SliderSpeed.
        /// </summary>
        public double PlaybackSpeed = 1.0;




        public PlayControl()
        {
            InitializeComponent();
            scale = 1;
            visibleBegining = TimeSpan.Zero;
            // With scale 1 the period is 2 hours, so the first visible window runs from midnight
            // to 12 × 2 h = 24 h.
            visibleEnd = TimeSpan.FromTicks(division * GetTimePeriod().Ticks);
            // When the date changes this raises DPDay_SelectedDateChanged_1, which puts
            // CurrentGraphTime's time of day on today and redraws.
            DPDay.SelectedDate = DateTime.Today;
            SetTranslations();
        }

        private void SetTranslations()
        {
            // Both labels are looked up in the translation dictionary by their English key.
            LabelSpeed2.Content = Translation.dictionary.Instance["Speed"];
            CheckboxControl_all_video.Content = Translation.dictionary.Instance["Play all cameras"];
        }

        private void InitThreadPlayerWorkerIfNeed()
        {
            // A thread that has ended is replaced by a new one, so calling this before each
            // command restarts whichever worker stopped, for example RefreshRecords after the list
            // emptied.
            if (ThreadPlayerWorker == null || ThreadPlayerWorker.IsAlive == false)
            {
                ThreadPlayerWorker = new Thread(new ParameterizedThreadStart(PlayerWorker));
                // Background threads do not keep the process alive once the UI closes.
                ThreadPlayerWorker.IsBackground = true;
                ThreadPlayerWorker.Name = "PlayerWorkerThread - Playback";
                ThreadPlayerWorker.Start();
            }

            // RefreshRecords ends as soon as PlaybackList is empty, so this thread has to start
            // after the list is filled or it exits at once.
            if (timerRefreshRecordsGraph == null || timerRefreshRecordsGraph.IsAlive == false)
            {
                timerRefreshRecordsGraph = new Thread(new ThreadStart(RefreshRecords));
                timerRefreshRecordsGraph.IsBackground = true;
                timerRefreshRecordsGraph.Name = "Refresh records - playback";
                timerRefreshRecordsGraph.Start();
            }
        }

        /// <summary>
        /// Aborts both workers and clears the fields so InitThreadPlayerWorkerIfNeed creates fresh
        /// threads on the next command; the channels stay in PlaybackList.
        /// </summary>
        public void Release()
        {
            if (ThreadPlayerWorker != null)
            {
                ThreadPlayerWorker.Abort();
                ThreadPlayerWorker = null;
            }

            if (timerRefreshRecordsGraph != null)
            {
                timerRefreshRecordsGraph.Abort();
                timerRefreshRecordsGraph = null;
            }
        }

        private void ReleasePlaybackList()
        {
            // Every channel is released first, then each window that still shows a PlaybackChannel
            // gets its base camera back.
            foreach (var i in PlaybackList)
            {
                if (i != null)
                {
                    i.Release();
                }
            }

            
            // Needs MyCurrentPlayElement to be set.
            var panels = MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>();
            foreach (DisplayElement singleDisplayElement in panels)
            {
                var video = singleDisplayElement.VideoControl;
                if (video != null && video.MediaElement.Camera != null)
                {
                    if (video.MediaElement.Camera is PlaybackChannel)
                        video.MediaElement.Camera = (video.MediaElement.Camera as PlaybackChannel).BaseCamera;
                }
            }
            // With the list empty, SetSpeedRules lifts the speed cap back to 10 and resets the
            // speed to 1.
            PlaybackList.Clear();
            SetSpeedRules();
        }

        /// <summary>
        /// Wraps every live camera on the panel in one PlaybackChannel.
        /// AssignAReferenceToAllTheCamerasWithThisId points other windows showing the same QuasarenId at
        /// that channel. Those windows already hold a PlaybackChannel by the time the loop reaches
        /// them, so they are skipped and each camera gets one channel.
        /// </summary>
        private void AddAllCamerasToPlaybackList()
        {
            var panels = MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>();
            foreach (DisplayElement de in panels)
            {
                var video = de.VideoControl;
                if (video != null && video.MediaElement.Camera != null)
                {
                    if (!(video.MediaElement.Camera is PlaybackChannel))
                    {
                        PlaybackList.Add(new PlaybackChannel(video.MediaElement.Camera, 10, false));
                        // The window switches to the new channel before the id sweep, so neither
                        // the sweep nor the rest of this loop wraps it a second time.
                        video.MediaElement.Camera = PlaybackList[PlaybackList.Count - 1];
                        AssignAReferenceToAllTheCamerasWithThisId(PlaybackList[PlaybackList.Count - 1].BaseCamera.QuasarenId,
                                                                  PlaybackList[PlaybackList.Count - 1]);
                    }
                }
            }
            // Threads start only after the list is filled, so RefreshRecords finds channels and
            // keeps running.
            InitThreadPlayerWorkerIfNeed();
            // The worker starts playing forward on its next tick.
            PlayerActualOperation = PlayerActOperation.PlayingForward;
            IsNewPlayerCommand = true;
            RefreshGraph();
            RefreshGraph();
            SetSpeedRules();
        }

        /// <summary>
        /// Switches only windows that still show a live camera with this QuasarenId, so windows already
        /// in playback keep their channel.
        /// </summary>
        private void AssignAReferenceToAllTheCamerasWithThisId(long id, PlaybackChannel PlaybackCamRef)
        {
            var panels = MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>();
            foreach (DisplayElement de in panels)
            {
                var video = de.VideoControl;
                if (video != null && video.MediaElement.Camera != null)
                {
                    // Windows already on any PlaybackChannel are left alone, even when it belongs
                    // to another camera.
                    if (!(video.MediaElement.Camera is PlaybackChannel))
                    {
                        if (id == video.MediaElement.Camera.QuasarenId)
                        {
                            video.MediaElement.Camera = PlaybackCamRef;
                        }
                    }
                }
            }
        }

        private void AddCurrentCamerasToPlaybackList()
        {
            // Only reached from InitReaderOnPlaybackList while PlaybackList is empty, which is why
            // the new channel can be read back at index 0 below.
            if (MyCurrentPlayElement != null)
            {
                // The is test guards the cast below against an element that is not a
                // DisplayElement or against null.
                if (MyCurrentPlayElement.ParentShownPanel.FindElementById(MyCurrentPlayElement.DisplayId)
                    is DisplayElement)
                {
                    DisplayElement de =
                        (DisplayElement) MyCurrentPlayElement.ParentShownPanel.FindElementById(
                            MyCurrentPlayElement.DisplayId);
                    // Nothing is added when the default window has no camera or already plays
                    // back, so the list can stay empty after this call.
                    if (de != null && de.VideoControl.MediaElement.Camera != null &&
                        !(de.VideoControl.MediaElement.Camera is PlaybackChannel))
                    {
                        var video = de.VideoControl;
                        if (video != null)
                            PlaybackList.Add(new PlaybackChannel(video.MediaElement.Camera, 10, false));
                        video.MediaElement.Camera = PlaybackList[0];
                        AssignAReferenceToAllTheCamerasWithThisId(PlaybackList[0].BaseCamera.QuasarenId, PlaybackList[0]);
                    }
                }
            }
        }

        private void InitReaderOnPlaybackList()
        {
            // The list is built only when empty; otherwise the existing channels are kept and only
            // moved, so switching modes relies on ReleasePlaybackList emptying it first.
            if (PlaybackList.Count == 0)
            {
                if (CheckboxControl_all_video.IsChecked.Value)
                {
                    AddAllCamerasToPlaybackList();
                }
                else
                {
                    AddCurrentCamerasToPlaybackList();
                }
            }

            UpdateCurrentlyPlayingVideoTexts();

            foreach (var pc in PlaybackList)
            {
                if (pc != null)
                {
                    // Each reader restarts at the graph time and MinMaxDateTime is set 10 minutes
                    // earlier, for example 14:30:00 gives 14:20:00; the worker overwrites it with
                    // CurrentGraphTime on its next tick.
                    DateTime tmp = CurrentGraphTime;
                    pc.InitializeReader(tmp, tmp.Hour, tmp.Minute, tmp.Second, false);
                    pc.MinMaxDateTime = CurrentGraphTime.AddMinutes(-10);
                }
            }
        }

        private void UpdateCurrentlyPlayingVideoTexts()
        {
            // Stays "---" when no default element is set or no window on the panel has its
            // DisplayId.
            var text = "---";
            if (MyCurrentPlayElement != null)
            {            
                foreach (DisplayElement de in MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>())
                {
                    if (de.Id == MyCurrentPlayElement.DisplayId)
                    {
                        text = de.ToString();
                    }
                }
            }

            // In play-all mode the label keeps its previous text.
            if (!CheckboxControl_all_video.IsChecked.Value)
                LRelatedVideoWindow.Content = Translation.dictionary.Instance["Default video window: "] + text;
        }

        /// <summary>
        /// checks if all the streams still correspond to the cameras and releases if they are gone
        /// </summary>
        private void StopPlaybackWhenWindowCameraChange()
        {
            // Called from the worker every tick, so the check is posted to the dispatcher because
            // it reads and changes window cameras.
            CanvasDay.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                bool found = false;
                foreach (DisplayElement de in MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>())
                {
                    var video = de.VideoControl;
                    if (video != null && video.MediaElement.Camera != null)
                    {
                        // When any window shows a live camera whose QuasarenId matches a channel,
                        // every channel of that id is returned to live in all windows.
                        if (!(video.MediaElement.Camera is PlaybackChannel))
                        {
                            found = false;
                            List<PlaybackChannel> tmpList = new List<PlaybackChannel>();
                            foreach (PlaybackChannel pc in PlaybackList)
                            {
                                if (video.MediaElement.Camera.QuasarenId == pc.BaseCamera.QuasarenId)
                                {
                                    found = true;
                                    tmpList.Add(pc);
                                }
                            }

                            if (found == true)
                            {
                                foreach (PlaybackChannel pc in tmpList)
                                {
                                    // ReleaseCameraToLive removes every channel with the same id,
                                    // so a channel collected here may already be gone when its
                                    // turn comes.
                                    if (PlaybackList.Contains(pc))
                                    {
                                        ReleaseCameraToLive(pc);
                                    }
                                }
                            }
                        }
                    }
                }

                // After that, channels that no window displays any longer are released as well.
                FindNotUsedPlaybackStreamAndReleaseThem();
                UpdateCurrentlyPlayingVideoTexts();


                return null;
            }), null);
        }

        /// <summary>
        /// this method releases playback streams that arent being in use by any window
        /// </summary>
        private void FindNotUsedPlaybackStreamAndReleaseThem()
        {
            List<Quasaren.Common.Interfaces.Devices.ICamera> usedCameras = new List<Quasaren.Common.Interfaces.Devices.ICamera>();
            foreach (DisplayElement de in MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>())
            {
                var video = de.VideoControl;
                if (video != null)
                {
                    // Null cameras are added too; they match no channel.
                    usedCameras.Add(video.MediaElement.Camera);
                }
            }

            List<PlaybackChannel> tobeReleased = new List<PlaybackChannel>();
            foreach (PlaybackChannel pc in PlaybackList)
            {
                // Contains compares with each shown camera through Equals; a channel shown in no
                // window is released.
                if (!usedCameras.Contains(pc))
                    tobeReleased.Add(pc);
            }

            foreach (PlaybackChannel pc in tobeReleased)
            {
                ReleaseCameraToLive(pc);
            }
        }

        /// <summary>
        /// Releases every channel that shares the QuasarenId of the given one and returns all windows
        /// showing it to the base camera. It also clears the "play all" box, because the panel is
        /// no longer playing every camera.
        /// </summary>
        private void ReleaseCameraToLive(Quasaren.Common.Interfaces.Devices.ICamera ic)
        {
            if (ic != null)
            {
                if (ic is PlaybackChannel)
                {
                    // All channels with this QuasarenId are released, not only ic.
                    var NMSID = (ic as PlaybackChannel).BaseCamera.QuasarenId;
                    List<PlaybackChannel> tmpList = new List<PlaybackChannel>();
                    foreach (PlaybackChannel pc in PlaybackList)
                    {
                        if (pc.BaseCamera.QuasarenId == NMSID)
                        {
                            tmpList.Add(pc);
                        }
                    }

                    foreach (PlaybackChannel pc in tmpList)
                    {
                        pc.Release();
                        PlaybackList.Remove(pc);
                    }

                    foreach (DisplayElement de in MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>())
                    {
                        var video = de.VideoControl;
                        if (video != null && video.MediaElement.Camera != null)
                        {
                            if (video.MediaElement.Camera is PlaybackChannel)
                            {
                                if ((video.MediaElement.Camera as PlaybackChannel).BaseCamera.QuasarenId == NMSID)
                                {
                                    video.MediaElement.Camera = (video.MediaElement.Camera as PlaybackChannel).BaseCamera;
                                }
                            }
                            else
                            {
                                video.MediaElement.Camera = video.MediaElement.Camera;
                            }
                        }
                    }

                    // Setting IsChecked from code does not raise the Click handler, so the list is
                    // not rebuilt here.
                    CheckboxControl_all_video.IsChecked = false;
                    RefreshGraph();
                }

                UpdateCurrentlyPlayingVideoTexts();
            }

            // Runs even for a null ic, resetting the speed to 1 and the cap to match the current
            // channel count.
            SetSpeedRules();
        }

        /// <summary>
        /// True when an earlier entry in PlaybackList has the same QuasarenId. The timeline uses this to
        /// draw each camera only once.
        /// </summary>
        private bool StreamHasAlreadyOccured(PlaybackChannel pc)
        {
            // Stops at pc itself, so the first channel of an id returns false and every later one
            // with that id returns true.
            bool tmpBool = false;
            foreach (PlaybackChannel item in PlaybackList)
            {
                if (pc == item)
                    break;

                if (pc.BaseCamera.QuasarenId == item.BaseCamera.QuasarenId)
                {
                    tmpBool = true;
                }
            }

            return tmpBool;
        }

        public DisplayElement SetCameraToPlayback
        {
            set
            {
                // A null element, or one without a video control, media element or camera, changes
                // nothing.
                if ((value != null) && (value.VideoControl != null) && (value.VideoControl.MediaElement != null) && (value.VideoControl.MediaElement.Camera != null))
                {
                    var video = value.VideoControl;
                    if (video != null)

                    {
                        long QUASARENId = video.MediaElement.Camera.QuasarenId;
                        var panels = MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>();
                        foreach (DisplayElement de in panels)
                        {
                            // The test reads the passed window's camera, not de's; once that holds
                            // the new channel the test fails, so at most one channel is added per
                            // call and the id sweep switches the other windows.
                            if ((video.MediaElement.Camera != null) && (!(video.MediaElement.Camera is PlaybackChannel)) && (video.MediaElement.Camera.QuasarenId == QUASARENId))
                            {
                                PlaybackList.Add(new PlaybackChannel(video.MediaElement.Camera, 10, false));
                                video.MediaElement.Camera = PlaybackList[PlaybackList.Count - 1];
                                AssignAReferenceToAllTheCamerasWithThisId(PlaybackList[PlaybackList.Count - 1].BaseCamera.QuasarenId, PlaybackList[PlaybackList.Count - 1]);
                            }
                        }
                        // The list is now non-empty, so this only moves every channel, old ones
                        // included, to CurrentGraphTime.
                        InitReaderOnPlaybackList();
                        InitThreadPlayerWorkerIfNeed();
                        PlayerActualOperation = PlayerActOperation.PlayingForward;
                        IsNewPlayerCommand = true;
                        RefreshGraph();
                        RefreshGraph();
                        SetSpeedRules();
                    }
                }
            }
        }
        /// <summary>
        /// Sets the playback stream on the camera of the given display element, starting at the given time
        /// </summary>
        public void AssignCameraToPlayback(DisplayElement element, DateTime time)
        {
            // The time is set first because the setter below initializes readers at
            // CurrentGraphTime.
            CurrentGraphTime = time;
            SetCameraToPlayback = element;
            // When the date changes this raises DPDay_SelectedDateChanged_1, which rebuilds
            // CurrentGraphTime from the date and whole seconds of the time, dropping milliseconds,
            // and initializes the readers again.
            DPDay.SelectedDate = time;
        }

        /// <summary>
        /// Same release as the private overload, starting from a window: every channel of the
        /// window's QuasarenId is released and each window showing one returns to the base camera.
        /// A window that is already live only updates the texts and resets the speed.
        /// </summary>
        public void ReleaseCameraToLive(DisplayElement de)
        {
            if ((de != null) && (de.VideoControl != null) && (de.VideoControl.MediaElement != null) && (de.VideoControl.MediaElement.Camera != null))
            {
                var video = de.VideoControl;
                if (video != null && video.MediaElement.Camera is PlaybackChannel)
                {
                    var NMSID = (video.MediaElement.Camera as PlaybackChannel).BaseCamera.QuasarenId;
                    List<PlaybackChannel> tmpList = new List<PlaybackChannel>();
                    foreach (PlaybackChannel pc in PlaybackList)
                    {
                        if (pc.BaseCamera.QuasarenId == NMSID)
                        {
                            tmpList.Add(pc);
                        }
                    }

                    foreach (PlaybackChannel pc in tmpList)
                    {
                        pc.Release();
                        PlaybackList.Remove(pc);
                    }

                    foreach (DisplayElement item in MyCurrentPlayElement.ParentShownPanel.GetElementsOfType<DisplayElement>())
                    {
                        var v = item.VideoControl;
                        if (v != null && v.MediaElement.Camera != null)
                        {
                            if (v.MediaElement.Camera is PlaybackChannel)
                            {
                                if ((v.MediaElement.Camera as PlaybackChannel).BaseCamera.QuasarenId == NMSID)
                                {
                                    v.MediaElement.Camera = (v.MediaElement.Camera as PlaybackChannel).BaseCamera;
                                }
                            }
                            else
                            {
                                v.MediaElement.Camera = v.MediaElement.Camera;
                            }
                        }
                    }

                    CheckboxControl_all_video.IsChecked = false;
                    RefreshGraph();
                }

                UpdateCurrentlyPlayingVideoTexts();
            }

            SetSpeedRules();
        }

        /// <summary>
        /// Runs forever on a background thread: applies a pending command to every channel, checks
        /// windows for cameras that left playback, advances CurrentGraphTime, sends time and speed
        /// to each channel and posts a marker redraw. An exception ends only the current tick; the
        /// loop carries on after the sleep.
        /// </summary>
        private void PlayerWorker(object obj)
        {
            while (true)
            {
                try
                {
                    #region new player commands

                    // A command is applied once; between commands the channels keep their own
                    // state and only receive time and speed.
                    if (IsNewPlayerCommand)
                    {
                        switch (PlayerActualOperation)
                        {
                            case PlayerActOperation.PlayingForward:
                                {
                                    foreach (var pc in PlaybackList)
                                    {
                                        if (pc != null)
                                        {
                                            pc.PlayablePlay();
                                            FrameBlocker = false;
                                        }
                                    }
                                }
                                break;
                            case PlayerActOperation.PlayingBackward:
                                {
                                    foreach (var pc in PlaybackList)
                                    {
                                        if (pc != null)
                                        {
                                            pc.PlayableBack();
                                            FrameBlocker = false;
                                        }
                                    }
                                }
                                break;
                            case PlayerActOperation.Pause:
                                {
                                    foreach (var pc in PlaybackList)
                                    {
                                        if (pc != null)
                                        {
                                            // A channel without a Player gets this control before
                                            // pausing; the same assignment also runs for every
                                            // channel later in each tick.
                                            if (pc.Player == null)
                                            {
                                                pc.Player = this;
                                            }

                                            pc.PlayablePause();
                                            FrameBlocker = false;
                                        }
                                    }
                                }
                                break;
                            case PlayerActOperation.Stop:
                                {
                                    foreach (var pc in PlaybackList)
                                    {
                                        if (pc != null)
                                        {
                                            pc.PlayableStop();

                                            FrameBlocker = false;
                                        }
                                    }
                                }
                                break;
                            case PlayerActOperation.BackFrame:
                                {
                                    // Set before stepping so the automatic advance further down
                                    // stops while the frame is shown.
                                    FrameBlocker = true;
                                    foreach (var pc in PlaybackList)
                                    {
                                        pc.PlayablePause();
                                    }

                                    // All channels are paused first, then each steps one frame
                                    // back and holds there.
                                    foreach (var pc in PlaybackList)
                                    {
                                        pc.PlayableBack();
                                        pc.PlayablePauseBack();
                                    }

                                    {
                                        // The first channel's previous stamp is always taken,
                                        // because minDateTime still equals CurrentGraphTime, and
                                        // after that only larger stamps replace it; stamps
                                        // 10:00:01.20 and 10:00:01.36 give 10:00:01.36.
                                        DateTime minDateTime = CurrentGraphTime;
                                        foreach (var pc in PlaybackList)
                                        {
                                            if (pc.GetSharedItemStampPrev() > minDateTime ||
                                                minDateTime == CurrentGraphTime)
                                            {
                                                minDateTime = pc.GetSharedItemStampPrev();
                                            }
                                        }

                                        // With no usable stamp, meaning MaxValue, no channels or
                                        // no change, the time just moves back one 40 ms step.
                                        if (minDateTime != DateTime.MaxValue && minDateTime != CurrentGraphTime)
                                        {
                                            CurrentGraphTime = minDateTime;
                                        }
                                        else
                                        {
                                            CurrentGraphTime = CurrentGraphTime.AddMilliseconds(-40);
                                        }
                                    }
                                }
                                break;
                            case PlayerActOperation.NextFrame:
                                {
                                    FrameBlocker = true;
                                    foreach (var pc in PlaybackList)
                                    {
                                        if (pc.Player == null)
                                        {
                                            pc.Player = this;
                                        }

                                        pc.PlayablePause();
                                    }

                                    // Stepping forward only moves the time 40 ms; the new time
                                    // reaches the channels through MinMaxDateTime below.
                                    CurrentGraphTime = CurrentGraphTime.AddMilliseconds(40);
                                }
                                break;
                        }

                        IsNewPlayerCommand = false;
                    }

                    #endregion

                    // Queued on the dispatcher, so the check runs after this tick rather than
                    // during it.
                    StopPlaybackWhenWindowCameraChange();
                    if (FrameBlocker == false)
                    {
                        // At speed 1 each 40 ms tick moves the time 40 ms, close to real time;
                        // with an empty list the time does not move.
                        if (PlayerActualOperation == PlayerActOperation.PlayingForward && PlaybackList.Count > 0)
                        {
                            CurrentGraphTime = CurrentGraphTime.AddMilliseconds(40 * PlaybackSpeed);
                        }
                        else if (PlayerActualOperation == PlayerActOperation.PlayingBackward && PlaybackList.Count > 0)
                        {
                            CurrentGraphTime = CurrentGraphTime.AddMilliseconds(-40 * PlaybackSpeed);
                        }
                    }

                    foreach (var pc in PlaybackList)
                    {
                        if (pc != null)
                        {
                            if (pc.Player == null)
                            {
                                pc.Player = this;
                            }

                            pc.MinMaxDateTime = CurrentGraphTime;
                            // Speed is rounded to one decimal before it is sent, so 2.37 becomes
                            // 2.4.
                            pc.Speed = Math.Round(PlaybackSpeed, 1);
                        }
                    }

                    DrawPlayerProgress();
                }
                catch
                {
                }

                // The sleep is always 40 ms on top of the tick's own work, so a tick takes a
                // little longer than 40 ms in real time.
                Thread.Sleep(40);
            }
        }

        /// <summary>
        /// Once a second asks each channel to fill the day records for CurrentGraphTime and then
        /// posts a timeline redraw; a failing channel is skipped without stopping the others.
        /// </summary>
        private void RefreshRecords()
        {
            // Checked before each pass; when the list empties the loop ends, Release stops both
            // workers and the next command starts new ones.
            while (PlaybackList.Count > 0)
            {
                try
                {
                    foreach (PlaybackChannel pc in PlaybackList)
                    {
                        if (pc != null)
                        {
                            try
                            {
                                pc.PlayableFillDay(CurrentGraphTime,false);
                            }
                            catch
                            {
                            }
                        }
                    }

                    CanvasDay.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate{
                        RefreshGraph();

                        return null;
                    }), null);
                }
                catch
                {
                }

                System.Threading.Thread.Sleep(1000);
            }
            Release();
        }

        #region Rysowanie grafu

        /// <summary>
        /// For a canvas 1200 px wide each column is 100 px, with ticks and labels at 0, 100 and so
        /// on up to 1100; at scale 3 with the window starting at 6:00 the labels read 6:00, 7:00
        /// and onward.
        /// </summary>
        private void DrawHours()
        {
            CanvasHours.Children.Clear();
            int OnePixel = 0;
            // Rounding means the columns may not end exactly at the canvas edge: 1210 px gives 101
            // px columns ending at 1212.
            int pixelsPerPeriod = (int) Math.Round(CanvasDay.ActualWidth / division);
            GetTimePeriod();

            for (int i = 0; i < division; i++)
            {
                TextBlock tb = new TextBlock();
                tb.Foreground = new SolidColorBrush(Colors.Black);
                tb.Text = GetTimeText(i);
                Canvas.SetLeft(tb, OnePixel + 1);
                Canvas.SetTop(tb, 0);

                Line l = new Line();
                l.X1 = OnePixel;
                l.X2 = OnePixel;
                l.Y1 = 0;
                l.Y2 = 15;
                l.Stroke = tb.Foreground;
                CanvasHours.Children.Add(l);
                CanvasHours.Children.Add(tb);
                OnePixel += pixelsPerPeriod;
            }
        }

        private void DrawRecordings()
        {
            // Each channel gets 30 px, with at least 90 px, so one or two channels still get a
            // canvas three rows tall.
            CanvasDay.Height = PlaybackList.Count * 30;
            if (CanvasDay.Height < 30 * 3)
            {
                CanvasDay.Height = 30 * 3;
            }

            DateTime currentTime;
            DefaultStates currentColor = DefaultStates.Default;
            DefaultStates prevColor = DefaultStates.Default;

            {
                float lastX = 0;

                // Row height: one channel gives 90/1 = 90 px; two give 90/3*2/2 = 30 px rather
                // than 45 px; three give 90/3 = 30 px. The rectangles are always 29 px high.
                double SinglePlaybackCameraArea = CanvasDay.Height / PlaybackList.Count;
                if (PlaybackList.Count == 2)
                {
                    SinglePlaybackCameraArea = CanvasDay.Height/3*2/PlaybackList.Count;
                }

                foreach (var pc in PlaybackList)
                {
                    // Later channels of an id are skipped, but rows are placed by IndexOf, so a
                    // skipped channel leaves its row empty.
                    if (StreamHasAlreadyOccured(pc) == false)
                    {
                        // Scans from the visible start on the selected day, one OnePixelTime per
                        // pixel; at 1200 px and scale 1 each pixel covers 72 s.
                        currentTime = DPDay.SelectedDate.Value.Date + visibleBegining;
                        for (int i = 0; i < CanvasDay.ActualWidth; i++)
                        {
                            currentColor = GetStateForPeriod(currentTime, currentTime + OnePixelTime, pc);
                            // A rectangle is closed when the state changes and at the last pixel,
                            // drawn from lastX to i in the previous state, so a run of equal
                            // states becomes one rectangle.
                            if (prevColor != currentColor || i >= CanvasDay.ActualWidth - 1)
                            {
                                DrawRect(i, lastX, prevColor, PlaybackList.IndexOf(pc), SinglePlaybackCameraArea);
                                lastX = i;
                            }

                            prevColor = currentColor;
                            currentTime = currentTime + OnePixelTime;
                        }

                        DrawStreamName(pc, PlaybackList.IndexOf(pc), SinglePlaybackCameraArea);
                        lastX = 0;
                    }
                }
            }
        }

        private void DrawRect(int i, float lastX, DefaultStates defaultStates, int Index, double SinglePlaybackCameraArea)
        {
            // The checks run in this order and each match overwrites the brush, so the last
            // matching flag wins: Error beats everything, and a state with both Alarm and Message
            // is drawn yellow.
            if ((defaultStates & DefaultStates.Default) == DefaultStates.Default)
            {
                drawingPen = new SolidColorBrush(Colors.LightGray);
            }

            if ((defaultStates & DefaultStates.Alarm) == DefaultStates.Alarm)
            {
                drawingPen = new SolidColorBrush(Colors.Green);
            }

            if ((defaultStates & DefaultStates.SaveAlarm) == DefaultStates.SaveAlarm)
            {
                drawingPen = new SolidColorBrush(Colors.ForestGreen);
            }

            if ((defaultStates & DefaultStates.TryWatchAlarm) == DefaultStates.TryWatchAlarm)
            {
                drawingPen = new SolidColorBrush(Colors.LightGreen);
            }

            if ((defaultStates & DefaultStates.SaveMessage) == DefaultStates.SaveMessage)
            {
                drawingPen = new SolidColorBrush(Colors.YellowGreen);
            }

            if ((defaultStates & DefaultStates.Message) == DefaultStates.Message)
            {
                drawingPen = new SolidColorBrush(Colors.Yellow);
            }

            if ((defaultStates & DefaultStates.TryWatchMessage) == DefaultStates.TryWatchMessage)
            {
                drawingPen = new SolidColorBrush(Colors.DarkOrange);
            }

            if ((defaultStates & DefaultStates.SaveNoting) == DefaultStates.SaveNoting)
            {
                drawingPen = new SolidColorBrush(Colors.Orange);
            }

            if ((defaultStates & DefaultStates.NotSaveNothingAsNoting) == DefaultStates.NotSaveNothingAsNoting)
            {
                drawingPen = new SolidColorBrush(Colors.OrangeRed);
            }

            if ((defaultStates & DefaultStates.Error) == DefaultStates.Error)
            {
                drawingPen = new SolidColorBrush(Colors.Red);
            }

            // The row top is Index times the row height; the 29 px height leaves a 1 px gap in a
            // 30 px row. The width is i - lastX.
            double lastY = SinglePlaybackCameraArea * Index;
            Rectangle rect = new Rectangle();
            rect.SetValue(Canvas.LeftProperty, Convert.ToDouble(lastX));
            rect.SetValue(Canvas.TopProperty, Convert.ToDouble(lastY));
            rect.Width = i - lastX;
            rect.Height = 29;
            rect.Fill = drawingPen;
            CanvasDay.Children.Add(rect);
        }

        private void DrawStreamName(PlaybackChannel pc, int Index, double SinglePlaybackCameraArea)
        {
            double lastY = SinglePlaybackCameraArea * Index;
            TextBlock tbAreaName = new TextBlock();
            tbAreaName.Foreground = new SolidColorBrush(Colors.Black);
            // The name sits 5 px from the left and 10 px below the row top, on a white background
            // over the coloured rectangles.
            tbAreaName.Text = pc.BaseCamera.Name;
            tbAreaName.FontSize = 12;
            tbAreaName.Background = new SolidColorBrush(Colors.White);
            Canvas.SetLeft(tbAreaName, 5);
            Canvas.SetTop(tbAreaName, lastY + 10);
            CanvasDay.Children.Add(tbAreaName);
        }

        /// <summary>
        /// Draws one vertical 1 px line at column i across row Index of CameraCount equal rows,
        /// with its own colour mapping and the same last-match-wins order as DrawRect.
        /// </summary>
        private void DrawLine(int i, DefaultStates defaultStates, int Index, int CameraCount)
        {
            Brush currentColor = null;
            currentColor = new SolidColorBrush(Colors.Black);
            if ((defaultStates & DefaultStates.Default) == DefaultStates.Default)
            {
                currentColor = new SolidColorBrush(Colors.LightGray);
            }

            if ((defaultStates & DefaultStates.Alarm) == DefaultStates.Alarm)
            {
                currentColor = new SolidColorBrush(Colors.ForestGreen);
            }

            if ((defaultStates & DefaultStates.SaveAlarm) == DefaultStates.SaveAlarm)
            {
                currentColor = new SolidColorBrush(Colors.Green);
            }

            if ((defaultStates & DefaultStates.TryWatchAlarm) == DefaultStates.TryWatchAlarm)
            {
                currentColor = new SolidColorBrush(Colors.LightSeaGreen);
            }

            if ((defaultStates & DefaultStates.SaveMessage) == DefaultStates.SaveMessage)
            {
                currentColor = new SolidColorBrush(Colors.Orange);
            }

            if ((defaultStates & DefaultStates.Message) == DefaultStates.Message)
            {
                currentColor = new SolidColorBrush(Colors.Yellow);
            }

            if ((defaultStates & DefaultStates.Error) == DefaultStates.Error)
            {
                currentColor = new SolidColorBrush(Colors.Red);
            }

            // A 90 px canvas with 3 cameras gives 30 px rows, so Index 2 spans 60 to 89.
            double Height = CanvasDay.Height / CameraCount;

            double Top = Height * Index;

            Line l = new Line();
            l.X1 = i;
            l.X2 = i;
            l.Y1 = Top;
            l.Y2 = Top + Height - 1;
            l.Stroke = currentColor;

            CanvasDay.Children.Add(l);
        }

        private void DrawPlayerProgress()
        {
            // Posted to the dispatcher because the worker thread calls this.
            CanvasDay.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                // Only the time of day counts, cut to whole seconds, so the marker ignores the
                // date and milliseconds: 14:05:30.75 is placed like 14:05:30.
                TimeSpan timeSpanPlay =
                    new TimeSpan(CurrentGraphTime.Hour, CurrentGraphTime.Minute, CurrentGraphTime.Second);
                double x = GetPositionFromTime(timeSpanPlay);



                // When the time lies outside the visible window, the marker and the time label
                // keep their last state.
                if (x != -1)
                {
                    // The one shared line is removed and added again, so the canvas never holds
                    // two markers; with no channels it stays off the canvas.
                    if (CanvasDay.Children.Contains(l))
                    {
                        CanvasDay.Children.Remove(l);
                    }

                    l.X1 = x;
                    l.X2 = x;
                    l.Y1 = 0;
                    l.Y2 = CanvasDay.ActualHeight;
                    l.Stroke = Brushes.Red;
                    if (PlaybackList.Count > 0)
                    {
                        CanvasDay.Children.Add(l);

                        LTime.Content = CurrentGraphTime.ToString("H:mm:ss.ff");
                    }
                    else
                    {
                        LTime.Content = "---";
                    }
                }

                return null;
            }), null);
        }

        /// <summary>
        /// Full redraw: clearing the canvas also removes the marker, then labels and recordings are
        /// drawn and the marker goes last, on top.
        /// </summary>
        private void RefreshGraph()
        {
            CanvasDay.Children.Clear();
            DrawHours();
            DrawRecordings();
            DPDay.DisplayDate = CurrentGraphTime;
            DrawPlayerProgress();
        }

        #endregion

        #region time calculations for the graph

        /// <summary>
        /// Returns a slider position in periods that puts hoverTime six periods from the left edge,
        /// the middle of 12 columns: at scale 3, 10:00 gives 10 - 6 = 4, a window from 4:00 to
        /// 16:00. Near midnight it keeps the slider value; near the end of the day it returns the
        /// current start in periods.
        /// </summary>
        private int GetPosition(TimeSpan hoverTime)
        {
            int startingLineFromEdge = 6;
            if (hoverTime + TimeSpan.FromTicks(startingLineFromEdge * GetTimePeriod().Ticks) > TimeSpan.FromDays(1))
            {
                return (int)Math.Truncate((Decimal)(visibleEnd.Ticks - division * GetTimePeriod().Ticks) /
                                          GetTimePeriod().Ticks);
            }
            else if (hoverTime - TimeSpan.FromTicks(startingLineFromEdge * GetTimePeriod().Ticks) < TimeSpan.Zero)
            {
                return (int)Math.Round(SliderScale.Value);
            }
            else
            {
                // The tick division is done on integers, so the period count is cut down before
                // the cast.
                return (int)Math.Round((Double)(hoverTime.Ticks / GetTimePeriod().Ticks)) - startingLineFromEdge;
            }
        }

        /// <summary>
        /// Samples the channel's day records once per whole second in the range and returns at the
        /// first second flagged Error or Message; otherwise it returns the last readable second's
        /// state, or Default when nothing was readable.
        /// </summary>
        private DefaultStates GetStateForPeriod(DateTime begining, DateTime end, PlaybackChannel pc)
        {
            DefaultStates tmpState = DefaultStates.Default;
            if (pc != null)
            {
                // Hours and minutes are indexed from the sampled time, so only the channel's
                // current day is read and the date of begining is not compared.
                Quasaren.Common.Base.Time.Day d = pc.CurrentDay;
                DateTime start = begining;
                // Cut to whole seconds: a 72.4 s pixel checks 72 seconds, and a pixel shorter than
                // 1 s checks none and reports Default.
                int NumberOfSecondsToToBeChecked = (int)(end - begining).TotalSeconds;
                for (int j = 0; j < NumberOfSecondsToToBeChecked; j++)
                {
                    if (d != null && d.Hours != null && d.Hours[start.Hour] != null && d.Hours[start.Hour].minuts != null && d.Hours[start.Hour].minuts[start.Minute] != null && d.Hours[start.Hour].minuts[start.Minute].Seconds != null)
                    {
                        tmpState = d.Hours[start.Hour].minuts[start.Minute].Seconds[start.Second].GetRecordState();

                        if ((tmpState & DefaultStates.Error) == DefaultStates.Error ||
                            (tmpState & DefaultStates.Message) == DefaultStates.Message)
                        {
                            return tmpState;
                        }
                    }

                    start = start.AddSeconds(1);
                }
            }

            return tmpState;
        }

        private TimeSpan GetTimeFromPosition(int x)
        {
            // With 72 s per pixel, x = 600 gives visibleBegining plus 12 hours.
            return visibleBegining + TimeSpan.FromTicks(x * OnePixelTime.Ticks);
        }

        private double GetPositionFromTime(TimeSpan ts)
        {
            TimeSpan vb = GetTimeFromPosition(0);
            TimeSpan px = ts - vb;
            // onePixel is one hundredth of the visible span in milliseconds, so the next line
            // works out to width times the share of the span, for example 6:00 at 1200 px with the
            // whole day visible gives 300.
            double onePixel = (GetTimeFromPosition((int) CanvasDay.ActualWidth) - GetTimeFromPosition(0)).TotalMilliseconds / 100;
            double x = CanvasDay.ActualWidth * (px.TotalMilliseconds / onePixel / 100);
            // Times outside the window, and NaN results, return -1, which DrawPlayerProgress
            // treats as off screen.
            if (x > CanvasDay.ActualWidth || x < 0)
            {
                x = -1;
            }

            if (Double.IsNaN(x)) return -1;
            else return x;
        }

        /// <summary>
        /// Label for column i is start plus i periods, shown as hours:minutes without a leading
        /// zero; scale 2 starting at 0 gives 0:00, 1:30, 3:00.
        /// </summary>
        private string GetTimeText(int i)
        {
            long start = visibleBegining.Ticks;
            long howMany = i;
            TimeSpan periodInTimeSpan = GetTimePeriod();
            return TimeSpan.FromTicks(start + howMany * periodInTimeSpan.Ticks).ToString(@"h\:mm");
        }

        /// <summary>
        /// Column length for the zoom level: 120, 90, 60, 30, 15, 10, 5 and 3 minutes for scales 1
        /// to 8, so 12 columns span 24 h down to 36 min; any other scale gives zero. It also hides
        /// the position slider at scale 1, where the whole day is visible.
        /// </summary>
        private TimeSpan GetTimePeriod()
        {
            if (scale == 1)
            {
                SliderScale.Visibility = Visibility.Hidden;
            }
            else
            {
                SliderScale.Visibility = Visibility.Visible;
            }
            switch (scale)
            {
                case 1:
                    return TimeSpan.FromMinutes(60 * 2);
                case 2:
                    return TimeSpan.FromMinutes(60 * 1.5);
                case 3:
                    return TimeSpan.FromMinutes(60 * 1);
                case 4:
                    return TimeSpan.FromMinutes(60 / 2);
                case 5:
                    return TimeSpan.FromMinutes(60 / 4);
                case 6:
                    return TimeSpan.FromMinutes(60 / 6);
                case 7:
                    // Integer division: 60/12 = 5 and 60/20 = 3 exactly.
                    return TimeSpan.FromMinutes(60 / 12);
                case 8:
                    return TimeSpan.FromMinutes(60 / 20);
            }

            return TimeSpan.FromTicks(0);
        }

        private TimeSpan OnePixelTime
        {
            // The visible span divided by the canvas width, rounded to ticks: scale 1 at 1200 px
            // gives 24 h / 1200 = 72 s; scale 8 at 1200 px gives 36 min / 1200 = 1.8 s.
            get { return TimeSpan.FromTicks((long)Math.Round(division * GetTimePeriod().Ticks / CanvasDay.ActualWidth)); }
        }

        #endregion

        #region sterowanie graficzne

        private void SetSlider(TimeSpan hoverTime)
        {
            // The maximum counts start positions, in periods, that keep 12 columns inside the day:
            // scale 1 gives 12 - 12 = 0, scale 2 gives 16 - 12 = 4, scale 3 gives 24 - 12 = 12.
            SliderScale.Maximum =
                Math.Round(((Double)TimeSpan.FromDays(1).Ticks / (Double)GetTimePeriod().Ticks)) - division;
            // Dividing by a hundredth of a day and then by 100 gives hoverTime's share of the day,
            // 0.5 for 12:00; at scale 3 that sets the slider to 6, a window from 6:00 to 18:00
            // once SliderScale_ValueChanged applies it.
            double value = (hoverTime.Ticks / (TimeSpan.FromDays(1).Ticks / (Double)100)) / 100;
            SliderScale.Value = SliderScale.Maximum * value;
        }

        private void ZoomIn(int x)
        {
            // Centres the new zoom on CurrentGraphTime's time of day; nothing happens at scale 8.
            if (scale < 8)
            {
                scale++;
                SetSlider(new TimeSpan(CurrentGraphTime.Hour, CurrentGraphTime.Minute, CurrentGraphTime.Second));
                RefreshGraph();
            }
        }

        private void ZoomOut(int x)
        {
            // Nothing happens at scale 1.
            if (scale > 1)
            {
                scale--;
                SetSlider(new TimeSpan(CurrentGraphTime.Hour, CurrentGraphTime.Minute, CurrentGraphTime.Second));
                RefreshGraph();
            }
        }

        #endregion

        /// <summary>
        /// Caps the speed slider by channel count: up to one channel allows 10, two to four allow
        /// 4, more than four allow only 1. The speed is reset to 1 in every case, which reaches
        /// PlaybackSpeed through Slider_ValueChanged_1 when the value changes.
        /// </summary>
        public void SetSpeedRules()
        {
            if (PlaybackList.Count > 4)
            {
                SliderSpeed.Value = 1;
                SliderSpeed.Maximum = 1;
            }

            if (PlaybackList.Count >= 2 && PlaybackList.Count <= 4)
            {
                SliderSpeed.Value = 1;
                SliderSpeed.Maximum = 4;
            }

            if (PlaybackList.Count <= 1)
            {
                SliderSpeed.Value = 1;
                SliderSpeed.Maximum = 10;
            }
        }

        #region IController functions

        private void PlayerPlayForward()
        {
            // Readers are initialized, and the list built when empty, before the threads start, so
            // RefreshRecords sees channels; the worker applies the command on its next tick.
            InitReaderOnPlaybackList();
            InitThreadPlayerWorkerIfNeed();
            PlayerActualOperation = PlayerActOperation.PlayingForward;
            IsNewPlayerCommand = true;
        }

        private void PlayerPlayBackward()
        {
            InitReaderOnPlaybackList();
            InitThreadPlayerWorkerIfNeed();
            PlayerActualOperation = PlayerActOperation.PlayingBackward;
            IsNewPlayerCommand = true;
        }

        private void PlayerPause()
        {
            InitReaderOnPlaybackList();
            InitThreadPlayerWorkerIfNeed();
            PlayerActualOperation = PlayerActOperation.Pause;
            IsNewPlayerCommand = true;
        }

        private void PlayerStop()
        {
            InitReaderOnPlaybackList();
            InitThreadPlayerWorkerIfNeed();
            PlayerActualOperation = PlayerActOperation.Stop;
            IsNewPlayerCommand = true;
        }

        private void PlayerSpeed()
        {
            // Only prepares readers and threads; the speed itself reaches the channels through
            // PlaybackSpeed on each tick.
            InitReaderOnPlaybackList();
            InitThreadPlayerWorkerIfNeed();
        }

        private void PlayerShowBackFrame()
        {
            // Frame steps skip reader initialization, so with an empty list they only move
            // CurrentGraphTime by 40 ms.
            InitThreadPlayerWorkerIfNeed();
            PlayerActualOperation = PlayerActOperation.BackFrame;
            IsNewPlayerCommand = true;
        }

        private void PlayerShowNextFrame()
        {
            InitThreadPlayerWorkerIfNeed();
            PlayerActualOperation = PlayerActOperation.NextFrame;
            IsNewPlayerCommand = true;
        }

        #endregion

        #region IPlayer functions

        public DateTime CurrentTime
        {
            // The current playback position, the same value the timeline marker shows.
            get { return CurrentGraphTime; }
        }

        public void DeactivatePlayerNavigator()
        {
            throw new NotImplementedException();
        }

        public bool NextFrame()
        {
            throw new NotImplementedException();
        }

        public bool OverwritePlayback
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool Pause()
        {
            throw new NotImplementedException();
        }

        public bool PlayForward()
        {
            throw new NotImplementedException();
        }

        public bool PlayReverse()
        {
            throw new NotImplementedException();
        }

        public bool PrevFrame()
        {
            throw new NotImplementedException();
        }

        public void SetLastCameraState()
        {
            throw new NotImplementedException();
        }

        public double Speed
        {
            get { throw new NotImplementedException(); }
        }

        public bool SpeedDown()
        {
            throw new NotImplementedException();
        }

        public bool SpeedReset()
        {
            throw new NotImplementedException();
        }

        public bool SpeedSet(int speed)
        {
            throw new NotImplementedException();
        }

        public bool SpeedUp()
        {
            throw new NotImplementedException();
        }

        public Quasaren.Common.Enums.Devices.ECameraState State
        {
            // Only stored; no playback step reads it.
            set { state = value; }
            get { return state; }
        }

        public bool TimerGrafMove(double percent)
        {
            throw new NotImplementedException();
        }

        public bool TimerGrafNextDay()
        {
            throw new NotImplementedException();
        }

        public bool TimerGrafPrevDay()
        {
            throw new NotImplementedException();
        }

        public bool TimerGrafZoomIn()
        {
            throw new NotImplementedException();
        }

        public bool TimerGrafZoomMinusButton()
        {
            throw new NotImplementedException();
        }

        public bool TimerGrafZoomOut()
        {
            throw new NotImplementedException();
        }

        public bool TimerGrafZoomPlusButton()
        {
            throw new NotImplementedException();
        }

        public bool ToggleSkip()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region controls event handlers

        private void BtPlay_Click_1(object sender, RoutedEventArgs e)
        {
            PlayerPlayForward();
        }

        private void BtPause_Click_1(object sender, RoutedEventArgs e)
        {
            PlayerPause();
        }

        private void BtStop_Click_1(object sender, RoutedEventArgs e)
        {
            PlayerStop();
        }

        private void BtBack_Click_1(object sender, RoutedEventArgs e)
        {
            PlayerPlayBackward();
        }

        private void BtBackFrame_Click_1(object sender, RoutedEventArgs e)
        {
            PlayerShowBackFrame();
        }

        private void BtNextFrame_Click_1(object sender, RoutedEventArgs e)
        {
            PlayerShowNextFrame();
        }

        private void BtDayAfter_Click_1(object sender, RoutedEventArgs e)
        {
            // Moves one day and keeps the time of day; setting SelectedDate also raises
            // DPDay_SelectedDateChanged_1, so readers are initialized and the graph drawn there as
            // well.
            CurrentGraphTime = CurrentGraphTime.AddDays(1);
            DPDay.SelectedDate = CurrentGraphTime;
            InitReaderOnPlaybackList();
            RefreshGraph();
        }

        private void BtDayBefore_Click_1(object sender, RoutedEventArgs e)
        {
            CurrentGraphTime = CurrentGraphTime.AddDays(-1);
            DPDay.SelectedDate = CurrentGraphTime;
            InitReaderOnPlaybackList();
            RefreshGraph();
        }

        private void BtZoomIn_Click(object sender, RoutedEventArgs e)
        {
            ZoomIn((int)SliderScale.Value);
        }

        private void BtZoomOut_Click(object sender, RoutedEventArgs e)
        {
            ZoomOut((int)SliderScale.Value);
        }

        private void SliderScale_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value counts periods from midnight: 6 at scale 3 gives a window from 6:00
            // to 18:00.
            visibleBegining = TimeSpan.FromTicks((long)(GetTimePeriod().Ticks * SliderScale.Value));
            visibleEnd = visibleBegining + TimeSpan.FromTicks(division * GetTimePeriod().Ticks);
            RefreshGraph();
        }

        private void CanvasDay_Loaded(object sender, RoutedEventArgs e)
        {
            // First draw once the canvas has a width to scale the timeline against.
            RefreshGraph();
        }

        private void CanvasDay_MouseLeave(object sender, MouseEventArgs e)
        {
            floatingTip.IsOpen = false;
        }

        private void CanvasDay_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(CanvasDay);
            // Maps the click to a time on the selected day: at 72 s per pixel, x = 600 gives
            // 12:00. It reads SelectedDate.Value, so a date must be selected.
            DateTime setTime = DPDay.SelectedDate.Value.Date + GetTimeFromPosition((int)point.X);
            // Seeking happens only with the left button and at least one channel playing.
            if (e.LeftButton == MouseButtonState.Pressed && PlaybackList.Count > 0)
            {
                LTime.Content = setTime.ToString(@"H:mm:ss.ff");
                CurrentGraphTime = setTime;
                InitReaderOnPlaybackList();
                // Readers restart at the clicked time and the current command is sent again so the
                // channels apply it at the new position.
                IsNewPlayerCommand = true;
            }
        }

        private void CanvasDay_MouseMove(object sender, MouseEventArgs e)
        {
            Point currentPosition = e.GetPosition(CanvasDay);
            // The tip sits 20 px right of and below the cursor and shows the time under it.
            floatingTip.HorizontalOffset = currentPosition.X + 20;
            floatingTip.VerticalOffset = currentPosition.Y + 20;
            DateTime currentTime = DPDay.SelectedDate.Value.Date + GetTimeFromPosition((int)currentPosition.X);
            text_position.Text = currentTime.ToString(@"H:mm:ss.ff");
            floatingTip.IsOpen = true;
        }

        private void Grid_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            RefreshGraph();
        }

        private void CheckboxControl_all_video_Click_1(object sender, RoutedEventArgs e)
        {
            CheckboxControl_all_video.IsEnabled = false;
            // Switching modes empties the list, returning every window to live, and builds it
            // again for the new mode.
            ReleasePlaybackList();
            InitReaderOnPlaybackList();
            IsNewPlayerCommand = true;
            CheckboxControl_all_video.IsEnabled = true;
            RefreshGraph();
        }

        private void Slider_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // PlaybackSpeed keeps the full slider value, while the label shows it rounded to one
            // decimal.
            PlaybackSpeed = SliderSpeed.Value;
            if (LabelSpeed != null)
            {
                LabelSpeed.Content = Math.Round(SliderSpeed.Value, 1).ToString();
            }
        }

        private void CanvasDay_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            // The hour strip follows the canvas width so labels line up with the columns.
            CanvasHours.Width = CanvasDay.ActualWidth;
            RefreshGraph();
        }

        private void DPDay_SelectedDateChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the time of day in whole seconds on the new date, so 14:05:30.250 becomes
            // 14:05:30 on the chosen day; a cleared picker changes nothing.
            DateTime tmpdt = CurrentGraphTime;
            if (DPDay.SelectedDate.HasValue)
            {
                CurrentGraphTime = new DateTime(DPDay.SelectedDate.Value.Date.Year,
                    DPDay.SelectedDate.Value.Date.Month,
                    DPDay.SelectedDate.Value.Date.Day,
                    tmpdt.Hour,
                    tmpdt.Minute,
                    tmpdt.Second);
                InitReaderOnPlaybackList();
                RefreshGraph();
            }
        }

        private void ScrollViewer_PreviewMouseWheel_1(object sender, MouseWheelEventArgs e)
        {
            Point point = e.GetPosition(CanvasDay);
            // Wheel up zooms in and wheel down zooms out; marking the event handled keeps the
            // ScrollViewer from also scrolling.
            if (e.Delta > 0)
            {
                ZoomIn((int)point.X);
            }
            else
            {
                ZoomOut((int)point.X);
            }

            e.Handled = true;
        }

        private void DPDay_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
        }

        private void DPDay_CalendarOpened_1(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Both PTZ calls report false.
        /// </summary>
        public bool IsPtzOn() { return false; }
        public bool PtzToggle(bool on) { return false; }
    }
}
