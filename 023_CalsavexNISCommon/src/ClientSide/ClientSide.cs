/*
 * Holds the client's persisted settings and live session state in one shared instance. The static
 * constructor builds it from saved settings, fills in defaults, saves it back and pushes the FPS
 * limit to the video layer. OnConnect then resets the caches and pulls priorities, log caches,
 * language and panels from the server. The message handler feeds app object lists into
 * UpdateAppObjects, which replays their states into Visualization and raises AppObjectUpdated. The
 * idle watcher, ConnectionLost and the logout overrides close the session: panels are saved and
 * visualization buffers are stopped before the base logout runs.
 */
using Client.Core;
using Client.Core.Essential;
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.Integrations;
using Calsavex.NIS.Common.Essential.Logs;
using Calsavex.NIS.Common.Essential.Logs.Categories;
using Calsavex.NIS.Common.Ids;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Speech.Synthesis;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Serialization;
using Translation;
using Utilities;
using Utilities.Communication;
using DorsaTor;
using DorsaTor.Essential;
using Calsavex.Video.DirectShow.Controls;

namespace Calsavex.NIS.Common.ClientSide
{
    public class ClientSide : ClientSideBase
    {
        #region private members

        /// <summary>
        /// Upper bound for VisualElementSize; InitProperties resets any loaded value above it (or
        /// zero or below) to 64.
        /// </summary>
        public static int MaxVisualElementSize = 256;
        /// <summary>
        /// Assigned once by the static constructor, so every use of Instance sees the same object.
        /// </summary>
        private static readonly ClientSide instance;
        public IdleTimeWatcher IdleTime;
        private bool isScreenLocked = false;
        /// <summary>
        /// A user-chosen screenshot folder; the getter replaces it with ScreenshotsBasePath when it
        /// is empty or the folder does not exist.
        /// </summary>
        private string whereToSaveScreenshots;
        /// <summary>
        /// Replaced as a whole by UpdateAppObjects and stays null until the first app object list
        /// arrives.
        /// </summary>
        private List<AppObject> clientListAppObject;
        #endregion

        #region public static members
        public static ClientSide Instance { get { return instance; } }
        #endregion

        #region public members
        public VideoViewStorage QuasarenViewStorage { get { return VideoViewStorage.Instance; } }
        public bool ServerInReadOnlyMode { get; set; } = false;

        public bool IsScreenLocked
        {
            get { return isScreenLocked; }
            set
            {
                // SendLockIdle runs only when SetProperty returns true, and it sends nothing while
                // no user is logged in.
                if (this.SetProperty(ref isScreenLocked, value, "IsScreenLocked"))
                    SendLockIdle(isScreenLocked);
            }
        }

        public int MaxVideoFPS { get; set; }
        public bool AutoLogin { get; set; }
        public string UserName { get; set; }
        public bool DescriptionEnabledByDefault { get; set; }
        public string Password { get; set; }
        public int _maxLogLimit { get; set; }
        public double VisualElementSize { get; set; }

        /// <summary>
        /// XmlIgnore keeps this computed path out of XML serialization, so it is rebuilt from the
        /// base directory on every read.
        /// </summary>
        [XmlIgnore]
        public string ScreenshotsBasePath { get { return AppDomain.CurrentDomain.BaseDirectory + "ScreenShots"; } }

        public string AsposeCADLicensePath => AppDomain.CurrentDomain.BaseDirectory + "Aspose.CAD.NET.lic";
        public string WhereToSaveScreenshots
        {
            get
            {
                // The fallback is written into the field. For example, if "D:\Shots" does not
                // exist, the getter returns BaseDirectory + "ScreenShots", and the custom path is
                // gone even if that folder is created later. The fallback folder itself is not
                // created here.
                if (String.IsNullOrEmpty(whereToSaveScreenshots))
                {
                    whereToSaveScreenshots = ScreenshotsBasePath;
                }

                if (!Directory.Exists(whereToSaveScreenshots))
                {
                    whereToSaveScreenshots = ScreenshotsBasePath;
                }

                return whereToSaveScreenshots;
            }
            set
            {
                whereToSaveScreenshots = value;
            }
        }
        public LanguageName applicationLang { get; set; }
        public VoiceSetting MessageVoice { get; set; }
        public VoiceSetting AlertVoice { get; set; }
        public int RateVoice { get; set; }

