/*
 * Defines the shared shape of every command: a Target, a lock object, and a MessageTransfer that
 * execute replaces as work proceeds while other threads poll getStatus. ReportingCommandBase adds
 * reporterStatus, which publishes an intermediate progress value while keeping the current
 * commandType.
 */
namespace Calsavex.NIS.Common.Comunication
{
    public abstract class CommandBase
    {
        public abstract void execute();
        protected bool isActive = true;

        protected CommandBase(object target)
        {
            Target = target;
            SyncStatus = new object();
            StatusMessage = new MessageTransfer { commandResult = CommandResult.initialState };
        }

        public object Target { get; private set; }

        protected MessageTransfer StatusMessage { get; set; }

        protected object SyncStatus { get; private set; }

        public MessageTransfer getStatus()
        {
            // Returns the reference held under the lock, not a copy.
            lock (SyncStatus)
                return StatusMessage;
        }

        public void stop()
        {
            isActive = false;
        }
    }

    public abstract class ReportingCommandBase : CommandBase
    {
        protected ReportingCommandBase(object target) : base(target)
        {
        }
        protected void reporterStatus(int i)
        {
            lock (SyncStatus)
            {
                var type = StatusMessage.commandType;
                // For example, reporterStatus(40) on a siemensRefreshPerson command yields
                // progress 40, isWorking and type siemensRefreshPerson, and drops any earlier
                // result.
                StatusMessage = new MessageTransfer { progress = i, commandType = type, commandResult = CommandResult.isWorking };
            }
        }
    }

}
