/*
 * Holds one shared set of application directory settings, kept in an XML file in the configuration
 * directory. The static constructor loads that file into CONFIG, or writes defaults when loading
 * yields null. Path setters strip a leading app-data or app directory prefix, so values are held
 * in a relative form. GetFullPath turns such values back into absolute paths under the app-data
 * directory.
 */
using Quasaren.Save;
using System;
using System.Collections.Generic;
using System.IO;


namespace SettingsAndPermissions.ApplicationSettings
{
    public class DefaultPaths
    {
        private string defaultExportPath;
        private string quasarenTempDirectory;
        private string quasarenImagesDirectory;
        private string pdbDirectory;
        private string quasarenLayoutDirectory;
        private string sD_Directory = @"D:\";

        public static DefaultPaths CONFIG;

        private static string fileconfig;

        /// <summary>
        /// Runs once before the class is first used. fileconfig must be set before LoadFromFile,
        /// which reads it. A null result leads to a default instance, which is saved at once so the
        /// file exists from then on.
        /// </summary>
        static DefaultPaths()
        {
            fileconfig = Path.Combine(SaveClass.ConfigurationDirectory, "Paths.xml");
            CONFIG = LoadFromFile();

            if (CONFIG == null)
            {
                CONFIG = new DefaultPaths();
                CONFIG.SaveToFile();
            }
        }

        /// <summary>
        /// The setter stores the value through RemoveAppPath, so the getter returns the relative
        /// form. Pass it through GetFullPath to get an absolute path.
        /// </summary>
        public string DefaultExportPath
        {
            set
            {
                defaultExportPath = RemoveAppPath(value);
            }
            get
            {
                return defaultExportPath;
            }
        }

        public string QuasarenTempDirectory
        {
            set
            {
                quasarenTempDirectory = RemoveAppPath(value);
            }
            get
            {
                return quasarenTempDirectory;
            }
        }

        public string QuasarenImagesDirectory
        {
            set
            {
                quasarenImagesDirectory = RemoveAppPath(value);
            }
            get
            {
                return quasarenImagesDirectory;
            }
        }

        public string PdbDirectory
        {
            set
            {
                pdbDirectory = RemoveAppPath(value);
            }
            get
            {
                return pdbDirectory;
            }
        }

        /// <summary>
        /// Unlike the other paths, this setter keeps the value as given. The getter replaces a null
        /// or empty value with the app-data directory and stores that result.
        /// </summary>
        public string QuasarenLayoutDirectory
        {
            set
            {
                quasarenLayoutDirectory = value;
            }
            get
            {
                if (quasarenLayoutDirectory == null || quasarenLayoutDirectory == "")
                    quasarenLayoutDirectory = Quasaren.Common.Static.Paths.AppDataDirectory;

                return quasarenLayoutDirectory;
            }
        }

        public string SD_Directory
        {
            get
            {
                return sD_Directory;
            }
            set
            {
                sD_Directory = value;
            }
        }

        /// <summary>
        /// Assigns through the property setters, so each combined default is stripped back to a
        /// relative value. For example, with app-data directory C:\Data, "C:\Data\Export" is stored
        /// as "\Export".
        /// </summary>
        public DefaultPaths()
        {
            DefaultExportPath = Path.Combine(Quasaren.Common.Static.Paths.AppDataDirectory, "Export");
            QuasarenTempDirectory = Path.Combine(Quasaren.Common.Static.Paths.AppDataDirectory, "Temp");
            QuasarenImagesDirectory = Path.Combine(Quasaren.Common.Static.Paths.AppDataDirectory, "Images");
            PdbDirectory = Path.Combine(Quasaren.Common.Static.Paths.AppDataDirectory, "PDB");        
        }

        public DefaultPaths(DefaultPaths Paths)
        {
            DefaultExportPath = Paths.DefaultExportPath;
            QuasarenTempDirectory = Paths.QuasarenTempDirectory;
            QuasarenImagesDirectory = Paths.QuasarenImagesDirectory;
            
        }

        /// <summary>
        /// Returns true at the first compared field that differs. The other instance's values are
        /// stripped first, so an absolute path under the app-data directory matches its stored
        /// relative form.
        /// </summary>
        public bool IsDifferent(DefaultPaths Paths)
        {
            if (DefaultExportPath != RemoveAppPath(Paths.DefaultExportPath))
                return true;

            if (QuasarenTempDirectory != RemoveAppPath(Paths.QuasarenTempDirectory))
                return true;

            if (QuasarenImagesDirectory != RemoveAppPath(Paths.QuasarenImagesDirectory))
                return true;



            if (SD_Directory != RemoveAppPath(Paths.SD_Directory))
                return true;

            return false;
        }

        public bool SaveToFile()
        {
            return SaveClass.SaveAsXML(fileconfig, this, false);
        }

        public static DefaultPaths LoadFromFile()
        {
            return SaveClass.LoadFromXML<DefaultPaths>(fileconfig, null);
        }

        private static string ReplaceAppDirToAppData(string dir)
        {
            if (dir != null)
                if (dir.Contains(Quasaren.Common.Static.Paths.AppDirectory) && !dir.Contains(Quasaren.Common.Static.Paths.AppDataDirectory))
                {
                    return dir.Replace(Quasaren.Common.Static.Paths.AppDirectory, Quasaren.Common.Static.Paths.AppDataDirectory);
                }

            return dir;
        }

        /// <summary>
        /// Example: with app-data directory C:\Data, "C:\Data\Temp" becomes "\Temp". Null, and
        /// paths under neither prefix, come back unchanged.
        /// </summary>
        public static string RemoveAppPath(string dir)
        {
            if (dir != null)
            {
                if (dir.StartsWith(Quasaren.Common.Static.Paths.AppDataDirectory))
                {
                    return dir.Remove(0, Quasaren.Common.Static.Paths.AppDataDirectory.Length);
                }
                else if (dir.StartsWith(Quasaren.Common.Static.Paths.AppDirectory))
                {
                    return dir.Remove(0, Quasaren.Common.Static.Paths.AppDirectory.Length);
                }
            }

            return dir;
        }

        /// <summary>
        /// Relative values, and rooted ones starting with a backslash such as "\Temp", have their
        /// leading backslashes trimmed and are joined to the app-data directory, giving
        /// "C:\Data\Temp". Other absolute paths and null pass through.
        /// </summary>
        public static string GetFullPath(string dir)
        {
            if (dir != null)
                if (!Path.IsPathRooted(dir) || dir.StartsWith(@"\"))
                {
                    return Path.Combine(Quasaren.Common.Static.Paths.AppDataDirectory, dir.TrimStart(new char[] { '\\' }));
                }

            return dir;
        }
    }
}
