/*
 * Runs the server's lifetime and passes runtime changes on to clients. SingletonBase builds the
 * one instance through KernelFactory. Initialize stores the ITorlaren host, and Connections must
 * be set before Running starts its listener. Running starts the subsystems and then holds its
 * thread while Torlaren.ServerState stays Running; StopRunning and ReadOnlyMode change that shared
 * state. The Set and log methods update an object or the log store, broadcast the change through
 * Connections and notify ActionTriggers.
 */
namespace Calsavex.NIS.Common
{
    using Seldelor.Utilities.Logger;
    using Logs;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Utilities;
    using Utilities.Communication;
    using Utilities.Enums;
    using LogsType = Utilities.Enums.LogsType;
    using Utilities.Tools;
	using Utilities.Multilanguage;
    using System.Threading;
    using Calsavex.NIS.Common.Counters;
    using Calsavex.NIS.Common.Comunication;
    using Calsavex.NIS.Common.Essential.MeasureData;
    using Calsavex.NIS.Common.Ids;

    public class Kernel : SingletonBase<Kernel, Kernel.KernelFactory>
    {
        #region Constructors

        /// <summary>
        /// Private, so instances come only from KernelFactory.CreateInstance.
        /// </summary>
        private Kernel()
        {
        }


        #endregion Constructors


        #region Properties

        public static string AppName { get => appName; set => appName = value; }
        public static ushort UpdatingPort => updatingPort;

        public static string Version => "1.15.126";

        public ITorlaren Torlaren { get; set; }

        public IClients Connections { get; set; }

        #endregion Properties

        #region Methods

        #region Loading

        private void LoadSettings()
        {
            Server.Settings.Instance.Init();
        }

        /// <summary>
        /// Running, ReadOnlyMode and StopRunning all dereference Torlaren, so it must be set here
        /// or through the property before they run.
        /// </summary>
        public void Initialize(ITorlaren torlaren, IDeviceCountersFactory<DeviceCounters, CountersReceiver> deviceCountersFactory)
        {
            Torlaren = torlaren;
            Variables.Instance.Init(deviceCountersFactory);
        }

        /// <summary>
        /// Does not return until ServerState leaves Running, which is checked every 500 ms, so the
        /// calling thread stays busy for the whole server lifetime.
        /// </summary>
        public void Running()
        {
            Languages.LoadCurrentLanguage();
            LogCategories.Instance.InitSystemCategories();

            // An exception here is written to the error file and startup goes on with
            // LoadSettings, but the steps after the throwing call, such as starting the listener,
            // are skipped.
            try
            {
                int worderThreads;
                int completionPortThreads;
                ThreadPool.GetMaxThreads(out worderThreads, out completionPortThreads);

                LogsTools.AddLog($"Application start version: {Version} (thread pool size: {worderThreads})", LogSectionType.System, LogsType.Trivial);
                TorlarenLogger.Instance.System.Information($"Application start version: {Version} (thread pool size: {worderThreads})");

                TorlarenLicense.updateKeyPolicy();
                Panels.Instance.Init();
                ActionTriggers.Instance.Init();

                Schedules.Instance.Init();
                DorsaTor.Essential.Triggers.Instance.Init();

                Connections.StartListener();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Kernel()", ex);
            }

            // These steps are outside the try block, so an exception here, apart from the
            // ArgumentException handled in InitializeDeviceCounters, leaves Running before the
            // wait loop.
            LoadSettings();
            TorlarenLicense.CheckAndSetHardwareId();
            TorlarenLicense.updateKeyPolicy();
            TorlarenLicense.StartRockeyTimer();
            AppObjects.Instance.ConnectAll();
            SNMPListener.Instance.FillTrapDevices();
            SNMPListener.Instance.ConnectAll();
            InitializeDeviceCounters();

            // Any other state ends the loop: StopRunning sets Stopping, and switching on read-only
            // mode through ReadOnlyMode also makes Running return.
            this.Torlaren.ServerState = TorlarenServerState.Running;
            while (this.Torlaren.ServerState == TorlarenServerState.Running)
            {
                Thread.Sleep(500);
            }
        }

        #endregion Loading

        public void updateKeyPolicy()
        {
            TorlarenLicense.CheckAndSetHardwareId();
            TorlarenLicense.updateKeyPolicy();
        }

