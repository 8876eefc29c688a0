using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Encryption;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.Logs.Categories;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Ids;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;
using DorsaTor.Essential;
using Logs.Enum;
using Server.Core.Configuration;
using Server.Core.FolderStructure;
using Translation;
using Utilities.Communication;
using User = DorsaTor.Essential.User;

namespace Server.Core.Communication
{
    /// <summary>
    /// The server side of the client's requests (ClientSide.MessagesSender): each request is
    /// answered from the kernel, the configuration stores and the repositories, with the reply
    /// message of the request (Message.ObtainResponseMessage), so the client's SendAndWait finds
    /// it. Messages the client only sends (orders, commits, lock, logout) get no reply unless the
    /// client waits for one.
    /// </summary>
    internal partial class HandlingMessages : HandlingMessagesBase<Client>
    {
        private readonly Action<Message> _send;

        internal HandlingMessages(Action<Message> send, Client client)
            : base(client)
        {
            _send = send;
            AddSession();
            AddConfiguration();
            AddAccessControl();
            AddFiles();
            AddDevices();
        }

        private Client Client => handledParent;

        private static ITorlaren Torlaren => Kernel.Instance.Torlaren;

        /// <summary>
        /// Registers a request whose answer is computed from the request.
        /// </summary>
        private void Reply(MessageType type, Func<Message, object> answer)
        {
            Add(type, msg => _send(msg.ObtainResponseMessage(answer(msg))));
        }

        private static GroupWithUsers GroupOfUser(long userId)
        {
            return GroupsWithUsers.Instance.LGroupsWithUsersList.FirstOrDefault(g => g.Users.Any(u => u.Id == userId));
        }

        private static List<T> ItemsOf<T>(Message msg)
        {
            return msg.Value as List<T> ?? ((IEnumerable<T>)msg.Value).ToList();
        }

        /// <summary>
        /// After a successful save, every station gets the saved data under the type it listens for.
        /// </summary>
        private static bool PushIfSaved(bool saved, MessageType push, Func<object> value)
        {
            if (saved)
                Connections.Instance.SendToAll(push, value());
            return saved;
        }

        #region Session

        private void AddSession()
        {
            // Sent once after the login answer: the station now takes the object tree, the
            // stored alarms and every later push.
            Add(MessageType.GetComPorts2, msg => Client.ClientSideReadyToReceive());
            Reply(MessageType.Logout, msg => Logout(LogType.Logout));
            Reply(MessageType.LogoutAfterIdle, msg => Logout(LogType.LogoutSystem));
            Add(MessageType.LockIdleData, msg => Client.RaiseIdleEvent((bool)msg.Value));
            Reply(MessageType.getConnectedUsers, msg => Connections.Instance.Clients.Select(c => c.ObtainConnectedUser()).ToList());
            Reply(MessageType.getUserWithHisGroup, msg =>
            {
                var packet = (LoginPacket)msg.Value;
                return GroupsWithUsers.Instance.FindUser(packet.Login, packet.EncodedPass);
            });
            Reply(MessageType.GetUser, msg => GroupsWithUsers.Instance.ObtainAllUsers().FirstOrDefault(u => u.Login == (string)msg.Value));
            Reply(MessageType.getUsers, msg => GroupsWithUsers.Instance.ObtainAllUsers().ToList());
            Reply(MessageType.getGroupDevicesIds, msg => GroupOfUser((long)msg.Value)?.DevicesIds ?? new List<long>());
            Reply(MessageType.getGroupsWithUsers, msg => GroupsWithUsers.Instance.Items);
            Reply(MessageType.saveGroupsWithUsers, msg =>
            {
                bool saved = GroupsWithUsers.Instance.Save(ItemsOf<GroupWithUsers>(msg));
                if (saved)
                    Connections.Instance.UpdateLoggedUserForAll();
                return saved;
            });
            Reply(MessageType.changePassword, msg => ChangePassword((string)msg.Value));
            Reply(MessageType.saveAlarmBarFieldsVisibility, msg =>
            {
                var packet = (AlarmBarFieldsVisibilityPacket)msg.Value;
                var user = GroupsWithUsers.Instance.ObtainAllUsers().FirstOrDefault(u => u.Login == packet.Login);
                if (user == null)
                    return false;
                user.AlarmBarFieldsVisibility = packet.Fields;
                return GroupsWithUsers.Instance.Save();
            });
            Reply(MessageType.saveAlarmBarSortSettings, msg =>
            {
                var packet = (AlarmBarSortSettingsPacket)msg.Value;
                var user = GroupsWithUsers.Instance.ObtainAllUsers().FirstOrDefault(u => u.Login == packet.UserLogin);
                if (user == null)
                    return false;
                user.AlarmBarSortSettings = packet.Settings;
                return GroupsWithUsers.Instance.Save();
            });
            Reply(MessageType.GetEncriptionSetingList, msg => EncryptionSettings.Instance.encryption);
            Reply(MessageType.saveEncryption, msg =>
            {
                EncryptionSettings.Instance.encryption = (EncryptionBase)msg.Value;
                return EncryptionSettings.Instance.Save();
            });
            // Only the licence number is taken: the hardware number is the server's own, read again
            // when the licence is checked.
            Reply(MessageType.saveLicenseNumber, msg =>
            {
                SingletonServerSetting.Instance.LicenseGuid = ItemsOf<string>(msg)[0];
                bool saved = SingletonServerSetting.Instance.Save();
                Kernel.Instance.updateKeyPolicy();
                return saved;
            });
            Reply(MessageType.getClientLanguageName, msg => SingletonServerSetting.Instance.Language);
        }

