/*
 * Runs two personnel operations against an AssaServer found by id in the AppObjects singleton: one
 * refreshes personnel, the other submits edits. Each execute publishes an isWorking message at
 * progress 0, then looks the server up and calls it. It then replaces the status with a finished
 * message carrying the returned AssaPersonnelInfo, or with an error carrying a translated text.
 * Every status change is made under SyncStatus by assigning a new MessageTransfer, so getStatus
 * callers get one whole message at a time.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public class AssaRefreshPersonnelCommand : CommandBase
    {
        /// <summary>
        /// The long is boxed into Target by CommandBase, so the (long) unbox in execute matches it.
        /// Setting commandType here labels the initialState message that getStatus returns before
        /// execute starts.
        /// </summary>
        public AssaRefreshPersonnelCommand(long targetId) : base(targetId)
        {
            StatusMessage.commandType = CommandType.assaRefreshPersonnel;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.assaRefreshPersonnel, progress = 0 };
            var serverAssa = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as AssaServer;
            // The as cast yields null when the object is not an AssaServer. A null ends the
            // command with a NOT FOUND error at progress 100, and no server call is made.
            if (serverAssa == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.assaRefreshPersonnel, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            AssaPersonnelInfo info;
            // ActualisePersonnel reports success through its return value, and only on true is
            // info handed back as the result.
            if (serverAssa.ActualisePersonnel(out info))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.assaRefreshPersonnel, result = info, progress = 100 };
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.assaRefreshPersonnel, result = Translation.dictionary.Instance["Communication error"] };
            }
        }
    }

    public class AssaEditPersonnelCommand : CommandBase
    {
        AssaEditPersonnelInfo info;
        /// <summary>
        /// info.ServerId is read before the body runs, so a null info throws here. The server id
        /// becomes Target, while the whole info object is kept for EditPersonnel.
        /// </summary>
        public AssaEditPersonnelCommand(AssaEditPersonnelInfo info) : base(info.ServerId)
        {
            this.info = info;
            StatusMessage.commandType = CommandType.assaEditPersonnel;
        }


        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, commandType = CommandType.assaEditPersonnel, progress = 0 };
            var serverAssa = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long)Target) as AssaServer;
            if (serverAssa == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.assaEditPersonnel, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100 };
                return;
            }
            AssaPersonnelInfo infoResult;
            if (serverAssa.EditPersonnel(info,out infoResult))
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.isFinish, commandType = CommandType.assaEditPersonnel, result = infoResult, progress = 100 };
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandResult = CommandResult.errorResult, commandType = CommandType.assaEditPersonnel, result = Translation.dictionary.Instance["Communication error"] };
            }
        }
       
    }
}