        /// <summary>
        /// True maps to the ReadOnlyMode state, false to Running. The setter acts only on a change:
        /// from Running, setting true switches state and broadcasts once, and setting true again
        /// sends nothing. From Stopping, setting false does nothing because the getter already
        /// returns false.
        /// </summary>
        public bool ReadOnlyMode
        {
            get { return Torlaren.ServerState == TorlarenServerState.ReadOnlyMode; }
            set
            {
                if (ReadOnlyMode != value)
                {
                    this.Torlaren.ServerState = value ? TorlarenServerState.ReadOnlyMode : TorlarenServerState.Running;

                    // Built after the state change, so the packet carries the new mode.
                    ReadOnlyModeMessageTimeoutPacket tmp = new ReadOnlyModeMessageTimeoutPacket(ReadOnlyMode,10);
                    Connections.SendToAll(MessageType.ServerPlaceInReadOnlyModeTimeout, tmp);
                }
            }
        }

        public void SetReadOnlyMode(bool val)
        {
            Console.WriteLine("SetReadOnlyMode Server received " + val);
            ReadOnlyMode = val;
        }

        #region Stopping

        /// <summary>
        /// Stopping is set first so the wait loop in Running ends. Then the log engine and SNMP
        /// listening stop, Variables are saved, the triggers stop, and Stopped is reported.
        /// </summary>
        public void StopRunning()
        {
            this.Torlaren.ServerState = TorlarenServerState.Stopping;
            LogEngine.Instance.Stop();
            SNMPListener.Instance.StopListening();
            Variables.Instance.Save();
            DorsaTor.Essential.Triggers.Instance.Stop();
            LogsTools.AddLog("Application: StopRunning finished", LogSectionType.System, LogsType.DebugInfo);
            this.Torlaren.ServerState = TorlarenServerState.Stopped;
        }

        #endregion Stopping

        #region Id increment

        /// <summary>
        /// Object ids and log ids come from separate IdManager counters, GlobalId and LogId.
        /// </summary>
        public static long GetNewId()
        {
            return IdManager.Instance.GlobalId.GetNewId();
        }

        public static long GetNewLogId()
        {
            return IdManager.Instance.LogId.GetNewId();
        }

        #endregion Id increment

        #region Set