        /// <summary>
        /// Logs the operator out; the station closes the connection after the answer.
        /// </summary>
        private bool Logout(LogType type)
        {
            var user = Client.CurrentLoggedUser;
            string text = dictionary.Instance["Operator"] + ": " + user.Login + " " + dictionary.Instance["log out"];
            Kernel.Instance.AddLog(new UserLog(type, text, user.Id, user.Login));
            Client.RaiseLogoutedEvent();
            return true;
        }

        /// <summary>
        /// Changes the logged operator's password; the logged user is the store's user, so the
        /// store is saved after an accepted change.
        /// </summary>
        private bool ChangePassword(string encodedPassword)
        {
            if (!Client.CurrentLoggedUser.ChangePassword(encodedPassword, DateTime.Now))
                return false;
            Client.PasswordChangePending = false;
            return GroupsWithUsers.Instance.Save();
        }

        #endregion

        #region Configuration

        private void AddConfiguration()
        {
            Reply(MessageType.getCommunicationPort, msg => SingletonServerSetting.Instance.Port);
            Reply(MessageType.getHardwareId, msg => SingletonServerSetting.Instance.HardwareId);
            Reply(MessageType.getNewGlobalIdsRange, msg => IdManager.Instance.GlobalId.GetNewIds());
            Reply(MessageType.getNewLogIdsRange, msg => IdManager.Instance.LogId.GetNewIds());
            Reply(MessageType.getServerState, msg => Torlaren.ServerState);
            Reply(MessageType.setServerState, msg => SetServerState((ServerStatePacket)msg.Value));
            Reply(MessageType.getServerInfo, msg => ObtainServerInfo());
            Reply(MessageType.setServerSettings, msg => SetServerSettings((ServerSettingsPacket)msg.Value));
            Reply(MessageType.getBackupPath, msg => SingletonServerSetting.Instance.BackupsPath);
            Reply(MessageType.getReportPath, msg => SingletonServerSetting.Instance.ReportsPath);
            Reply(MessageType.getDefaultBackupPath, msg => SingletonServerSetting.Instance.getDefaultBackupPath());
            Reply(MessageType.getDefaultReportPath, msg => SingletonServerSetting.Instance.getDefaultReportPath());

            Reply(MessageType.getSchedules, msg => Schedules.Instance.Items);
            Reply(MessageType.saveSchedules, msg => Schedules.Instance.SaveWithMerge(ItemsOf<Schedule>(msg), Client.IntegrationType));
            Reply(MessageType.getActionTriggers, msg => ActionTriggers.Instance.Items);
            Reply(MessageType.saveActionTriggers, msg => ActionTriggers.Instance.SaveWithMerge(ItemsOf<ActionTrigger>(msg), Client.IntegrationType));
            Reply(MessageType.getSlidableBarTemplates, msg => SlidableBarTemplates.Instance.Items);
            Reply(MessageType.saveSlidableBarTemplates, msg => SlidableBarTemplates.Instance.Save(ItemsOf<SlidableBarTemplate>(msg)));
            Reply(MessageType.getTriggers, msg => Triggers.Instance.Items);
            Reply(MessageType.getTriggerDetails, msg => Triggers.Instance.Items.FirstOrDefault(t => t.Id == (long)msg.Value));
            Reply(MessageType.saveTriggers, msg => Triggers.Instance.Save(ItemsOf<Trigger>(msg)));
            Reply(MessageType.saveTriggersButton, msg => SaveTriggerButtons(ItemsOf<Trigger>(msg)));
            Reply(MessageType.getVariables, msg => Variables.Instance.Items);
            Reply(MessageType.saveVariables, msg => Variables.Instance.SaveWithMerge(ItemsOf<NumericVariableBase>(msg), Client.IntegrationType));
            Reply(MessageType.GetAllCountersDevice, msg => Torlaren.DeviceCounters.GetAllDeviceCounters().ToList());
            Reply(MessageType.getLogCategories, msg => LogCategories.Instance.GetAllCategories(msg.Value is bool withAll && withAll));
            Reply(MessageType.getSystemCategorybaseEvents, msg => ObtainSystemCategoryEvents());
            Reply(MessageType.GetAppObjectLogsCache, msg => AppObjectLogsStore.Instance.Dict);
            Reply(MessageType.getAppObjectsPriorites, msg => AppObjectsPriorities.Instance.Items);
            Reply(MessageType.saveAppObjectsPriorites, msg => PushIfSaved(AppObjectsPriorities.Instance.Save(ItemsOf<ElementPriority>(msg)),
                MessageType.MsgUpdateLogsPriorities, () => AppObjectsPriorities.Instance.Items));
            Reply(MessageType.getFilters, msg => Filters.Instance.Items);
            Reply(MessageType.saveFilters, msg => Filters.Instance.Save(ItemsOf<Filter>(msg).Where(f => f.Id != 0).ToList()));
            Reply(MessageType.getSetTimeFilters, msg => SetTimeFilters.Instance.Items);
            Reply(MessageType.saveSetTimeFilters, msg => SetTimeFilters.Instance.Save(ItemsOf<SetTimeFilter>(msg)));
            Reply(MessageType.GetVideoViews, msg => VideoViews.Instance.ObtainPacket());
            Reply(MessageType.SaveVideoViews, msg =>
            {
                var packet = (VideoViewsAndDivisionPacket)msg.Value;
                return VideoDivisionTempates.Instance.Save(packet.VideoDivision) && VideoViews.Instance.Save(packet.VideoViews);
            });
            Reply(MessageType.GetVirtualZoneCompositionParameters, msg => VirtualZoneCompositions.Instance.Items);
            Reply(MessageType.SaveVirtualZoneCompositionParameters, msg => PushIfSaved(VirtualZoneCompositions.Instance.SaveWithMerge(ItemsOf<VirtualZoneComposition>(msg), Client.IntegrationType),
                MessageType.MsgVirtualZoneComposition, ObtainVirtualZoneStatus));
            Reply(MessageType.GetVirtualZoneCompositionsStatus, msg => ObtainVirtualZoneStatus());
            Reply(MessageType.GetSNMPListenerBindings, msg => SNMPListener.Instance.GetBindings());

            Reply(MessageType.getPanels, msg => Panels.Instance.Items);
            Reply(MessageType.getPanel, msg => Panels.Instance.GetPanelBy((long)msg.Value));
            Reply(MessageType.getPanelsForUser, msg =>
            {
                var group = GroupOfUser((long)msg.Value);
                return group == null ? new List<Panel>() : Panels.Instance.ObtainPanelsForGroup(group);
            });
            // The station that saved skips the refresh of the panel it is editing.
            Reply(MessageType.savePanel, msg => PushIfSaved(Panels.Instance.SavePanel((Panel)msg.Value), MessageType.MsgPanelHasChangedOnSave, () => msg.Value));
            Reply(MessageType.savePanels, msg => Panels.Instance.SaveWithMerge(ItemsOf<Panel>(msg), Client.IntegrationType));
            // The user's startup panels of the older configuration: each opens on its window's
            // monitor, counted from 1.
            Reply(MessageType.getStartupMonitorParameters, msg =>
            {
                var group = GroupOfUser((long)msg.Value);
                return group == null ? new List<StartupMonitorParameters>() : Panels.Instance.ObtainPanelsForGroup(group)
                    .Where(p => p.IsStartup).Select(p => new StartupMonitorParameters(p.WindowNb + 1, p.Id)).ToList();
            });

            Reply(MessageType.getAppObjects, msg => AppObjects.Instance.Items);
            Reply(MessageType.getAppObjectsSortByTree, msg => AppObjects.Instance.SortedCollectionByTree?.ToList());
            Reply(MessageType.getAppObject, msg => AppObjects.Instance.GetAppObjectById((long)msg.Value));
            // The station's device screen stays disabled until MsgSetStateControls tells it the
            // save is applied.
            Reply(MessageType.btnActionSaveAppObjects, msg =>
            {
                var packet = (AppObjectsPacket)msg.Value;
                bool saved = AppObjects.Instance.Replace(packet.AppObjects, packet.UserName, Client.IntegrationType, packet as AppObjectsPolon6000Packet);
                Client.Send(MessageType.MsgSetStateControls, true);
                return saved;
            });
            Reply(MessageType.actualiseAppObject, msg => Client.ActualiseAppObjectConfig(msg));
            Reply(MessageType.getPersons, msg => Persons.Instance.Items);
            Reply(MessageType.savePersons, msg => Persons.Instance.Save(ItemsOf<Person>(msg)));

            Reply(MessageType.getLogs, msg => msg.Value is AdditionalLogsPacket next
                ? LogEngine.Instance.findEventInFragment(next)
                : LogEngine.Instance.findEventFirstTime((LogsPacket)msg.Value));
        }

