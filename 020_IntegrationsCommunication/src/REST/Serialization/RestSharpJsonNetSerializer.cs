/*
 * Bridges Json.NET to RestSharp's serializer interfaces. Reading is lenient and ignores unknown
 * members; writing is complete and includes nulls and default values, with dates to the second.
 * DeserializeStr applies the same settings to a bare JSON string when there is no IRestResponse.
 * The error handler is empty and leaves errors unhandled, so Json.NET still throws them to the
 * caller.
 */
using System.IO;
using RestSharp;
using RestSharp.Serializers;
using Newtonsoft.Json;
using RestSharp.Deserializers;
using Newtonsoft.Json.Serialization;

namespace IntegrationsCommunication.REST.Serialization
{
    public class RestSharpJsonNetSerializer : ISerializer,  IDeserializer
    {
        private readonly Newtonsoft.Json.JsonSerializer _serializer;

        public RestSharpJsonNetSerializer() {
            
            ContentType = "application/json";
            // Dates come out as yyyy-MM-ddTHH:mm:ss, so fractions of a second and offsets are
            // dropped when writing.
            _serializer = new Newtonsoft.Json.JsonSerializer() {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
                DefaultValueHandling = DefaultValueHandling.Include,
                DateFormatString = "yyyy-MM-ddTHH:mm:ss"
            };
            _serializer.Error += _serializer_Error;
        }
        private void _serializer_Error(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            
        }

        /// <summary>
        /// The supplied serializer keeps its own settings and gains this instance's empty handler,
        /// one more each time it is passed in.
        /// </summary>
        public RestSharpJsonNetSerializer(Newtonsoft.Json.JsonSerializer serializer)
        {
            ContentType = "application/json";
            _serializer = serializer;
            _serializer.Error += _serializer_Error;
        }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    jsonTextWriter.Formatting = Formatting.Indented;
                    jsonTextWriter.QuoteChar = '"';

                    _serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }

        public T Deserialize<T>(IRestResponse response)
        {
            // Content must be non-null, because StringReader throws on a null string.
            using (var stringReader = new StringReader(response.Content))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return _serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        /// <summary>
        /// Follows the same path as Deserialize but reads a raw string; for example,
        /// DeserializeStr&lt;int&gt;("42") returns 42.
        /// </summary>
        public T DeserializeStr<T>(string response)
        {
            using (var stringReader = new StringReader(response))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return _serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        public string DateFormat { get; set; }
        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string ContentType { get; set; }
    }
}
