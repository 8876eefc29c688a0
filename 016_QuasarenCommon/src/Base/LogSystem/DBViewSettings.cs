/*
 * Holds the log database view settings (page size, storing time, log count limit and two priority
 * flags) in a nested serializable DBSettings object, and loads and saves that object as a binary
 * config. OpenInit reports progress through the given ICmd and calls LoadDataBaseConfigFile, which
 * replaces DbSettings only when SaveClass.Load succeeds; CloseInit writes the current DbSettings
 * back with SaveClass.Save. Clone, Copy and IsChanged let an editor work on a copy and compare it
 * with the live instance, and IsChanged raises dBSettingsChange when they differ. Reset restores
 * the same defaults the constructor uses.
 */
using System;
using Quasaren.Globalizator;
using System.Xml.Serialization;
using System.IO;
using Quasaren.Save;
using Seldelor.Utilities.Serializers;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Static;

namespace Quasaren.Common.Base.LogSystem
{
    public class DBViewSettings : IInit, ISaveSettings, IConfigurationSave
    {
        private DBSettings dbSettings;
        public DBSettings DbSettings
        {
            get { return dbSettings; }
            set 
            {
                dbSettings = value;
                if (dbSettings != null)           
                {
                }
            }
        }
       
        /// <summary>
        /// Only used for the existence check in LoadDataBaseConfigFile; the load and save calls do
        /// not receive this path.
        /// </summary>
        private string settingsFileName = System.IO.Path.Combine(Paths.ConfigurationDirectory, "dbconfig.nconfig");
       
        //Language strings
        public static string text_readingDataBaseSettingsFile;
        public static string text_readingDataBaseSettingsFileError;
        public static string text_writingDataBaseSetiingsFileError;
        public static string text_dataBaseSettingsCorrupted;
       
        /// <summary>
        /// Backing values for the outer class's ISaveSettings members; only fileName can be
        /// changed, through the Filename setter.
        /// </summary>
        private string fileName = "dbconfig.nconfig";
        private string path = Paths.ConfigurationDirectory;
        private string name = "";
        private string description = "";


        /// <summary>
        /// dbSettings has no initializer, so this check always succeeds and every new instance
        /// starts with the values Reset also writes: 100 rows per page, storing time 30, 10000
        /// logs, both priority flags on.
        /// </summary>
        public DBViewSettings()
        {

            if (dbSettings == null)
            {
                dbSettings = new DBSettings(100, 30, 10000, true, true);
            }         
        }


        /// <summary>
        /// The English texts are assigned first and only then passed to the Globalizator for
        /// translation; in the opposite order these assignments would overwrite any translated
        /// text.
        /// </summary>
        static DBViewSettings()
        {
            text_readingDataBaseSettingsFile = "Reading data base settings file";
            text_readingDataBaseSettingsFileError = "Error while reading data base settings file";
            text_writingDataBaseSetiingsFileError = "Can't save data base config file to a disk";
            text_dataBaseSettingsCorrupted = "Data base settings are corupted";
            Globalizator.Globalizator.TranslateStaticStrings(typeof(DBViewSettings), "");
        }

        

        public delegate void DbSettingsDelegate(object sender, DBSettingsEventArgs e);

        /// <summary>
        /// Raised only through OnDBSettingsChanged from IsChanged; the event args carry the
        /// settings of the compared instance, not this one's.
        /// </summary>
        public event DbSettingsDelegate dBSettingsChange;
        public void OnDBSettingsChanged(DBSettings settings)
        {
            if (dBSettingsChange != null)
            {
                dBSettingsChange(this, new DBSettingsEventArgs(settings));
            }
        }

        /// <summary>
        /// DataBaseSettings class describes all data base display settings
        /// </summary>
        [Serializable]       
        public class DBSettings : IConfigurationSave, ISaveSettings
        {
            public int rowsPerPage = 100;
            public int storingTime = 30;            
            public int NumberOfLogsInDB
            {
                get { return numberOfLogsInDB; }
                set { numberOfLogsInDB = value; }
            }
            private int numberOfLogsInDB = 10000;
            public bool mediumPriorityChecked = true;
            public bool lowPriorityChecked = true;
            
            
            /// <summary>
            /// Keeps the field initializer defaults; used by the outer Clone and by
            /// LoadDataBaseConfigFile as the object to load into.
            /// </summary>
            public DBSettings()
            {
            }


            public DBSettings(int rowsPerPage, int storingTime, int numberOfLogsInDB, bool mediumPriority, bool lowPriority )
            {
                this.rowsPerPage = rowsPerPage;
                this.storingTime = storingTime;
                this.numberOfLogsInDB = numberOfLogsInDB;
                mediumPriorityChecked = mediumPriority;
                lowPriorityChecked = lowPriority;
            }


            /// <summary>
            /// Returns a separate object with all five values, so editing the clone leaves this
            /// instance unchanged.
            /// </summary>
            public DBSettings Clone()
            {
                DBSettings dbSettings = new DBSettings();
                dbSettings.lowPriorityChecked = lowPriorityChecked;
                dbSettings.mediumPriorityChecked = mediumPriorityChecked;
                dbSettings.numberOfLogsInDB = numberOfLogsInDB;
                dbSettings.rowsPerPage = rowsPerPage;
                dbSettings.storingTime = storingTime;
                return dbSettings;
            }


