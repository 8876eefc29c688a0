using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Static;
using Seldelor.Utilities.Serializers;

namespace Quasaren.Save
{
    /// <summary>
    /// Saves and loads configuration objects. A bare name ("ACounters") is a file of that name
    /// with the .nconfig extension in the configuration folder; a rooted path is used as it is.
    /// Binary and SoapFormatter use the .NET formatters, Xml and Http the XmlSerializer, Json and
    /// Bson the Serializer of Seldelor.Utilities. A load that fails gives null (false) and leaves
    /// the file alone.
    /// </summary>
    public static class SaveClass
    {
        public const string Extension = ".nconfig";

        public static string ConfigurationDirectory
        {
            get { return Paths.ConfigurationDirectory; }
        }

        public static string GetFilePath(string name)
        {
            string path = Path.IsPathRooted(name) ? name : Path.Combine(ConfigurationDirectory, name);
            if (!Path.HasExtension(path))
                path += Extension;
            return path;
        }

        /// <summary>
        /// Saves o under the name of its type.
        /// </summary>
        public static bool Save(object o, SerializationMethod method)
        {
            return Save(o.GetType().Name, o, method, false);
        }

        /// <summary>
        /// With makeBackup the file that is replaced is kept as name.bak.
        /// </summary>
        public static bool Save(string name, object o, SerializationMethod method = SerializationMethod.Binary, bool makeBackup = false)
        {
            string path = GetFilePath(name);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (makeBackup && File.Exists(path))
                    File.Copy(path, path + ".bak", true);
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    switch (method)
                    {
                        case SerializationMethod.DotNetBinary:
                            new BinaryFormatter().Serialize(stream, o);
                            break;
                        case SerializationMethod.SoapFormatter:
                            new SoapFormatter().Serialize(stream, o);
                            break;
                        case SerializationMethod.Json:
                        case SerializationMethod.Bson:
                            new Serializer(method).Serialize(stream, o);
                            break;
                        default:
                            new XmlSerializer(o.GetType()).Serialize(stream, o);
                            break;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool Load<T>(string name, out T result, SerializationMethod method = SerializationMethod.Binary)
        {
            result = default(T);
            string path = GetFilePath(name);
            if (!File.Exists(path))
                return false;
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    switch (method)
                    {
                        case SerializationMethod.DotNetBinary:
                            result = (T)new BinaryFormatter().Deserialize(stream);
                            break;
                        case SerializationMethod.SoapFormatter:
                            result = (T)new SoapFormatter().Deserialize(stream);
                            break;
                        case SerializationMethod.Json:
                        case SerializationMethod.Bson:
                            result = new Serializer(method).Deserialize<T>(stream);
                            break;
                        default:
                            result = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                            break;
                    }
                }
                return result != null;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }

        /// <summary>
        /// Replaces settings with the object stored in its file (Path and Filename in the
        /// configuration folder, in its Format).
        /// </summary>
        public static bool Load(ref ISaveSettings settings)
        {
            string name = Path.Combine(settings.Path ?? "", settings.Filename);
            SerializationMethod method = settings.Format == SaveFileFormat.Soap ? SerializationMethod.SoapFormatter : SerializationMethod.DotNetBinary;
            ISaveSettings loaded;
            if (!Load(name, out loaded, method))
                return false;
            settings = loaded;
            return true;
        }

        public static bool SaveAsXML(string name, object o, bool makeBackup)
        {
            return Save(name, o, SerializationMethod.DotNetXml, makeBackup);
        }

        public static bool LoadFromXML<T>(string name, out T result)
        {
            return Load(name, out result, SerializationMethod.DotNetXml);
        }

        /// <summary>
        /// The object read from the file, or default(T) when there is none.
        /// </summary>
        public static T LoadFromXML<T>(string name, Type[] extraTypes = null)
        {
            string path = GetFilePath(name);
            if (!File.Exists(path))
                return default(T);
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    return (T)new XmlSerializer(typeof(T), extraTypes ?? new Type[0]).Deserialize(stream);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// With writeControlSum the file gets the checksum ControlSum checks.
        /// </summary>
        public static bool SaveAsBinary(string name, object o, bool makeBackup, bool writeControlSum)
        {
            bool saved = Save(name, o, SerializationMethod.DotNetBinary, makeBackup);
            if (saved && writeControlSum)
                Quasaren.Common.Base.ControlSum.WriteCheckSum(GetFilePath(name));
            return saved;
        }

        public static bool LoadFromBinary<T>(string name, out T result)
        {
            return Load(name, out result, SerializationMethod.DotNetBinary);
        }
    }
}
