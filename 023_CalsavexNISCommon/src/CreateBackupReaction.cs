/*
 * A reaction that asks the server, through a command message, to make a full backup, then moves
 * the finished archive into the configured backup folder under a versioned, timestamped name.
 * Execute builds Save settings from HasLogs and HasReports and queues a doBackup command. It then
 * polls the command's state in AskForState on a background task. Desc builds the reaction's text
 * from the same flags.
 */
using System;
using System.IO;
using Calsavex.NIS.Common.Comunication;
using Utilities;

using System.Windows.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
	[Serializable]
    public class CreateBackupReaction : CommandReaction
    {
        /// <summary>
        /// Cleared at the start of each AskForState call and set when a final result arrives. It is
        /// volatile so the polling loop sees writes from another thread, and it is excluded from
        /// XML serialization.
        /// </summary>
        [XmlIgnore]
        public volatile bool stop;
		public bool HasLogs { get; set; }
		public bool HasReports { get; set; }
		public string Path { get; set;}
		public BackupMethod Method { get; set; }
        /// <summary>
        /// Returns a translated label for Full and an empty string for every other method, which
        /// leaves a double space in Desc.
        /// </summary>
        string GetMethodTypeDescription()
        {
            string str = "";
            switch (Method)
            {
                case BackupMethod.Full:
                    str = Translation.dictionary.Instance["FullBackup"];
                    break;
                default:
                    break;
            }
            return str;
        }
        public override string Desc
		{
			get
			{
                string str = "";
				// With both flags set, the text is the translated word for Backup, then the method
				// label, then the translated Logs and Reports words in parentheses.
				if(HasLogs && HasReports)
				{
                    str = string.Format("{0} {1} ({2} {3})",Translation.Texts.Backup, GetMethodTypeDescription(),Translation.Texts.Logs,Translation.Texts.Reports);
				}
				else if (HasLogs)
				{
                    str = string.Format("{0} {1} ({2})", Translation.Texts.Backup, GetMethodTypeDescription(), Translation.Texts.Logs);
                }
                else if (HasReports)
                {
                    str = string.Format("{0} {1} ({2})",Translation.Texts.Backup, GetMethodTypeDescription(), Translation.Texts.Reports);
                }
                else
                {
                    str = string.Format("{0} {1} ",Translation.Texts.Backup, GetMethodTypeDescription());
                }
				return str;
			}
		}
        public CreateBackupReaction()
        {
            this.Method = BackupMethod.Full;
        }
        public CreateBackupReaction(BackupMethod m)
        {
            this.Method = m;
        }
        /// <summary>
        /// Builds Backup_&lt;version&gt;_&lt;time&gt;_&lt;date&gt;: the dots of Kernel.Version
        /// become underscores, and the local time is written as HHmmss followed by ddMMyyyy. For
        /// version 1.8.28 the name begins with Backup_1_8_28_, a prefix that BackupEngine's
        /// file-name version parser recognises when loading.
        /// </summary>
        string GenerateFileName()
        {
            String version = Kernel.Version.Replace('.', '_');
            DateTime t = DateTime.Now;
            string s = String.Format("{0:HHmmss_ddMMyyyy}", t);

            return string.Format("Backup_{0}_{1}",version,s);
        }
        public override void Execute(object source)
        {
            try
            {
                
                // Only the full method is handled. Any other value returns without sending
                // anything.
                if (Method == BackupMethod.Full)
                {
                    BackupSettings tosend = new BackupSettings();
                    tosend.Command = BackupCommandOption.Save;
                    tosend.IncludeLogs = HasLogs;
                    // The backup folder is created here, before the command is sent, so the later
                    // move has a destination.
                    string backupFolder = SingletonServerSetting.Instance.BackupsPath;
                    if (!Directory.Exists(backupFolder))
                    {
                        Directory.CreateDirectory(backupFolder);
                    }
                    tosend.IncludeReports = HasReports;


                    // Clears handlers left by earlier users of DirTools, so directory errors from
                    // here on are logged by OnBackupCreateDirectory.
                    DirTools.OnExceptionRaised = null;
                    DirTools.OnExceptionRaised += OnBackupCreateDirectory;
                    // The returned message is the one whose id AskForState matches against
                    // results.
                    var ms = CommandMessages.Instance.createAndAddCommandMessage(new MessageTransfer() { commandType = CommandType.doBackup, data = tosend });

                    // Polling runs on a separate task so Execute returns at once. The backup
                    // folder is captured for the final move.
                    Task.Factory.StartNew(() => AskForState(ms, backupFolder));
                }
            }
            catch (Exception e)
            {
                // The failure path turns read-only mode off, unblocks all backup elements and logs
                // a backup error, both in the kernel log and to file.
                Kernel.Instance.SetReadOnlyMode(false);
                SimpleBackupWaitHandler.UnblockAll();
                Kernel.Instance.AddLog(new AppLog(Logs.Enum.LogType.BackupErrorOccured, Log.GetTypeDescription(Logs.Enum.LogType.BackupErrorOccured)));
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("CreateBackupReaction error: ", e);
            }
        }
        void OnBackupCreateDirectory(object sender, Exception e)
        {
            Utilities.LogsTools.AddErrorToFileWithInnerExceptions("CreateBackupReaction directory error: ", e);
        }
        /// <summary>
        /// waits on server rsult of answer if response is isFinsh gets description 
        /// </summary>
        /// <param name="ms"></param>
        public void AskForState(MessageTransfer ms, string backupFolder)
        {
           
            // Reset on each call, so the same reaction object polls again for a later backup.
            this.stop = false;

            if (ms != null)
            {
                if (ms != null)
                {
                    // Polling starts only while the message is still in its initial state.
                    // Otherwise the method returns without checking.
                    if (ms.commandResult == CommandResult.initialState)
                    {
                        while (!stop)
                        {
                            // Each pass asks CommandMessages for the current state. A null result,
                            // or one for another id, loops again at once. Only the working and
                            // initial states sleep 500 ms.
                            MessageTransfer result = CommandMessages.Instance.checkResultOfCommand(ms);

                            if (result != null)
                            {
                                if (result != null)
                                {
                                    if (result.id == ms.id)
                                    {
                                        if (result.commandResult == CommandResult.isWorking || result.commandResult == CommandResult.initialState)
                                        {
                                            System.Threading.Thread.Sleep(500);
                                        }
                                        else
                                        {
                                            if (result.commandResult == CommandResult.isFinish)
                                            {
                                                if (result.commandType == CommandType.doBackup)
                                                {
                                                    BackupSettings ba = result.data as BackupSettings;
                                                    if (ba != null)
                                                    {
                                                        if (ba.Command == BackupCommandOption.Save)
                                                        {
                                                            // result.result is read as the archive name under
                                                            // ServerPath\tempFile. That file is moved into
                                                            // backupFolder under a GenerateFileName name with
                                                            // the .torlaren extension.
                                                            string uniqueFile = result.result as string;
                                                            if (DirTools.moveFile(ba.ServerPath + "tempFile\\" + uniqueFile, backupFolder + "\\" + GenerateFileName() + ".torlaren"))
                                                            {
                                                                // The source is deleted only after a successful
                                                                // move. A failed move is logged as a backup error
                                                                // instead.
                                                                File.Delete(ba.ServerPath + "tempFile\\" + uniqueFile);
                                                            }
                                                            else
                                                            {
                                                                Kernel.Instance.AddLog(new AppLog(Logs.Enum.LogType.BackupErrorOccured, Log.GetTypeDescription(Logs.Enum.LogType.BackupErrorOccured)));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (result.commandResult == CommandResult.errorResult)
                                            {
                                                Console.WriteLine("error error");
                                                // The server's error text in result.result is
                                                // appended to the kernel log entry.
                                                Kernel.Instance.AddLog(new AppLog(Logs.Enum.LogType.BackupErrorOccured, Log.GetTypeDescription(Logs.Enum.LogType.BackupErrorOccured) + " " + (string)result.result));
                                            }
                                            // Any state other than working or initial ends the
                                            // loop, whether the backup finished, failed or
                                            // returned something else.
                                            stop = true;
                                        }
                                    }
                                }
                            }
                        }
                       
                    }
                }
            }
        }
    }
}
