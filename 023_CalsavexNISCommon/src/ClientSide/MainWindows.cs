/*
 * Keeps process-wide registries of the open client windows and of each user's startup layout.
 * MainWindows holds one IMainWindow per screen number, PanelWindows holds the panel windows keyed
 * by monitor number, and ShownPanels tracks displayed panels. Each registry is a singleton whose
 * static list is filled by a private constructor that its static constructor runs once. A request
 * for a monitor's panel window goes from PanelWindows to MainWindows, which clamps the monitor
 * number to the screen count and creates the main window on first use. StartupPanelsAndMonitors
 * loads saved layouts once, and a timer periodically rebuilds the logged-in user's entry from the
 * open panel windows and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;
using Dapper;

namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// Registry of main windows looked up by ScreenNumber. GetMainWindowFor creates a window for a
    /// screen on the first request, and Remove drops it again.
    /// </summary>
    public sealed class MainWindows
	{
		private readonly static MainWindows instance;
        /// <summary>
        /// Static list assigned by the private constructor, which the static constructor runs
        /// exactly once; every instance member reads this same list.
        /// </summary>
        private static List<IMainWindow> collection;

		static MainWindows()
		{
			instance = new MainWindows();
		}

		private MainWindows()
		{
            collection = new List<IMainWindow>();
		}

		public static MainWindows Instance
		{
			get
			{
				return instance;
			}
		}


		/// <summary>
		/// Returns the first window whose ScreenNumber matches, or null when none has been created
		/// for that screen yet.
		/// </summary>
		internal IMainWindow this[int screenNb]
		{
			get
			{
                return collection.FirstOrDefault( mw => mw.ScreenNumber == screenNb);
			}
		}

        public void Remove(int screenNb)
        {
            collection.RemoveAll(mw => mw.ScreenNumber == screenNb);
        }

        /// <summary>
        /// The monitor number is turned into a screen number first, so monitor numbers above the
        /// screen count share the last screen's window. With 2 screens, monitors 2, 3 and 4 all
        /// resolve to screen 2 and get one window, created on the first of those calls.
        /// </summary>
        internal IMainWindow GetMainWindowFor(int monitorNb)
        {
            int screenNb = GetScreenNumberFor(monitorNb);
            IMainWindow mw = this[screenNb];
            if (mw == null)
            {
                // AddNewMainWindow also registers the new window, so later calls for the same
                // screen find it instead of creating another.
                mw = AddNewMainWindow(screenNb, monitorNb);
            }
            return mw;
        }

        internal void SetLostConnection()
        {
            foreach (IMainWindow window in collection)
            {
                window.SetLostConnection();
            }
        }

        /// <summary>
        /// When no window exists for the resolved screen, the indexer returns null; the exception
        /// that follows is caught and logged, so the call then has no visible effect.
        /// </summary>
        internal void Minimize(int monitorNb)
        {
            try
            {
                int screenNb = GetScreenNumberFor(monitorNb);
                this[screenNb].Minimize();
            }
            catch(Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Minimize: ", e);
            }
        }

        internal void Maximize(int monitorNb)
        {
            try
            {
                // Same lookup as Minimize: both calls go to the window for the clamped screen
                // number, and a missing window ends in a logged exception rather than a thrown
                // one.
                int screenNb = GetScreenNumberFor(monitorNb);
                this[screenNb].Maximize();
                this[screenNb].SetActivate();
            }
            catch(Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Maximize: ", e);
            }
        }

        /// <summary>
        /// Clamps only from above. A monitor number up to Screens.Count is kept and a larger one
        /// becomes Screens.Count (5 with 3 screens gives 3); zero or negative numbers pass through
        /// unchanged.
        /// </summary>
        private int GetScreenNumberFor(int monitorNb)
        {
            return monitorNb <= Screens.Count
                ? monitorNb
                : Screens.Count;
        }

        private IMainWindow AddNewMainWindow(int screenNb, int monitorNb)
        {
            // The new window gets both numbers, so it knows the screen it sits on and the monitor
            // number that was asked for; the two differ when clamping applied.
            IMainWindow mw = ClientMethods.GetNewMainWindow(screenNb, monitorNb);
            collection.Add(mw);
            return mw;
        }

        /// <summary>
        /// Smallest screen number among the created main windows. Min throws
        /// InvalidOperationException when no window has been created yet.
        /// </summary>
        public int FirstScreenNb()
        {
            return collection.Select(mw => mw.ScreenNumber).Min();
        }
    }

    /// <summary>
    /// Registry of open panel windows, looked up by MonitorNb. Add, Remove and CloseWindowsExcept
    /// raise CollectionCountHasChanged after changing the list, and the remaining methods forward
    /// alarm and status updates to every window.
    /// </summary>
    public sealed class PanelWindows
    {
        private readonly static PanelWindows instance;
        private static List<IPanelWindow> collection;
        
        static PanelWindows()
        {
            instance = new PanelWindows();
        }

        private PanelWindows()
        {
            collection = new List<IPanelWindow>();
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(VisualElement));
        }

        public static PanelWindows Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Lists the monitor of each window currently showing the given panel id; the list is empty
        /// when no window shows it.
        /// </summary>
        public List<int> MonitorsNumbersWithDisplayedPanel(long panelId)
        {
            return collection.Where(pw => pw.ShownPanelId == panelId)
                .Select(pw => pw.MonitorNb)
                .ToList();
        }

        /// <summary>
        /// CloseAllPanels runs first and closes the panel windows; ClientMethods.CloseOtherWindows
        /// then handles the rest.
        /// </summary>
        public void CloseAllWindows()
        {
            CloseAllPanels();
            ClientMethods.CloseOtherWindows();
        }

        public void UpdateAlarmBarSettings()
        {
            foreach (IPanelWindow panelWindow in collection)
            {
                panelWindow.UpdateAlarmBarSettings();
            }
        }

        /// <summary>
        /// Each window is closed with false before the list is cleared. Unlike Remove, this does
        /// not raise CollectionCountHasChanged.
        /// </summary>
        public void CloseAllPanels()
        {
            foreach (IPanelWindow panelWindow in collection)
            {
                panelWindow.ClosePanelWindow(false);
            }
            collection.Clear();
        }

        public void Remove(int monitorNb)
        {
            collection.RemoveAll( pw => pw.MonitorNb == monitorNb);
            FireEventCollectionCountHasChanged();
        }

        public IPanelWindow WindowInEditMode
        {
            get
            {
                return collection.FirstOrDefault(w => w.InEditMode);
            }
        }

        /// <summary>
        /// Returns 0 when no panel window is registered for the monitor, so callers get 0 rather
        /// than null.
        /// </summary>
        public long GetPanelId(int monitorNumber)
        {
            long id = 0;
            IPanelWindow pw = this[monitorNumber];
            if (pw != null)
            {
                id = pw.ShownPanelId;
            }
            return id;
        }

        public void Add(IPanelWindow panelWindow)
        {
            collection.Add(panelWindow);
            FireEventCollectionCountHasChanged();
        }

        public ICollection<int> MonitorNumbers
        {
            get
            {
                return collection.Select(x => x.MonitorNb).ToList();
            }
        }

        internal List<StartupMonitorParameters> CurrentStartupMonitorParameters
        {
            get
            {
                return collection.Select(x => x.ActualMonitorParameters).ToList();
            }
        }

        /// <summary>
        /// Returns the registered window for the monitor if there is one. Otherwise it obtains or
        /// creates the main window for the clamped screen. If that main window reports it already
        /// holds a panel window, the registry is read again, which still yields null if that window
        /// was not registered through Add.
        /// </summary>
        internal IPanelWindow CreateAndShowPanelWindowINeeded(int monitorNb)
        {
            IPanelWindow panel = this[monitorNb];
            if (panel == null)
            {
                IMainWindow mw = MainWindows.Instance.GetMainWindowFor(monitorNb);
                if (mw.HasPanelWindow(monitorNb))
                {
                    panel = this[monitorNb];
                }
                else
                {
                    // The window returned by AddPanelWindow is passed back, but this method does
                    // not add it to the registry.
                    panel = mw.AddPanelWindow(monitorNb);
                }
            }
            return panel;
        }

        /// <summary>
        /// Same lookup and fallback as CreateAndShowPanelWindowINeeded, except that a missing
        /// window is created as a configuration panel window.
        /// </summary>
        internal IPanelWindow CreateAndShowConfigWindowINeeded(int monitorNb)
        {
            IPanelWindow panel = this[monitorNb];
            if (panel == null)
            {
                IMainWindow mw = MainWindows.Instance.GetMainWindowFor(monitorNb);
                if (mw.HasPanelWindow(monitorNb))
                {
                    panel = this[monitorNb];
                }
                else
                {
                    panel = mw.AddConfigurationPanelWindow(monitorNb);
                }
            }
            return panel;
        }

        /// <summary>
        /// False both when the monitor's window is not in edit mode and when no window is
        /// registered for that monitor.
        /// </summary>
        internal bool WindowIsInEditMode(int monitorNumber)
        {
            bool isInEditMode = false;
            IPanelWindow panel = this[monitorNumber];
            if (panel != null)
            {
                isInEditMode = panel.InEditMode;
            }
            return isInEditMode;
        }

        public void SortAlarmsInAlarmBar()
        {
            foreach (IPanelWindow panelWindow in collection)
            {
                panelWindow.SortAlarmBar();
            }
        }

        internal void SetAlarm(ILogAdapter alarm)
        {
            foreach (IPanelWindow panelWindow in collection)
            {
                panelWindow.SetAlarm(alarm);
            }
        }

        internal void RemoveAlarm(ILogAdapter alarm)
        {
            foreach (IPanelWindow panelWindow in collection)
            {
                panelWindow.RemoveAlarmFromBar(alarm);
            }
        }

        internal IPanelWindow this[int monitorNumber]
        {
            get
            {
                return collection.FirstOrDefault(w => w.MonitorNb == monitorNumber);
            }
        }

        internal int Count
        {
            get
            {
                return collection.Count;
            }
        }

        /// <summary>
        /// Keeps the windows whose monitor is in monitorNumbersToOpen and closes the others with
        /// false. It then removes those from the list and raises CollectionCountHasChanged, even
        /// when nothing was closed. For example, keeping {1, 2} with windows on monitors 1, 2 and 3
        /// closes and removes only the window on monitor 3.
        /// </summary>
        internal void CloseWindowsExcept(IEnumerable<int> monitorNumbersToOpen)
        {
            var pwToKeep = collection.Where(x => monitorNumbersToOpen.Contains(x.MonitorNb));
            var panelsWindowsToClose = collection.Except(pwToKeep);
            foreach(IPanelWindow pw in panelsWindowsToClose)
            {
                pw.ClosePanelWindow(false);
            }
            collection.RemoveAll(x => panelsWindowsToClose.Contains(x));
            FireEventCollectionCountHasChanged();
        }

        internal void RefreshAllStatusBar()
        {
            foreach (IPanelWindow panelWindow in collection)
            {
                panelWindow.RefreshStatusBar();
            }
        }

        internal event EventHandler CollectionCountHasChanged;

        /// <summary>
        /// The delegate is copied to a local before the null check, so the invocation uses the same
        /// handler list that was tested.
        /// </summary>
        private void FireEventCollectionCountHasChanged()
        {
            EventHandler handler = CollectionCountHasChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void MuteAlarmsOnPanels(ILogAdapter e)
        {
            foreach (IPanelWindow panelWindow in collection)
            {
                panelWindow.MuteAlarms(e);
            }
        }
    }

    /// <summary>
    /// Registry of displayed panels. One panel id can have several ShownPanel entries, and the id
    /// indexer returns a new list holding all of them.
    /// </summary>
    public sealed class ShownPanels
    {
        private readonly static ShownPanels instance;
        private static List<ShownPanel> collection;

        static ShownPanels()
        {
            instance = new ShownPanels();
        }

        private ShownPanels()
        {
            collection = new List<ShownPanel>();
        }

        public static ShownPanels Instance
        {
            get
            {
                return instance;
            }
        }

        internal void Add(ShownPanel showPanel)
        {
            collection.Add(showPanel);
        }

        internal int Count()
        {
            return collection.Count();
        }

        internal void Remove(ShownPanel showPanel)
        {
            collection.Remove(showPanel);
        }

        internal List<ShownPanel> this[long panelId]
        {
            get
            {
                return collection.Where(x => x.PanelId == panelId).ToList();
            }
        }

        internal List<ShownPanel> GetPanelsWithVisualElementOfType<T>()
        {
            return collection.Where(x => x.HasVisualElementOfType<T>()).ToList();
        }

        /// <summary>
        /// A panel is added once for each device element whose app object has an active alarm or
        /// alarmProgram state, so a panel with two such elements appears twice. Null entries in the
        /// registry are skipped.
        /// </summary>
        public List<ShownPanel> GetPanelsWithAppObjectInAlarm()
        {
            List<ShownPanel> spList = new List<ShownPanel>();
            foreach (ShownPanel sp in collection)
            {
                if (sp != null)
                {
                    foreach (var e in sp.LVisualElements)
                    {
                        if (e is DeviceElement)
                        {
                            if ((e as DeviceElement)._AppObject.HasActive(State.alarm) || (e as DeviceElement)._AppObject.HasActive(State.alarmProgram))
                            {
                                spList.Add(sp);
                            }
                        }
                    }
                }
            }
            return spList;
        }

        /// <summary>
        /// Returns the registry's own list, so any change a caller makes to it changes the
        /// registry.
        /// </summary>
        internal List<ShownPanel> GetAll()
        {
            return collection;
        }

        internal List<T> GetElementsOnAllPanelsOfType<T>()
        {
            return collection.SelectMany(x => x.GetElementsOfType<T>()).ToList();
        }

        public void Reload()
        {
            foreach (ShownPanel sp in collection)
            {
                sp.ReloadCanvasAndElements();
            }
        }
    }

    /// <summary>
    /// One monitor's startup entry: the monitor number and the panel id to show on it. PanelId
    /// stays 0 when the entry is built with a monitor number alone.
    /// </summary>
    [Serializable]
    public class StartupMonitorParameters
    {
        public int MonitorNumber
        {
            get;
            set;
        }

        public long PanelId
        {
            get;
            set;
        }

        public StartupMonitorParameters()
        {

        }

        public StartupMonitorParameters(int monitorNumber)
        {
            MonitorNumber = monitorNumber;
        }

        public StartupMonitorParameters(int monitorNumber, long panelID)
            : this(monitorNumber)
        {
            PanelId = panelID;
        }
    }

    /// <summary>
    /// Set class with single instance
    /// </summary>
    public sealed class StartupPanelsAndMonitors
    {
        private readonly static StartupPanelsAndMonitors instance;
        /// <summary>
        /// Periodic save timer. It is null after CloseTimer, and ObtainValueForCurrentUser checks
        /// for that to restart it.
        /// </summary>
        private System.Threading.Timer savingTimer;

        /// <summary>
        /// System.Threading.Timer invokes this on a thread pool thread; SynchronizeAndSave hands
        /// the actual work on to the dispatcher.
        /// </summary>
        private void TimerAction(object state)
        {
            SynchronizeAndSave();
        }

        private StartupPanelsAndMonitors()
        {
            Collection = new List<StartupPanelsAndMonitorsForUser>();
            StartTimer();
        }

        /// <summary>
        /// The first save comes after 60 seconds and later ones follow every 30 seconds.
        /// </summary>
        public void StartTimer()
        {
            TimeSpan startDelay = TimeSpan.FromSeconds(60);
            TimeSpan periodicity = TimeSpan.FromSeconds(30);
            this.savingTimer = new System.Threading.Timer(TimerAction, null, startDelay, periodicity);
        }

        /// <summary>
        /// The instance is whatever Load returns: the stored object when Loader.Load gives one,
        /// otherwise a new object whose constructor starts the timer.
        /// </summary>
        static StartupPanelsAndMonitors()
        {
            instance = Load();
        }

        public void CloseTimer()
        {
            if (savingTimer != null)
            {
                savingTimer.Dispose();
                savingTimer = null;
            }
        }

        public static StartupPanelsAndMonitors Instance
        {
            get
            {
                return instance;
            }
        }

        private static StartupPanelsAndMonitors Load()
        {
            StartupPanelsAndMonitors startupPM = Loader.Load<StartupPanelsAndMonitors>(null);
            if (startupPM == null)
            {
                startupPM = new StartupPanelsAndMonitors();
            }
            return startupPM;
        }

        public List<StartupPanelsAndMonitorsForUser> Collection
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds the logged-in user's entry and saves only when SetValueForCurrenUser reports a
        /// logged-in user. The work is passed to Tools.DispatcherBeginInvoke at Normal priority
        /// instead of running on the calling thread.
        /// </summary>
        public void SynchronizeAndSave()
        {
            Tools.DispatcherBeginInvoke(() =>
            {
                if (SetValueForCurrenUser())
                {
                    Loader.Save<StartupPanelsAndMonitors>(this, null, null);
                }
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Restarts the save timer if it is not running, then returns the logged-in user's entry.
        /// When the user has no entry yet, one is created from the older per-user parameters and
        /// saved at once.
        /// </summary>
        internal StartupPanelsAndMonitorsForUser ObtainValueForCurrentUser()
        {
            if (savingTimer == null)
            {
                StartTimer();
            }
            long userId = LoggedUser.Instance.Id;
            StartupPanelsAndMonitorsForUser spw;
            spw = Collection.FirstOrDefault(x => x.UserId == userId);
            if (spw == null)
            {
                spw = new StartupPanelsAndMonitorsForUser(userId);
                Collection.Add(spw);
                Loader.Save<StartupPanelsAndMonitors>(this, null, null);
            }
            return spw;
        }

        /// <summary>
        /// Drops every existing entry for the logged-in user and adds one built from the open panel
        /// windows' ActualMonitorParameters, so the saved layout matches what is on screen now.
        /// Returns false and changes nothing when no user is logged in.
        /// </summary>
        private bool SetValueForCurrenUser()
        {
            bool done = false;
            LoggedUser logger = LoggedUser.Instance;
            if (logger.IsLogged)
            {
                long userId = logger.Id;
                Collection.RemoveAll(spw => spw.UserId == userId);
                StartupPanelsAndMonitorsForUser newSpw = new StartupPanelsAndMonitorsForUser(userId, PanelWindows.Instance.CurrentStartupMonitorParameters);
                Collection.Add(newSpw);
                done = true;
            }
            return done;
        }
    }

    /// <summary>
    /// Startup layout of one user: the user id and the list of monitor entries to restore.
    /// </summary>
    public class StartupPanelsAndMonitorsForUser
    {
        public long UserId
        {
            get;
            set;
        }

        public List<StartupMonitorParameters> Collection
        {
            get;
            set;
        }

        public StartupPanelsAndMonitorsForUser()
        {

        }

        /// <summary>
        /// Used for a user seen for the first time; the list is seeded from MessagesSender's
        /// startup parameters for the current user.
        /// </summary>
        public StartupPanelsAndMonitorsForUser(long userId)
        {
            UserId = userId;
            LoadCollectionFromOldConfiguration();
        }

        public StartupPanelsAndMonitorsForUser(long userId, List<StartupMonitorParameters> panelWindowsMonitorsParameters)
        {
            UserId = userId;
            Collection = panelWindowsMonitorsParameters;
        }

        /// <summary>
        /// When the sender returns an empty list, one entry for monitor 1 with PanelId 0 is added,
        /// so the collection always holds at least one monitor entry.
        /// </summary>
        private void LoadCollectionFromOldConfiguration()
        {
            Collection = new List<StartupMonitorParameters>();
            List<StartupMonitorParameters> parameters = MessagesSender.Instance.GetStartupMonitorParametersForCurrentUser();
            if (parameters.Count == 0)
            {
                parameters.Add(new StartupMonitorParameters(1));
            }
            Collection.AddRange(parameters);
        }
    }
}
