/*
 * Creates and restores zip backups of the application's data folders through one lazily created
 * shared instance. handleConfig is the entry point, and it runs under syncRoot. A save stages
 * Config, Panels, Audio, VisualElements and optionally Log and Reports into a fresh temp folder,
 * zips them into a reserved .torlaren file and returns that file's name. A load extracts a given
 * archive, checks and upgrades its version, and hands the files to restore.cmd. While either runs,
 * SimpleBackupWaitHandler blocks every registered backup element. syncRootForPath serialises the
 * naming of temp files and folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Threading;
using Logs.Enum;
using Calsavex.NIS.Common.Comunication;
using Utilities;
using Path = System.IO.Path;

namespace Calsavex.NIS.Common
{
    public class BackupEngine
    {
        /// <summary>
        /// Guards singleton creation and also serialises whole handleConfig calls, so only one save
        /// or load runs at a time.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Serialises choosing and creating unique names in the temp directory, and also the final
        /// rename of a finished archive, so two callers cannot pick the same name.
        /// </summary>
        private static object syncRootForPath = new Object();
        /// <summary>
        /// Name of the file inside each backup that holds the Kernel.Version of the server that
        /// made it. A load reads it back before falling back to the archive's file name.
        /// </summary>
        private const string VersionFileName = "version.ver";

        /// <summary>
        /// volatile so that the unlocked null check in Instance sees a fully published object.
        /// </summary>
        private static volatile BackupEngine instance;

        private BackupEngine()
        {
        }

        public static BackupEngine Instance
        {
            get
            {
                // The check outside the lock skips locking once the instance exists. The second
                // check inside the lock stops two threads that both saw null from creating two
                // instances.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new BackupEngine();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns the temp directory joined with a newly created empty ".torlaren" file, so that path
        /// already exists on disk when it is returned.
        /// </summary>
        public string getPathToUniqeBackupFile()
        {
            // createUniqeBackupFile returns only the bare file name, so the temp directory is
            // prefixed here. The prefix is joined by plain concatenation, so it is expected to end
            // with a path separator.
            var path = DirTools.getTempFilePath + createUniqeBackupFile();
            return path;
        }
        string createUniqeBackupFile()
        {
            lock (syncRootForPath)
            {
                if (!Directory.Exists(DirTools.getTempFilePath))
                    Directory.CreateDirectory(DirTools.getTempFilePath);
                // Existing names are compared without the .torlaren extension, which matches the
                // bare tick-based candidate built on the next lines.
                string[] allreadyExisted = Directory.GetFiles(DirTools.getTempFilePath, "*.torlaren").Select(path => Path.GetFileNameWithoutExtension(path)).ToArray();
                // Two calls within one tick produce the same candidate, so the existing names are
                // passed along to SetOrGenerateUniqeName.
                var name = DateTime.Now.Ticks.ToString();
                name = Tools.SetOrGenerateUniqeName(allreadyExisted, name) + ".torlaren";
                // The empty file is created and disposed at once, still under the lock, so the
                // chosen name is taken on disk before another caller lists the directory.
                using (File.Create(DirTools.getTempFilePath + name))
                {
                }
                return name;
            }
        }
        /// <summary>
        /// crreate folder with uniqe name 
        /// </summary>
        /// <returns></returns>
        public string createUniqeBackupFolder()
        {
            lock (syncRootForPath)
            {
                string name = "";
                if (!File.Exists(DirTools.getTempFilePath))
                    Directory.CreateDirectory(DirTools.getTempFilePath);
                string[] allreadyExisted = Directory.GetDirectories(DirTools.getTempFilePath).Select(xx => new DirectoryInfo(xx).Name).ToArray();
                name = DateTime.Now.Ticks.ToString();
                name = Tools.SetOrGenerateUniqeName(allreadyExisted, name);

                // The folder is created before the lock is released, which reserves the name. Only
                // the bare name is returned, and callers prefix a temp path themselves.
                Directory.CreateDirectory(DirTools.getTempFilePath + name);
                return name;

            }
        }

        /// <summary>
        /// Runs the save or load described by setting and reports the outcome through the return
        /// value and the out parameters. A save returns the reserved archive's name in uniqeName,
        /// and a load leaves it empty. progressReporter is passed on to both paths.
        /// </summary>
        public bool handleConfig(BackupSettings setting, progressReportDel progressReporter, out string uniqeName, out string error)
        {
            lock (syncRoot)
            {
                uniqeName = "";
                if (setting != null)
                {
                    if (setting.Command == BackupCommandOption.Save)
                    {
                        error = String.Empty;
                        // Read-only mode is switched on for the whole save. The finally block
                        // switches it off again even when saveBackup throws.
                        Kernel.Instance.SetReadOnlyMode(true);
                        bool ok;
                        try
                        {
                            Kernel.Instance.AddLog(new AppLog(Logs.Enum.LogType.BackupStart, Log.GetTypeDescription(Logs.Enum.LogType.BackupStart)));
                            // The staging folder is reserved first; saveBackup then fills it, zips
                            // it and deletes it.
                            string folderName = createUniqeBackupFolder();
                            ok = saveBackup(setting, progressReporter, folderName, out uniqeName);
                        }
                        finally
                        {
                            Kernel.Instance.SetReadOnlyMode(false);
                        }
                        // Start, end or error is logged around each save. Loads are not logged
                        // here.
                        if (ok)
                            Kernel.Instance.AddLog(new AppLog(Logs.Enum.LogType.BackupEnded, Log.GetTypeDescription(Logs.Enum.LogType.BackupEnded)));
                        else
                            Kernel.Instance.AddLog(new AppLog(Logs.Enum.LogType.BackupErrorOccured, Log.GetTypeDescription(Logs.Enum.LogType.BackupErrorOccured) + " " + error));
                        return ok;
                    }
                    else if (setting.Command == BackupCommandOption.Load)
                    {
                        return loadBackup(setting, progressReporter, out error);
                    }
                }
            }
            // Reached when setting is null or its command is neither Save nor Load.
            error = Translation.dictionary.Instance["Error"];
            return false;
        }

        /// <summary>
        /// Copies the data folders into the staging folder, writes the version file, zips the
        /// folder without compression and renames the archive to a newly reserved .torlaren name.
        /// Each failed copy returns false at once and unblocks the backup elements itself, because
        /// those early returns skip the UnblockAll at the end. uniqeFile holds the reserved archive
        /// name once one has been created, and is empty before that. It keeps that name even when a
        /// later step throws and the method returns false.
        /// </summary>
        bool saveBackup(BackupSettings setting, progressReportDel progressReporter, string uniqueFolder, out string uniqeFile)
        {
            // Blocks every registered backup element for the duration of the work, so each exit
            // path below must call UnblockAll.
            SimpleBackupWaitHandler.BlockAll();
            string fileName = "";
            bool ok = false;
            try
            {
                string pathToServerTempDir = AppDomain.CurrentDomain.BaseDirectory + "tempFile\\" + uniqueFolder;
                string pathToConfig = AppDomain.CurrentDomain.BaseDirectory + "Config";
                string pathToBackupConfig = pathToServerTempDir + "\\Config";

                // Assigning null first drops any handler left by an earlier caller, such as
                // CreateBackupReaction. Copy errors are then logged only by
                // OnBackupDirectoryException.
                DirTools.OnExceptionRaised = null;
                DirTools.OnExceptionRaised += OnBackupDirectoryException;
                // DirTools.Copy reports failure through its return value. A false result abandons
                // the backup and leaves the partly filled staging folder in place.
                if (!DirTools.Copy(pathToConfig, pathToBackupConfig))
                {
                    SimpleBackupWaitHandler.UnblockAll();
                    uniqeFile = "";
                    return false;
                }

                string pathToPanels = AppDomain.CurrentDomain.BaseDirectory + "Panels";
                string pathToBackupPanels = pathToServerTempDir + "\\Panels";
                if (!DirTools.Copy(pathToPanels, pathToBackupPanels))
                {
                    SimpleBackupWaitHandler.UnblockAll();
                    uniqeFile = "";
                    return false;
                }
                string pathToAudio = AppDomain.CurrentDomain.BaseDirectory + "Audio";
                string pathToBackupAudio = pathToServerTempDir + "\\Audio";

                if (!DirTools.Copy(pathToAudio, pathToBackupAudio))
                {
                    SimpleBackupWaitHandler.UnblockAll();
                    uniqeFile = "";
                    return false;
                }
                string pathToVisualElements = AppDomain.CurrentDomain.BaseDirectory + "VisualElements";
                string pathToBackupVisual = pathToServerTempDir + "\\VisualElements";

                if (!DirTools.Copy(pathToVisualElements, pathToBackupVisual))
                {
                    SimpleBackupWaitHandler.UnblockAll();
                    uniqeFile = "";
                    return false;
                }

                // When logs are excluded, an empty Log folder is still created, so every archive
                // has the same top-level folders. Reports below follows the same rule.
                if (setting.IncludeLogs)
                {
                    string pathToLogs = AppDomain.CurrentDomain.BaseDirectory + "Log";
                    string pathToBackupLog = pathToServerTempDir + "\\Log";
                    if (!DirTools.Copy(pathToLogs, pathToBackupLog))
                    {
                        SimpleBackupWaitHandler.UnblockAll();
                        uniqeFile = "";
                        return false;
                    }
                }
                else
                {
                    Directory.CreateDirectory(pathToServerTempDir + "\\Log");
                }
                if (setting.IncludeReports)
                {
                    string pathToReports = AppDomain.CurrentDomain.BaseDirectory + "Reports";
                    string pathToBackupReport = pathToServerTempDir + "\\Reports";
                    if (!DirTools.Copy(pathToReports, pathToBackupReport))
                    {
                        SimpleBackupWaitHandler.UnblockAll();
                        uniqeFile = "";
                        return false;
                    }
                }
                else
                {
                    Directory.CreateDirectory(pathToServerTempDir + "\\Reports");
                }

                // Add version file into backup
                CreateVersionFile(pathToServerTempDir);

                var folderToZip = pathToServerTempDir;
                // A second name is reserved for the archive. This creates an empty .torlaren file,
                // which is replaced only once the zip is complete.
                fileName = createUniqeBackupFile();
                uniqeFile = fileName;
                // The zip is written under a ".venotmp" name and only renamed to the reserved
                // ".torlaren" name once it is complete. A reader of the final name therefore never
                // sees a half-written archive.
                string fileNameToSave = fileName + "tmp";
                if (File.Exists(fileNameToSave))
                    File.Delete(fileNameToSave);
                if (!File.Exists(fileNameToSave))
                {

                    // Passing false for includeBaseDirectory puts Config, Panels and the other
                    // folders at the archive root. loadBackup relies on this when it reads
                    // VisualElements and the version file directly under its extraction folder.
                    ZipFile.CreateFromDirectory(folderToZip, AppDomain.CurrentDomain.BaseDirectory + "tempFile\\" + fileNameToSave, CompressionLevel.NoCompression, false);
                    // The staging folder is deleted only after the zip has been written.
                    Directory.Delete(folderToZip, true);
                    // The rename is done under syncRootForPath, so it cannot interleave with
                    // another caller that is listing or reserving names in the temp directory.
                    lock (syncRootForPath)
                    {
                        DirTools.moveFile(AppDomain.CurrentDomain.BaseDirectory + "tempFile\\" + fileNameToSave, AppDomain.CurrentDomain.BaseDirectory + "tempFile\\" + fileName);
                    }

                }
                else
                {
                    LogsTools.AddLogToFile("nie można było otworzyć pliku ponieważ plik nie został usunięty");
                }
                ok = true;
            }
            catch (Exception e)
            {
                ok = false;
                LogsTools.AddErrorToFileWithInnerExceptions("Save backup error: ", e);
                if (String.IsNullOrEmpty(fileName))
                    uniqeFile = "";
                else
                    uniqeFile = fileName;
            }
            // Reached both on success and after a caught exception, so the elements blocked at the
            // start are released in either case.
            SimpleBackupWaitHandler.UnblockAll();
            if (String.IsNullOrEmpty(fileName))
                uniqeFile = "";
            else
                uniqeFile = fileName;
            return ok;
        }

        /// <summary>
        /// Attached to DirTools.OnExceptionRaised by saveBackup. It only logs, and the copy's own
        /// return value decides whether the backup continues.
        /// </summary>
        void OnBackupDirectoryException(object sender, Exception e)
        {
            LogsTools.AddErrorToFileWithInnerExceptions("BackupEngine directory error: ", e);
        }
        /// <summary>
        /// Extracts the archive at config.Path into a fresh temp folder, upgrades its configuration
        /// if needed, merges the visual elements and starts restore.cmd. The method returns as soon
        /// as the script has started. A missing archive file gives false with the generic error. An
        /// exception is logged and also gives false.
        /// </summary>
        bool loadBackup(BackupSettings config, progressReportDel progressReporter, out string error)
        {
            bool ok = true;
            string path = "";
            string unZipUniqeFolderName = "";
            string unZipTo = "";


            SimpleBackupWaitHandler.BlockAll();
            // The generic error is preset so that the copy failures below carry a message.
            // TryUpdateBackup replaces it with its own text.
            error = Translation.dictionary.Instance["Error"];

            try
            {
                path = config.Path;
                unZipUniqeFolderName = createUniqeBackupFolder();
                unZipTo = DirTools.getTempFilePath + unZipUniqeFolderName;
                if (File.Exists(path))
                {
                    // ZipFile.ExtractToDirectory throws if a file it would write already exists,
                    // and the freshly reserved folder is empty.
                    ZipFile.ExtractToDirectory(path, unZipTo);

                    if (!TryUpdateBackup(config, unZipTo, out error))
                    {
                        SimpleBackupWaitHandler.UnblockAll();
                        return false;
                    }

                    // The version file is removed after the version check, so restore.cmd does not
                    // receive it with the restored data.
                    var versionFile = Path.Combine(unZipTo, VersionFileName);
                    if (File.Exists(versionFile))
                        File.Delete(versionFile);



                    // VisualElementsCombined is first filled with the current visual elements, and
                    // then the backup's copy is laid over it. This puts elements from both sources
                    // there, with the backup copied second.
                    if (!DirTools.Copy(AppDomain.CurrentDomain.BaseDirectory + "\\VisualElements", AppDomain.CurrentDomain.BaseDirectory + "\\VisualElementsCombined"))
                    {
                        SimpleBackupWaitHandler.UnblockAll();
                        return false;
                    }
                    if (!DirTools.Copy(unZipTo + "\\VisualElements", AppDomain.CurrentDomain.BaseDirectory + "\\VisualElementsCombined"))
                    {
                        SimpleBackupWaitHandler.UnblockAll();
                        return false;
                    }
                    ProcessStartInfo P = new ProcessStartInfo();
                    P.FileName = AppDomain.CurrentDomain.BaseDirectory + "restore.cmd";
                    // Builds two double-quoted arguments: the extraction folder with a trailing
                    // backslash appended, then the application base directory.
                    P.Arguments = "\"" + unZipTo + @"\" + "\" \"" + AppDomain.CurrentDomain.BaseDirectory + "\"";

                    // Process.Start does not wait for the script to finish, so success here means
                    // only that the script was launched.
                    Process.Start(P);
                    error = "";
                    ok = true;
                }
                else
                {
                    ok = false;
                    error = Translation.dictionary.Instance["Error"];
                }
            }
            catch (Exception e)
            {
                SimpleBackupWaitHandler.UnblockAll();
                LogsTools.AddErrorToFileWithInnerExceptions("Load backup error: ", e);
                error = Translation.dictionary.Instance["Error"];
                return false;
            }
            SimpleBackupWaitHandler.UnblockAll();
            return ok;
        }

        void P_Exited(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Writes Kernel.Version as the file's only content. TryExtractVersion reads back its first
        /// line.
        /// </summary>
        private void CreateVersionFile(string directory) 
        {
            using (var writer = File.CreateText(Path.Combine(directory, VersionFileName)))
            {
                writer.Write(Kernel.Version);
            }
        }

        /// <summary>
        /// Supplies the updater for the restored configuration. It must be set before any load
        /// reaches the update step.
        /// </summary>
        public IConfigurationUpdaterFabric updateGeneratorFabric { get; set; }
        
        /// <summary>
        /// Takes the version from the archive's version file if one could be read, and otherwise
        /// from the original file name. A backup newer than the running server is refused. With
        /// Kernel.Version 1.8.28, a backup of version 1.9.0 is refused, while 1.8.5 goes on to the
        /// updater with an empty error.
        /// </summary>
        private bool TryUpdateBackup(BackupSettings settings, string directory, out string error)
        {
            var version = TryExtractVersion(directory);
            if (version == null)
                version = TryExtractVersion(settings);

            if (version == null)
            {
                error = Translation.dictionary.Instance["Unknown version of the backup. Please rename the backup file to reflect proper version. Use the following name format: '*_X_Y_ZZ.torlaren'. For example backup created in version 1.8.28: 'backup_1_8_28.torlaren'"];
                return false;
            }

            var serverVersion = Tools.ParseVersion(Kernel.Version);
            if (version > serverVersion)
            {
                error = Translation.dictionary.Instance["BackupError.CannotLoadTheBackupCreatedInHigherVersion."];
                return false;
            }
            else
            {
                error = String.Empty;
            }

            var updater = updateGeneratorFabric.getUpdater(directory + "\\Config\\", LogsTools.LogPath);
            return TryUpdateBackup(updater, version);
        }

        /// <summary>
        /// Returns true when no update is needed or the update succeeds. Returns false when
        /// PerformUpdate reports failure or either call throws; an exception is logged first.
        /// </summary>
        private bool TryUpdateBackup(IUpdater updater, Version version)
        {
            try
            {
                if (!updater.RequiresUpdate(version))
                    return true;

                if (updater.PerformUpdate(version))
                    return true;
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("Update backup error: " + e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Reads the first line of the version file. A missing or unreadable file is logged and
        /// yields null, so the caller can fall back to the file name.
        /// </summary>
        private Version TryExtractVersion(string directory) 
        {
            var path = Path.Combine(directory, VersionFileName);
            Version version = null;
            try
            {
                using (var reader = File.OpenText(path))
                {
                    version = Tools.ParseVersion(reader.ReadLine());
                }

            }
            catch(Exception e)
            {
                LogsTools.AddLogToFile("Version file error: " + e.ToString());
            }

            return version;
        }



        private Version TryExtractVersion(BackupSettings settings)
        {
            // Matches "_major_minor_patch" with a one-digit major version and one- or two-digit
            // minor and patch. For example, "backup_1_8_28.torlaren" gives version 1.8.28.
            var r = new System.Text.RegularExpressions.Regex(@"_(\d{1}_\d{1,2}_\d{1,2})A?G?");
            // Names made by CreateBackupReaction.GenerateFileName fit this pattern when
            // Kernel.Version has three parts and a one-digit major. For version 1.8.28 the name
            // starts with Backup_1_8_28_, and the first match is _1_8_28.
            var match = r.Match(settings.OriginalFileName);

            // Group 1 holds only the digits and underscores, so replacing the underscores with
            // dots yields a string Version can parse, such as 1.8.28.
            if (match.Success)
                return new Version(match.Groups[1].Value.Replace('_', '.'));

            LogsTools.AddLogToFile("Backup file name error");
            return null;
        }
    }
}