        private ServerStatePacket SetServerState(ServerStatePacket packet)
        {
            switch (packet.ServerState)
            {
                case TorlarenServerState.ReadOnlyMode:
                    Kernel.Instance.SetReadOnlyMode(true);
                    break;
                case TorlarenServerState.Running:
                    Kernel.Instance.SetReadOnlyMode(false);
                    break;
            }
            return new ServerStatePacket(Torlaren.ServerState);
        }

        private static ServerInfo ObtainServerInfo()
        {
            return new ServerInfo
            {
                AdressesIP = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()).Select(a => a.ToString()).ToList(),
                KernelVersion = Kernel.Version,
                keyPolicy = TorlarenLicense.keyPolicy,
                CPU = Environment.ProcessorCount.ToString(),
                RAM = (Environment.WorkingSet / (1024 * 1024)) + " MB"
            };
        }

        /// <summary>
        /// Stores the settings and tells which of them changed; a new port takes effect when the
        /// server starts again.
        /// </summary>
        private static ServerConfigurationChange SetServerSettings(ServerSettingsPacket packet)
        {
            var settings = SingletonServerSetting.Instance;
            ServerConfigurationChange change = 0;
            if (settings.Language != packet.LanguageName)
            {
                settings.Language = packet.LanguageName;
                change |= ServerConfigurationChange.language;
            }
            if (settings.Port != packet.Port)
            {
                settings.Port = packet.Port;
                change |= ServerConfigurationChange.port;
            }
            if (settings.ReportsPath != packet.ReportsPath)
            {
                settings.ReportsPath = packet.ReportsPath;
                change |= ServerConfigurationChange.reportsPath;
            }
            if (settings.BackupsPath != packet.BackupPath)
            {
                settings.BackupsPath = packet.BackupPath;
                change |= ServerConfigurationChange.backupsPath;
            }
            if (change != 0)
                settings.Save();
            if ((change & ServerConfigurationChange.language) != 0)
                Connections.Instance.SendToAll(MessageType.MsgLanguageChange, settings.Language);
            return change;
        }

