/*
 * Two commands send a Calteto person's key to the Calteto device that person belongs to. Each
 * execute finds the person in the shared Persons list by id and finds the device in AppObjects
 * through the person's CaltetoId. It then calls the device and publishes the outcome as a
 * MessageTransfer under SyncStatus. The device call returns a string: empty means success, and
 * anything else is treated as an error text.
 */
namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// Issues a key for a Calteto person looked up by id in the shared Persons store.
    /// </summary>
    public class CaltetoAddKeyCommand : CommandBase
    {
        /// <summary>
        /// The person id is kept as Target and unboxed back to long in execute.
        /// </summary>
        public CaltetoAddKeyCommand( long personId ) : base(personId )
        {
            StatusMessage.commandType = CommandType.caltetoAddKey;
        }

        public override void execute()
        {
            lock( SyncStatus )
            {
                StatusMessage = new MessageTransfer() { commandResult = CommandResult.isWorking, progress = 0 };
            }

            var personId = (long)Target;
            var person = Persons.Instance.LPersons.Find(x => x.Id == personId) as CaltetoPerson;
            // A missing person, a person that is not a CaltetoPerson, or an unknown CaltetoId all end
            // in the communication-error branch.
            var calteto = person != null ? AppObjects.Instance.GetAppObjectById(person.CaltetoId) as Calteto : null;

            if( calteto != null )
            {
                var result = calteto.UserAddKey( person );
                // An empty string from UserAddKey means the key was added; the finished status
                // then carries the person id as result.
                if( string.IsNullOrEmpty( result ) )
                {
                    lock( SyncStatus )
                    {
                        StatusMessage = new MessageTransfer() { progress = 100, result = personId, commandResult = CommandResult.isFinish, commandType = CommandType.caltetoAddKey };
                    }
                }
                else
                {
                    // A non-empty string is still reported as isFinish, not errorResult, with the
                    // text as result, so a client tells success from failure by whether result is
                    // the id or a string.
                    lock( SyncStatus )
                    {
                        StatusMessage = new MessageTransfer() { progress = 100, result = result, commandResult = CommandResult.isFinish, commandType = CommandType.caltetoAddKey };
                    }
                }
            }
            else
            {
                lock( SyncStatus )
                {
                    // Only this branch, where no device call was made, uses errorResult.
                    StatusMessage = new MessageTransfer() { commandType = CommandType.caltetoAddKey, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance[ "Communication error" ] };
                }
            }
        }
    }

    /// <summary>
    /// Rewrites an existing key for a Calteto person; the outcome rules match CaltetoAddKeyCommand.
    /// </summary>
    public class CaltetoUpdateKeyCommand : CommandBase
    {
        public CaltetoUpdateKeyCommand( long personId ) : base(personId )
        {
            StatusMessage.commandType = CommandType.caltetoUpdateKey;
        }

        public override void execute()
        {
            lock( SyncStatus )
            {
                StatusMessage = new MessageTransfer() { commandResult = CommandResult.isWorking, progress = 0 };
            }

            var personId = (long)Target;
            var person = Persons.Instance.LPersons.Find(x => x.Id == personId) as CaltetoPerson;
            // Same lookup chain as the add command: a missing person, a person that is not a
            // CaltetoPerson or an unknown CaltetoId leaves calteto null.
            var calteto = person != null ? AppObjects.Instance.GetAppObjectById(person.CaltetoId) as Calteto : null;

            if( calteto != null )
            {
                var result = calteto.UserUpdateKey( person );
                // Empty text from UserUpdateKey means success, and the person id becomes the
                // result.
                if( string.IsNullOrEmpty( result ) )
                {
                    lock( SyncStatus )
                    {
                        StatusMessage = new MessageTransfer() { progress = 100, result = personId, commandResult = CommandResult.isFinish, commandType = CommandType.caltetoUpdateKey };
                    }
                }
                else
                {
                    // Device-reported failures are published as isFinish with the error text as
                    // result, matching the add command.
                    lock( SyncStatus )
                    {
                        StatusMessage = new MessageTransfer() { progress = 100, result = result, commandResult = CommandResult.isFinish, commandType = CommandType.caltetoUpdateKey };
                    }
                }
            }
            else
            {
                lock( SyncStatus )
                {
                    // Only reached when the person or its Calteto device could not be resolved.
                    StatusMessage = new MessageTransfer() { commandType = CommandType.caltetoUpdateKey, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance[ "Communication error" ] };
                }
            }
        }
    }
}
