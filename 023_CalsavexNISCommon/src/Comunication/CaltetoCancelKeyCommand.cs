/*
 * Cancels the key of one Calteto person. execute finds the person by id in the Persons singleton,
 * resolves the Calteto server through the person's CaltetoId, and asks that server to cancel the
 * key. The server call returns a string. A null or empty string puts the person id in the result,
 * and any other string is returned as the result itself. Both of those paths finish with isFinish
 * at progress 100.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public class CaltetoCancelKeyCommand : CommandBase
    {
        public CaltetoCancelKeyCommand(long personId) : base(personId)
        {
            StatusMessage.commandType = CommandType.caltetoCancelKey;
        }
	    

        public override void execute()
        {
            lock (SyncStatus)
                StatusMessage = new MessageTransfer { commandResult = CommandResult.isWorking, progress = 0 };
            var personId = (long) Target;

            // Find returns null when no person has this id, and the "as" cast yields null for a
            // person that is not a CaltetoPerson; the next line reads person.CaltetoId only for a found person.
            var person = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Find(x => x.Id == personId) as CaltetoPerson;
            var caltetoServer = person == null ? null : SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(person.CaltetoId) as Calteto;
            // A person that could not be resolved, or a CaltetoId whose object is not a Calteto,
            // arrives here as null and ends in a Communication error.
            if (caltetoServer != null)
            {
                var result = caltetoServer.UserCancelKey(person);
                if (string.IsNullOrEmpty(result))
                {
                    lock (SyncStatus)
                        StatusMessage = new MessageTransfer(){progress = 100, result = personId, commandResult = CommandResult.isFinish, commandType = CommandType.caltetoCancelKey};
                }
                else
                {
                    lock (SyncStatus)
                        StatusMessage = new MessageTransfer(){progress = 100, result = result, commandResult = CommandResult.isFinish, commandType = CommandType.caltetoCancelKey};
                }
            }
            else
            {
                lock (SyncStatus)
                    StatusMessage = new MessageTransfer(){commandType = CommandType.caltetoCancelKey, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"]};
            }
        }        
    }
}
