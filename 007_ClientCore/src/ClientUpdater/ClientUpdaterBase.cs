/*
 * Prepares a fresh temporary folder under the user's application data folder, connects to the
 * updater service at the server's address, picks an update file whose name contains the server
 * version, then downloads and starts it on a background task. CanDownload must run first and
 * return true, because it sets updaterConnection and fileName, which StartDownloadUpdate and the
 * background download read. DownloadCompleted reports the result, where true means failure. On
 * success the event is raised before the downloaded file is started.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Calsavex.NIS.Common.ClientSide;
using System.Threading;
using System.Threading.Tasks;
using Utilities;


namespace Client.Core.ClientUpdater
{
    public class ClientUpdaterBase
    {
        private string tempDirectoryPath;
        private string folderOnServer;
        private UpdaterConnection updaterConnection;
        private string fileName;
        private string tempFullPath;

        public ClientUpdaterBase()
        {
            folderOnServer = "Update";
            // The path ends with a backslash, so StartDownloadUpdate can append fileName directly
            // to build the full download path.
            tempDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\"+ Kernel.AppName +"\\";
        }

        public bool CanDownload()
        {
            // Every call deletes and recreates the temporary folder, so any file from an earlier
            // download is removed.
            if (CheckTemporaryDirectoryPath())
            {
                try
                {
                    updaterConnection = new UpdaterConnection(ClientSide.Instance.ServerIP);
                }
                catch
                {
                    // If the connection cannot be created, the method reports that there is
                    // nothing to download.
                    return false;
                }
                fileName = ObtainUpdateFileNameFromServer();
                // This is false when the server lists no acceptable name, because FirstOrDefault
                // then returns null.
                return !string.IsNullOrEmpty(fileName);
            }
            return false;
        }

        private bool CheckTemporaryDirectoryPath()
        {
            try
            {
                if (!string.IsNullOrEmpty(tempDirectoryPath))
                {
                    if (Directory.Exists(tempDirectoryPath))
                    {
                        Directory.Delete(tempDirectoryPath,true);
                        Thread.Sleep(100);
                    }
                    Directory.CreateDirectory(tempDirectoryPath);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {             
                return false;
            }
        }

        private string ObtainUpdateFileNameFromServer()
        {
            List<string> updateFilesNames = updaterConnection.ObtainUpdateFilesNames(folderOnServer);
            string serVersion = ClientSide.Instance.ServerVersion;
            // The first match in the server's order wins. For example, with server version "2.1",
            // "setup_2.1.exe" is chosen, while "../setup_2.1.exe" is skipped because it contains a
            // path separator.
            return updateFilesNames.FirstOrDefault(x => IsPlainFileName(x) && x.Contains(serVersion));
        }

        private static bool IsPlainFileName(string name)
        {
            // Rejecting invalid file-name characters and the "." and ".." names keeps the name
            // joined onto tempDirectoryPath inside that folder.
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name != "."
                && name != "..";
        }

        public void StartDownloadUpdate()
        {
            tempFullPath = tempDirectoryPath + fileName;
            // The download runs on a thread-pool task, so the caller returns at once and learns
            // the result only through DownloadCompleted.
            Task.Factory.StartNew(() => {
                DoDownloading();
            });
        }

        private void DoDownloading()
        {
            try
            {
                updaterConnection.DownloadFile(folderOnServer,fileName, tempFullPath);
            }
            catch (Exception)
            {
                // Any exception from the transfer is reported as a failure, and nothing is
                // launched. Handlers run on the background thread.
                RaiseDownloadCompleted(true);
                return;
            }
            AfterDownloading();
        }

        private void AfterDownloading()
        {
            // Success is judged only by whether the file exists at the target path.
            if (File.Exists(tempFullPath))
            {
                RaiseDownloadCompleted(false);
                Process.Start(tempFullPath);
            }
            else
            {
                RaiseDownloadCompleted(true);

            }
        }

        public event EventHandler<bool> DownloadCompleted;

        private void RaiseDownloadCompleted(bool failed)
        {
            // The delegate is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null reference.
            var handlers = DownloadCompleted;
            handlers?.Invoke(this, failed);
        }
    }
}