        /// <summary>
        /// Buttons are the triggers a station starts by hand: the saved list replaces those of
        /// the stored triggers and keeps the others.
        /// </summary>
        private static bool SaveTriggerButtons(List<Trigger> buttons)
        {
            var ids = new HashSet<long>(buttons.Select(b => b.Id));
            var triggers = Triggers.Instance.Items.Where(t => !ids.Contains(t.Id)).Concat(buttons).ToList();
            return Triggers.Instance.Save(triggers);
        }

        private static Dictionary<Logs.Enum.SystemCategoryType, List<LogCategoryEventItem>> ObtainSystemCategoryEvents()
        {
            return Enum.GetValues(typeof(Logs.Enum.SystemCategoryType)).Cast<Logs.Enum.SystemCategoryType>()
                .ToDictionary(t => t, t => SystemCategoryEventsDictionary.Instance.GetValues(t));
        }

        private static VirtualZoneCompositionStatusPacket ObtainVirtualZoneStatus()
        {
            var states = new Dictionary<long, long>();
            foreach (var zoneId in Panels.Instance.getVirtualZoneIdList())
            {
                states[zoneId] = Panels.Instance.getVirtualZoneById(zoneId)?.CompositionId ?? 0;
            }
            return new VirtualZoneCompositionStatusPacket(states, VirtualZoneCompositions.Instance.Items);
        }

