using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.DeviceTrouble;
using Logs.Enum;
using Utilities;

namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// The client's live view: it takes the states, logs, commits and application commands that
    /// the server sends, hands them to the open panels, panel windows and alarm bars, keeps the
    /// list of alarms and damages still waiting for a commit, and opens panels on monitors.
    /// Logs and commits are queued by the receiving thread and worked off by one thread, started
    /// at login and stopped at logout.
    /// </summary>
    public sealed class Visualization
    {
        /// <summary>
        /// Size of the default panel background; element sizes are given relative to its height.
        /// </summary>
        public const double DEFAULT_WIDTH = 1920;
        public const double DEFAULT_HEIGHT = 1080;

        private static readonly Visualization instance = new Visualization();

        /// <summary>
        /// What a logout does with the open windows; the new interface closes only the panels.
        /// </summary>
        private static Action closingAction = () => PanelWindows.Instance.CloseAllWindows();

        private readonly object buffersLock = new object();
        private Thread buffersThread;
        private volatile bool buffersRunning;
        private List<VirtualZoneComposition> virtualZoneCompositions = new List<VirtualZoneComposition>();
        private MediaPlayer audioPlayer;

        private Visualization()
        {
            AlarmList = new ObservableCollection<ILogAdapter>();
            DamageList = new List<Damage>();
            LogsBuffer = new ConcurrentQueue<LogAdapter>();
            LogsCommitsBuffer = new ConcurrentQueue<LogCommitPacket>();
            sCardNumber = "";
        }

        public static Visualization Instance
        {
            get { return instance; }
        }

        public static void SetClosingAction(Action action)
        {
            closingAction = action;
        }

        /// <summary>
        /// Alarms not committed yet; changed on the UI thread only.
        /// </summary>
        public ObservableCollection<ILogAdapter> AlarmList { get; private set; }

        /// <summary>
        /// Damages not committed yet.
        /// </summary>
        public List<Damage> DamageList { get; private set; }

        public ConcurrentQueue<LogAdapter> LogsBuffer { get; private set; }

        public ConcurrentQueue<LogCommitPacket> LogsCommitsBuffer { get; private set; }

        /// <summary>
        /// The card number last read at a reader, and that reader's id.
        /// </summary>
        public string sCardNumber { get; private set; }

        public long ReaderId { get; private set; }

        public event EventHandler CardNumberChanged;
        public event EventHandler OnChangeCardFormat;
        public event EventHandler CardAddSendErrorKaDe;
        public event EventHandler CardModifySendErrorKaDe;
        public event EventHandler CardDeleteSendErrorKaDe;
        public event EventHandler CardDeletedKaDe;
        public event EventHandler CardDeletedErrorKaDe;

        #region buffers

        public void StartBuffers()
        {
            lock (buffersLock)
            {
                if (buffersRunning)
                {
                    return;
                }
                buffersRunning = true;
                buffersThread = new Thread(WorkOffBuffers) { IsBackground = true, Name = "Visualization buffers" };
                buffersThread.Start();
            }
        }

        /// <summary>
        /// Stops the worker and drops what is still queued; the next login starts afresh.
        /// </summary>
        public void StopBuffers()
        {
            Thread thread;
            lock (buffersLock)
            {
                buffersRunning = false;
                thread = buffersThread;
                buffersThread = null;
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }
            LogsBuffer = new ConcurrentQueue<LogAdapter>();
            LogsCommitsBuffer = new ConcurrentQueue<LogCommitPacket>();
        }

        private void WorkOffBuffers()
        {
            while (buffersRunning)
            {
                bool idle = true;
                LogAdapter log;
                while (buffersRunning && LogsBuffer.TryDequeue(out log))
                {
                    idle = false;
                    Guard(() => OnNewLog(log));
                }
                LogCommitPacket commit;
                while (buffersRunning && LogsCommitsBuffer.TryDequeue(out commit))
                {
                    idle = false;
                    Guard(() => OnCommit(commit));
                }
                if (idle)
                {
                    Thread.Sleep(50);
                }
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Visualization", ex);
            }
        }

        private void OnNewLog(LogAdapter adapter)
        {
            Log log = adapter.Log;
            Tools.DispatcherInvoke(() =>
            {
                adapter.Dispatcher = Dispatcher.CurrentDispatcher;
                if (log is Alarm && !IfAlarmLogExist(log.Id))
                {
                    AlarmList.Add(adapter);
                    PanelWindows.Instance.SetAlarm(adapter);
                    PanelWindows.Instance.SortAlarmsInAlarmBar();
                    foreach (long panelId in UserPanels.Instance.GetIdsOfPanelsInAlarm(adapter.DeviceId))
                    {
                        UserPanels.Instance.BlinkAlarmButtons(panelId);
                    }
                }
                else if (log is Damage && !DamageList.Any(x => x.Id == log.Id))
                {
                    DamageList.Add((Damage)log);
                }
                UserPanels.Instance.GotNewLog(adapter);
                UserPanels.Instance.DisplayPhoto(log);
                if (log is ACLog)
                {
                    UserPanels.Instance.ShowTexts((ACLog)log);
                }
                if (log is DeviceLog)
                {
                    ClientMethods.ActualiseLogsIfEventViewVisible?.Invoke((DeviceLog)log);
                }
            }, DispatcherPriority.Normal);
            RaiseCardEvents(log);
        }

        /// <summary>
        /// A card read at a reader, a change of card format and the outcome of sending a card to
        /// KaDe controllers are told to the open card editors.
        /// </summary>
        private void RaiseCardEvents(Log log)
        {
            var acLog = log as ACLog;
            if (acLog != null && !string.IsNullOrEmpty(acLog.CardNumber))
            {
                sCardNumber = acLog.CardNumber;
                ReaderId = acLog.DevId;
                Raise(CardNumberChanged);
            }
            switch (log.LType)
            {
                case LogType.CardFormatChanged:
                    Raise(OnChangeCardFormat);
                    break;
                case LogType.cardAddedToControllerWithError:
                    Raise(CardAddSendErrorKaDe);
                    break;
                case LogType.cardModifyOnControllerWithError:
                    Raise(CardModifySendErrorKaDe);
                    break;
                case LogType.cardNotSentWithError:
                    Raise(CardDeleteSendErrorKaDe);
                    break;
                case LogType.cardDeleteFromController:
                    Raise(CardDeletedKaDe);
                    break;
                case LogType.cardDeleteFromControllerWithError:
                    Raise(CardDeletedErrorKaDe);
                    break;
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                Tools.DispatcherBeginInvoke(() => handler(this, EventArgs.Empty), DispatcherPriority.Normal);
            }
        }

        private void OnCommit(LogCommitPacket commit)
        {
            Tools.DispatcherInvoke(() =>
            {
                if (commit.Log is Alarm)
                {
                    var alarm = AlarmList.FirstOrDefault(x => x.Log.Id == commit.Log.Id);
                    RemoveAlarm(alarm, commit.Log.AdditionalInfo);
                }
                else if (commit.Log is Damage)
                {
                    var damage = DamageList.FirstOrDefault(x => x.Id == commit.Log.Id) ?? (Damage)commit.Log;
                    damage.AdditionalInfo = commit.Log.AdditionalInfo;
                    DamageList.Remove(damage);
                    UserPanels.Instance.OnDamageCommit(damage);
                }
            }, DispatcherPriority.Normal);
        }

        private void RemoveAlarm(ILogAdapter alarm, AdditionalLogInformation info)
        {
            if (alarm == null)
            {
                return;
            }
            if (info != null)
            {
                alarm.Log.AdditionalInfo = info;
            }
            ((Alarm)alarm.Log).Confirmed = true;
            AlarmList.Remove(alarm);
            PanelWindows.Instance.RemoveAlarm(alarm);
            UserPanels.Instance.OnAlarmCommit(alarm);
            if (AlarmList.Count == 0)
            {
                ClientMethods.StopSpeechReaderAndAlarmGong?.Invoke();
            }
        }

        #endregion

        #region alarms

        public bool IfAlarmLogExist(long logId)
        {
            return AlarmList.ToList().Any(x => x.Log != null && x.Log.Id == logId);
        }

        /// <summary>
        /// Every alarm of the device is committed with the given information.
        /// </summary>
        public void CommitAlarmsByElementID(long devId, AdditionalLogInformation info)
        {
            Tools.DispatcherInvoke(() =>
            {
                foreach (var alarm in AlarmList.Where(x => x.DeviceId == devId).ToList())
                {
                    RemoveAlarm(alarm, info);
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Mutes or unmutes the sound of one alarm on this console.
        /// </summary>
        public void MuteAlarm(long logId, bool mute)
        {
            Tools.DispatcherInvoke(() =>
            {
                var alarm = AlarmList.FirstOrDefault(x => x.Log.Id == logId);
                if (alarm == null || alarm.IsAlarmMuted == mute)
                {
                    return;
                }
                alarm.IsAlarmMuted = mute;
                PanelWindows.Instance.MuteAlarmsOnPanels(alarm);
                UserPanels.Instance.OnMuteAlarm(alarm);
                if (AlarmList.All(x => x.IsAlarmMuted))
                {
                    ClientMethods.StopSpeechReaderAndAlarmGong?.Invoke();
                }
            }, DispatcherPriority.Normal);
        }

        public void ClearAlarmList()
        {
            foreach (var alarm in AlarmList.ToList())
            {
                AlarmList.Remove(alarm);
                PanelWindows.Instance.RemoveAlarm(alarm);
            }
            DamageList.Clear();
        }

        /// <summary>
        /// Opens on the monitor the first panel that shows the log's device, centred on it.
        /// </summary>
        public void GoToElement(Log log, int monitorNb)
        {
            var deviceLog = log as DeviceLog;
            if (deviceLog == null)
            {
                return;
            }
            var panelIds = UserPanels.Instance.GetIdsOfPanelsInAlarm(deviceLog.DevId);
            if (panelIds.Count > 0)
            {
                OpenPanelOnMonitor(panelIds[0], TargetPanelMode.DontChange, monitorNb, deviceLog.DevId);
            }
        }

        #endregion

        #region states

        public void StateChange(StateChangePacket packet)
        {
            UserPanels.Instance.StateChange(packet);
            ClientMethods.SetStateIfDevicesWindowVisible?.Invoke(packet);
        }

        public void TroubleStatusChange(TroublePacket packet)
        {
            UserPanels.Instance.TroubleChange(packet);
        }

        #endregion

        #region virtual zones

        public void SetVirtualZoneCompositions(List<VirtualZoneComposition> compositions)
        {
            virtualZoneCompositions = compositions ?? new List<VirtualZoneComposition>();
        }

        public VirtualZoneComposition getVirtualZoneCompositionsById(long id)
        {
            return virtualZoneCompositions.FirstOrDefault(x => x.Id == id);
        }

        public void ChangeCompositionOfVirtualZone(long virtualZoneId, VirtualZoneComposition composition)
        {
            Tools.DispatcherBeginInvoke(() =>
            {
                foreach (Panel panel in UserPanels.Instance.GetUserPanels())
                {
                    panel.ChangeCompositionOfZone(virtualZoneId, composition);
                }
            }, DispatcherPriority.Normal);
        }

        public void RevertCompositionOfVirtualZone(long virtualZoneId, VirtualZoneComposition composition)
        {
            Tools.DispatcherBeginInvoke(() =>
            {
                foreach (Panel panel in UserPanels.Instance.GetUserPanels())
                {
                    panel.RevertCompositionOfZone(virtualZoneId, composition);
                }
            }, DispatcherPriority.Normal);
        }

        #endregion

        #region panels and windows

        /// <summary>
        /// Shows the panel on the monitor, making the panel window if needed. DontChange leaves a
        /// window being edited alone; EditMode opens the panel for editing.
        /// </summary>
        public void OpenPanelOnMonitor(long panelId, TargetPanelMode mode, int monitorNb, long? pointId = null, double zoomValue = 1)
        {
            Tools.DispatcherInvoke(() =>
            {
                if (mode == TargetPanelMode.DontChange && PanelWindows.Instance.WindowIsInEditMode(monitorNb))
                {
                    return;
                }
                IPanelWindow panelWindow = PanelWindows.Instance.CreateAndShowPanelWindowINeeded(monitorNb);
                Panel panel = UserPanels.Instance.GetUpdatedPanel(panelId);
                if (panelWindow == null || panel == null)
                {
                    return;
                }
                // A monitor showing the configuration menu gets a panel window in its place.
                IMainWindow mainWindow = MainWindows.Instance.GetMainWindowFor(monitorNb);
                if (!mainWindow.HasPanelWindow(monitorNb))
                {
                    mainWindow.ReplacePanelWindow(panel, monitorNb);
                    panelWindow = PanelWindows.Instance[monitorNb];
                }
                if (mode == TargetPanelMode.NormalMode && panelWindow.InEditMode)
                {
                    panelWindow.ExitEditMode();
                }
                panelWindow.OpenPanel(panel, pointId ?? -1, zoomValue);
                if (mode == TargetPanelMode.EditMode && !panelWindow.InEditMode && PanelWindows.Instance.WindowInEditMode == null)
                {
                    panelWindow.StartEditMode();
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Puts the configuration menu in place of the panel window of the monitor.
        /// </summary>
        public void OpenConfigurationMenuOnMonitor(int monitorNb)
        {
            Tools.DispatcherInvoke(() =>
            {
                IPanelWindow panelWindow = PanelWindows.Instance[monitorNb];
                if (panelWindow != null)
                {
                    panelWindow.ClosePanelWindow(true);
                }
                PanelWindows.Instance.CreateAndShowConfigWindowINeeded(monitorNb);
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Opens the panels the logged user had open on each monitor at the last logout, or the
        /// configuration menu where the monitor had no panel, and closes the windows of other
        /// monitors.
        /// </summary>
        public void OpenStartupPanelsAndWindowsForCurrentUser()
        {
            var startup = StartupPanelsAndMonitors.Instance.ObtainValueForCurrentUser().Collection;
            Tools.DispatcherInvoke(() =>
            {
                PanelWindows.Instance.CloseWindowsExcept(startup.Select(x => x.MonitorNumber).ToList());
                foreach (var monitor in startup)
                {
                    if (monitor.PanelId > 0)
                    {
                        OpenPanelOnMonitor(monitor.PanelId, TargetPanelMode.NormalMode, monitor.MonitorNumber);
                    }
                    else
                    {
                        PanelWindows.Instance.CreateAndShowConfigWindowINeeded(monitor.MonitorNumber);
                    }
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// The new interface opens the configuration menu on a monitor that had no panel.
        /// </summary>
        public void OpenStartupPanelsAndWindowsForCurrentUserNewUI()
        {
            var startup = StartupPanelsAndMonitors.Instance.ObtainValueForCurrentUser().Collection;
            Tools.DispatcherInvoke(() =>
            {
                foreach (var monitor in startup)
                {
                    if (monitor.PanelId > 0)
                    {
                        OpenPanelOnMonitor(monitor.PanelId, TargetPanelMode.NormalMode, monitor.MonitorNumber);
                    }
                    else
                    {
                        PanelWindows.Instance.CreateAndShowConfigWindowINeeded(monitor.MonitorNumber);
                    }
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Closes the panel windows and forgets the alarms; with showLoginWindow the login window
        /// is shown again.
        /// </summary>
        public void Logout(bool showLoginWindow)
        {
            Tools.DispatcherInvoke(() =>
            {
                closingAction();
                ClearAlarmList();
                if (showLoginWindow)
                {
                    ClientMethods.ShowLoginWindow?.Invoke();
                }
            }, DispatcherPriority.Normal);
        }

        public void LogoutAndLoginNewUser(string user, string password)
        {
            Logout(false);
            Tools.DispatcherBeginInvoke(() => ClientMethods.AutoLoginAfterUserChange(user, password), DispatcherPriority.Normal);
        }

        #endregion

        #region application commands

        /// <summary>
        /// Carries out on this console a command that a scenario sent to it.
        /// </summary>
        public void DoApplicationCommand(ApplicationReaction reaction)
        {
            Tools.DispatcherBeginInvoke(() => Guard(() => DoApplicationCommandCore(reaction)), DispatcherPriority.Normal);
        }

        private void DoApplicationCommandCore(ApplicationReaction reaction)
        {
            switch (reaction)
            {
                case OpenPanelReaction open:
                    OpenPanelOnMonitor(open.PanelId, TargetPanelMode.DontChange, open.MonitorNb, open.VisualElementId, open.ZoomValue);
                    break;
                case MaximizePanelReaction maximize:
                    OpenPanelOnMonitor(maximize.PanelId, TargetPanelMode.DontChange, maximize.MonitorNb, maximize.VisualElementId, maximize.ZoomValue);
                    MainWindows.Instance.Maximize(maximize.MonitorNb);
                    break;
                case MinimizePanelReaction minimize:
                    MainWindows.Instance.Minimize(minimize.MonitorNb);
                    break;
                case ClosePanelReaction close:
                    foreach (int monitorNb in PanelWindows.Instance.MonitorsNumbersWithDisplayedPanel(close.PanelID))
                    {
                        PanelWindows.Instance[monitorNb].ClosePanelWindow(true);
                    }
                    break;
                case SpeakReaction speak:
                    ClientMethods.Speak?.Invoke(speak.Message);
                    break;
                case ShowMessageReaction message:
                    ClientMethods.ShowMessageWindow?.Invoke(message.Message);
                    break;
                case ShowEventsWindowReaction _:
                    ClientMethods.ShowEventWindow?.Invoke();
                    break;
                case ExecuteAppReaction execute:
                    Process.Start(execute.Path, execute.Params ?? "");
                    break;
                case PlayAudioFileReaction play:
                    PlayAudioFile(play);
                    break;
                case ChangeCameraOnDisplayReaction camera:
                    var cameraPanel = UserPanels.Instance[camera.PanelId];
                    if (cameraPanel != null)
                    {
                        cameraPanel.ChangeCamera(camera.Stream);
                    }
                    break;
                case ShowVideoOnCameraDisplayReaction video:
                    foreach (Panel panel in UserPanels.Instance.GetUserPanels().Where(p => p.HasVisualElement(video.displayElementID)))
                    {
                        panel.ChangeCamera(video.Stream, video.displayElementID);
                        panel.SetFullscreen(video.displayElementID, video.FullscreenMode);
                    }
                    break;
                case SetDefaultSettingsReaction defaults:
                    foreach (var element in ShownPanels.Instance[defaults.PanelId].SelectMany(x => x.GetElementsOfType<IDefaultSettings>()))
                    {
                        element.SetDefaultSettings(defaults.VisualId);
                    }
                    break;
                default:
                    LogsTools.AddLogToFile("Visualization: no client action for " + reaction.GetType().Name);
                    break;
            }
        }

        /// <summary>
        /// Plays the file kept in the Audio folder under its server name (IdPath), fetching it
        /// from the server first when it is not here yet.
        /// </summary>
        private void PlayAudioFile(PlayAudioFileReaction reaction)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + reaction.IdPath;
            if (!File.Exists(path) && !PlayAudioFileReaction.TryToGetAudioFileFromServer(reaction.IdPath))
            {
                return;
            }
            audioPlayer = new MediaPlayer();
            audioPlayer.Open(new Uri(path));
            audioPlayer.Play();
        }

        #endregion
    }
}