        public int RedButtonBlinkingColor { get; set; }
        public int GreenButtonBlinkingColor { get; set; }
        public int BlueButtonBlinkingColor { get; set; }
        public bool isButtonBlinkingEnabled { get; set; }
        public byte RenderFactor { get; set; }
        public byte MaxZoom { get; set; }
        public bool DisableMonitorsPreview { get; set; }
        /// <summary>
        /// Filled from the server in OnConnect and excluded from the saved settings.
        /// </summary>
        [XmlIgnore]
        public List<ElementPriority> ElementPriorities { get; set; }
        [XmlIgnore]
        internal FixedSizedQueue<LogAdapter> CurrentLogs { get; private set; }
        [XmlIgnore]
        public List<AppObject> CurrentAppObjects { get { return clientListAppObject; } }
        [XmlIgnore]
        public List<ConnectedUser> ConnectedUsers { get; set; }


        #endregion

        #region public events
        [XmlIgnore]
        public EventHandler<GenericEventArgs<Calsavex.NIS.Common.Comunication.StateChangePacket>> AppObjectsStateChanged;
        [XmlIgnore]
        public EventHandler<Log> GotLog;
        #endregion
        [XmlIgnore]
        public EventHandler<AOUpdateEventArgs> AppObjectUpdated;


        #region public methods

        /// <summary>
        /// FirstOrDefault returns null when no object has the id. If no list has arrived yet, the
        /// call throws, and the catch logs the id and also returns null.
        /// </summary>
        public AppObject GetCurrentAppObject(long id)
        {
            try
            {
                return CurrentAppObjects.FirstOrDefault(x => x.Id == id);
            }
            catch (Exception)
            {
                LogsTools.AddLogToFile(string.Format("Couldn't find app object with id {0}", id));
                return null;
            }
        }
        /// <summary>
        /// Wywołanie zapytania o kartę do serwera - wykorzystywane na WindowsCommonFunctions w generowaniu okna wyszukiwania parametrów
        /// </summary>
        /// <param name="id">id karty</param>
        public void GetCards(long id)
        {
            // The response is not returned here; only the request is sent and waited on.
            this.SendAndWait(new Message(MessageType.GetCardsFromCHC, id));
        }
        /// <summary>
        /// Zwraca typ i grupę karty o zadanym id
        /// </summary>
        /// <param name="cardTypes">typ karty</param>
        /// <param name="cardAccessGroups">grupa karty</param>
        /// <param name="id">zadane id</param>
        /// <returns></returns>
        public bool GetCardTypesAccessGroups(ref List<CardSettings> cardTypes, ref List<CardSettings> cardAccessGroups, long id)
        {
            // When the server gives no answer, the method returns false and leaves both ref lists
            // as the caller passed them.
            var ca = MsgSender.GetCardTypesAccessGroups(id);
            if (ca != null)
            {
                cardTypes = ca.CardTypes;
                cardAccessGroups = ca.CardAccessGroups;
                return true;
            }
            return false;

        }

        /// <summary>
        /// A non-null reply gives true even if the returned error code is set, so callers must
        /// check errorcode as well as the result.
        /// </summary>
        public bool GetCardTypesAccessGroupsWithHasError(ref List<CardSettings> cardTypes, ref List<CardSettings> cardAccessGroups,ref int errorcode, long id)
        {
            var ca = MsgSender.GetCardTypesAccessGroups(id);
            if (ca != null)
            {
                cardTypes = ca.CardTypes;
                cardAccessGroups = ca.CardAccessGroups;
                errorcode = ca.ErrorCode;
                return true;
            }
            return false;

        }

        #endregion

        #region private static methods
        /// <summary>
        /// Uses the saved settings if Loader finds them and a fresh instance otherwise.
        /// InitProperties normalizes and saves the values before MaxVideoFPS is copied to
        /// QuasarenVideo, so the video layer gets the defaulted 200 rather than a stored 0.
        /// </summary>
        private static ClientSide Load()
        {
            var ret = Loader.Load<ClientSide>();
            if (ret == null)
            {
                ret = new ClientSide();
            }
            ret.InitProperties();

            QuasarenVideo.MaxTotalFPS = ret.MaxVideoFPS;
            return ret;
        }
        #endregion

