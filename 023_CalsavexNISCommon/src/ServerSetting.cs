/*
 * Keeps server-wide settings in one ServerSetting record and exposes them through
 * SingletonServerSetting. The settings are port, language, ids, report and backup folders, and
 * license and hardware strings. Each property there reads and writes the wrapped item. Several
 * getters replace a missing value with a default and keep it in the item without saving it.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Xml.Serialization;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xaml.Schema;
    using Calsavex.NIS.Common.Entities;
    using Seldelor.Utilities.Bindable;
    using Calsavex.NIS.Common.Essential.EF_XmlToDb;

    public class ServerSetting
    {
        public ServerSetting()
        {
        }

        public long Id { get; set; }
        public long LogId { get; set; }
        public long GlobalId { get; set; }
        public Translation.LanguageName Language { get; set; }

        public int Port { get; set; }
        public string ReportsPath { get; set; }
        public string BackupsPath { get; set; }
        public string LicenseGuid { get; set; }
        public string HardwareId { get; set; }
    }


    public class SingletonServerSetting : OneItemConfigurationBaseInDB<SingletonServerSetting, ServerSetting, ManagerLoader<SingletonServerSetting>>
    {
        /// <summary>
        /// Static folder path under the application base directory, ending in a backslash.
        /// </summary>
        public static string DefaultPath = AppDomain.CurrentDomain.BaseDirectory + "Default\\";

        protected override ServerSetting LoadDefault()
        {
            // Used when no row exists or nothing was loaded: port 630, English, GlobalId 1000,
            // LogId 1, folders under the application base directory, and fixed placeholder license
            // and hardware strings.
            return new ServerSetting() { Port = 630, Language = Translation.LanguageName.en, GlobalId = 1000, LogId = 1, ReportsPath = getDefaultReportPath(), BackupsPath = getDefaultBackupPath(), LicenseGuid = "LicenseKey", HardwareId = "HardwareKey" };
        }


        public string getDefaultBackupPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory + "Backup";
        }

        public string getDefaultReportPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory + "Reports";
        }


        [XmlIgnore]
        public Translation.LanguageName Language
        {
            get
            {
                // A stored tr value is rewritten to ar and saved on the first read, so reading
                // this property can write through Save.
                if (item.Language == Translation.LanguageName.tr)
                {
                    item.Language = Translation.LanguageName.ar;
                    Save();
                }
                return item.Language;
            }
            set
            {
                item.Language = value;
            }
        }

        [XmlIgnore]
        public string ReportsPath
        {
            get
            {
                // A null path is replaced by the default and kept in item, but it is not persisted
                // until the next Save.
                if (item.ReportsPath == null)
                    item.ReportsPath = getDefaultReportPath();
                return item.ReportsPath;
            }
            set
            {
                item.ReportsPath = value;
            }
        }

        [XmlIgnore]
        public string BackupsPath
        {
            get
            {
                // Same fallback as ReportsPath, using the Backup folder.
                if (item.BackupsPath == null)
                    item.BackupsPath = getDefaultBackupPath();
                return item.BackupsPath;
            }
            set
            {
                item.BackupsPath = value;
            }
        }

        
        [XmlIgnore]
        public long GlobalId
        {
            get
            {
                return item.GlobalId;
            }
            set
            {
                item.GlobalId = value;
            }
        }

        [XmlIgnore]
        public long LogId
        {
            get
            {
                return item.LogId;
            }
            set
            {
                item.LogId = value;
            }
        }

        [XmlIgnore]
        public ushort Port
        {
            get
            {
                // The stored int is cast to ushort in the default unchecked context, so only the
                // low 16 bits remain: a stored 70000 reads as 4464 (70000 - 65536).
                return (ushort)item.Port;
            }
            set
            {
                item.Port = value;
            }
        }

        [XmlIgnore]
        public string LicenseGuid
        {
            get
            {
                // A null value is replaced by a fixed placeholder and kept in item without being
                // saved.
                if (item.LicenseGuid == null)
                    item.LicenseGuid = "LicenseGuid";
                return item.LicenseGuid;
            }
            set
            {
                item.LicenseGuid = value;
            }
        }

        [XmlIgnore]
        public string HardwareId
        {
            get
            {
                if (item.HardwareId == null)
                    item.HardwareId = "HardwareKey";
                return item.HardwareId;
            }
            set
            {
                item.HardwareId = value;
            }
        }
    }
}
