/*
 * Saves and loads the log configuration as JSON files, creating the target folder before a save.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;

namespace Utilities.Tools.Logs.Settings
{
    public static class ConfigurationSerializer
    {
        public static void CreateDirectories(string filePath)
        {
            // A path with an extension is treated as a file and its folder is created, so
            // Logs/cfg.json creates Logs; without an extension the whole path is the folder.
            var directory = Path.HasExtension(filePath) ? Path.GetDirectoryName(filePath) : filePath;
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        public static void SaveConfigurationFile(this LogConfigutation configuration, string filePath)
        {
            CreateDirectories(filePath);
            var serializer = new JsonSerializer();
            serializer.Converters.Add(new JavaScriptDateTimeConverter());
            // Null fields are left out of the file, so on load they keep the values the class
            // initializes them with.
            serializer.NullValueHandling = NullValueHandling.Ignore;
            serializer.Converters.Add(new JavaScriptDateTimeConverter());
            // An existing file is overwritten.
            using (StreamWriter sw = new StreamWriter(filePath))
            using (JsonWriter writer = new JsonTextWriter(sw))
            {
                serializer.Serialize(writer, configuration);
            }
        }

        public static LogConfigutation LoadConfiguration(string filePath)
        {
            var serializer = new JsonSerializer();
            // A missing or unreadable file throws here, outside the try; only malformed content is
            // turned into null.
            using (StreamReader sr = new StreamReader(filePath))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                try
                {
                    var section = serializer.Deserialize(reader, typeof(LogConfigutation));
                    return section as LogConfigutation;

                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