        #region ctor static & ctor
        /// <summary>
        /// Runs before the first access to any static member, so loading the settings happens on
        /// first use of the class.
        /// </summary>
        static ClientSide()
        {
            instance = Load();
        }
        private ClientSide()
        {
            // The constructor subscribes the idle timeout and connection-lost handlers once per
            // instance; OnConnect later re-subscribes the idle handler after OnDisconnect removed
            // it.
            name = "ClientSide";
            IdleTime = new IdleTimeWatcher();
            IdleTime.IdleTimeout += IdleTime_IdleTimeout;
            CurrentLogs = new FixedSizedQueue<LogAdapter>(1000);
            ConnectionLost += OnConnectionLost;
            ConnectedUsers = new List<ConnectedUser>();
        }

        internal void ClearConnectedUsers()
        {
            ConnectedUsers.Clear();
        }
        #endregion

        #region public methods

        public void SendLockIdle(bool islocked)
        {
            if (CurrentLoggedUser.IsLogged)
                Send(new Message(MessageType.LockIdleData, islocked));
        }

        /// <summary>
        /// A Logout effect ends the session through LogoutAfterIdle. A Lock effect only acts when
        /// the screen is not already locked.
        /// </summary>
        private void IdleTime_IdleTimeout(object sender, InactivityEffect idleTimeEffect)
        {
            if (idleTimeEffect == InactivityEffect.Logout)
            {
                LogoutAfterIdle();
            }
            if (idleTimeEffect == InactivityEffect.Lock)
            {
                if (!Instance.IsScreenLocked)
                {
                    Instance.IsScreenLocked = true;
                    SendLockIdle(true);
                }
            }

        }

