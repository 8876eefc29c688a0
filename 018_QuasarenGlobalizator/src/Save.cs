using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Quasaren.Globalizator
{
    public static class Save
    {
        /// <summary>
        /// Maps file path without extension to full path; Add throws on a duplicate key.
        /// </summary>
        public static Dictionary<string, string> translations = new Dictionary<string, string>();
        /// <summary>
        /// Main variable Current translation text
        /// </summary>
        public static Translation translation = new Translation();

        /// <summary>
        /// Fallback location read only when the newer config file is absent.
        /// </summary>
        private static string Old_fileSelectPath = Application.StartupPath + @"\Lang\select.txt";
        private static string fileSelectPath = Application.StartupPath + @"\AppData\Config\lang.txt";

        /// <summary>
        /// Get all .nlang files placed in the Lang folder of the application
        /// </summary>
        public static void GetFiles()
        {
            translations.Clear();

            string[] fileEntries = Directory.GetFiles(Application.StartupPath + @"//Lang//", "*.nlang", SearchOption.TopDirectoryOnly);
            foreach (string fileTranslation in fileEntries)
            {
                // Strips only the last extension; the key keeps the folder part of the path.
                string szCulture = fileTranslation.Remove(fileTranslation.LastIndexOf("."));
                translations.Add(szCulture, fileTranslation);
            }
        }

        /// <summary>
        /// Path of the file holding the language prefix
        /// </summary>
        public static string FileSelectPath { get => fileSelectPath; set => fileSelectPath = value; }

        /// <summary>
        /// Get the current language prefix
        /// </summary>
        public static string LangPrefix
        {
            get
            {
                // Get the stored language prefix from the file
                if (File.Exists(FileSelectPath))
                {
                    return File.ReadAllText(FileSelectPath).TrimEnd('\r', '\n');
                }
                else if (File.Exists(Old_fileSelectPath))
                {
                    // Old location
                    return File.ReadAllText(Old_fileSelectPath).TrimEnd('\r', '\n');
                }
                else
                {
                    // Persists the default so later reads find the file; a failed write is silent
                    // and "en" is still returned.
                    LangPrefix = "en";
                    return "en";
                }

            }

            set
            {
                // Write new language prefix to text file
                try
                {
                    // FileMode.Create truncates any existing prefix; the Config folder must
                    // already exist or the write fails silently.
                    using (FileStream fileStream = new FileStream(FileSelectPath, FileMode.Create, FileAccess.ReadWrite))
                    using (StreamWriter writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine(value);
                        fileStream.Flush(true);
                    }
                }
                catch (Exception)  // Can not write to the given location
                {
                }
            }
        }

        /// <summary>
        /// Load translations file in .xml
        /// </summary>
        public static void LoadTranslation()
        {
            // The getter reads the file again on each access, so this reads it twice.
            if (LangPrefix != "")
                LoadTranslation(LangPrefix);
        }

        /// <summary>
        /// Load translations
        /// </summary>
        /// <param name="lang">.xml file name (prefix)</param>
        private static void LoadTranslation(string lang)
        {

            string name = Application.StartupPath + @"\Lang\" + lang + ".nlang";

            try
            {
                // Any failure, including a missing file, leaves the previous translation in place;
                // an exception before Close leaves the stream open.
                Stream stream = File.Open(name, FileMode.Open, FileAccess.Read);
                XmlSerializer serializer = new XmlSerializer(typeof(Translation));
                translation = (Translation)serializer.Deserialize(stream);
                // Lang is set after loading so SaveTranslation can confirm it writes to the same
                // language file.
                translation.Lang = lang;
                stream.Close();
            }
            catch
            { }
        }

        /// <summary>
        /// Save current display translation 
        /// </summary>
        public static void SaveTranslation()
        {
            if (File.Exists(FileSelectPath))
            {
                // Only CRLF is removed, so a prefix ending in a lone newline does not match Lang
                // and nothing is saved.
                string text = File.ReadAllText(FileSelectPath).Replace("\r\n", "");

                SaveTranslation(text);
            }
        }


        /// <summary>
        /// Save translation to file
        /// </summary>        
        private static void SaveTranslation(string lang)
        {
            string file = Application.StartupPath + @"//Lang//" + lang + ".nlang";
            try
            {
                // Writing a different language's file is prevented by this check, protecting
                // translations not loaded.
                if (translation.Lang == lang)
                {
                    // Deleted before recreation; a later serialization failure leaves the file
                    // missing or partial.
                    if (File.Exists(file))
                        File.Delete(file);


                    // non locking translate file
                    FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.WriteThrough);
                    StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);


                    XmlSerializer serializer = new XmlSerializer(typeof(Translation));
                    serializer.Serialize(sw, translation);
                    sw.Close();
                    fs.Close();
                }
            }
            catch (Exception)
            { }
        }


    }
}
