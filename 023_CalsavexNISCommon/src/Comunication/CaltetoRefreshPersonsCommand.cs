/*
 * Synchronises the users of one Calteto server found by id in AppObjects. execute publishes
 * isWorking and calls SynchronizeUsers. On true it finishes with the server id as the result. On
 * false it still finishes with isFinish at progress 100, but carries the translated Error text.
 * Only an object that is not a Calteto yields errorResult.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public class CaltetoRefreshPersonsCommand : CommandBase
    {
        public CaltetoRefreshPersonsCommand(long caltetoId) : base(caltetoId)
        {
            StatusMessage.commandType = CommandType.caltetoRefreshPersons;
        }
	    
	    
        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, progress = 0 };
            var caltetoId = (long) Target;

            var caltetoServer = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(caltetoId) as Calteto;
            if (caltetoServer != null)
            {
                var resultSynchronize=caltetoServer.SynchronizeUsers();
                // Both outcomes of SynchronizeUsers set commandResult to isFinish, so a caller
                // tells success from failure by whether result holds the long id or a string.
                if (resultSynchronize)
                {
                    lock (SyncStatus)
                        StatusMessage = new MessageTransfer(){progress = 100, result = caltetoId, commandResult = CommandResult.isFinish, commandType = CommandType.caltetoRefreshPersons};
                }
                else
                {
                    lock (SyncStatus)
                        StatusMessage = new MessageTransfer(){progress = 100, result = Translation.dictionary.Instance["Error"], commandResult = CommandResult.isFinish, commandType = CommandType.caltetoRefreshPersons};
                }
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer(){commandType = CommandType.caltetoRefreshPersons, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"]};
            }
        }        
    }
} 
