/*
 * Pulls all users from a Siemens device and reports them as the command result. The device object
 * itself is the Target, so execute casts it back rather than looking it up by id. updateAllUser
 * decides success, after which GetSiemensPersonel supplies the result data.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public class SiemensRefreshPersonCommand : ReportingCommandBase
    {
        public SiemensRefreshPersonCommand(Siemens device) : base(device)
        {
            StatusMessage.commandType = CommandType.siemensRefreshPerson;
        }
	    
	    
        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandType = CommandType.siemensRefreshPerson, commandResult = CommandResult.isWorking, progress = 0 };
            var divece = (Siemens)Target; 
          
            // Both branches finish at progress 100: isFinish on a true return, and errorResult
            // carrying the translated Communication error on false.
            if (divece.updateAllUser())
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandType = CommandType.siemensRefreshPerson, progress = 100, commandResult = CommandResult.isFinish, result = StatusMessage.result = divece.GetSiemensPersonel() };
            else
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer { commandType = CommandType.siemensRefreshPerson, progress = 100, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
        }        
    }
}
