using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Reads and writes the XML configuration files. A configuration of type T lives in
    /// ConfigurationDirectory under the name "full type name.xml". Loading returns default(T)
    /// (null for classes) when the file is missing or cannot be read; saving returns false on
    /// failure. Derived types named in a file by xsi:type are found among the loaded assemblies.
    /// </summary>
    public static class Loader
    {
        private static readonly object s_fileLock = new object();
        private static readonly ConcurrentDictionary<string, XmlSerializer> s_serializers = new ConcurrentDictionary<string, XmlSerializer>();
        private static readonly TypesByXmlName s_typesByName = new TypesByXmlName();

        public static string ConfigurationDirectory => AppDomain.CurrentDomain.BaseDirectory + @"Config\";

        public static string GetFileName(Type type, string directory = null)
        {
            return (directory ?? ConfigurationDirectory) + type.ToString() + ".xml";
        }

        public static T Load<T>(object syncRoot = null)
        {
            return Load<T>(GetFileName(typeof(T)), syncRoot);
        }

        /// <summary>
        /// A null path means the default file of T.
        /// </summary>
        public static T Load<T>(string path, object syncRoot = null)
        {
            try
            {
                lock (syncRoot ?? s_fileLock)
                {
                    return LoadCore<T>(path ?? GetFileName(typeof(T)));
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("Loader.Load " + typeof(T) + " " + path + " " + ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Reads the file with no lock; a missing file gives default(T), a broken one throws.
        /// </summary>
        public static T LoadCore<T>(string path)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            var document = new XmlDocument();
            document.Load(path);
            var serializer = GetSerializer(typeof(T), s_typesByName.Find(document, typeof(T)));
            using (var reader = new StreamReader(path))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public static bool Save<T>(T obj, object syncRoot = null, string configurationDirectory = null)
        {
            return Save(obj, Type.EmptyTypes, syncRoot, configurationDirectory);
        }

        /// <summary>
        /// Writes obj into the default file of T in configurationDirectory (or in
        /// ConfigurationDirectory when it is null); types are the derived types it holds.
        /// </summary>
        public static bool Save<T>(T obj, Type[] types, object syncRoot = null, string configurationDirectory = null)
        {
            return SaveCore(GetFileName(typeof(T), configurationDirectory), obj, types, syncRoot, false);
        }

        /// <summary>
        /// Writes obj to path; with backup the file being replaced is kept as path + ".bak".
        /// </summary>
        public static bool Save<T>(string path, T obj, object syncRoot = null, bool backup = false)
        {
            return SaveCore(path, obj, Type.EmptyTypes, syncRoot, backup);
        }

        private static bool SaveCore<T>(string path, T obj, Type[] types, object syncRoot, bool backup)
        {
            try
            {
                lock (syncRoot ?? s_fileLock)
                {
                    var directory = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    if (backup && File.Exists(path))
                    {
                        File.Copy(path, path + ".bak", true);
                    }
                    var serializer = GetSerializer(typeof(T), types ?? Type.EmptyTypes);
                    var temporary = path + ".tmp";
                    using (var writer = new StreamWriter(temporary, false, new System.Text.UTF8Encoding(false)))
                    {
                        serializer.Serialize(writer, obj);
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    File.Move(temporary, path);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("Loader.Save " + typeof(T) + " " + path + " " + ex);
                return false;
            }
        }

        private static XmlSerializer GetSerializer(Type type, Type[] extraTypes)
        {
            var distinct = extraTypes.Where(t => t != type).Distinct().OrderBy(t => t.AssemblyQualifiedName).ToArray();
            var key = type.AssemblyQualifiedName + "|" + string.Join("|", distinct.Select(t => t.AssemblyQualifiedName));
            return s_serializers.GetOrAdd(key, _ => new XmlSerializer(type, distinct));
        }

        /// <summary>
        /// Maps the xsi:type names written by XmlSerializer (class names) to the classes of the loaded
        /// assemblies, preferring the assembly of the type being read.
        /// </summary>
        private class TypesByXmlName
        {
            private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
            private const string XsdNamespace = "http://www.w3.org/2001/XMLSchema";

            public Type[] Find(XmlDocument document, Type rootType)
            {
                var names = new HashSet<string>();
                foreach (XmlAttribute attribute in document.SelectNodes("//@*"))
                {
                    if (attribute.LocalName == "type" && attribute.NamespaceURI == XsiNamespace)
                    {
                        var value = attribute.Value;
                        var colon = value.IndexOf(':');
                        var prefixNamespace = colon < 0 ? "" : attribute.OwnerElement.GetNamespaceOfPrefix(value.Substring(0, colon));
                        if (prefixNamespace != XsdNamespace)
                        {
                            names.Add(value.Substring(colon + 1));
                        }
                    }
                }
                if (names.Count == 0)
                {
                    return Type.EmptyTypes;
                }
                var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                    .OrderBy(a => a == rootType.Assembly ? 0 : 1).ToList();
                var found = new Dictionary<string, Type>();
                foreach (var assembly in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var type in types)
                    {
                        if (!type.IsPublic || type.IsGenericTypeDefinition || !names.Contains(type.Name))
                        {
                            continue;
                        }
                        if (!found.ContainsKey(type.Name))
                        {
                            found[type.Name] = type;
                        }
                    }
                    if (found.Count == names.Count)
                    {
                        break;
                    }
                }
                return found.Values.ToArray();
            }
        }
    }
}