        private void OnConnectionLost(object sender, EventArgs args)
        {
            // The UI-side reaction is queued on the dispatcher at Normal priority: display
            // elements are disconnected, the main window is marked as disconnected, and then the
            // connection restorer starts.
            Tools.DispatcherBeginInvoke(() =>
            {
                DisplayElement.DisconnectDevices();
                MainWindows.Instance.SetLostConnection();
                ClientMethods.StartConnectionRestorer.Invoke();
            }
                , DispatcherPriority.Normal);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Replaces zero or out-of-range loaded values with defaults, for example MaxVideoFPS 0
        /// becomes 200 and VisualElementSize 300 becomes 64. When all three blink color channels
        /// are 0, red is set to 230.
        /// </summary>
        private void InitProperties()
        {
            if (_maxLogLimit <= 0) _maxLogLimit = 2000;
            if (MaxVideoFPS <= 0) MaxVideoFPS = 200;
            if (RenderFactor == 0) RenderFactor = 5;
            if (MaxZoom == 0) MaxZoom = 10;
            if (VisualElementSize == 0 || VisualElementSize < 0 || VisualElementSize > MaxVisualElementSize) VisualElementSize = 64;
            if (RedButtonBlinkingColor == 0 && BlueButtonBlinkingColor == 0 && GreenButtonBlinkingColor == 0) RedButtonBlinkingColor = 230;

            //jeśli głos schowany w pliku, schowaj!
            if (AlertVoice != null && AlertVoice.VoiceType == Voice.File)
            {
                // The alert voice file is read from the Audio folder into memory. If the file is
                // missing, AlertVoice keeps whatever File it already had.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + AlertVoice.VoiceFileName))
                {
                    if (AlertVoice.File == null) AlertVoice.File = new TransferedFile();
                    AlertVoice.File.BufferFromFile(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + AlertVoice.VoiceFileName);
                    AlertVoice.File.FileName = AlertVoice.VoiceFileName;
                }
            }

            // Writes the normalized values back, so the next load starts from them.
            Save();
        }
        public void Save()
        {
            Loader.Save<ClientSide>(this);
        }

        /// <summary>
        /// Odbiór komunikatu o zalogowaniu z innego kompa
        /// </summary>
        internal override void LogoutDueToLicenseLimitExceeded()
        {
            // The base handling runs first and the translated message is shown afterwards.
            base.LogoutDueToLicenseLimitExceeded();
            ClientMethods.ShowMessageWindow(Translation.dictionary.Instance["LogoutDueToLicenseLimitExceeded"]);
        }

        internal override void LogoutDueToPasswordChanged()
        {
            base.LogoutDueToPasswordChanged();
            ClientMethods.ShowMessageWindow(Translation.dictionary.Instance["LogoutedDueToPasswordChange"]);
        }

        /// <summary>
        /// Same teardown order as Logout: the panel timer is closed, panels are synchronized and
        /// saved, and the visualization is logged out and its buffers stopped before the base
        /// logout runs. The timeout message is shown last.
        /// </summary>
        public override void LogoutAfterIdle()
        {
            StartupPanelsAndMonitors.Instance.CloseTimer();
            StartupPanelsAndMonitors.Instance.SynchronizeAndSave();
            Visualization.Instance.Logout(true);
            Visualization.Instance.StopBuffers();
            base.LogoutAfterIdle();
            ClientMethods.ShowMessageWindow($"{Translation.dictionary.Instance["LogoutedDueToIdleTimeout"]}");
        }

        public override void Logout()
        {
            StartupPanelsAndMonitors.Instance.CloseTimer();
            StartupPanelsAndMonitors.Instance.SynchronizeAndSave();
            Visualization.Instance.Logout(true);
            Visualization.Instance.StopBuffers();
            base.Logout();
        }

        /// <summary>
        /// Unlike Logout, this skips CloseTimer and Visualization.Logout and calls base.Logout
        /// directly, so the Logout override above does not run. The credentials are then handed to
        /// Visualization.
        /// </summary>
        public void LogoutAndLogInNewUser(string user, string pass)
        {
            StartupPanelsAndMonitors.Instance.SynchronizeAndSave();
            Visualization.Instance.StopBuffers();
            base.Logout();
            Visualization.Instance.LogoutAndLoginNewUser(user, pass);
        }

        /// <summary>
        /// Returns false with a default DateTime when the response is missing, reports failure, or
        /// the local write throws. On success the file's last write time is set to the server's UTC
        /// time, and that same value is returned. For example, localPath "C:\a\b.txt" makes sure
        /// "C:\a\" exists, then overwrites b.txt.
        /// </summary>
        public bool DownloadFile(string localPath, string remotePath, out DateTime writeTime)
        {
            var resp = MsgSender.DownloadFile(localPath, remotePath);
            if (resp == null || !resp.Succeeded)
            {
                writeTime = new DateTime();
                return false;
            }
            try
            {
                var dirPath = Path.GetDirectoryName(localPath) + "\\";
                if (!Directory.Exists(dirPath))
                    Directory.CreateDirectory(dirPath);
                using (var writer = File.Open(localPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    writer.Write(resp.Data, 0, resp.Data.Length);
                }
                File.SetLastWriteTimeUtc(localPath, resp.WriteTime);
            }
            catch (Exception)
            {
                writeTime = new DateTime();
                return false;
            }
            writeTime = resp.WriteTime;
            return true;
        }

        public List<ConnectedUser> GetUsersForDiagnosticWindow()
        {
            // Returns a copy, so callers can enumerate it while RefreshConnectedUsers swaps in a
            // new list.
            return ConnectedUsers.ToList();
        }
        public void RefreshConnectedUsers()
        {
            // Returns at once. The server query runs on a pool task, which replaces the
            // ConnectedUsers reference rather than changing the old list, and then passes the new
            // list to UserPanels.
            Task.Factory.StartNew(() =>
            {
                ConnectedUsers = MessagesSender.Instance.GetConnectedUsers();
                UserPanels.Instance.GetConnectedUsers(ConnectedUsers);
            });
        }
        /// <summary>
        /// A missing response counts as failure, the same as a response with Succeeded false.
        /// </summary>
        public bool UploadFile(string localPath, string remotePath, DateTime writeTime)
        {
            var resp = MsgSender.UploadFile(localPath, remotePath, writeTime);
            if (resp == null)
                return false;
            return resp.Succeeded;

        }

        internal void RaiseStateChange(Calsavex.NIS.Common.Comunication.StateChangePacket packet)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = AppObjectsStateChanged;
            if (handler != null)
                handler(this, new GenericEventArgs<Calsavex.NIS.Common.Comunication.StateChangePacket>(packet));

        }

        internal void RaiseGotLog(Log log)
        {
            var handler = GotLog;
            if (handler != null)
                handler(this, log);
        }


        /// <summary>
        /// Others is mapped to en, and Save runs only when the value changed or was Others. With en
        /// stored and Others received, the first branch stores en and saves. With Others already
        /// stored, the second branch converts and saves.
        /// </summary>
        internal void SetApplicationLang(LanguageName languageToSet)
        {
            if (applicationLang != languageToSet)
            {
                applicationLang = languageToSet;
                if (applicationLang == LanguageName.Others)
                    applicationLang = LanguageName.en;
                Save();
            }
            if (applicationLang == LanguageName.Others)
            {
                applicationLang = LanguageName.en;
                Save();
            }
        }

        /// <summary>
        /// Requires ElementPriorities to be non-null. A file voice with a server id is written to
        /// Audio\&lt;id&gt;&lt;ext&gt;, for example id 17 and "gong.wav" give Audio\17.wav. The old
        /// copy is deleted first because SaveAudioFileOnClient refuses to overwrite. A null voice,
        /// a missing id, or a missing or empty file falls back to AlertVoice. Non-file voices are
        /// left unchanged.
        /// </summary>
        internal void SaveAlarmVoiceFiles()
        {
            foreach (var item in ElementPriorities)
            {
                if (item.Voice != null)
                {
                    //jeśli zapisany w pliku 
                    if (item.Voice.VoiceType == Voice.File)
                    {
                        //ma id załączonego pliku na serwerze
                        if (item.Voice.VoiceFileId > 0)
                        {
                            var path = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + item.Voice.VoiceFileId.ToString() + Path.GetExtension(item.Voice.VoiceFileName);
                            //plik też był na kliencie
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                            if (item.Voice.File != null)
                            {
                                if (item.Voice.File.FileLength > 0)
                                {
                                    item.Voice.File.SaveAudioFileOnClient(path);
                                }
                                else
                                {
                                    item.Voice = AlertVoice;
                                }
                            }
                            else
                            {
                                item.Voice = AlertVoice;
                            }
                        }
                        else
                        {
                            item.Voice = AlertVoice;

                        } //nie ma nic, to idziemy do defaulta
                    }
                }
                else
                {
                    item.Voice = AlertVoice; //nie ma nic, to idziemy do defaulta
                }
            }
        }
        #endregion

        /// <summary>
        /// Wykonywana po tym jak sie zalogujemy
        /// </summary>
        protected override void OnConnect(UserWithHisGroup userWithHisGroup)
        {
            // Runs after login. The idle handler is re-attached and the screen unlocked, then id
            // generators and caches are cleared before fresh server data is fetched. The language
            // is loaded before the visualization buffers start and the panels are applied.
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Panels\\"))
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Panels\\");

            // Removing before adding leaves exactly one subscription whether or not OnDisconnect
            // removed it earlier.
            IdleTime.IdleTimeout -= IdleTime_IdleTimeout;
            IdleTime.IdleTimeout += IdleTime_IdleTimeout;
            Instance.IsScreenLocked = false;
            IdleTime.OperatorLoggedIn();
            IdManager.Instance.GlobalId.clear();
            IdManager.Instance.LogId.clear();
            VariableCache.Instance.Clear();
            TriggerCache.Instance.Clear();
            ElementPriorities = MsgSender.GetAppObjPriorities();
            if (ElementPriorities != null)
            {
                SaveAlarmVoiceFiles();
            }
            GetAppObjectLogsCache();
            GetSystemCategoryBaseEvents();
            LanguageName langName = MsgSender.GetSelectedLanguageName();
            SetApplicationLang(langName);
            // Uses the normalized value, so Others is not passed to LoadLang.
            Tools.LoadLang(applicationLang);


            Visualization.Instance.StartBuffers();

            // Panels, virtual zone compositions and the alarm bar are set up only when the server
            // returns panels for this user.
            var userPanels = MsgSender.GetPanelsForUser(userWithHisGroup.User.Id);
            if (userPanels != null)
            {
                UserPanels.Instance.SetUserPanels(userPanels);
                var virtualZoneStatus = MsgSender.GetVirtualZoneStatusPacket();
                var compositions = virtualZoneStatus.Compositions;
                Visualization.Instance.SetVirtualZoneCompositions(compositions);
                UserPanels.Instance.UpdateCompositionVirtalZone(virtualZoneStatus.Dict);
                Tools.DispatcherInvoke(() =>
                {
                    PanelWindows.Instance.UpdateAlarmBarSettings();
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Wykonywana gdy się wylogujemy - wyczyszczenie rzeczy itd
        /// </summary>
        protected override void OnDisconnect()
        {
            // Detaching the idle handler first stops idle lock or logout from firing while
            // disconnected. Clearing the alarm list and the users is queued at Send priority,
            // ahead of stopping the sleeper, which is queued at Normal priority.
            IdleTime.IdleTimeout -= IdleTime_IdleTimeout;
            base.OnDisconnect();
            Visualization.Instance.StopBuffers();
            Tools.DispatcherBeginInvoke(() =>
            {
                Visualization.Instance.ClearAlarmList();
                ClearConnectedUsers();
            }, DispatcherPriority.Send);
            Tools.DispatcherBeginInvoke(() => { ClientMethods.StopSleeper(); }, DispatcherPriority.Normal);
            ClientMethods.StopSpeechReaderAndAlarmGong();
        }

        private void GetAppObjectLogsCache()
        {
            // When the server returns nothing, the store keeps its previous data.
            var logs = MsgSender.GetAppObjectLogsCache();
            if (logs != null)
            {
                AppObjectLogsStore.Instance.ReplaceData(logs);
            }
        }

        private void GetSystemCategoryBaseEvents()
        {
            // As with the log cache, null leaves the previous dictionary contents in place.
            var logs = MsgSender.GetSystemCategorybaseEvents();
            if (logs != null)
            {
                SystemCategoryEventsDictionary.Instance.ReplaceData(logs);
            }
        }

        protected override IHandleMessage ObtainMessagesHandling()
        {
            // UpdateAppObjects is passed as the callback through which received app object lists
            // reach this class.
            return new HandlingMessagesClientSide(this, UpdateAppObjects);
        }

        /// <summary>
        /// Replaces the app object list. Only objects whose license has not expired have each state
        /// replayed to Visualization as a StateChangePacket, get their panel value refreshed when
        /// they implement ISetValueChanged, and have their id reported. For example, with two
        /// objects where one is expired, only the other's states are replayed and ListAOId holds
        /// one id.
        /// </summary>
        private void UpdateAppObjects(IEnumerable<AppObject> lAppObjects)
        {
            List<long> list = new List<long>();
            clientListAppObject = lAppObjects.ToList();
            foreach (var app in CurrentAppObjects.Where(x => !x.IsLicenseExpired))
            {
                foreach (var kv in app.States)
                {
                    var packet = new Calsavex.NIS.Common.Comunication.StateChangePacket();
                    packet.AppObId = app.Id;
                    packet.NewState = kv.Key;
                    packet.Value = kv.Value;
                    Visualization.Instance.StateChange(packet);
                }
                if (app is ISetValueChanged)
                {
                    UserPanels.Instance.ChangeValue(app);
                }
                list.Add(app.Id);
            }
            AOUpdateEventArgs args = new AOUpdateEventArgs();
            args.ListAOId = list;
            OnIsAOUpdate(args);
        }

        private void OnIsAOUpdate(AOUpdateEventArgs e)
        {
            var handler = AppObjectUpdated;
            handler?.Invoke(this, e);
        }



    }

    /// <summary>
    /// Carries the ids of the non-expired app objects refreshed by the last UpdateAppObjects call.
    /// </summary>
    public class AOUpdateEventArgs : System.EventArgs
    {
        public List<long> ListAOId { get; set; }
        public AOUpdateEventArgs()
        {
            
        }

    }
}
