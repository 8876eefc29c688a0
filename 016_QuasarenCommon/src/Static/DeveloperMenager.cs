/*
 * Turns on a developer mode only when a JSON configuration file exists at the path returned by
 * Paths.FileConfiguration_path, and then writes debug dumps and log lines into a folder. The
 * static constructor loads that file, writes a default configuration back when it cannot be
 * parsed, and makes sure the dump folder exists. Every save and log method checks DeveloperMode
 * first and returns without writing when it is off. SaveObjectToFile serializes to XML and hands
 * the text to SaveFile. Log appends one time-stamped line per call to a single file and also sends
 * it to Trace.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Quasaren.Common.Static
{
    public class DeveloperMenagerConfig
    {
        public String DeveloperFolder { get; set; }
        public String DeveloperFile { get; set; } = "debug.txt";
    }
    public static class DeveloperMenager
    {
        static bool developerMode = false;
        /// <summary>
        /// Stays null when the configuration file is absent; the folder and log-file properties
        /// read it, so they are only reached behind a DeveloperMode check.
        /// </summary>
        static DeveloperMenagerConfig config;

        static string DeveloperFolder { get { return config.DeveloperFolder; } }
        static string DeveloperLogFile { get { return Path.Combine(config.DeveloperFolder, config.DeveloperFile); } }

        public static bool DeveloperMode { get { return developerMode; } }

        static DeveloperMenager()
        {
            developerMode = false;
            string configPath = Paths.FileConfiguration_path("DeveloperConfig", "Extended.nconfig");
            if (File.Exists(configPath))
            {
                config = ReadConfiguration(configPath);
                // A parse failure makes ReadConfiguration return null; the existing file is then
                // overwritten with a default configuration.
                if (config == null)
                    config = InitializeConfiguration(configPath);
                // A default configuration has no folder set, so it always takes this branch and
                // falls back to LogDirectory\Debug; the fallback is kept in memory only and is not
                // written back to the file.
                if (!Directory.Exists(DeveloperFolder))
                {
                    config.DeveloperFolder = Path.Combine(Paths.LogDirectory, "Debug");
                    if (!Directory.Exists(DeveloperFolder))
                        Directory.CreateDirectory(DeveloperFolder);
                }
                if (config == null)
                    developerMode = false;
                else
                    developerMode = true;
            }

        }
        private static DeveloperMenagerConfig InitializeConfiguration(string filePath)
        {
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            var serializer = new JsonSerializer();
            serializer.Converters.Add(new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter());
            // With nulls ignored, a default configuration is written with only its file name, for
            // example {"DeveloperFile":"debug.txt"}, because DeveloperFolder is null.
            serializer.NullValueHandling = NullValueHandling.Ignore;

            using (StreamWriter sw = new StreamWriter(filePath))
            {
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    var cfg = new DeveloperMenagerConfig();
                    serializer.Serialize(writer, cfg);
                    // Returning inside both using blocks disposes the writers first, which flushes
                    // the JSON to disk before the object is used.
                    return cfg;
                }
            }
        }
        private static DeveloperMenagerConfig ReadConfiguration(string filePath)
        {
            JsonSerializer serializer = new JsonSerializer();
            using (StreamReader sr = new StreamReader(filePath))
            {
                using (JsonReader reader = new JsonTextReader(sr))
                {
                    // Only deserialization errors are caught; a failure to open the file is not
                    // caught here and leaves the static constructor.
                    try
                    {
                        Object o = serializer.Deserialize(reader, typeof(DeveloperMenagerConfig));
                        return o as DeveloperMenagerConfig;
                    }
                    catch (Exception) { }
                }
            }
            return null;
        }

        public static void SaveFileXmlAndTxt(string body, string[] bodyTable, string nameprefix)
        {
            if (DeveloperMode)
            {
                try
                {
                    // Both files share one base name, for example prefix "req" at 14:05:09.1234
                    // gives req14-05-09-1234.xml and req14-05-09-1234.txt.
                    string fullpath = Path.Combine(DeveloperFolder, nameprefix + DateTime.Now.ToString("HH-mm-ss-ffff"));
                    File.WriteAllText(fullpath + ".xml", body);
                    File.WriteAllLines(fullpath + ".txt", bodyTable);
                }
                catch (Exception e)
                {
                    Root.LogSystemObject.AddLogException("[DeveloperMenager]" + e.Message);
                }
            }
        }

        public static void SaveObjectToFile<T>(T body, string nameprefix, bool AddDataStamp = true, string fileextension = ".txt")
        {
            // Serialization runs before SaveFile checks DeveloperMode, so it happens even when
            // nothing is written, and its exceptions are not caught here.
            string xml = "";
            using (StringWriter textWriter = new StringWriter())
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(textWriter, body);
                xml = textWriter.ToString();
            }
            SaveFile(xml, nameprefix, AddDataStamp, fileextension);
        }

        public static void SaveFile(string body, string nameprefix, bool AddDataStamp = true, string fileextension = ".txt")
        {
            if (DeveloperMode)
            {
                try
                {
                    string fullpath = Path.Combine(DeveloperFolder, nameprefix);
                    if (AddDataStamp)
                        fullpath += DateTime.Now.ToString("HH-mm-ss-ffff");
                    fullpath += fileextension;
                    File.WriteAllText(fullpath, body);
                }
                catch (Exception e)
                {
                    Root.LogSystemObject.AddLogException("[DeveloperMenager]" + e.Message);
                }
            }
        }
        public static void SaveFile(string[] bodyTable, string nameprefix, bool AddDataStamp = true, string fileextension = ".txt")
        {
            if (DeveloperMode)
            {
                try
                {
                    string fullpath = Path.Combine(DeveloperFolder, nameprefix);
                    if (AddDataStamp)
                        fullpath += DateTime.Now.ToString("HH-mm-ss-ffff ");
                    fullpath += fileextension;
                    File.WriteAllLines(fullpath, bodyTable);
                }
                catch (Exception e)
                {
                    Root.LogSystemObject.AddLogException("[DeveloperMenager]" + e.Message);
                }
            }
        }

        public static void Log(params string[] data)
        {
            if (DeveloperMode)
            {
                try
                {
                    // The file is opened in append mode with code page 1250 and closed on every
                    // call; any error, including a failed open, is ignored.
                    using (StreamWriter sw = new StreamWriter(DeveloperLogFile, true, System.Text.Encoding.GetEncoding(1250)))
                    {
                        string LogString = ConvertStringArrayToString(data);
                        sw.WriteLine(LogString);
                        Trace.WriteLine(LogString);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Each value is followed by a space, so Log("a", "b") at 09:01:02.345 writes "09:01:02.345
        /// -a b " with a trailing space.
        /// </summary>
        private static string ConvertStringArrayToString(string[] array, bool addData = true)
        {
            StringBuilder builder = new StringBuilder();
            if (addData)
                builder.Append(DateTime.Now.ToString("HH:mm:ss.fff -"));
            foreach (string value in array)
            {
                builder.Append(value);
                builder.Append(' ');
            }
            return builder.ToString();
        }
    }

}
