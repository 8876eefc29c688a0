using System;
using System.IO;
using SettingsAndPermissions.ApplicationSettings;

namespace Quasaren.Common.Static
{
    /// <summary>
    /// Folders of the application: the program folder and, under it, AppData with the Config and
    /// Log folders (the translator reads AppData\Config\lang.txt from the same place). The other
    /// folders come from DefaultPaths (Paths.xml).
    /// </summary>
    public static class Paths
    {
        public static string AppDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string AppDataDirectory
        {
            get { return Path.Combine(AppDirectory, "AppData"); }
        }

        public static string ConfigurationDirectory
        {
            get { return Path.Combine(AppDataDirectory, "Config"); }
        }

        public static string UsersConfigurationDirectory
        {
            get { return Path.Combine(ConfigurationDirectory, "Users"); }
        }

        public static string LogDirectory
        {
            get { return Path.Combine(AppDataDirectory, "Log"); }
        }

        public static string PdbDirectory
        {
            get { return DefaultPaths.GetFullPath(DefaultPaths.CONFIG.PdbDirectory); }
        }

        public static string GetConfigurationPath(string fileName)
        {
            return Path.Combine(ConfigurationDirectory, fileName);
        }

        public static string FileConfiguration_path(string folder, string fileName)
        {
            return Path.Combine(ConfigurationDirectory, folder, fileName);
        }

        public static string GetLogPath(string fileName)
        {
            return Path.Combine(LogDirectory, fileName);
        }
    }
}
