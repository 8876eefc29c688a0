/*
 * Wraps Saik server operations as pollable commands: refreshing personnel, timezones, employee
 * groups and key permissions, and saving timezones and employee groups. Every execute follows the
 * same path. It publishes isWorking at progress 0, looks up a SaikServer by id in the AppObjects
 * singleton and calls one server method. It then publishes isFinish with the returned data, or
 * errorResult with a translated text. The save commands take a SaikPersonnelInfo, using its
 * ServerId as Target and its Timezones or Groups list as the payload. Server methods that take a
 * ref message have that text appended to the Communication error string on failure.
 */
using Calsavex.NIS.Common.Saik;

namespace Calsavex.NIS.Common.Comunication
{
    public class SaikPersonelRefresh : CommandBase
    {
        public SaikPersonelRefresh(long targetId) : base(targetId)
        {
            StatusMessage.commandType = CommandType.SaikRefreshPersons;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.SaikRefreshPersons, progress = 0 };
            var serverSaik = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as SaikServer;
            // The as cast gives null for an object that is not a SaikServer. The command then
            // stops with NOT FOUND at progress 100 and never calls the server.
            if (serverSaik == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshPersons, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            SaikPersonnelInfo saikRestPersonnelInfo;
            // ActualisePersonnel fills saikRestPersonnelInfo, which becomes the result only when
            // the call returns true.
            if (serverSaik.ActualisePersonnel(out saikRestPersonnelInfo))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.SaikRefreshPersons, result = saikRestPersonnelInfo, progress = 100 };
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshPersons, result = Translation.dictionary.Instance["Communication error"] };
            }
        }
    }


    /// <summary>
    /// Saves a set of timezones to the Saik server named by the info's ServerId, and returns the
    /// list the server hands back.
    /// </summary>
    public class SaikTimezonesSave : CommandBase
    {
        /// <summary>
        /// Holds the timezones to save. The constructor replaces this initial list with the
        /// reference that info.Timezones returns.
        /// </summary>
        System.Collections.Generic.List<SaikTimeZone> groups = new System.Collections.Generic.List<SaikTimeZone>();
        /// <summary>
        /// info must be non-null, because its ServerId is read for the base constructor call before
        /// this body runs.
        /// </summary>
        public SaikTimezonesSave(SaikPersonnelInfo info) : base(info.ServerId)
        {
            this.groups = info.Timezones;
            StatusMessage.commandType = CommandType.SaikSaveTimezones;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.SaikSaveTimezones, progress = 0 };
            var serverSaik = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as SaikServer;
            if (serverSaik == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikSaveTimezones, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            // message starts empty and is passed by ref, so SaveTimezones may write failure detail
            // into it.
            var message = "";
            System.Collections.Generic.List<SaikTimeZone> list = new System.Collections.Generic.List<SaikTimeZone>();
            // The out argument overwrites the list created on the line above, so on true the
            // result is whatever SaveTimezones assigns.
            if (serverSaik.SaveTimezones(ref message, groups, out list))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.SaikSaveTimezones, result = list, progress = 100 };
            }
            else
            {
                // For example, if SaveTimezones leaves message as "x", result becomes the
                // translated Communication error text, a space, then x. If message is still empty,
                // the result ends in a trailing space.
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikSaveTimezones,result= Translation.dictionary.Instance["Communication error"] + " " + message };
            }
        }
    }

    public class SaikEmployeeGroupSave : CommandBase
    {
        System.Collections.Generic.List<SaikEmployeeGroup> groups = new System.Collections.Generic.List<SaikEmployeeGroup>();
        /// <summary>
        /// Works like SaikTimezonesSave, but the payload is info.Groups and the server call is
        /// SaveEmployeeGroups. A null info throws before the body runs.
        /// </summary>
        public SaikEmployeeGroupSave(SaikPersonnelInfo info) : base(info.ServerId)
        {
            this.groups = info.Groups;
            StatusMessage.commandType = CommandType.SaikSaveEmployeeGroups;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.SaikSaveEmployeeGroups, progress = 0 };
            var serverSaik = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as SaikServer;
            if (serverSaik == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikSaveEmployeeGroups, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            var message = "";
            System.Collections.Generic.List<SaikEmployeeGroup> list = new System.Collections.Generic.List<SaikEmployeeGroup>();
            // SaveEmployeeGroups returns the saved groups through out, and that list becomes the
            // finished result.
            if (serverSaik.SaveEmployeeGroups(ref message, groups, out list))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.SaikSaveEmployeeGroups, result = list, progress = 100 };
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikSaveEmployeeGroups, result = Translation.dictionary.Instance["Communication error"] + " " + message };
            }
        }
    }

    public class SaikTimezoneRefresh : CommandBase
    {
        /// <summary>
        /// The type is set on the initial message, so getStatus reports SaikRefreshTimezones even
        /// before execute runs.
        /// </summary>
        public SaikTimezoneRefresh(long targetId) : base(targetId)
        {
            StatusMessage.commandType = CommandType.SaikRefreshTimezones;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.SaikRefreshTimezones, progress = 0 };
            var saikServer = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as SaikServer;
            if (saikServer == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshTimezones, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            var message = "";
            // Unlike the other Saik refreshes, this call returns no list through out. The result
            // is the server's Timezones property, read after ActualiseTimezones reports true.
            if (saikServer.ActualiseTimezones(ref message))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.SaikRefreshTimezones, result = saikServer.Timezones, progress = 100 };
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshTimezones, result = Translation.dictionary.Instance["Communication error"] + " " + message };
            }
        }
    }

    /// <summary>
    /// Fetches the employee groups currently on the Saik server and returns them as a list; nothing
    /// is saved.
    /// </summary>
    public class SaikEmployeeGroupRefresh : CommandBase
    {
        public SaikEmployeeGroupRefresh(long targetId) : base(targetId)
        {
            StatusMessage.commandType = CommandType.SaikRefreshEmployeeGroups;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.SaikRefreshEmployeeGroups, progress = 0 };
            var serverSaik = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as SaikServer;
            if (serverSaik == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshEmployeeGroups, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            var message = "";
            System.Collections.Generic.List<SaikEmployeeGroup> list = new System.Collections.Generic.List<SaikEmployeeGroup>();
            // GetGroups returns the groups through out. On failure, the text from message is
            // appended after Communication error, as in the save commands.
            if (serverSaik.GetGroups(ref message, out list))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.SaikRefreshEmployeeGroups, result = list, progress = 100 };
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshEmployeeGroups,result= Translation.dictionary.Instance["Communication error"] + " " + message };
            }
        }
    }

    public class SaikKeyPermissionRefresh : CommandBase
    {
        public SaikKeyPermissionRefresh(long targetId) : base(targetId)
        {
            StatusMessage.commandType = CommandType.SaikRefreshKeyPermissions;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.SaikRefreshKeyPermissions, progress = 0 };
            var serverSaik = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as SaikServer;
            if (serverSaik == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshKeyPermissions, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            var message = "";
            System.Collections.Generic.List<SaikKeyItemTransfer> list = new System.Collections.Generic.List<SaikKeyItemTransfer>();
            // GetKeys returns SaikKeyItemTransfer entries through out. The list is the result only
            // on true; otherwise errorResult carries the message text.
            if (serverSaik.GetKeys(ref message, out list))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.SaikRefreshKeyPermissions, result = list, progress = 100 };
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.SaikRefreshKeyPermissions, result = Translation.dictionary.Instance["Communication error"] + " " + message };
            }
        }
    }
}