        public bool SetState(AppObject ob, State newState, bool val = true)
        {
            return SetState(ob, newState, Tools.BoolToInt(val));
        }
        /// <summary>
        /// Broadcasts and fires triggers only when the object exists and its own SetState returns
        /// true; otherwise it returns false and sends nothing.
        /// </summary>
        internal bool SetState(AppObject ob, State newState, int value)
        {
            if (ob != null && ob.SetState(newState, value))
            {
                var stateMsg = new StateChangePacket(ob.Id, newState, value);
                Connections.SendToAll(MessageType.StateChange, stateMsg);
                ActionTriggers.Instance.OnNewState(ob, newState, value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With a null measure, only the list is created if needed, and the method returns false.
        /// The broadcast also needs a connected object and an unexpired license, but the return
        /// value reflects only measured.
        /// </summary>
        internal bool SetMeasure(IMeasurment measurmentObject, MeasureResult measure = null)
        {
            var measured = false;
            if(measurmentObject != null)
            {
                if (measurmentObject.ActualMeasureData == null)
                {
                    measurmentObject.ActualMeasureData = new List<MeasureResult>();
                }
                if (measure != null)
                {
                    // The deep copy is taken before the update, so the comparison below sees the
                    // previous values even if items are changed in place.
                    List<MeasureResult> oldData = Cloner.CloneObject<List<MeasureResult>>(measurmentObject.ActualMeasureData);
                    if (measurmentObject.AddOrUpdateMeasure(measure))
                    {
                        foreach (var aktual in measurmentObject.ActualMeasureData)
                        {
                            // The match uses the incoming measure, not aktual, so every pass
                            // compares against the same old entry. If there is none, the first
                            // pass sets measured; otherwise any item whose CompareTo returns 1
                            // sets it.
                            var old = oldData.Find(x => x.GetType() == measure.GetType() && x.IsSimilar(measure));
                            if(old == null || (old != null && aktual.CompareTo(old) == 1))
                            {
                                measured = true;
                                break;
                            }
                        }
                    }

                    if (measured && measurmentObject.IsConnected && !measurmentObject.IsLicenseExpired)
                    {
                        Connections.SendToAll(MessageType.MeasureChange, measurmentObject);
                    }
                }
            }
            return measured;
        }

        /// <summary>
        /// The value is always applied. The broadcast and the true result depend only on the
        /// license, not on whether the value changed.
        /// </summary>
        internal bool SetValue(AppObject ob, double value)
        {
            bool changed = false;
            if (ob != null)
            {
                ob.SetValue(value);
                if(!ob.IsLicenseExpired)
                {
                    Connections.SendToAll(MessageType.ValueChange, ob);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// An id that AppObjects cannot resolve gives a null object, which the overload turns into
        /// false.
        /// </summary>
        internal bool SetState(long id, State newState, int value)
        {
            AppObject ob = AppObjects.Instance.GetAppObjectById(id);
            return SetState(ob, newState, value);
        }
        #endregion Set

        #region Logs

        /// <summary>
        /// Works like AddLog but sends through SendLogForTarget. logdbg goes into the error message
        /// and shows how far the log got: 0 storing, 1 sending, 2 triggers or cache. Exceptions are
        /// not rethrown, so a failed send also skips the triggers.
        /// </summary>
        public void AddLogForTarget(Log l, CommandTargetItem target, object source)
        {
            var logdbg = 0;
            try
            {
                if (CanAddLog(l))
                {
                    LogEngine.Instance.AddLog(l);
                    logdbg = 1;
                    Connections.SendLogForTarget(l, target, source);
                    logdbg = 2;
                    ActionTriggers.Instance.OnNewLog(l);
                    ActionTriggers.Instance.OnCategoryOccured(l);
                    if (l is DeviceLog)
                        AppObjectLogsStore.Instance.AddLogToCache(l as DeviceLog);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AddLog " + logdbg, ex);
            }
        }

        /// <summary>
        /// Refused logs are dropped without notice. Accepted logs are stored, sent to all clients
        /// and passed to the triggers, and device logs are also cached.
        /// </summary>
        public void AddLog(Log l)
        {
            var logdbg = 0;
            try
            {
                if (CanAddLog(l))
                {
                    LogEngine.Instance.AddLog(l);
                    logdbg = 1;
                    Connections.SendLog(l);
                    logdbg = 2;
                    ActionTriggers.Instance.OnNewLog(l);
                    ActionTriggers.Instance.OnCategoryOccured(l);
                    if (l is DeviceLog)
                        AppObjectLogsStore.Instance.AddLogToCache(l as DeviceLog);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AddLog " + logdbg, ex);
            }
        }
        /// <summary>
        /// Refuses only a null log or a device log whose device exists and has an expired license;
        /// a device log with an unknown DevId is accepted.
        /// </summary>
        private static bool CanAddLog(Log l)
        {
            if (l == null)
            {
                return false;
            }
            var canAdd = true;
            if (l is DeviceLog)
            {
                var dvlog = l as DeviceLog;
                if (dvlog != null)
                {
                    var dev = AppObjects.Instance.GetAppObjectById(dvlog.DevId);
                    if (dev != null && dev.IsLicenseExpired)
                    {
                        canAdd = false;
                    }
                }
            }
            return canAdd;
        }
        #endregion Logs

        #region Schedule
        /// <summary>
        /// Schedule changes go to ActionTriggers with true for active and false for inactive.
        /// </summary>
        internal void GotScheduleActive(long activeId)
        {
            ActionTriggers.Instance.OnScheduleChanged(activeId, true);
        }

        internal void GotScheduleInactive(long scheduleId)
        {
            ActionTriggers.Instance.OnScheduleChanged(scheduleId, false);
        }
        #endregion Schedule

        /// <summary>
        /// Waits synchronously on the async initialization. Only ArgumentException is caught and
        /// logged as a warning; any other exception leaves Running.
        /// </summary>
        private void InitializeDeviceCounters()
        {
            try
            {
                Torlaren.DeviceCounters.InitializeAsync().GetAwaiter().GetResult();
            }
            catch (ArgumentException ex)
            {
                LogsTools.AddLog($"Fail initialize QUASAREN device counters {ex}", LogSectionType.QuasarenServer_Devices, LogsType.Warning);
            }
        }
        #endregion Methods

        protected override void OnInstanceCreated(bool isDefault) { }

        private static string appName = "TORLAREN";
        private static readonly ushort updatingPort = 33333;
        
        private static object robGetNewId = new object();

        public class KernelFactory : IInstanceFactory<Kernel>
        {
            public KernelFactory()
            { }

            public static Kernel Instance => Kernel.Instance;
            /// <summary>
            /// syncRoot and forceDefault are not used; each call returns a new Kernel.
            /// </summary>
            public Kernel CreateInstance(object syncRoot, bool forceDefault)
            {
                return new Kernel();
            }
        }

        ~Kernel()
        {
            LogsTools.AddLogToFile("Application close");
        }

        public IConfigurationUpdater updater { get; set; }
    }    
}
