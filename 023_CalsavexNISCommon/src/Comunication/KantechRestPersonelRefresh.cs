/*
 * Refreshes card and personnel data from a KantechRestServer looked up by id in AppObjects,
 * publishing each stage through the CommandBase status message. RefreshCardsNew fills a
 * KantechRestPersonnelInfo, which becomes the finished result. An object that is not a
 * KantechRestServer, or a false return from the server, turns into errorResult with a translated
 * text.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public class KantechRestPersonelRefresh : CommandBase
    {
        public KantechRestPersonelRefresh(long targetId) : base(targetId)
        {
            // Callers that poll getStatus see kantechRestRefreshCards as the type of this command,
            // both before and during execution.
            StatusMessage.commandType = CommandType.kantechRestRefreshCards;
        }
	    
	    
        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer{commandResult = CommandResult.isWorking, commandType = CommandType.kantechRestRefreshCards, progress = 0};
            var kantechRestServer = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((long) Target) as KantechRestServer;
            if (kantechRestServer == null)
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer{commandResult = CommandResult.errorResult, commandType = CommandType.kantechRestRefreshCards, result = Translation.dictionary.Instance["NOT FOUND"], progress = 100};                
                return;
            }
            KantechRestPersonnelInfo kantechRestPersonnelInfo;
            // Without braces, each branch is a single lock statement, and the else binds to this
            // if, not to the lock.
            if (kantechRestServer.RefreshCardsNew(out kantechRestPersonnelInfo))
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer{commandResult = CommandResult.isFinish, commandType = CommandType.kantechRestRefreshCards, result = kantechRestPersonnelInfo, progress = 100};                
            else
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer{commandResult = CommandResult.errorResult, commandType = CommandType.kantechRestRefreshCards, result = Translation.dictionary.Instance["Communication error"]};                
        }        
    }
}
