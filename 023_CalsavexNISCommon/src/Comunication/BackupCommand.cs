/*
 * Runs two long-running jobs: a backup driven by BackupEngine and a full user refresh on an
 * Integra panel. Each execute first publishes an isWorking MessageTransfer. It then gives
 * reporterStatus to the engine or device so progress can be reported while the work runs. Last, it
 * replaces StatusMessage with a finished or error message, which readers take under SyncStatus.
 */
using System;
using Utilities;

namespace Calsavex.NIS.Common.Comunication
{
    public class BackupCommand : ReportingCommandBase
    {
        public BackupCommand(BackupSettings setting)
            : base(setting)
        {
            // The settings are attached to the status from construction, so the message carries
            // them even before execute runs.
            StatusMessage.commandType = CommandType.doBackup;
            StatusMessage.data = setting;
        }

        public override void execute()
        {
            var setting = (BackupSettings)Target;
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.doBackup , commandResult = CommandResult.isWorking, progress = 0, data = setting};
            }
            var result = string.Empty;
            try
            {
                string json;
                // handleConfig hands back the produced JSON and an error text through out
                // parameters; the JSON becomes the result of the finished status.
                if (BackupEngine.Instance.handleConfig(setting, reporterStatus, out json, out result))
                {
                    // The server's base directory is written into the settings before they are
                    // published as data of the finished status.
                    setting.ServerPath = AppDomain.CurrentDomain.BaseDirectory;

                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.doBackup, progress = 100, commandResult = CommandResult.isFinish, result = json, data = setting };
                    }
                }
                else
                {
                    // When the engine reports failure, read-only mode is switched off and every
                    // waiter held by SimpleBackupWaitHandler is released, the same cleanup the
                    // catch block does.
                    Kernel.Instance.SetReadOnlyMode(false);
                    SimpleBackupWaitHandler.UnblockAll();
                    // An empty error text from handleConfig is replaced by the translated "Unknown
                    // error".
                    StatusMessage = new MessageTransfer() { commandType = CommandType.doBackup, commandResult = CommandResult.errorResult, result = string.IsNullOrEmpty(result) ? Translation.dictionary.Instance["Unknown error"] : result, data = setting };
                }
            }
            catch (Exception x)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Backup Execute error: ", x);
                Kernel.Instance.SetReadOnlyMode(false);
                SimpleBackupWaitHandler.UnblockAll( );
                // The exception text is appended to whatever error text was set: "Disk full" and
                // "IO" give "Disk full IO", while an empty text gives the translated "Unknown
                // error" followed directly by the message with no space.
                StatusMessage = new MessageTransfer() { commandType = CommandType.doBackup, commandResult = CommandResult.errorResult, result = string.IsNullOrEmpty(result) ? Translation.dictionary.Instance["Unknown error"] + x.Message : result + " " + x.Message , data = setting };
            }
        }
    }

    public class IntegraRefreshPerson : ReportingCommandBase
    {
        public IntegraRefreshPerson(long IntegraId): base(IntegraId)
        {
            StatusMessage.commandType = CommandType.integraRefreshPerson;
        }

        public override void execute()
        {
            lock (SyncStatus)
            {
                StatusMessage = new MessageTransfer() { commandType = CommandType.integraRefreshPerson, commandResult = CommandResult.isWorking, progress = 0 };
            }

            // Target holds the device id given to the constructor, not the device object, and is
            // unboxed back to long here.
            long devId = (long)Target;
            IntegraEthn integra = AppObjects.Instance.GetAppObjectById(devId) as IntegraEthn;
            if (integra != null)
            {
                string error;
                // isActive is passed by reference, so the device call can read and change the
                // command's flag while it works; on success the status carries the panel's
                // personnel list from GetSatelPersonnel.
                if (integra.UpdateAllUser(reporterStatus, out error, ref isActive))
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraRefreshPerson, progress = 100, commandResult = CommandResult.isFinish, result = integra.GetSatelPersonnel() };
                    }
                }
                else
                {
                    lock (SyncStatus)
                    {
                        StatusMessage = new MessageTransfer() { commandType = CommandType.integraRefreshPerson, commandResult = CommandResult.errorResult, result = error};
                    }
                }
            }
            else
            {
                lock (SyncStatus)
                {
                    // Reached when no object has the id or the object found is not an IntegraEthn.
                    StatusMessage = new MessageTransfer() { commandType = CommandType.integraRefreshPerson, commandResult = CommandResult.errorResult, result = Translation.dictionary.Instance["Communication error"] };
                }
            }
        }
    }
}