            /// <summary>
            /// Writes the five values into an existing object instead of creating one, so anyone
            /// already holding dst sees the new values; dst must not be null.
            /// </summary>
            public void Copy(DBViewSettings.DBSettings dst)
            {
                dst.lowPriorityChecked = lowPriorityChecked;
                dst.mediumPriorityChecked = mediumPriorityChecked;
                dst.numberOfLogsInDB = numberOfLogsInDB;                
                dst.rowsPerPage = rowsPerPage;
                dst.storingTime = storingTime;
            }


            /// <summary>
            /// Returns true at the first difference found, checking the priority flags, rows per
            /// page and storing time in that order.
            /// </summary>
            public bool IsChanged(DBViewSettings.DBSettings temp)
            {
                if (temp.lowPriorityChecked!= lowPriorityChecked) return true;
                if (temp.mediumPriorityChecked != mediumPriorityChecked) return true;
                if (temp.rowsPerPage != rowsPerPage) return true;
                if (temp.storingTime != storingTime) return true;
                return false;
            }





            /// <summary>
            /// These properties return constants and ignore assignment, so they do not depend on
            /// stored data; Format reports binary, in line with SerializationMethod.Binary in
            /// SaveDataBaseConfigFile.
            /// </summary>
            [XmlIgnore]
            public string Filename { get { return "dbconfig.nconfig"; } set { } }
            [XmlIgnore]
            public string Path { get { return ""; } }
            [XmlIgnore]
            public string Name { get { return "dbconfig"; } }
            public string Description { get { return "dbconfig"; } }
            [XmlIgnore]
            public SaveFileFormat Format { get { return SaveFileFormat.Binary; } }
        }

        /// <summary>
        /// The new instance gets defaults from its constructor, which are then replaced by a copy
        /// of this instance's settings; event handlers and a changed fileName are not carried over.
        /// </summary>
        public DBViewSettings Clone()
        {
            DBViewSettings result = new DBViewSettings();
            result.dbSettings = dbSettings.Clone();
            return result;
        }

        public void Copy(DBViewSettings dst)
        {            
            dbSettings.Copy(dst.dbSettings);
        }

        /// <summary>
        /// Compares the argument's settings with this instance's; on a difference it raises
        /// dBSettingsChange with the argument's settings before returning true, so passing an
        /// edited copy notifies listeners of the edited values.
        /// </summary>
        public bool IsChanged(DBViewSettings dbview)
        {
            if ( dbview.dbSettings.IsChanged(dbSettings))
            {
                OnDBSettingsChanged(dbview.dbSettings);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets settings to default settings.
        /// </summary>
        public void Reset()
        {   
            // Writes into the existing DBSettings object, so holders of DbSettings see the reset
            // values without getting a new reference.
            dbSettings.rowsPerPage = 100;
            dbSettings.storingTime = 30;
            dbSettings.NumberOfLogsInDB = 10000;
            dbSettings.mediumPriorityChecked = true;
            dbSettings.lowPriorityChecked = true;
        }


        #region ISaveSettings Members

        public string Filename
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public string Path
        {
            get { return path; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Description
        {
            get { return description; }
        }        
        #endregion

        /// <summary>
        /// Returns an empty string on every path; outcome is reported only as text through cmd, and
        /// nothing is loaded when cmd is null.
        /// </summary>
        public string OpenInit(ICmd cmd)
        {
            if (cmd != null)
            {
                try
                {
                    cmd.AddText(text_readingDataBaseSettingsFile, WarningsCode.OK, this);

                    if (!LoadDataBaseConfigFile(cmd))
                    {
                        cmd.AddText(text_readingDataBaseSettingsFileError, WarningsCode.Error, this);
                    }
                }
                catch
                {

                }
            }
            else
            {

            }
            return "";
        }


        /// <summary>
        /// Saves first regardless of cmd, and always returns an empty string.
        /// </summary>
        public string CloseInit(ICmd cmd)
        {
            SaveDataBaseConfigFile();
            if (cmd != null)
            {

            }
            return "";
        }       
                



        /// <summary>
        /// Returns false without touching DbSettings when the file is missing, when loading fails
        /// or when an exception is logged; on success the loaded object goes through the DbSettings
        /// setter.
        /// </summary>
        public bool LoadDataBaseConfigFile(ICmd cmd)
        {            
            if (File.Exists(settingsFileName))
            {
                try
                {                    
                    // The fresh object is typed as ISaveSettings because Load takes it by ref; if
                    // Load hands back an object that is not a DBSettings, the as-cast below yields
                    // null.
                    ISaveSettings local = new DBViewSettings.DBSettings();
                    if (SaveClass.Load(ref local))
                    {
                        DbSettings = local as DBSettings;
                        return true;
                    }
                    else
                    {
                        cmd.AddText(text_dataBaseSettingsCorrupted, WarningsCode.Error, this);
                        return false;
                    }
                }
                catch (Exception ex)
                { Root.LogSystemObject?.AddLogException(ex.ToString()); }
            }
            return false;
        }

        public void SaveDataBaseConfigFile()
        {            
            // Saves whatever object DbSettings holds at call time, so settings replaced by a load
            // are the ones written.
            SaveClass.Save("dbconfig", DbSettings, SerializationMethod.Binary, false);
        }

        #region IConfigurationSave Members

        public SaveFileFormat Format
        {
            get { return SaveFileFormat.Binary; }
        }

        #endregion
    }   
}
