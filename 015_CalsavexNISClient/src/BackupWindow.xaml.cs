/*
 * Provides a settings panel that has the server write a backup, restores a backup chosen on this
 * machine, and lists, downloads and deletes the backups the server holds. Save and load send the
 * shared BackupSettings object through MessagesSender, then askStateOfCommand polls the command's
 * state off the UI thread until it ends. Files move in numbered parts: uploads are cut into
 * Tools.bufferSize chunks, and downloads request part indexes until the server stops answering
 * filePartReady. The volatile stop flag, set by OnExit, ends the polling, download and removal
 * loops, and controls are re-enabled through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Client.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using System.Security.Principal;
using Utilities;
using Stream = System.IO.Stream;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for BackupWindow.xaml
    /// </summary>
    public partial class BackupWindow : CfgControl
    {
        private bool isLocalHost = false;
        /// <summary>
        /// Bound as DataContext and reused for every save and load, so Command, Path and
        /// OriginalFileName from an earlier operation stay set until they are overwritten.
        /// </summary>
        BackupSettings setting = null;
        /// <summary>
        /// Written on the UI thread by OnExit and read by worker loops; volatile so each loop
        /// iteration sees the latest value. askStateOfCommand resets it to false when it starts.
        /// </summary>
        volatile bool stop = false;

        public BackupWindow()
        {
            InitializeComponent();
            setting = new BackupSettings();
            this.DataContext = setting;
            
            // Only these two strings count as local, so any other address or host name, even one
            // that points at this machine, shows the log warning and uses remote transfer.
            if (ClientSide.Instance.sServerIP == "127.0.0.1" || ClientSide.Instance.sServerIP == "localhost")
            {
                this.isLocalHost = true;
                this.textWarningForLogs.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.isLocalHost = false;
                this.textWarningForLogs.Visibility = System.Windows.Visibility.Visible;
            }
            CreateBackupTab.Header = Translation.Texts.CreateBackup;
            BackupListTab.Header = Translation.Texts.Backups;

            // The server's backup list is loaded once here; after that it is reloaded only when
            // RemoveFromServer finishes.
            FillBackups();

            BackupPath = MessagesSender.Instance.GetBackupsPath();
            // A null reply is turned into an empty string, so bindings never see null.
            if (String.IsNullOrEmpty(BackupPath))
                BackupPath = "";
            // Download and remove stay disabled until the selection handler sees at least one
            // selected item.
            buttonDownloadBackup.IsEnabled = false;
            buttonRemove.IsEnabled= false;
        }

        /// <summary>
        /// Appends the server's backup files to the list view without clearing it, so callers clear
        /// Items first to avoid duplicates. Each item is a FileInfo whose ToString text is later
        /// sent back to the server as the file name in download and remove.
        /// </summary>
        private void FillBackups()
        {
            Backups = MessagesSender.Instance.GetListBackupsPath();
            foreach (System.IO.FileInfo f in Backups)
            {
                myBackupListView.Items.Add(f);
            }
        }

        /// <summary>
        /// Builds Backup_{version}_{time}, where every dot in the version becomes an underscore, so
        /// a.b.c turns into a_b_c. At 14:05:09 the time part starts with 140509_, followed by the
        /// two-digit day, the two-digit month and the four-digit year.
        /// </summary>
        private string GenerateFileName()
        {
            string version = Calsavex.NIS.Common.Kernel.Version.Replace('.', '_');
            DateTime dt = DateTime.Now;
            string time = string.Format("{0:HHmmss_ddMMyyyy}", dt);
            return string.Format("Backup_{0}_{1}", version, time);
        }

        /// <summary>
        /// Starts a server-side backup. The chosen path and the Save command go into setting, and
        /// if the server answers inProcess the window is locked while a background thread polls the
        /// command. Any other reply, or a cancelled dialog, leaves the window unchanged.
        /// </summary>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.FileName = GenerateFileName();
            // Windows file names ignore case, so the ".torlaren" filter used for loading also matches
            // files saved as ".Torlaren".
            dlg.DefaultExt = ".Torlaren"; // Default file extension
            dlg.Filter = "Backup file |*.Torlaren"; // Filter files by extension
            // Set the initial directory to the one where the .exe file is located
            string currentDirectory = System.Environment.CurrentDirectory;
            // RestoreDirectory makes the dialog put the process current directory back when it
            // closes, so it does not change where later relative paths resolve.
            dlg.RestoreDirectory = true;
            dlg.InitialDirectory = currentDirectory;

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();


            // Process open file dialog box results 
            if (result == true)
            {
                // setting.Path is the target on this machine; askStateOfCommand reads it back from
                // the completed command's data to know where the remote download must be written.
                setting.Path = dlg.FileName; 
                setting.Command = BackupCommandOption.Save;

                MessageTransfer replay = MessagesSender.Instance.SetCommandBackup(setting);

                if (replay != null && replay != null &&
                    replay.commandResult == CommandResult.inProcess)
                {
                    // The reply id ties later AskCommandState polls to this command;
                    // askStateOfCommand ignores replies that carry another id.
                    int commandId = replay.id;
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    backupMessageText.Text = Translation.dictionary.Instance["Working"];
                    // Passing false disables the option checkboxes, both buttons and the list tab
                    // and starts the indeterminate progress bar; askStateOfCommand passes true
                    // when polling ends.
                    setWaitingStateForWindow(false);

                    (new Thread(() =>
                    {
                        // Running on a background thread keeps the poll loop off the UI thread and
                        // does not keep the process alive after the window closes.
                        this.askStateOfCommand(commandId);
                    })
                    { IsBackground = true }).Start();
                }
            }
        }

        /// <summary>
        /// value is the enabled state: true re-enables the controls and stops the indeterminate
        /// progress, and false does the reverse. It touches UI elements, so it must run on the UI
        /// thread.
        /// </summary>
        private void setWaitingStateForWindow(bool value)
        {

            progressBarSearch.IsIndeterminate = !value;
            cbBackupIncludeEvents.IsEnabled = value;
            cbBackupIncludeReports.IsEnabled = value;
            buttonSave.IsEnabled = value;
            buttonLoad.IsEnabled = value;
            BackupListTab.IsEnabled = value;
        }


        /// <summary>
        /// Downloads the finished backup from the server's tempFile folder into a GUID-named file
        /// beside the target, requesting part 0, 1, 2 and so on every 500 ms. When the last reply
        /// is finishedFile, it copies the file over pathWithName, deletes the GUID file and asks
        /// the server to remove its own copy.
        /// </summary>
        private void getRemoteBackupFileFromServer(string pathWithName, string fileName)
        {
            
            bool run = true;
            PartFileTransfer msgTransfer = null;
            int i = 0;
            string dir = Path.GetDirectoryName(pathWithName);
            string file = String.Format("{0}", Guid.NewGuid());
            string filePath = String.Format("{0}\\{1}", dir, file);

            // The first pass runs because run is true and nothing has been received yet. After
            // that, only a filePartReady reply continues the loop, so a null or finished reply
            // ends it.
            while ((run && msgTransfer == null) ||
                (msgTransfer != null && msgTransfer.status == FileTransferStatus.filePartReady))
            {
                run = false;
                msgTransfer = MessagesSender.Instance.GetPartFileFromServer("tempFile", fileName, i);

                if (msgTransfer != null && msgTransfer.buffer != null)
                {
                    if (msgTransfer.status == FileTransferStatus.finishedFile ||
                    msgTransfer.status == FileTransferStatus.filePartReady)
                    {
                        // AppendAllBytes adds to the end of the file, so parts must arrive in
                        // index order. The fresh GUID name keeps data from any earlier download
                        // out of this file.
                        Tools.AppendAllBytes(filePath, msgTransfer.buffer);
                    }
                }

                i++;
                Thread.Sleep(500);
            }

            if (msgTransfer != null && msgTransfer.status == FileTransferStatus.finishedFile)
            {
                // Overwrite is allowed, so an existing file at the chosen path is replaced.
                File.Copy(filePath, pathWithName, true);
                File.Delete(filePath);
                MessagesSender.Instance.RemoveFile("tempFile\\" + fileName);
            }
        }

        /// <summary>
        /// For a server on this machine, reads the backup straight from serverPath plus tempFile,
        /// copies it to setting.Path and asks the server to remove its copy. serverPath is joined
        /// by plain concatenation, so it must end with a separator. If the file is absent, nothing
        /// happens.
        /// </summary>
        private void getLocalBackupFileFromServer(string serverPath, string fileName)
        {
            string path = serverPath + "tempFile\\" + fileName;
            if (File.Exists(path))
            {
                File.Copy(path, setting.Path, true);
                MessagesSender.Instance.RemoveFile("tempFile\\" + fileName);
            }
        }

        /// <summary>
        /// Polls the server every 500 ms for command id until it leaves inProcess or accepted, or
        /// until stop is set. A completed save fetches the result file (remotely or locally), a
        /// completed load logs the session out, and a failure shows the server's message. Called on
        /// a worker thread by both save and load.
        /// </summary>
        private void askStateOfCommand(int id)
        {
            stop= false;
            bool done = false;
            // A null reply, or a reply for another id, leaves done false, so the loop asks again
            // at once without the 500 ms pause.
            while(!stop && !done)
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.AskCommandState(id);
                if (msgTransfer != null  && msgTransfer != null && msgTransfer.id == id)
                {
                    if (msgTransfer.commandResult == CommandResult.inProcess ||
                        msgTransfer.commandResult == CommandResult.accepted )
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                    else if (msgTransfer.commandResult == CommandResult.completed)
                    {
                        // Only a BackupToTheFile reply carrying BackupSettings is acted on; any
                        // other completed reply just ends polling.
                        if (msgTransfer.commandType == CommandType.BackupToTheFile &&
                            msgTransfer.data is BackupSettings)
                        {
                            BackupSettings sett = (BackupSettings)msgTransfer.data;
                            if (sett != null && sett.Command == BackupCommandOption.Save)
                            {
                                // The result is the name of the backup the server created in its
                                // tempFile folder; both download helpers look it up under that
                                // name.
                                string fileName = msgTransfer.result as string;
                                if (!isLocalHost)
                                    getRemoteBackupFileFromServer(sett.Path, fileName);
                                else
                                    getLocalBackupFileFromServer(sett.ServerPath, fileName);

                                // Invoke blocks this worker until the status text is set on the UI
                                // thread.
                                Application.Current.Dispatcher.Invoke((Action)(() =>
                                {
                                    backupMessageText.Text = Translation.dictionary.Instance["Saved"];
                                }));

                            }
                            else if (sett != null && sett.Command == BackupCommandOption.Load)
                            {
                                // A finished restore ends the session. The break skips setting
                                // done, but the UI is still restored below.
                                ClientSide.Instance.Logout();
                                break;
                            }
                        }
                    }
                    else if (msgTransfer.commandResult == CommandResult.failed)
                    {
                        // The failure text is the server's result string; a result that is not a
                        // string sets the text to null.
                        this.Dispatcher.Invoke(() => backupMessageText.Text = msgTransfer.result as string);

                    }
                    
                    // Reached for completed, failed and any other state besides inProcess and
                    // accepted, so unknown states also end polling.
                    done = true;
                }
            }

            // Runs after stop, completion, failure or the Load break, clearing the wait cursor and
            // re-enabling the controls.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                setWaitingStateForWindow(true);
            }));
        }

        /// <summary>
        /// Places the chosen backup where the server can read it, then sends the Load command and
        /// polls it on the same worker thread. A remote server receives the file in parts at
        /// destinationPath. For a local server, the file is copied over destinationPath only when
        /// that path already exists.
        /// </summary>
        private void loadBackup(string sourceFile, string destinationPath)
        {
            //send to the server file
            if (!isLocalHost)
            {
                sendToServerBackupFile(sourceFile, destinationPath);
            }
            else
            {
                if (File.Exists(destinationPath))
                {
                    File.Copy(sourceFile, destinationPath, true);
                }
            }

            // The server restores from its own copy at destinationPath, not from the path chosen
            // in the dialog.
            setting.Path = destinationPath;
            MessageTransfer replay = MessagesSender.Instance.SetCommandBackup(setting);
            // Only an inProcess reply leads to polling, and the reply id links the polls to this
            // command.
            if (replay != null && replay != null &&
                replay.commandResult == CommandResult.inProcess)
            {
                int commandId = replay.id;
                askStateOfCommand(commandId);
            }

        }

        /// <summary>
        /// Lets the user pick a backup file, locks the window and runs loadBackup on a thread-pool
        /// task. The server's unique temp path is fetched on the UI thread before the task starts.
        /// </summary>
        private void buttonLoad_Click(object sender, RoutedEventArgs e)
        {
            setting.Command = BackupCommandOption.Load;
            // Set filter for file extension and default file extension
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".torlaren";
            dlg.Filter = "torlaren backup Files |*.torlaren";
            // Set the initial directory to the one where the .exe file is located
            string currentDirectory = System.Environment.CurrentDirectory;
            dlg.RestoreDirectory = true;
            dlg.InitialDirectory = currentDirectory;

            // Show dialog
            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                // Open document
                string sourceFile = dlg.FileName;

                // SafeFileName is the name without its folder; it reaches the server inside
                // setting alongside the temp path.
                setting.OriginalFileName = dlg.SafeFileName;

                backupMessageText.Text = Translation.dictionary.Instance["Processing"];
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                setWaitingStateForWindow(false);

                string destinationPath = MessagesSender.Instance.GetUniqeNameFromTempFileFromserver();
                Task.Factory.StartNew(() =>
                {
                    loadBackup(sourceFile, destinationPath);
                })
                ;
            }

        }

        /// <summary>
        /// Uploads sourceFile in parts of Tools.bufferSize bytes, each tagged with its part number
        /// and destinationPath, with 100 ms between sends. A false answer from the server stops the
        /// upload, and a missing source file sends nothing. With a 10-byte buffer and a 25-byte
        /// file, parts 0 and 1 carry 10 bytes each, and part 2 carries the last 5 bytes and ends
        /// the loop.
        /// </summary>
        private void sendToServerBackupFile(string sourceFile, string destinationPath)
        {
            int part = 0;
            bool run = true;
            bool isContinueSend = true;
            long fileSize = 0;
            byte[] buffer = null;
            // Byte offset of the current part; it is recomputed from part after each send.
            int startfrom = part * Tools.bufferSize;

            if (File.Exists(sourceFile))
            {
                using (Stream source = File.OpenRead(sourceFile))
                {
                    fileSize = source.Length;

                    while (run && isContinueSend != false)
                    {
                        // The >= test makes the part that reaches the end of the file the last
                        // one. A file exactly two buffers long goes as two parts, and an empty
                        // file as one empty part 0.
                        if (startfrom + Tools.bufferSize >= fileSize) //finish file
                        {
                            source.Position = startfrom;
                            int lastBufSize = (int)(fileSize - startfrom);
                            buffer = new byte[lastBufSize];
                            source.Read(buffer, 0, lastBufSize);
                            run = false;
                        }
                        else if (startfrom + Tools.bufferSize < fileSize)
                        {
                            source.Position = startfrom;
                            buffer = new byte[Tools.bufferSize];
                            source.Read(buffer, 0, Tools.bufferSize);
                        }

                        PartFileTransfer msgTransfer = new PartFileTransfer()
                        {
                            buffer = buffer,
                            filePart = part,
                            filePath = destinationPath
                        };
                        // The returned flag decides whether the next part is sent.
                        isContinueSend = MessagesSender.Instance.SendPartFileFromServer(msgTransfer);
                        Thread.Sleep(100);

                        part++;
                        startfrom = part * Tools.bufferSize;
                    }
                }
            }
        }

        /// <summary>
        /// Sets stop so the polling, download and removal loops end at their next check. Nothing
        /// here clears the flag; only askStateOfCommand resets it.
        /// </summary>
        internal override void OnExit()
        {
            this.stop = true;
        }

        /// <summary>
        /// Replaced on each FillBackups call with the list the server returned.
        /// </summary>
        public List<System.IO.FileInfo> Backups { get; set; }

        /// <summary>
        /// The server's backup folder as reported at construction; empty when the server returned
        /// null or an empty string.
        /// </summary>
        public string BackupPath { get; set; }


        public override string WindowName => Translation.dictionary.Instance["Backup"];

        public override Size WindowSize => new Size(300, 395);

        public override EnumButtons WindowButtons => EnumButtons.Exit;
        /// <summary>
        /// Download and remove are enabled exactly when at least one backup is selected.
        /// </summary>
        private void myBackupListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            buttonDownloadBackup.IsEnabled = myBackupListView.SelectedItems.Count > 0;
            buttonRemove.IsEnabled = myBackupListView.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Returns false instead of throwing when deletion fails for any reason, so the download
        /// loop can skip that file.
        /// </summary>
        private bool TryDeleteFile(String source)
        {
            bool res = false;
            try
            {
                File.Delete(source);
                res = true;
            }
            catch (Exception)
            {
                res = false;
            }
         
            return res;
        }

        /// <summary>
        /// res true means idle: the list, buttons and create tab are enabled, the animeeStoryboard
        /// resource is stopped, the overlay is hidden and the label reads Complete. false locks
        /// them and shows the downloading overlay. FindResource throws if the storyboard resource
        /// is not found.
        /// </summary>
        private void SetProgresVisibility(bool res)
        {

            myBackupListView.IsEnabled = res;
            buttonDownloadBackup.IsEnabled = res;
            CreateBackupTab.IsEnabled = res;
            buttonRemove.IsEnabled = res;
            System.Windows.Media.Animation.Storyboard sbAnimated = (System.Windows.Media.Animation.Storyboard)FindResource("animeeStoryboard");

            if (res)
            {
                sbAnimated.Stop();
            }
            else
            {
                sbAnimated.Begin();
            }

            progressControl.Visibility = res ? Visibility.Collapsed: Visibility.Visible;
            lblProgress.Content = res ? Translation.dictionary.Instance["Complete"] : Translation.dictionary.Instance["DOWNLOADING DATA"];
        }
        
        /// <summary>
        /// Asks for a target folder and starts one background download per selected backup, named
        /// after the item's text. An existing file is replaced only if the user agrees and it can
        /// be deleted. Otherwise allCount is lowered, so the x/y progress text counts only the
        /// files actually fetched.
        /// </summary>
        private void buttonDownloadBackup_Click(object sender, RoutedEventArgs e)
        {
            if (this.myBackupListView.SelectedItems.Count <=0)
            {
                MessageWindow.Show(Translation.dictionary.Instance["no file selected"], Translation.dictionary.Instance["Error"]);
                return;
            }

            // fCount counts finished downloads for this click; each download compares it with
            // allCount to decide when to unlock the window.
            fCount = 0;
            if (myBackupListView.Items.Count > 0)
            {
                var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
                string path = folderDialog.SelectedPath;
                // A cancelled dialog does not return OK, so nothing is downloaded.
                if (result.ToString() == "OK" && path != null)
                {
                    int allCount = myBackupListView.SelectedItems.Count;

                    SetProgresVisibility(false);

                    foreach (var item in myBackupListView.SelectedItems)
                    {
                        string fileName = item.ToString();
                        string destFile = path + "\\" + fileName;
                        if (File.Exists(destFile))
                        {
                            if (MessageWindow.Show(Translation.dictionary.Instance["WantReplaceExistingFile"] + " " + fileName, Translation.dictionary.Instance["warning"], MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                if (TryDeleteFile(destFile))
                                {
                                    getBackupsFromServer(fileName, destFile, allCount);
                                }
                                else
                                {
                                    // Lowering allCount keeps the final fCount == allCount check
                                    // reachable when a file is skipped.
                                    allCount--;
                                    Application.Current.Dispatcher.BeginInvoke(
                                                 DispatcherPriority.Normal,
                                                 new Action(() =>
                                                 {
                                                     statuslbl.Content = fCount.ToString() + "/" + allCount.ToString();
                                                 }));

                                    // Unlocks the window while this file is skipped; the next
                                    // getBackupsFromServer call locks it again.
                                    SetProgresVisibility(true);

                                    continue;
                                }

                            }
                            else
                            {
                                allCount--;
                                Application.Current.Dispatcher.BeginInvoke(
                                             DispatcherPriority.Normal,
                                             new Action(() =>
                                             {
                                                 statuslbl.Content = fCount.ToString() + "/" + allCount.ToString();
                                             }));

                                SetProgresVisibility(true);

                                continue;
                            }
                        }
                        else
                        {
                            getBackupsFromServer(fileName, destFile, allCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Downloads one backup from the server's backup store on a thread-pool task, requesting
        /// part 0, 1, 2 and so on every 500 ms and appending each to path. When the last part
        /// arrives, it raises fCount and updates the x/y label. If stop is set, the partial file is
        /// deleted; exceptions are logged and the controls are re-enabled.
        /// </summary>
        public void getBackupsFromServer(string fileName, string path, int allCount)
        {
            PartFileTransfer file = null;
            int index = 0;
            backupMessageText.Text = "";

            SetProgresVisibility(false);

            oTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    // file is null before the first request, so at least one part is requested; a
                    // null reply later also keeps the loop going with the next index.
                    while (file == null || (file != null && file.status == FileTransferStatus.filePartReady))
                    {
                        if (stop)
                        {
                            // Deleting the partly written file keeps an incomplete backup out of
                            // the chosen folder.
                            File.Delete(path);
                            return;
                        }

                        file = MessagesSender.Instance.GetBackupPartFileFromServer(fileName, index);

                        if (file != null && file.buffer != null)
                        {
                            if (file.status == FileTransferStatus.finishedFile ||
                                file.status == FileTransferStatus.filePartReady)
                            {
                                // Parts are appended in index order, so the file grows in the same
                                // order the server numbers them.
                                Tools.AppendAllBytes(path, file.buffer);
                            }
                        }

                        index++;
                        Thread.Sleep(500);
                    }

                    if (file.status == FileTransferStatus.finishedFile)
                    {
                        fCount++;
                        Application.Current.Dispatcher.BeginInvoke(
                                     DispatcherPriority.Normal,
                                     new Action(() =>
                                     {
                                         statuslbl.Content = fCount.ToString() + "/" + allCount.ToString();
                                         currName.Content = fileName;

                                         // With three files selected, the label goes 1/3, 2/3,
                                         // 3/3, and the window is unlocked only at 3/3.
                                         if (fCount == allCount)
                                         {
                                             SetProgresVisibility(true);
                                         }
                                     }));
                    }
                    else if (file.status == FileTransferStatus.failedFile)
                    {
                        backupMessageText.Text = Translation.dictionary.Instance["Error"];
                        myBackupListView.IsEnabled = true;
                        buttonDownloadBackup.IsEnabled = true;
                        buttonRemove.IsEnabled = true;
                        CreateBackupTab.IsEnabled = true;
                    }
                }
                catch (Exception ax)
                {
                    // BeginInvoke moves the control updates to the UI thread, because this catch
                    // runs on the worker task.
                    Application.Current.Dispatcher.BeginInvoke(
                                     DispatcherPriority.Normal,
                                     new Action(() =>
                                     {
                                         backupMessageText.Text = Translation.dictionary.Instance["Error"];
                                         myBackupListView.IsEnabled = true;
                                         buttonDownloadBackup.IsEnabled = true;
                                         buttonRemove.IsEnabled = true;
                                         CreateBackupTab.IsEnabled = true;
                                     }));
                    LogsTools.AddLogToFile("getBackupFromServer failed:  " + ax.Message);
                }
            }); ;
        }

        /// <summary>
        /// Locks the list and buttons, starts the progress animation with the removing label, and
        /// hands the selected items to RemoveFromServer. fileRemove is reset so it counts only the
        /// removals from this click.
        /// </summary>
        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (this.myBackupListView.SelectedItems.Count <= 0)
            {
                MessageWindow.Show(Translation.dictionary.Instance["no file selected"], Translation.dictionary.Instance["Error"]);
                return;
            }
            fileRemove = 0;
            if (myBackupListView.Items.Count > 0)
            {
                myBackupListView.IsEnabled = false;
                buttonDownloadBackup.IsEnabled = false;
                CreateBackupTab.IsEnabled = false;
                buttonRemove.IsEnabled = false;
                System.Windows.Media.Animation.Storyboard sbAnimated = (System.Windows.Media.Animation.Storyboard)FindResource("animeeStoryboard");
                sbAnimated.Begin();
                progressControl.Visibility = Visibility.Visible;
                lblProgress.Content = Translation.dictionary.Instance["REMOVING DATA"];

                RemoveFromServer();
            }
        }

        /// <summary>
        /// Set when a removal is refused, throws or is interrupted by stop; RemoveFromServer reads
        /// it to choose the status text.
        /// </summary>
        private bool filesError = false;
        private int fCount = 0;
        private int fileRemove = 0;
        /// <summary>
        /// Most recent download task; each getBackupsFromServer call replaces it.
        /// </summary>
        Task oTask;
        Task removeTask;

        /// <summary>
        /// The task only queues its work onto the UI thread, so the removal requests run on the
        /// dispatcher. A false reply or stop breaks the loop, while an exception marks the error
        /// and moves on to the next item. Afterwards the controls are re-enabled and the list is
        /// refetched from the server, or just cleared when every listed item was removed.
        /// </summary>
        private void RemoveFromServer()
        {
            removeTask = Task.Factory.StartNew(() =>
            {
                Application.Current.Dispatcher.BeginInvoke(
                             DispatcherPriority.Normal,
                             new Action(() =>
                             {
                                 foreach (var item in myBackupListView.SelectedItems)
                                 {
                                     if (stop)
                                     {
                                         filesError = true;
                                         break;
                                     }
                                     try
                                     {
                                         string fileName = item.ToString();
                                         if (!MessagesSender.Instance.RemoveBackupFile(fileName))
                                         {
                                             filesError = true;
                                             break;
                                         }
                                         else
                                         {
                                             fileRemove++;
                                             continue;
                                         }
                                     }
                                     catch (Exception e)
                                     {
                                         filesError = true;
                                         myBackupListView.IsEnabled = true;
                                         buttonDownloadBackup.IsEnabled = true;
                                         CreateBackupTab.IsEnabled = true;
                                         buttonRemove.IsEnabled = true;
                                         LogsTools.AddLogToFile("RemoveFromServer failed:  " + e.Message);
                                     }
                                 }
                                 // Called from the UI thread itself, Invoke runs the delegate
                                 // directly before the next lines execute.
                                 Application.Current.Dispatcher.Invoke((Action)(() =>
                                 {
                                     System.Windows.Media.Animation.Storyboard sbAnimated = (System.Windows.Media.Animation.Storyboard)FindResource("animeeStoryboard");
                                     sbAnimated.Stop();

                                     lblProgress.Content = Translation.dictionary.Instance["Complete"];
                                     progressControl.Visibility = Visibility.Collapsed;
                                 }));
                                 myBackupListView.IsEnabled = true;
                                 buttonRemove.IsEnabled = true;
                                 buttonDownloadBackup.IsEnabled = true;
                                 CreateBackupTab.IsEnabled = true;

                                 if (filesError)
                                 {
                                     backupMessageText.Text = Translation.dictionary.Instance["Error"];
                                 }
                                 else
                                 {
                                     backupMessageText.Text = "";
                                 }


                                 // With five items listed and two removed, 2 < 5, so the list is
                                 // cleared and refetched; removing all five leaves it empty
                                 // without asking the server.
                                 if (fileRemove < myBackupListView.Items.Count) //remove selected items from list
                                 {
                                     myBackupListView.Items.Clear();
                                     FillBackups();

                                 }
                                 else    //remove all files from the list
                                 {
                                     myBackupListView.Items.Clear();
                                 }

                             }));
            });
        }
    }
}
