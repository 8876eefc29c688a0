/*
 * Puts several serialization formats behind one object, so callers can write and read streams,
 * strings and byte arrays without handling each format themselves. Setting Method clears the
 * previous format's engine and builds what the new format needs: a BinaryFormatter for
 * DotNetBinary, or a Newtonsoft JsonSerializer configured for Bson or for Json. XmlSerializer
 * instances are instead built on each call from the type involved. Every read and write dispatches
 * on Method, and the string helpers use Base64 for the two binary formats and UTF-8 text for the
 * others, so SerializeToString and DeserializeFromString agree. Dispose switches Method to None,
 * which releases both engines.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;

namespace Seldelor.Utilities.Serializers
{
    public class Serializer : IDisposable
    {
        /// <summary>
        /// Backing field for Method. It starts at the enum's zero value, and the setter only
        /// rebuilds engines on a change, so a constructor argument equal to that zero value leaves
        /// both engines unbuilt.
        /// </summary>
        private SerializationMethod method;
        /// <summary>
        /// Engine for DotNetBinary. It is null under every other Method.
        /// </summary>
        private BinaryFormatter bf;
        /// <summary>
        /// Engine shared by Bson and Json. Its settings are fixed when Method is assigned and
        /// differ between the two formats.
        /// </summary>
        private JsonSerializer jsonSerializer;

        public Serializer(SerializationMethod sm = SerializationMethod.DotNetBinary)
        {
            // Goes through the property setter rather than the field, so the matching engine is
            // built here.
            Method = sm;
        }

        public SerializationMethod Method
        {
            get { return method; }
            set
            {
                // Assigning the current value again keeps the existing engine instance instead of
                // rebuilding it.
                if (value != method)
                {
                    method = value;
                    OnSerializationMethodChanged(value);
                }
            }
        }

        private void OnSerializationMethodChanged(SerializationMethod sm)
        {
            // Clears both engines before building the new one, so an engine for the old format is
            // never left behind.
            Release();

            switch (sm)
            {
                case SerializationMethod.DotNetBinary:
                    bf = new BinaryFormatter();
                    break;
                case SerializationMethod.Bson:
                    {
                        // Bson only gets the member filter. Enums stay numeric, and there is no
                        // loop handling or indentation.
                        JsonSerializerSettings settings = new JsonSerializerSettings();
                        settings.ContractResolver = new JsonPropertyResolver();
                        jsonSerializer = JsonSerializer.Create(settings);
                        break;
                    }
                case SerializationMethod.Json:
                    {
                        JsonSerializerSettings settings = new JsonSerializerSettings();
                        // Json writes enums by name, skips reference loops instead of throwing on
                        // them, and indents its output.
                        settings.Converters.Add(new StringEnumConverter());
                        settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                        settings.ContractResolver = new JsonPropertyResolver();
                        settings.Formatting = Formatting.Indented;
                        jsonSerializer = JsonSerializer.Create(settings);
                        break;
                    }
                // XML needs no prepared engine, and None leaves both engines null.
                case SerializationMethod.DotNetXml:
                case SerializationMethod.None:
                    break;
                default:
                    // By the time this throws, Release has already run and method already holds
                    // the unsupported value.
                    throw new Exception(string.Format("Serialization {0} is not supported yet!", sm));
            }
        }

        /// <summary>
        /// Reads one T from the stream using the current format. useJsonConvert matters only for
        /// Bson and Json: it reads the whole stream as text and parses it with JsonConvert's
        /// default settings, skipping the configured serializer.
        /// </summary>
        public T Deserialize<T>(Stream stream, bool useJsonConvert = false)
        {
            object o;
            switch (Method)
            {
                case SerializationMethod.DotNetBinary:
                    o = bf.Deserialize(stream);
                    // A binary payload of another type falls through to default(T) rather than
                    // throwing an invalid cast.
                    if (o is T)
                    {
                        return (T)o;
                    }
                    break;
                case SerializationMethod.DotNetXml:
                    XmlSerializer xmls = new XmlSerializer(typeof(T));
                    return (T)xmls.Deserialize(stream);
                case SerializationMethod.Bson:
                    if (!useJsonConvert)
                    {
                        using (BsonDataReader reader = new BsonDataReader(stream))
                        {
                            // Leaves the caller's stream open when the BSON reader is disposed.
                            reader.CloseInput = false;
                            return jsonSerializer.Deserialize<T>(reader);
                        }
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                        }
                    }
                case SerializationMethod.Json:
                    if (!useJsonConvert)
                    {
                        using (TextReader textReader = new StreamReader(stream))
                        using (JsonReader reader = new JsonTextReader(textReader))
                        {
                            reader.CloseInput = false;
                            return jsonSerializer.Deserialize<T>(reader);
                        }
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                        }
                    }
            }

            // Reached when the DotNetBinary type check fails and when Method is None.
            return default(T);
        }

        /// <summary>
        /// Untyped read. Bson and Json return whatever Newtonsoft builds without a target type.
        /// DotNetXml and None return null, because XmlSerializer needs a type.
        /// </summary>
        public object Deserialize(Stream stream)
        {
            object o;
            switch (Method)
            {
                case SerializationMethod.DotNetBinary:
                    return bf.Deserialize(stream);
                case SerializationMethod.Bson:
                    using (BsonDataReader reader = new BsonDataReader(stream))
                    {
                        reader.CloseInput = false;
                        o = jsonSerializer.Deserialize(reader);
                    }
                    break;
                case SerializationMethod.Json:
                    using (TextReader textReader = new StreamReader(stream))
                    using (JsonReader reader = new JsonTextReader(textReader))
                    {
                        o = jsonSerializer.Deserialize(reader);
                    }
                    break;
                default:
                    return null;
            }

            return o;
        }

        /// <summary>
        /// Writes o in the current format, and None writes nothing. The Bson and Json writers are
        /// set not to close the stream, so callers can rewind it and read it back, which is what
        /// SerializeToString and SerializeToArray do.
        /// </summary>
        public void Serialize(Stream stream, object o)
        {
            switch (Method)
            {
                case SerializationMethod.DotNetBinary:
                    bf.Serialize(stream, o);
                    break;
                case SerializationMethod.Bson:
                    using (BsonDataWriter writer = new BsonDataWriter(stream))
                    {
                        writer.CloseOutput = false;
                        jsonSerializer.Serialize(writer, o);
                    }
                    break;
                case SerializationMethod.Json:
                    // The final true keeps the stream open. Disposing both writers at the end of
                    // the block flushes the 1024-byte buffer into the stream.
                    using (TextWriter textWriter = new StreamWriter(stream, Encoding.UTF8, 1024, true))
                    using (JsonTextWriter writer = new JsonTextWriter(textWriter))
                    {
                        writer.CloseOutput = false;
                        jsonSerializer.Serialize(writer, o);
                    }
                    break;
                case SerializationMethod.DotNetXml:
                    // The serializer is built from the runtime type of o, so a null o throws here.
                    new XmlSerializer(o.GetType()).Serialize(stream, o);
                    break;
            }
        }

        public string SerializeToString(object o)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                this.Serialize(ms, o);
                ms.Seek(0, SeekOrigin.Begin);
                // Binary output is not valid text, so it is Base64-encoded. For example, the bytes
                // 01 02 03 become "AQID". DeserializeFromString applies the same rule when
                // decoding.
                if (Method == SerializationMethod.DotNetBinary || Method == SerializationMethod.Bson)
                {
                    return Convert.ToBase64String(ms.ToArray());
                }
                // Text formats are decoded with the reader's UTF-8 default, and a leading
                // byte-order mark is skipped.
                using (StreamReader reader = new StreamReader(ms))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Returns the raw bytes with no Base64 step, even for binary formats. To read them back,
        /// use Deserialize on a stream, not DeserializeFromString.
        /// </summary>
        public byte[] SerializeToArray(object o)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                this.Serialize(ms, o);
                ms.Seek(0, SeekOrigin.Begin);
                return ms.ToArray();
            }
        }

        public T DeserializeFromString<T>(string text)
        {
            // Null or empty text gives default(T) without touching any engine.
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }

            // Mirrors the encoding choice in SerializeToString. Text that is not valid Base64
            // makes FromBase64String throw a FormatException for the binary formats.
            byte[] bytes = (Method == SerializationMethod.DotNetBinary || Method == SerializationMethod.Bson)
                ? Convert.FromBase64String(text)
                : Encoding.UTF8.GetBytes(text);
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                // Always uses the configured serializer, because useJsonConvert keeps its default
                // of false.
                return this.Deserialize<T>(ms);
            }
        }

        protected void Release()
        {
            // Called before every engine rebuild and, through the None switch, by Dispose.
            bf = null;
            jsonSerializer = null;
        }

        public void Dispose()
        {
            // The setter runs Release only on a change, so disposing a serializer already at None
            // does nothing.
            Method = SerializationMethod.None;
        }

        /// <summary>
        /// Contract resolver used for both Bson and Json. A property is written only if it is
        /// readable, writable, not an indexer and not marked XmlIgnore. A field is written only if
        /// it is public, non-static and not marked NonSerialized.
        /// </summary>
        public class JsonPropertyResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                // The predicate ignores the instance passed in, so the decision depends only on
                // the member and is the same for every object.
                property.ShouldSerialize =
                    _ => ShouldSerialize(member);

                return property;
            }

            internal static bool ShouldSerialize(MemberInfo memberInfo)
            {
                if (memberInfo is PropertyInfo)
                {
                    var propertyInfo = memberInfo as PropertyInfo;
                    bool shouldSerialize = propertyInfo.CanRead
                                           && propertyInfo.CanWrite
                                           && propertyInfo.GetIndexParameters().Length == 0
                                           && propertyInfo.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).Count() == 0;
                    if (shouldSerialize)
                        return true;
                }
                else
                {
                    // Members that are neither properties nor fields give a null here and are
                    // excluded.
                    var fieldInfo = memberInfo as FieldInfo;

                    bool shouldSerialize = fieldInfo != null
                                           && fieldInfo.IsPublic
                                           && !fieldInfo.IsStatic
                                           && fieldInfo.GetCustomAttributes(typeof(NonSerializedAttribute), false).Count() == 0;

                    if (shouldSerialize)
                        return true;
                }

                return false;
            }
        }
    }

}
