using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.IO.MemoryMappedFiles;
using Quasaren.Save;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Static;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Quasaren.Common.Base.Recorder
{
    /// <summary>
    /// Settings for recording
    /// </summary>
    [Serializable]
    public class RecorderSettings : IConfigurationSave
    {
        /// <summary>
        /// Old two-file format, migrated into filenameSettings by Load.
        /// </summary>
        const string old_filenameGUI = "RecorderGUISettings.ninfo";
        const string old_filenameSettings = "RecorderSettings.xml";
        const string filenameSettings = "RecorderConfig.xml";

        /// <summary>
        /// Blank default recorder settings object.
        /// </summary>
        public RecorderSettings()
        {
        }

        private string foldrPath = "";

        /// <summary>
        /// Get and set foldrPath
        /// </summary>
        public string FoldrPath
        {
            get { return foldrPath; }
            set { foldrPath = value; }
        }

        private double size = 2;

        /// <summary>
        /// Get and set size of the each data file (2Gb by default)
        /// </summary>
        public double Size
        {
            get { return size; }
            set { size = value; }
        }

        private int deleteAfter = 0;

        /// <summary>
        /// Get and set number of days to delete the records after
        /// </summary>
        public int DeleteAfter
        {
            get { return deleteAfter; }
            set { deleteAfter = value; }
        }

        private bool useWriteBuffering = true;

        /// <summary>
        /// Get and set use write buffering
        /// </summary>
        public bool UseWriteBuffering
        {
            get { return useWriteBuffering; }
            set { useWriteBuffering = value; }
        }

        /// <summary>
        /// Auto properties default to false, unlike UseWriteBuffering which defaults to true.
        /// </summary>
        public bool UseWriteBufferingWhileCreatingBox { get; set; }
        public bool AddBoxForPreviewStreams { get; set; }

        /// <summary>
        /// Save recorder settings.
        /// </summary>
        /// <returns>TRUE if saved</returns>
        public bool Save()
        {
            string filename = GetRecSettingsFileName(filenameSettings);
            return Quasaren.Save.SaveClass.SaveAsXML(filename, this, false);
        }

        private static string GetRecSettingsFileName(string filename)
        {
            string path = Path.Combine(Paths.ConfigurationDirectory, filename);

            return path;
        }

        /// <summary>
        /// Load recorder settings from xml. New file is created if file does not exist.
        /// </summary>
        /// <returns>Recorder settings</returns>
        public static RecorderSettings Load()
        {
            RecorderSettings settings = null;

            string filename = GetRecSettingsFileName(old_filenameGUI);
            // The old GUI file is the base. Only UseWriteBuffering is taken from the old settings
            // file, and only if that file loads.
            if (File.Exists(filename))
            {
                // Load old settings format.
                if (SaveClass.LoadFromXML<RecorderSettings>(filename, out settings))
                {
                    filename = GetRecSettingsFileName(old_filenameSettings);
                    if (File.Exists(filename))
                    {
                        RecorderSettings oldSettings = null;
                        if (SaveClass.LoadFromXML<RecorderSettings>(filename, out oldSettings))
                        {
                            settings.UseWriteBuffering = oldSettings.UseWriteBuffering;
                        }
                    }
                }
                
                // Save changes.
                if (settings == null || settings.Save())
                {
                    File.Delete(GetRecSettingsFileName(old_filenameGUI));
                    File.Delete(GetRecSettingsFileName(old_filenameSettings));
                }
            }
            else
            {
                filename = GetRecSettingsFileName(filenameSettings);
                SaveClass.Load<RecorderSettings>(filename, out settings);
            }

            // Save intial config.
            if (settings == null)
            {
                settings = new RecorderSettings();
                settings.Save();
            }

            return settings;
        }
    }
}
