using System;
using System.Collections.Generic;
using System.IO;
using Calsavex.NIS.Common;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// S4: the XML configuration files as Loader writes and reads them in a Config folder.
    /// </summary>
    public class NisCommonLoaderTests : IDisposable
    {
        private readonly string _config = Path.Combine(Path.GetTempPath(), "niscommon-" + Guid.NewGuid().ToString("N"), "Config") + Path.DirectorySeparatorChar;

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(_config)), true);
        }

        [Fact]
        public void SettingsSavedIntoConfigFolderReadBackEqual()
        {
            var settings = new BackupSettings { IncludeLogs = true, Path = @"Backup\today", ServerPath = "srv", OriginalFileName = "a.torlaren" };

            Assert.True(Loader.Save(settings, null, _config));
            var read = Loader.Load<BackupSettings>(Loader.GetFileName(typeof(BackupSettings), _config));

            Assert.True(File.Exists(_config + "Calsavex.NIS.Common.BackupSettings.xml"));
            Assert.Equal(settings.IncludeLogs, read.IncludeLogs);
            Assert.Equal(settings.IncludeReports, read.IncludeReports);
            Assert.Equal(settings.Path, read.Path);
            Assert.Equal(settings.ServerPath, read.ServerPath);
            Assert.Equal(settings.OriginalFileName, read.OriginalFileName);
        }

        [Fact]
        public void MissingOrBrokenFileGivesNothingAndMissingValueTypeGivesDefault()
        {
            Assert.Null(Loader.Load<BackupSettings>(_config + "Missing.xml"));
            Assert.Equal(0L, Loader.LoadCore<long>(_config + "Missing.xml"));

            Directory.CreateDirectory(_config);
            File.WriteAllText(_config + "Broken.xml", "<BackupSettings><IncludeLogs>");
            Assert.Null(Loader.Load<BackupSettings>(_config + "Broken.xml"));
            Assert.ThrowsAny<Exception>(() => Loader.LoadCore<BackupSettings>(_config + "Broken.xml"));
        }

        [Fact]
        public void DerivedItemsSavedWithTheirTypesAreFoundAgainOnLoad()
        {
            var items = new List<object> { new BackupSettings { ServerPath = "srv" }, 5 };

            Assert.True(Loader.Save(items, new[] { typeof(BackupSettings) }, null, _config));
            var read = Loader.Load<List<object>>(Loader.GetFileName(typeof(List<object>), _config));

            var item = Assert.IsType<BackupSettings>(read[0]);
            Assert.Equal("srv", item.ServerPath);
            Assert.Equal(5, read[1]);
        }
    }
}
