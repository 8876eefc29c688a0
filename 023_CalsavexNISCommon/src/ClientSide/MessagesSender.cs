/*
 * Gives the client a typed request-and-reply API to the server. Each public method, directly or
 * through another method, wraps an optional argument in a Message tagged with a MessageType. It
 * hands that Message to the send-and-wait delegate supplied when the instance was created and
 * turns the reply into a typed result. The private helpers at the end do the conversion: GetItem
 * casts one value, GetItems and GetItemsSafe return lists, and SetItems reads a bool
 * acknowledgment, all accepting a reply only when GetCondition finds it non-null and of the
 * request's MessageType. Device operations go through SetCommand, which nests a CommandType and
 * its data in a MessageTransfer sent as deviceCommand; the only field is the delegate.
 */
using Logs.Enum;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Encryption;
using Calsavex.NIS.Common.Essential.Integrations.KaDe.LocalSearch;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.QUASARENControls;
using Calsavex.NIS.Common.Saik;
using Calsavex.NIS.Common.WeekSchedules;
using ZENRIREN.Core.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Translation;
using Utilities;
using Utilities.Communication;
using Utilities.StaticClasses;
using DorsaTor.Essential;
using Calsavex.Video.Core.Template;

namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// Instances cannot be created with new from outside, because the constructor is private; code
    /// in this assembly goes through ObtainNewInstance, and other callers reach a sender through
    /// Instance.
    /// </summary>
    public class MessagesSender
    {
        /// <summary>
        /// Read through LoggedUser.Instance on every access, so methods that send the user's Id or
        /// Name use whoever is logged in at the moment of the call, not at construction time.
        /// </summary>
        private static LoggedUser CurrentLoggedUser { get { return LoggedUser.Instance; } }
        /// <summary>
        /// Returns the MsgSender held by ClientSide.Instance instead of a field of this class, so
        /// every caller of Instance gets whatever sender that object holds at the time.
        /// </summary>
        public static MessagesSender Instance => ClientSide.Instance.MsgSender;
        /// <summary>
        /// Transport delegate: takes the outgoing Message and returns the reply, or null. Every
        /// helper at the end of the class calls it. It is assigned only by the constructor.
        /// </summary>
        private Func<Message, Message> sendAndWait;

        /// <summary>
        /// Internal, so only code in this assembly can bind a sender to a transport. The delegate
        /// is stored without a null check; a null one would make the first request throw
        /// NullReferenceException when it is invoked.
        /// </summary>
        internal static MessagesSender ObtainNewInstance(Func<Message,Message> sendAndWaitAction)
        {
            return new MessagesSender(sendAndWaitAction);
        }

        private MessagesSender(Func<Message, Message> sendAndWaitAction)
        {
            sendAndWait = sendAndWaitAction;
        }

        #region Startup parameters
        /// <summary>
        /// The current user's Id is the request value, so the server picks the parameters for that
        /// user.
        /// </summary>
        public List<StartupMonitorParameters> GetStartupMonitorParametersForCurrentUser()
        {
            return GetItemsSafe<StartupMonitorParameters>(MessageType.getStartupMonitorParameters, CurrentLoggedUser.Id);
        }
        #endregion

        #region SET/GET Panels

        /// <summary>
        /// Passes the logged-in user's Id on to GetPanelsForUser. The result can be null, because
        /// that method uses GetItems rather than GetItemsSafe.
        /// </summary>
        public List<Panel> GetPanelsForCurrentUser()
        {
           return GetPanelsForUser(CurrentLoggedUser.Id);
        }

        /// <summary>
        /// Null when the reply is missing, carries another MessageType, or its Value is not a
        /// List&lt;Panel&gt;.
        /// </summary>
        public List<Panel> GetPanelsForUser(long userId)
        {
            return GetItems<Panel>(MessageType.getPanelsForUser, userId);
        }


        #endregion

        #region SET/GET UserParameter

        /// <summary>
        /// Value-type result: on a missing or mismatched reply GetItem returns default(ushort),
        /// which is 0. A 0 here can therefore come from a failed request as well as from the
        /// server.
        /// </summary>
        public ushort GetServerComunicationPort()
        {
            return GetItem<ushort>(MessageType.getCommunicationPort);
        }

        /// <summary>
        /// Null when the reply does not pass GetCondition.
        /// </summary>
        public string GetHardwareId()
        {
            return GetItem<string>(MessageType.getHardwareId);
        }

        public List<ConnectedUser> GetConnectedUsers()
        {
            return GetItemsSafe<ConnectedUser>(MessageType.getConnectedUsers);
        }

        public List<System.IO.FileInfo> GetListBackupsPath()
        {
            return GetItemsSafe<System.IO.FileInfo>(MessageType.getListBackupsPaths);
        }

        /// <summary>
        /// Unlike GetListBackupsPath, which goes through GetItemsSafe, this uses GetItems and can
        /// return null.
        /// </summary>
        public List<System.IO.FileInfo> GetListReportsPath()
        {
            return GetItems<System.IO.FileInfo>(MessageType.getListReportsPaths);
        }

        /// <summary>
        /// When GetItem yields null, a freshly constructed Range&lt;long&gt; is returned instead,
        /// so callers never receive null from this method.
        /// </summary>
        internal Range<long> GetNewGlobalIds()
        {
            var ret = GetItem<Range<long>>(MessageType.getNewGlobalIdsRange);
            return ret != null ? ret : new Range<long>();
        }

        /// <summary>
        /// Same fallback as GetNewGlobalIds, but for the log Id range message.
        /// </summary>
        internal Range<long> GetNewLogIds()
        {
            var ret = GetItem<Range<long>>(MessageType.getNewLogIdsRange);
            return ret != null ? ret : new Range<long>();
        }

        #endregion

        #region SET/GET Schedules
        /// <summary>
        /// Can return null, since GetItems is used.
        /// </summary>
        public List<Schedule> GetSchedules()
        {
            return GetItems<Schedule>(MessageType.getSchedules);
        }

        /// <summary>
        /// The bool fallback is false, so true requires a matching reply whose Value is true. The
        /// same holds for every Save or Remove method here that returns GetItem&lt;bool&gt;.
        /// </summary>
        public bool SaveSchedules(List<Schedule> lSchedules)
        {
            return GetItem<bool>(MessageType.saveSchedules, lSchedules);
        }
        #endregion
        #region SET/GET Action triggers

        /// <summary>
        /// Null on a failed or mismatched reply.
        /// </summary>
        public List<ActionTrigger> GetActionTriggers()
        {
            return GetItems<ActionTrigger>(MessageType.getActionTriggers);
        }
        public bool SaveActionTriggers(List<ActionTrigger> triggers)
        {
            return GetItem<bool>(MessageType.saveActionTriggers, triggers);
        }
        #endregion
        #region SET/GET Slidable bars
        /// <summary>
        /// Result passed through EnsureList by GetItemsSafe.
        /// </summary>
        public List<SlidableBarTemplate> GetSlidableBarTemplates()
        {
            return GetItemsSafe<SlidableBarTemplate>(MessageType.getSlidableBarTemplates);
        }
        public bool SaveSlidableBarTemplates(List<SlidableBarTemplate> slidablebars)
        {
            return GetItem<bool>(MessageType.saveSlidableBarTemplates, slidablebars);
        }
        #endregion

        #region SET/GET Trigers

        /// <summary>
        /// The Id is the request value; the result is null when the reply fails the GetCondition
        /// check.
        /// </summary>
        public Trigger GetTriggerDetails(long id)
        {
            return GetItem<Trigger>(MessageType.getTriggerDetails, id);
        }
        /// <summary>
        /// Read through GetItemsSafe, while the two save methods below send the list as is.
        /// </summary>
        public List<Trigger> GetTriggers()
        {
            return GetItemsSafe<Trigger>(MessageType.getTriggers);
        }

        /// <summary>
        /// Uses the fully qualified DorsaTor.Essential.Trigger, the same type that GetTriggers
        /// returns through the using directive.
        /// </summary>
        public bool SaveTriggers(List<DorsaTor.Essential.Trigger> triggers)
        {
            return GetItem<bool>(MessageType.saveTriggers, triggers);
        }

        /// <summary>
        /// Same payload as SaveTriggers but sent under saveTriggersButton, so the server tells the
        /// two apart only by message type.
        /// </summary>
        public bool SaveTriggersButton(List<DorsaTor.Essential.Trigger> triggers)
        {
            return GetItem<bool>(MessageType.saveTriggersButton, triggers);
        }
        #endregion

        #region SET/GET Counters

        /// <summary>
        /// The tuple element names exist only at compile time. The reply is accepted only if its
        /// Value is a List of exactly this tuple type; otherwise GetItems gives null before
        /// EnsureList is applied.
        /// </summary>
        public IEnumerable<(DeviceCounters Device, CounterResult CounterResult)> GetAllCountersDevice()
        {
            return GetItemsSafe<(DeviceCounters Device, CounterResult CounterResult)>(MessageType.GetAllCountersDevice);
        }
        #endregion
        #region SET/GET Numeric Variables
        /// <summary>
        /// Gets variables and updates cache before returning it
        /// </summary>
        public List<NumericVariableBase> GetVariables()
        {
            // GetItems may return null here when the reply fails.
            var variables = GetItems<NumericVariableBase>(MessageType.getVariables);
            var v = VariableCache.Instance.Variables;
            // The cache and the panels are refreshed with every variable the server returned.
            if (variables != null)
            {
                foreach (var variable in variables)
                {
                    VariableCache.Instance.Update(variable);
                    UserPanels.Instance.ChangeVariable(variable);
                }
            }
            // The server's list object itself is returned. When the request failed this is null,
            // and neither the cache nor the panels were touched.
            return variables;
        }

        public bool SaveVariables(List<NumericVariableBase> variables)
        {
            return GetItem<bool>(MessageType.saveVariables, variables);
        }
        #endregion
        #region SET/GET Panel

        /// <summary>
        /// Sends one Panel under savePanel; SavePanels below sends a list under a separate message
        /// type.
        /// </summary>
        public bool SavePanel(Panel lPanel)
        {
            return GetItem<bool>(MessageType.savePanel, lPanel);
        }

        public bool SavePanels(List<Panel> lPanels)
        {
            return GetItem<bool>(MessageType.savePanels, lPanels);
        }

        /// <summary>
        /// The path string is the only payload; the list comes back through GetItemsSafe.
        /// </summary>
        public List<ServerFolder> GetServerDirectories(string path)
        {
            return GetItemsSafe<ServerFolder>(MessageType.getServerDirectories, path);
        }

        /// <summary>
        /// Each Remove method sends its argument as the sole payload and returns the server's bool.
        /// The result is also false when no matching reply arrives.
        /// </summary>
        public bool RemoveFile(string path)
        {
            return GetItem<bool>(MessageType.removeServerFile, path);
        }

        public bool RemoveBitmapDeviceFolder(BitmapDevicePacket path)
        {
            return GetItem<bool>(MessageType.RemoveBitmapDeviceFolder, path);
        }

        public bool RemoveAudio(String filename)
        {
            return GetItem<bool>(MessageType.removeAudio, filename);
        }

        public bool RemoveBackupFile(string name)
        {
            return GetItem<bool>(MessageType.removeBackupFile, name);
        }

        #endregion

        #region SERVER STATE
        /// <summary>
        /// Passes null as the payload and TorlarenServerState.Stopped as the fallback. A missing or
        /// mismatched reply therefore reads as Stopped, rather than as
        /// default(TorlarenServerState).
        /// </summary>
        public TorlarenServerState GetServerState()
        {
            return GetItem<TorlarenServerState>(MessageType.getServerState,null,TorlarenServerState.Stopped);
        }

        /// <summary>
        /// The requested state is wrapped in a new ServerStatePacket. The reply is cast to
        /// ServerStatePacket, or null is returned when GetCondition fails.
        /// </summary>
        public ServerStatePacket SetServerState(TorlarenServerState s)
        {
            return GetItem<ServerStatePacket>(MessageType.setServerState, new ServerStatePacket(s));
        }
        #endregion

        #region COPY FILE FROM PATH TO PATH
        /// <summary>
        /// Source and target travel as Item1 and Item2 of a Tuple&lt;string, string&gt;, so their
        /// order is part of what the server receives.
        /// </summary>
        public bool CopyFile(string sourcePath, string targetPath)
        {
            return GetItem<bool>(MessageType.CopyFile, new Tuple<string, string>(sourcePath, targetPath));
        }
        #endregion

        #region SET/GET Encryption data
        /// <summary>
        /// Null is passed explicitly as the payload. The reply Value is cast to EncryptionBase, so
        /// any subclass of it is accepted.
        /// </summary>
        public Calsavex.NIS.Common.Encryption.EncryptionBase GetEncryptionSetting()
        {
            return GetItem<Calsavex.NIS.Common.Encryption.EncryptionBase>(MessageType.GetEncriptionSetingList,null);
        }
        #endregion

        #region SET/GET BACK/REP PATH

        /// <summary>
        /// Each path getter below maps a null result to string.Empty. Callers get a non-null
        /// string, and empty covers both a failed request and a null path from the server.
        /// </summary>
        public string GetBackupsPath()
        {
            var ret = GetItem <string>(MessageType.getBackupPath);
            return ret != null ? ret : string.Empty;
        }

        public string GetReportsPath()
        {
            var ret = GetItem<string>(MessageType.getReportPath);
            return ret != null ? ret : string.Empty;
        }

        public string GetDefaultBackupsPath()
        {
            var ret = GetItem <string>(MessageType.getDefaultBackupPath);
            return ret != null ? ret : string.Empty;
        }

        public string GetDefaultReportsPath()
        {
            var ret = GetItem <string>(MessageType.getDefaultReportPath);
            return ret != null ? ret : string.Empty;
        }
        #endregion BACK/REP PATH

        #region SERVER INFO

        /// <summary>
        /// Null when the reply fails GetCondition.
        /// </summary>
        public ServerInfo GetServerInfo()
        {
            return GetItem<ServerInfo>(MessageType.getServerInfo);
        }

        #endregion SERVER INFO

        #region VIRTUAL ZONE
        public bool SaveVirtualZoneCompositions(List<VirtualZoneComposition> lVirtualZoneComposition)
        {
            return GetItem<bool>(MessageType.SaveVirtualZoneCompositionParameters, lVirtualZoneComposition);
        }

        #endregion VIRTUAL ZONE

        #region ALARMBAR
        /// <summary>
        /// Login and field flags are bundled in an AlarmBarFieldsVisibilityPacket. Its constructor
        /// takes login first, the reverse of this method's parameter order.
        /// </summary>
        public bool SaveAlarmBarFieldsVisibility(EnumLogField logFields,string login)
        {
            return GetItem<bool>(MessageType.saveAlarmBarFieldsVisibility, new AlarmBarFieldsVisibilityPacket(login, logFields));
        }
        /// <summary>
        /// Here the packet constructor takes the settings list first and the login second.
        /// </summary>
        public bool SaveAlarmBarSortSettings(List<AlarmBarSortSettings> sortSettings, string login)
        {
            return GetItem<bool>(MessageType.saveAlarmBarSortSettings, new AlarmBarSortSettingsPacket(sortSettings, login));
        }

        #endregion ALARMBAR

        #region SET/GET GROUP
        /// <summary>
        /// Returns false when the reply is missing or mismatched.
        /// </summary>
        public bool SaveGroupsWithUsers(List<GroupWithUsers> groupsWithUsers)
        {
            return GetItem<bool>(MessageType.saveGroupsWithUsers, groupsWithUsers);
        }

        
        /// <summary>
        /// Null when the reply fails GetCondition.
        /// </summary>
        public VirtualZoneCompositionStatusPacket GetVirtualZoneStatusPacket()
        {
            return GetItem<VirtualZoneCompositionStatusPacket>(MessageType.GetVirtualZoneCompositionsStatus);
        }

        public List<VirtualZoneComposition> GetVirtualZoneCompositions()
        {
            return GetItemsSafe<VirtualZoneComposition>(MessageType.GetVirtualZoneCompositionParameters);
        }

        /// <summary>
        /// The withAll flag, false by default, is the only payload; the result goes through
        /// GetItemsSafe.
        /// </summary>
        public List<LogCategory> GetLogCategories(bool withAll = false)
        {
            return GetItemsSafe<LogCategory>(MessageType.getLogCategories, withAll);
        }

        #endregion

        #region SET/GET PANELS...
        /// <summary>
        /// Unlike GetPanelsForUser, no user Id is sent; the result may be null.
        /// </summary>
        public List<Panel> GetPanels()
        {
            return GetItems<Panel>(MessageType.getPanels);
        }

        #endregion SET/GET PANELS...

        #region SET/GET GROUPSWITHUSERS...
        public List<GroupWithUsers> GetGroupsWithUsers()
        {
            return GetItemsSafe<GroupWithUsers>(MessageType.getGroupsWithUsers);
        }

        /// <summary>
        /// Sends getRange with the Id and expects a List&lt;int&gt;. Because GetItems uses an as
        /// conversion, a reply whose list holds another element type yields null before EnsureList
        /// is applied.
        /// </summary>
        public List<int> GetRange(long id)
        {
            return GetItemsSafe<int>(MessageType.getRange, id);
        }

        /// <summary>
        /// Sends the same getRange message as GetRange, but accepts only a List&lt;Tuple&lt;uint,
        /// string&gt;&gt;. Which of the two methods receives items depends on the list type the
        /// server returns for that Id.
        /// </summary>
        public List<Tuple<uint, string>> GetRangeAmbient(long id)
        {
            return GetItemsSafe<Tuple<uint, string>>(MessageType.getRange, id);
        }

        /// <summary>
        /// Null on a failed reply.
        /// </summary>
        public Panel GetPanel(long id)
        {
            return GetItem<Panel>(MessageType.getPanel, id);
        }

        #endregion SET/GET PANELS...

        #region SET/GET PERSONS...
        public List<Person> GetPersons()
        {
            return GetItemsSafe<Person>(MessageType.getPersons);
        }

        #endregion SET/GET PERSONS...


        #region PANELELEMENTS
        /// <summary>
        /// Wraps the list together with the current user's Name in an AppObjectsPacket.
        /// SaveAppObjectsWithPolonElement uses the same message type with a different packet class.
        /// </summary>
        public bool SaveAppObjects(List<AppObject> list)
        {
            return GetItem<bool>(MessageType.btnActionSaveAppObjects, new AppObjectsPacket() { AppObjects = list, UserName = CurrentLoggedUser.Name });
        }

        /// <summary>
        /// Writes the current user's Name into the caller's packet object before sending, so that
        /// object keeps the new UserName after the call.
        /// </summary>
        public bool SaveAppObjectsWithPolonElement(AppObjectsPolon6000Packet packet)
        {
            packet.UserName = CurrentLoggedUser.Name;
            return GetItem<bool>(MessageType.btnActionSaveAppObjects, packet);
        }

        /// <summary>
        /// Sends a single AppObject; false also results from a missing reply.
        /// </summary>
        public bool ActualiseAppObject(AppObject ao)
        {
            return GetItem<bool>(MessageType.actualiseAppObject, ao);
        }

        #region APPOBJECT PRIORITE
        /// <summary>
        /// May return null, as GetItems is used.
        /// </summary>
        public List<ElementPriority> GetAppObjPriorities()
        {
            return GetItems<ElementPriority>(MessageType.getAppObjectsPriorites);
        }
        public bool SaveAppObjPriorites(List<ElementPriority> appObjPriorities)
        {
            return GetItem<bool>(MessageType.saveAppObjectsPriorites,appObjPriorities);
        }
        #endregion APPOBJECT PRIORITE

        /// <summary>
        /// A fixed Filter.FilterWithAll is always put in front of the server's filters. For
        /// example, a reply of [A, B] is returned as [FilterWithAll, A, B].
        /// </summary>
        public List<Filter> GetFilters()
        {
            var filterLists = GetItemsSafe<Filter>(MessageType.getFilters);
            filterLists.Insert(0, Filter.FilterWithAll);
            return filterLists;
        }

        /// <summary>
        /// The list is sent as given; if it still starts with FilterWithAll from GetFilters, that
        /// entry goes to the server too.
        /// </summary>
        public bool SaveFilters(List<Filter> lFilter)
        {
            return GetItem<bool>(MessageType.saveFilters, lFilter);
        }


        /// <summary>
        /// VideoViewsAndDivisionPacket is both the reply type here and the request type in
        /// SaveVideoViews. Null is returned on failure.
        /// </summary>
        public VideoViewsAndDivisionPacket GetVideoViews()
        {
            return GetItem<VideoViewsAndDivisionPacket>(MessageType.GetVideoViews);
        }

        /// <summary>
        /// Views and divisions are sent together in one packet, as its VideoViews and
        /// VideoDivision.
        /// </summary>
        public bool SaveVideoViews(List<VideoView> Views, List<VideoDivisionTemplate> Divisions)
        {
            return GetItem<bool>(MessageType.SaveVideoViews, new VideoViewsAndDivisionPacket() { VideoViews = Views, VideoDivision = Divisions });
        }

        #region SET/GET APPOBJECTS...
        public List<AppObject> GetAppObjects()
        {
            return GetItemsSafe<AppObject>(MessageType.getAppObjects);
        }

        /// <summary>
        /// Same element type as GetAppObjects, but requested under getAppObjectsSortByTree; any
        /// ordering comes from the server.
        /// </summary>
        public List<AppObject> GetAppObjectsSortedByTree()
        {
            return GetItemsSafe<AppObject>(MessageType.getAppObjectsSortByTree);
        }

        public List<SetTimeFilter> GetSetTimeFilters()
        {
            return GetItemsSafe<SetTimeFilter>(MessageType.getSetTimeFilters);
        }

        /// <summary>
        /// The list is sent as is, and the bool reply is returned.
        /// </summary>
        public bool SaveSetTimeFilters(List<SetTimeFilter> timeFiltersList)
        {
            return GetItem<bool>(MessageType.saveSetTimeFilters, timeFiltersList);
        }

        /// <summary>
        /// Null when no matching reply arrives.
        /// </summary>
        public AppObject GetAppObject(long id)
        {
            return GetItem<AppObject>(MessageType.getAppObject, id);
        }

        #endregion SET/GET APPOBJECTS...


      
        #endregion PANELELEMENTS

        #region SET/GET USERS...

        /// <summary>
        /// The login string is the payload; a missing or mismatched reply gives null.
        /// </summary>
        public DorsaTor.Essential.User GetUser(string login)
        {
            return GetItem<DorsaTor.Essential.User>(MessageType.GetUser,login);
        }

        /// <summary>
        /// The user Id is the payload; the list of Ids goes through GetItemsSafe.
        /// </summary>
        public List<long> GetGroupDevicesIds(long userId)
        {
            return GetItemsSafe<long>(MessageType.getGroupDevicesIds, userId);
        }

        public List<DorsaTor.Essential.User> GetAllUsers()
        {
            return GetItemsSafe<DorsaTor.Essential.User>(MessageType.getUsers);
        }
        #endregion SET/GET USERS...

        #region BITMAP/AUDIOFILE/MOVIE
        /// <summary>
        /// The images path is sent as the payload; the result can be null because GetItems is used.
        /// </summary>
        public List<ImageListFolderPacket> GetDirectorysListForVisualElement(string imagesPath)
        {
            return GetItems<ImageListFolderPacket>(MessageType.GetDirectoryListForVisualElement, imagesPath);
        }

        public bool UpdateBitmapImage(BitmapDevicePacket ImagesPath)
        {
            return GetItem<bool>(MessageType.UpdateBitmapImagePath, ImagesPath);
        }

        /// <summary>
        /// File and target path travel together in a FilePacket.
        /// </summary>
        public bool SaveBitmapImage(TransferedFile file, string path)
        {
            return GetItem<bool>(MessageType.SaveBitmapImage, new FilePacket() { File = file, FilePath = path });
        }

        /// <summary>
        /// Returns the server's ServerConfigurationChange, or null when the reply fails
        /// GetCondition.
        /// </summary>
        public ServerConfigurationChange setServerSettings(ServerSettingsPacket serverSettings)
        {
            return GetItem<ServerConfigurationChange>(MessageType.setServerSettings, serverSettings);
        }
        #region BITMAP
        /// <summary>
        /// The path is the payload; the reply is cast to TransferedFile or is null.
        /// </summary>
        public TransferedFile GetBitmap(string path)
        {
            return GetItem <TransferedFile>(MessageType.getBitmapFile, path);
        }

        public TransferedFile GetAudioFile(string path)
        {
            return GetItem<TransferedFile>(MessageType.getAudioFile, path);
        }

        /// <summary>
        /// This and GetBitmapsForDirectoryFromDefault send the same path payload and differ only in
        /// message type; both may return null.
        /// </summary>
        public List<TransferedFile> GetBitmapsForDirectory(string path)
        {
            return GetItems<TransferedFile>(MessageType.getBitmapsForDirectory, path);
        }

        public List<TransferedFile> GetBitmapsForDirectoryFromDefault(string path)
        {
            return GetItems<TransferedFile>(MessageType.getBitmapsForDirectoryFromDefault, path);
        }

        /// <summary>
        /// The fallback is -1L, so -1 is returned when the reply is missing or mismatched.
        /// SaveAudio and SavePhoto follow the same rule.
        /// </summary>
        public long SaveBitmap(TransferedFile file)
        {
            return GetItem<long>(MessageType.SaveBitmapFile, file, -1L);
        }

        public long SaveAudio(TransferedFile file)
        {
            return GetItem<long>(MessageType.saveAudioFile, file, -1L);
        }
        #endregion BITMAP
        public long SavePhoto(TransferedFile file)
        {
            return GetItem<long>(MessageType.SavePhotoFile, file, -1L);
        }


        #endregion BITMAP/AUDIOFILE/MOVIE

        #region ACS
        public List<CardSettings> GetCardTypesForKantech()
        {
            return GetItemsSafe <CardSettings>(MessageType.getKantechCardTypes);
        }

        /// <summary>
        /// Device Id and card number go in a CardPacket. The fallback result is -1, and every
        /// int-returning card method here uses the same fallback.
        /// </summary>
        public int DeleteCard(long id, string cardNumber)
        {
            return GetItem<int>(MessageType.deleteKantechCard, new CardPacket() { Id = id, CardNumber = cardNumber }, -1);
        }
        /// <summary>
        /// Identifies the card by CardId instead of CardNumber, leaving CardNumber unset in the
        /// packet.
        /// </summary>
        public int DeleteCardById(long id, long cardId)
        {
            return GetItem<int>(MessageType.deleteCardById, new CardPacket() { Id = id, CardId = cardId }, -1);
        }


        public int AddCard(CardParameters cardParams)
        {
            return GetItem<int>(MessageType.addKantechCard, cardParams, -1);
        }

        public int ModifyCard(CardParameters cardParams)
        {
            return GetItem<int>(MessageType.modifyKantechCard, cardParams, -1);
        }

        /// <summary>
        /// Request and reply share the packet type: the outgoing packet carries DeviceId and
        /// ErrorNb, and the reply is cast back to it.
        /// </summary>
        public KantechRestFriendlyErrorPacket GetKantechRestFriendlyError(long deviceId, int errNb)
        {
            return GetItem<KantechRestFriendlyErrorPacket>(MessageType.getKantechRestFriendlyError, new KantechRestFriendlyErrorPacket { DeviceId=deviceId, ErrorNb = errNb });
        }

        /// <summary>
        /// Only CentralId is set in the outgoing packet, which is also the expected reply type.
        /// </summary>
        public FTPDownloadFilePolon6000ConfigurationPacket DownloadPolon6000Configuration(long id)
        {
            return GetItem<FTPDownloadFilePolon6000ConfigurationPacket>(MessageType.downloadPolon6000Configuration, new FTPDownloadFilePolon6000ConfigurationPacket { CentralId = id });
        }

        /// <summary>
        /// Same pattern as DownloadPolon6000Configuration, with an FTPInfoPolon6000Packet carrying
        /// only CentralId.
        /// </summary>
        public FTPInfoPolon6000Packet AskForDownloadPolon6000Configuration(long id)
        {
            return GetItem<FTPInfoPolon6000Packet>(MessageType.AskForDownloadPolon6000Configuration, new FTPInfoPolon6000Packet { CentralId = id });
        }

        public int AddKantechRestCard(KantechRestCardParameters cardParams)
        {
            return GetItem<int>(MessageType.addKantechRestCard, cardParams, -1);
        }

        public int ModifyKantechRestCard(KantechRestCardParameters cardParams)
        {
            return GetItem<int>(MessageType.modifyKantechRestCard, cardParams, -1);
        }

        /// <summary>
        /// Builds the same CardPacket as DeleteCard and returns the reply cast to CardParameters,
        /// or null.
        /// </summary>
        public CardParameters GetCard(long id, string cardNumber)
        {
            return GetItem<CardParameters>(MessageType.getKantechCard, new CardPacket() { Id = id, CardNumber = cardNumber });
        }

        public KantechRestCardParameters GetKantechRestCard(long id, string cardNumber)
        {
            return GetItem <KantechRestCardParameters>(MessageType.getKantechRestCard, new CardPacket() { Id = id, CardNumber = cardNumber });
        }

 
        public bool SaveCardFormat(MyCardNumberPINFormat cardFormat)
        {
            return GetItem<bool>(MessageType.saveKantechCardFormat, cardFormat);
        }

        public bool SaveKantechRestCardFormat(MyKantechRestCardNumberPINFormat cardFormat)
        {
            return GetItem<bool>(MessageType.saveKantechRestCardFormat, cardFormat);
        }

        /// <summary>
        /// Null when the reply fails GetCondition.
        /// </summary>
        public MyCardNumberPINFormat GetCardFormat()
        {
            return GetItem<MyCardNumberPINFormat>(MessageType.getKantechCardFormat);
        }

        public MyKantechRestCardNumberPINFormat GetKantechRestCardFormat()
        {
            return GetItem<MyKantechRestCardNumberPINFormat>(MessageType.getKantechRestCardFormat);
        }
        #endregion ACS

        #region PERSONNEL
        public bool SavePersons(List<Person> lPersons)
        {
            return GetItem<bool>(MessageType.savePersons, lPersons);
        }

        /// <summary>
        /// Returns a string from the server instead of a bool, and null on failure. The other
        /// SaveModified methods below do the same.
        /// </summary>
        public string SaveModifiedCaltetoPersons(List<CaltetoPerson> lPersons)
        {
            return GetItem<string>(MessageType.saveModifiedCaltetoPersons, lPersons);
        }

        public string SaveModifiedKantechRestPersons(List<KantechRestPerson> lPersons)
        {
            return GetItem<string>(MessageType.saveModifiedKantechRestPersons, lPersons);
        }

        public string SaveModifiedSaikPersons(List<SaikPerson> lPersons)
        {
            return GetItem<string>(MessageType.saveModifiedSaikPersons, lPersons);
        }

        public string SaveModifiedSaikKeyPermissions(List<SaikKeyItemTransfer> lkeyPermissions)
        {
            return GetItem<string>(MessageType.saveModifiedSaikKeyPermissions, lkeyPermissions);
        }

        /// <summary>
        /// Sends the caller-chosen CommandType with the person Id as data through SetCommand.
        /// </summary>
        public MessageTransfer SetCommandCaltetoKey(CommandType commType, long personId)
        {
            return SetCommand(commType, personId);
        }

        /// <summary>
        /// The device Id is the payload. This and the other vendor personnel getters using GetItems
        /// may return null; GetCaltetoPersonel goes through GetItemsSafe instead.
        /// </summary>
        public List<Personnel> GetSatelPersonel(long deviceId)
        {
            return GetItems<Personnel>(MessageType.getSatelPersonel, deviceId);
        }

        public List<SiemensPersonel> GetSiemensPersonel(long deviceId)
        {
            return GetItems<SiemensPersonel>(MessageType.getSiemensPersonel, deviceId);
        }

        public List<GalaxyPersonel> GetGalaxyPersonel(long deviceId)
        {
            return GetItems<GalaxyPersonel>(MessageType.getGalaxyPersonel, deviceId);
        }

        public List<DscNeoPersonel> GetDscNeoPersonel(long deviceId)
        {
            return GetItems<DscNeoPersonel>(MessageType.getDscNeoPersonel, deviceId);
        }

        public List<HartmannPersonel> GetHartmannPersonel(long deviceId)
        {
            return GetItems<HartmannPersonel>(MessageType.getHartmannPersonel, deviceId);
        }

        public List<CaltetoPerson> GetCaltetoPersonel(long deviceId)
        {
            return GetItemsSafe<CaltetoPerson>(MessageType.getCaltetoPersonel, deviceId);
        }

        /// <summary>
        /// Returns a single SaikPersonnelInfo rather than a list; it is null on failure.
        /// </summary>
        public SaikPersonnelInfo GetSaikPersonel(long deviceId)
        {
            return GetItem<SaikPersonnelInfo>(MessageType.getSaikPersonel, deviceId);
        }

        /// <summary>
        /// The refresh methods below each send a fixed CommandType with the device Id as command
        /// data, and return the MessageTransfer reply or null.
        /// </summary>
        public MessageTransfer SetRefreshCaltetoPersonel(long deviceId)
        {
            return SetCommand(CommandType.caltetoRefreshPersons, deviceId);
        }

        public MessageTransfer SetRefreshKantechRestPersonelPersonel(long deviceId)
        {
            return SetCommand(CommandType.kantechRestRefreshCards, deviceId);
        }

        public MessageTransfer SetRefreshSaikPersonel(long deviceId)
        {
            return SetCommand(CommandType.SaikRefreshPersons, deviceId);
        }

        public MessageTransfer SetRefreshSaikKeyPermissions(long deviceId)
        {
            return SetCommand(CommandType.SaikRefreshKeyPermissions, deviceId);
        }

        public MessageTransfer SetSaikRefreshEmployeeGroups(long deviceId)
        {
            return SetCommand(CommandType.SaikRefreshEmployeeGroups, deviceId);
        }

        public MessageTransfer SetSaikRefreshTimezones(long deviceId)
        {
            return SetCommand(CommandType.SaikRefreshTimezones, deviceId);
        }

        /// <summary>
        /// The whole info object is the command data, in this method and in SaikSaveTimezones.
        /// </summary>
        public MessageTransfer SaikSaveEmployeeGroups(SaikPersonnelInfo info)
        {
            return SetCommand(CommandType.SaikSaveEmployeeGroups, info);
        }

        public MessageTransfer SaikSaveTimezones(SaikPersonnelInfo info)
        {
            return SetCommand(CommandType.SaikSaveTimezones, info);
        }

        /// <summary>
        /// Name and password are wrapped in a LoginPacket; the reply is a UserWithHisGroup or null.
        /// </summary>
        public UserWithHisGroup GetUserWithHisGroup(string name, string pass)
        {
            LoginPacket packet = new LoginPacket(name, pass);
            return GetItem<UserWithHisGroup>(MessageType.getUserWithHisGroup, packet);
        }

        public MessageTransfer SetCommandRefreshSiemensPerson(long id)
        {
            return SetCommand(CommandType.siemensRefreshPerson, id);
        }

        public MessageTransfer SetCommandRefreshDscNeoPerson(long id)
        {
            return SetCommand(CommandType.dscNeoRefreshPerson, id);
        }

        public MessageTransfer SetCommandRefreshGalaxyPerson(long id)
        {
            return SetCommand(CommandType.galaxyRefreshPerson, id);
        }
        #endregion PERSONNEL

        #region PART FILE TRANSFER
        /// <summary>
        /// Requests part number index of the named file under the given path. The reply is cast to
        /// PartFileTransfer.
        /// </summary>
        public PartFileTransfer GetPartFileFromServer(string path, string fileName, int index)
        {
            return GetItem<PartFileTransfer>(MessageType.getPartFile, new PartFileTransferReqest() { fileName = fileName, filePart = index, filePath = path });
        }

        /// <summary>
        /// The backup and report variants build the request with a FileType and leave filePath
        /// unset. All three methods send getPartFile.
        /// </summary>
        public PartFileTransfer GetBackupPartFileFromServer(string fileName, int index)
        {
            return GetItem<PartFileTransfer>(MessageType.getPartFile, new PartFileTransferReqest(FileType.Backup) { fileName = fileName, filePart = index });
        }

        public PartFileTransfer GetReportPartFileFromServer(string fileName, int index)
        {
            return GetItem<PartFileTransfer>(MessageType.getPartFile, new PartFileTransferReqest(FileType.Report) { fileName = fileName, filePart = index });
        }

        /// <summary>
        /// Sends the given part to the server under sendPartFile and returns the bool reply, which
        /// is false on failure too.
        /// </summary>
        public bool SendPartFileFromServer(PartFileTransfer partFileTransfer)
        {
            return GetItem<bool>(MessageType.sendPartFile, partFileTransfer);
        }

        /// <summary>
        /// Returns the server's string, or null on failure.
        /// </summary>
        public string GetUniqeNameFromTempFileFromserver()
        {
            return GetItem<string>(MessageType.getUniqeNameFromTempFile);
        }
        #endregion PART FILE TRANSFER

        #region DEVICE COMMANDS
        /// <summary>
        /// Backup settings travel as the data of a doBackup device command.
        /// </summary>
        public MessageTransfer SetCommandBackup(BackupSettings setting)
        {
            return SetCommand(CommandType.doBackup, setting);
        }

        public MessageTransfer SetCommandRefreshSatelPerson(long id)
        {
            return SetCommand(CommandType.integraRefreshPerson, id);
        }

        public MessageTransfer SetCommandRefreshHartmannPerson(long id)
        {
            return SetCommand(CommandType.hartmannRefreshPerson, id);
        }

        /// <summary>
        /// The Satel-related command methods pass either an Id or a whole Personnel object as
        /// command data, depending on the operation.
        /// </summary>
        public MessageTransfer SetCommandRemoveSatelPerson(Personnel person)
        {
            return SetCommand(CommandType.integraRemovePerson, person);
        }

        public MessageTransfer SetCommmandCreatePerson(Personnel person)
        {
            return SetCommand(CommandType.integraCreatePerson, person);
        }

        public MessageTransfer SetCommandEditSatelPerson(Personnel person)
        {
            return SetCommand(CommandType.integraEditPerson, person);
        }

        public MessageTransfer SetCommandEditDscNeoPerson(DscNeoPersonel person)
        {
            return SetCommand(CommandType.dscNeoEditPerson, person);
        }

        public MessageTransfer SetCommandEditGalaxyPerson(GalaxyPersonel person)
        {
            return SetCommand(CommandType.galaxyEditPerson, person);
        }

        public MessageTransfer SetCommandSetSiemensPersonPinCode(SiemensPersonel person)
        {
            return SetCommand(CommandType.siemensSetPinPerson, person);
        }

        /// <summary>
        /// The device Id is the command data.
        /// </summary>
        public MessageTransfer SetCommandDeviceUpdateConfiguration(long id)
        {
            return SetCommand(CommandType.deviceUpdateConfiguration, id);
        }

        public MessageTransfer SetCommandRefreshAssaPersonnel(long id)
        {
            return SetCommand(CommandType.assaRefreshPersonnel, id);
        }

        public MessageTransfer SetCommandEditAssaPersonnel(AssaEditPersonnelInfo info)
        {
            return SetCommand(CommandType.assaEditPersonnel, info);
        }

        /// <summary>
        /// Null when the reply fails GetCondition.
        /// </summary>
        public AssaPersonnelInfo GetAssaPersonnel(long id)
        {
            return GetItem<AssaPersonnelInfo>(MessageType.getAssaPersonnel, id);
        }

        /// <summary>
        /// Asks about a command by its int id, sent in a MessageTransfer with no other fields set.
        /// The reply is cast to MessageTransfer.
        /// </summary>
        public MessageTransfer AskCommandState(int id)
        {
            return GetItem<MessageTransfer>(MessageType.askCommandState, new MessageTransfer() { id = id });
        }

        /// <summary>
        /// Same shape as AskCommandState, under stopCommand.
        /// </summary>
        public MessageTransfer StopCommand(int id)
        {
            return GetItem<MessageTransfer>(MessageType.stopCommand, new MessageTransfer() { id = id });
        }
        #endregion DEVICE COMMANDS

        #region KADE/VALBEBEX
        public bool SetKaDeControllerConfiguration(KaDeControllerSettingsPacket packet)
        {
            return GetItem<bool>(MessageType.setKaDeControllerConfiguration, packet);
        }

        /// <summary>
        /// The controller object itself is the payload.
        /// </summary>
        public bool StartSettingValbeBexElements(ZENRIREN.Entities.IValbeBexElement cont)
        {
            return GetItem<bool>(MessageType.startSettingValbeBexElements, cont);
        }

        public bool SetInitializeValbeBexController(long contId)
        {
            return GetItem<bool>(MessageType.setInitializeValbeBexController, contId);
        }

        public bool SetKaDeControllerIPAddress(KaDeControllerDetails dets)
        {
            return GetItem<bool>(MessageType.setKaDeControllerIPAddress, dets);
        }

        /// <summary>
        /// Unlike the other KaDe methods this goes through SetCommand as a device command, and
        /// returns the MessageTransfer reply instead of a bool.
        /// </summary>
        public MessageTransfer GetKaDeControllerFromLAN(KaDeSearchControllerPacket packet)
        {
            return SetCommand(CommandType.KaDeGetControllerLAN, packet);
        }
        #endregion KADE/VALBEBEX

        #region PASSWORD/ENCRYPTION/LICENSE
        /// <summary>
        /// The string is sent exactly as the caller passes it; this method does no encoding.
        /// </summary>
        public bool ChangePassword(string encodedPassword)
        {
            return GetItem<bool>(MessageType.changePassword, encodedPassword);
        }

        public bool SaveEncryption(Calsavex.NIS.Common.Encryption.EncryptionBase s)
        {
            return GetItem<bool>(MessageType.saveEncryption, s);
        }

        /// <summary>
        /// The license parameters are sent as a list of strings.
        /// </summary>
        public bool SaveLicenseNumber(List<string> licenseParameter)
        {
            return GetItem<bool>(MessageType.saveLicenseNumber, licenseParameter);
        }
        #endregion PASSWORD/ENCRYPTION/LICENSE

        #region SET/GET DeviceUpdate

        /// <summary>
        /// The getters in this region use GetItems and may return null. The setters use SetItems,
        /// which needs both a matching reply and a Value that unboxes to true.
        /// </summary>
        public List<AppObject> GetDeviceElements()
        {
            return GetItems<AppObject>(MessageType.getDeviceElements);
        }


        public bool SetDeviceElements(List<AppObject> deviceElements)
        {
            return SetItems<AppObject>(deviceElements, MessageType.setDeviceElements);
        }


        public List<AccessArea> GetAccessAreas()
        {
            return GetItems<AccessArea>(MessageType.getAccessAreas);
        }


        public bool SetAccessAreas(List<AccessArea> accessAreas)
        {
            return SetItems<AccessArea>(accessAreas, MessageType.setAccessAreas);
        }


        public List<AccessGroup> GetAccessGroups()
        {
            return GetItems<AccessGroup>(MessageType.getAccessGroups);
        }


        public bool SetAccessGroups(List<AccessGroup> accessGroups)
        {
            return SetItems<AccessGroup>(accessGroups, MessageType.setAccessGroups);
        }


        public List<CompositeCard> GetAccessCards()
        {
            return GetItems<CompositeCard>(MessageType.getAccessCards);
        }


        public bool SetAccessCards(List<CompositeCard> accessCards)
        {
            return SetItems<CompositeCard>(accessCards, MessageType.setAccessCards);
        }


        public List<CompositePerson> GetAccessHolders()
        {
            return GetItems<CompositePerson>(MessageType.getAccessHolders);
        }


        public bool SetAccessHolders(List<CompositePerson> holders)
        {
            return SetItems<CompositePerson>(holders, MessageType.setAccessHolders);
        }


        public bool SetWeekSchedules(List<CompositeWeekSchedule> weekSchedules)
        {
            return SetItems<CompositeWeekSchedule>(weekSchedules, MessageType.setWeekSchedules);
        }


        public List<CompositeWeekSchedule> GetWeekSchedules()
        {
            return GetItems<CompositeWeekSchedule>(MessageType.getWeekSchedules);
        }


        public bool SetHolidaySchedules(List<CompositeHolidaySchedule> specialDays)
        {
            return SetItems<CompositeHolidaySchedule>(specialDays, MessageType.setHolidaySchedules);
        }


        public List<CompositeHolidaySchedule> GetHolidaySchedules()
        {
            return GetItems<CompositeHolidaySchedule>(MessageType.getHolidaySchedules);
        }


        public bool SetCardFormats(List<CompositeCardFormat> dataCardFormats)
        {
            return SetItems<CompositeCardFormat>(dataCardFormats, MessageType.setCardFormats);
        }


        public List<CompositeCardFormat> GetCardFormats()
        {
            return GetItems<CompositeCardFormat>(MessageType.getCardFormats);
        }

        #endregion SET/GET DeviceUpdate

        /// <summary>
        /// Sends a FileDownloadRequest built from the remote path. The message type is
        /// getFileStorageManagerUpdate, the same one UploadFile uses, so GetCondition cannot tell
        /// the two replies apart and the cast alone checks the reply type.
        /// </summary>
        public FileDownloadResponse DownloadFile(string localPath, string remotePath)
        {
            FileDownloadRequest request = new FileDownloadRequest(remotePath);
            return GetItem<FileDownloadResponse>(MessageType.getFileStorageManagerUpdate, request);
        }

        /// <summary>
        /// Local path, remote path and write time all go into the FileUploadRequest.
        /// </summary>
        public FileUploadResponse UploadFile(string localPath, string remotePath, DateTime writeTime)
        {
            FileUploadRequest request = new FileUploadRequest(localPath, remotePath, writeTime);
            return GetItem<FileUploadResponse>(MessageType.getFileStorageManagerUpdate, request);
        }

        /// <summary>
        /// The Id is the payload; the reply is cast to CardTypesAccessGroupsPacket or is null.
        /// </summary>
        public CardTypesAccessGroupsPacket GetCardTypesAccessGroups(long id)
        {
            return GetItem<CardTypesAccessGroupsPacket>(MessageType.getCardTypeAccessGroups, id);
        }

        #region SET/GET language
        public LanguageName GetSelectedLanguageName()
        {
            return GetItem<LanguageName>(MessageType.getClientLanguageName);
        }
        #endregion  SET/GET language

        #region SET/GET send error log
        /// <summary>
        /// The dictionary is cast straight from the reply Value, and is null on failure.
        /// </summary>
        public Dictionary<SystemCategoryType, List<LogCategoryEventItem>> GetSystemCategorybaseEvents()
        {
            return GetItem<Dictionary<SystemCategoryType, List<LogCategoryEventItem>>>(MessageType.getSystemCategorybaseEvents);
        }
        #endregion SET/GET send error log

        #region SET/GET appobjectLogsCache
        public Dictionary<long, List<DeviceLog>> GetAppObjectLogsCache()
        {
            return GetItem<Dictionary<long, List<DeviceLog>>>(MessageType.GetAppObjectLogsCache);
        }
        #endregion SET/GET appobjectLogsCache

        #region SET/GET SNMPSession
        /// <summary>
        /// May return null, as GetItems is used.
        /// </summary>
        public List<SNMPListenerBindingShortDetails> GetSNMPBindings()
        {
            return GetItems<SNMPListenerBindingShortDetails>(MessageType.GetSNMPListenerBindings);
        }

        #endregion

        #region LOGS
        /// <summary>
        /// Builds a plain LogsPacket from the filter arguments.
        /// </summary>
        public LogsPacketShort GetLogs(SetTimeFilter setTimeFilter, DateTime from, DateTime to, Filter filter, LogCategory cat)
        {
            return GetLogs(new LogsPacket() {TimeFilter = setTimeFilter, From = from, To = to, Filter = filter, Category = cat });
        }

        /// <summary>
        /// Builds an AdditionalLogsPacket that also carries indexFileInfo. It is passed where a
        /// LogsPacket is expected, so it derives from LogsPacket.
        /// </summary>
        public LogsPacketShort GetLogs(SetTimeFilter setTimeFilter, DateTime from, DateTime to, Filter filter, IndexLogFileInformation indexLogFileInfo, LogCategory cat)
        {
            return GetLogs(new AdditionalLogsPacket() { TimeFilter = setTimeFilter, From = from, To = to, Filter = filter, indexFileInfo = indexLogFileInfo, Category = cat });
        }

        /// <summary>
        /// Both public overloads end here under getLogs; the server receives whichever packet
        /// subtype was built.
        /// </summary>
        private LogsPacketShort GetLogs(LogsPacket logsPacket)
        {
            return GetItem<LogsPacketShort>(MessageType.getLogs, logsPacket);
        }

        #endregion LOGS

        #region DEVICECOMMAND
        /// <summary>
        /// Every device command goes through here: the CommandType and its data are nested in a new
        /// MessageTransfer sent as deviceCommand. The reply is cast to MessageTransfer, or null
        /// when GetCondition fails.
        /// </summary>
        private MessageTransfer SetCommand(CommandType cmdType, object info)
        {
            return GetItem<MessageTransfer>(MessageType.deviceCommand, new MessageTransfer() { commandType = cmdType, data = info });
        }

        #endregion DEVICECOMMAND

        #region MESSAGESENDERHELPERS 

        /// <summary>
        /// Calls GetItems, which can yield null, and passes its result through EnsureList before
        /// returning it.
        /// </summary>
        private List<T> GetItemsSafe<T>(MessageType messageType, object value = null)
        {
            return GetItems<T>(messageType, value).EnsureList();
        }
        /// <summary>
        /// Returns null unless the reply passes GetCondition and its Value is a List&lt;T&gt;.
        /// </summary>
        private List<T> GetItems<T>(MessageType messageType, object value = null)
        {
            List<T> ret = null;
            // The call returns only when the delegate returns; a null reply is handled by
            // GetCondition.
            Message msg = sendAndWait(new Message(messageType, value)) ;
            if (GetCondition(msg, messageType))
            {
                // The as conversion makes a Value of another type produce null instead of
                // throwing. For example, a List<long> reply read with T = int yields null.
                ret = msg.Value as List<T>;
            }

            return ret;
        }

        /// <summary>
        /// The defaultValue argument is the fallback for a missing or mismatched reply. Callers use
        /// it to choose values such as -1 or Stopped.
        /// </summary>
        private T GetItem<T>(MessageType messageType, object value = null, T defaultValue = default)
        {
            T ret = defaultValue;
            Message msg = sendAndWait(new Message(messageType, value));
            if (GetCondition(msg, messageType))
            {
                // An explicit cast, unlike GetItems: a Value of another type throws
                // InvalidCastException. A null Value throws NullReferenceException when T is a
                // non-nullable value type such as bool.
                ret = (T)msg.Value;
            }

            return ret;
        }

        /// <summary>
        /// The items list is the whole payload, and the result is the server's bool acknowledgment.
        /// </summary>
        private bool SetItems<T>(List<T> items, MessageType messageType)
        {
            Message msg = sendAndWait(new Message(messageType, items));
            // The && short-circuits, so Value is unboxed to bool only when the reply passed
            // GetCondition; a failed reply gives false.
            return GetCondition(msg, messageType) && (bool)msg.Value;
        }

        /// <summary>
        /// A reply counts only when it is non-null and carries the same MessageType as the request.
        /// Any other reply is treated as a failure by every helper.
        /// </summary>
        private bool GetCondition(Message msgcond, MessageType typecond)
        {
            return msgcond != null && msgcond.Type == typecond;
        }


        #endregion MESSAGESENDERHELPERS 
    }
}