        #endregion

        #region Access control

        private void AddAccessControl()
        {
            Reply(MessageType.getDeviceElements, msg => Torlaren.AppObjects.GetAll().ToList());
            Reply(MessageType.setDeviceElements, msg => Torlaren.AppObjects.TrySet(ItemsOf<AppObject>(msg)));
            Reply(MessageType.getAccessAreas, msg => Torlaren.AccessAreas.GetAll().ToList());
            Reply(MessageType.setAccessAreas, msg => Torlaren.AccessAreas.TrySet(ItemsOf<AccessArea>(msg)));
            Reply(MessageType.getAccessGroups, msg => Torlaren.AccessGroups.GetAll().ToList());
            Reply(MessageType.setAccessGroups, msg => Torlaren.AccessGroups.TrySet(ItemsOf<AccessGroup>(msg)));
            Reply(MessageType.getAccessCards, msg => Torlaren.Cards.GetAll().ToList());
            Reply(MessageType.setAccessCards, msg => Torlaren.Cards.TrySet(ItemsOf<CompositeCard>(msg)));
            Reply(MessageType.getAccessHolders, msg => Torlaren.AccessHolders.GetAll().ToList());
            Reply(MessageType.setAccessHolders, msg => Torlaren.AccessHolders.TrySet(ItemsOf<CompositePerson>(msg)));
            Reply(MessageType.getWeekSchedules, msg => Torlaren.WeekSchedules.GetAll().ToList());
            Reply(MessageType.setWeekSchedules, msg => Torlaren.WeekSchedules.TrySet(ItemsOf<CompositeWeekSchedule>(msg)));
            Reply(MessageType.getHolidaySchedules, msg => Torlaren.HolidaySchedules.GetAll().ToList());
            Reply(MessageType.setHolidaySchedules, msg => Torlaren.HolidaySchedules.TrySet(ItemsOf<CompositeHolidaySchedule>(msg)));
            Reply(MessageType.getCardFormats, msg => Torlaren.CardFormats.GetAll().ToList());
            Reply(MessageType.setCardFormats, msg => Torlaren.CardFormats.TrySet(ItemsOf<CompositeCardFormat>(msg)));
        }

        #endregion
    }
}
