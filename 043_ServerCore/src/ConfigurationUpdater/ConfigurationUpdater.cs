/*
 * Runs the configuration migration as a single all-or-nothing operation. The constructor builds
 * the upgrade steps, sorts them by ReleaseVersion and takes the highest as this object's own
 * ReleaseVersion. PerformUpdate first zips the configuration directory. It then runs, in sorted
 * order, each step whose RequiresUpdate accepts the starting version, and stops at the first step
 * that returns false or throws. Its finally block restores the directory from the zip when the run
 * did not succeed and deletes the zip in every case; _zipFilePath carries the archive location
 * between CreateBackup, RestoreBackup and DeleteBackup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.IO.Compression;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    public class ConfigurationUpdater : ConfigurationUpdaterBase
    {
        #region Fields

        /// <summary>
        /// Steps in ascending ReleaseVersion order after the constructor's sort; RequiresUpdate and
        /// PerformUpdate both walk them in this order.
        /// </summary>
        IList<IUpdater> _updaters;
        /// <summary>
        /// Path of the current backup archive, null when no backup exists; that null makes
        /// RestoreBackup and DeleteBackup do nothing.
        /// </summary>
        string _zipFilePath = null;
        /// <summary>
        /// Provides the random number appended after the second-resolution timestamp in each backup
        /// file name.
        /// </summary>
        Random _random;

        #endregion

        #region Constructors

        public ConfigurationUpdater(string configurationDirectory, string logDirectory)
            : base(configurationDirectory, logDirectory)
        {
            // The order written here does not decide execution order, because the list is
            // re-sorted right below.
            var updaters = new List<IUpdater>
            {
                new MyRestartRefactoringUpdater(configurationDirectory, logDirectory),
                new ScenariosUpdater(configurationDirectory, logDirectory),
                new IdUpdater(configurationDirectory, logDirectory),
                new RelativeParametersUpdater(configurationDirectory, logDirectory),
                new MonitorNbUpdater(configurationDirectory, logDirectory),
                new TransparencyToOpacityUpdaterFirst(configurationDirectory,logDirectory),
                new TransparencyToOpacityUpdaterSecond(configurationDirectory,logDirectory),
                new KaDeUpdater(configurationDirectory, logDirectory),
                new SortingIndexUpdater(configurationDirectory, logDirectory),
                new VisualElementsIdUpdater(configurationDirectory, logDirectory),
                new MinimizeButtonUpdater(configurationDirectory, logDirectory),
                new FilterTemplatesUpdater(configurationDirectory, logDirectory),
                new GroupsWithUsersUpdater(configurationDirectory, logDirectory),
                new SequenceNumberUpdater(configurationDirectory, logDirectory),
                new NLogUpdater(configurationDirectory, logDirectory),
                new PrioritiesAndColorsUpdater(configurationDirectory, logDirectory),
                new SchedulesUpdater(configurationDirectory, logDirectory),
                new PanelsCleanerUpdater(configurationDirectory, logDirectory),
                new AppObjectsGalaxyCleanerUpdater(configurationDirectory, logDirectory),
                new OperatorsTargetReactionUpdater(configurationDirectory, logDirectory),
                new GenerateRaportReactionUpdater(configurationDirectory, logDirectory),
                new ZonesLayerNbUpdater(configurationDirectory, logDirectory),
                new ConfigOneElementSettingToServerSetting(configurationDirectory, logDirectory),
                new ConfigXmlToDB(configurationDirectory, logDirectory),
                new Polon6000ModbusUpdater(configurationDirectory, logDirectory),
                new GenerateRaportReactionFixUpdater(configurationDirectory, logDirectory),
                new ZonesElementOpacityUpdater(configurationDirectory, logDirectory),
                new DeviceElementPanelCleaner(configurationDirectory, logDirectory),
                new Polon6000ParentUpdater(configurationDirectory, logDirectory),
                new Polon6000ExtendedSlaveUpdater(configurationDirectory, logDirectory),
                new PasswordEncryptedUpdater(configurationDirectory, logDirectory),
                new VisualElementsV1000Change(configurationDirectory, logDirectory),
                new AlarmBarUpdater(configurationDirectory, logDirectory),
                new AddLogCategory(configurationDirectory, logDirectory),
                new CounterVariableUpdater(configurationDirectory, logDirectory),
				new _1._15.Polon6000ModbusSlaveLinearElementUpdater(configurationDirectory, logDirectory),
                new KantechRestPersonUpdater(configurationDirectory, logDirectory),
                new DuplicateVisualElementsCleaner(configurationDirectory, logDirectory),
                new AssaAbloyElementsUpdater(configurationDirectory, logDirectory),
				new Polon6000ZoneGroupUpdater(configurationDirectory, logDirectory),
                new KantechRestRemoveNotUsedPersonsUpdater(configurationDirectory, logDirectory),
                new OperatorTargetOnAppAlarmReaction(configurationDirectory, logDirectory),
                new MailActionEncryptUpdater(configurationDirectory, logDirectory),
				new FilterExcludedToIncludedElementsUpdater(configurationDirectory, logDirectory),
				new SleeperUpdater(configurationDirectory, logDirectory),
				new KantechRestTimeoutUpdater(configurationDirectory, logDirectory)
            };

            updaters.Sort((x, y) => x.ReleaseVersion.CompareTo(y.ReleaseVersion));
            _updaters = updaters;

            if (_updaters.Count > 0)
            {
                // After the sort the last entry holds the highest release version, so the
                // aggregate reports the newest step's release.
                ReleaseVersion = _updaters[_updaters.Count - 1].ReleaseVersion;
            }
            else
            {
                ReleaseVersion = new Version(1, 0, 0);
            }

            _random = new Random();
        }

        #endregion

        /// <summary>
        /// Returns true as soon as one step needs the given version upgraded, and false only when
        /// every step declines.
        /// </summary>
        public override bool RequiresUpdate(Version version)
        {
            foreach (var updater in _updaters)
            {
                if (updater.RequiresUpdate(version))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool PerformUpdate(Version version)
        {
            bool ok = false;

            try
            {
                // The backup is taken before any step runs; if CreateBackup itself throws,
                // _zipFilePath stays null, so the finally block neither restores nor deletes
                // anything.
                CreateBackup();

                var message = $"Updating configuration from version " +
                    $"{version?.ToString()} to version {Kernel.Version} ";

                Log(message + "...");

                // A step that does not require an update is skipped. A step whose PerformUpdate
                // returns false ends the run with false while ok is still false, so the finally
                // block restores the backup.
                foreach (var updater in _updaters)
                {
                    if (updater != null)
                    {
                        System.Console.WriteLine(updater.ToString());
                    }

                    if (updater.RequiresUpdate(version) && !updater.PerformUpdate(version))
                    {
                        Log(message + $"FAILED" + updater.ToString());
                        return false;
                    }
                }

                // ok becomes true only after every step has passed, and the finally block checks
                // it because that block also runs after each return above.
                ok = true;

                Log(message + "SUCCEEDED");

                return ok;
            }
            catch (Exception ex)
            {
                // A throwing step is logged and reported as failure; ok stays false, so the backup
                // is restored.
                Log(ex.ToString());
                return false;
            }
            finally
            {
                if (!ok)
                {
                    RestoreBackup();
                }

                // The archive is removed after a success and after a restore alike.
                DeleteBackup();
            }
        }

        /// <summary>
        /// Places the zip in the parent of ConfigurationDirectory, which has to end with a
        /// backslash. For C:\App\Config\ the backward search starts before the final backslash and
        /// finds index 6. Remove(6, 7) strips \Config and leaves C:\App\, so the file becomes
        /// C:\App\config_&lt;yyyyMMdd_HHmmss&gt;_&lt;random&gt;.zip, outside the directory being
        /// zipped.
        /// </summary>
        private void CreateBackup()
        {
            StringBuilder fileName = new StringBuilder(ConfigurationDirectory);
            int idx = ConfigurationDirectory.LastIndexOf('\\', ConfigurationDirectory.Length - 2);
            fileName.Remove(idx, fileName.Length - idx - 1);
            fileName.Append("config_");
            fileName.Append(DateTime.Now.ToString("yyyyMMdd_HHmmss_"));
            fileName.Append(_random.Next());
            fileName.Append(".zip");
            string fn = fileName.ToString();

            ZipFile.CreateFromDirectory(ConfigurationDirectory, fn);

            _zipFilePath = fn;
        }

        /// <summary>
        /// Extracts every archived entry back into the configuration directory and overwrites the
        /// current files; files that steps added after the backup and that are absent from the
        /// archive are left in place.
        /// </summary>
        private void RestoreBackup()
        {
            if (_zipFilePath != null)
            {
                using (ZipArchive zip = ZipFile.OpenRead(_zipFilePath))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string fn = Path.Combine(ConfigurationDirectory, entry.FullName);
                        entry.ExtractToFile(fn, true);
                    }
                }
            }
        }
        private void DeleteBackup()
        {
            if (_zipFilePath != null)
            {
                File.Delete(_zipFilePath);
                _zipFilePath = null;
            }
        }
    }
}
