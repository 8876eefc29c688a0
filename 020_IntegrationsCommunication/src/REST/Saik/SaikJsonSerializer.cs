/*
 * Adapts Json.NET to RestSharp's serializer and deserializer interfaces, so requests and responses
 * use one shared set of JSON settings. Reading skips unknown members. Writing always includes
 * nulls and default values, and dates are written to the second with no offset. Serialization
 * errors are echoed to the console but still thrown, because the handler never marks them handled.
 */
using System;
using System.IO;
using System.Linq;

using RestSharp;
using RestSharp.Serializers;
using RestSharp.Deserializers;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
namespace IntegrationsCommunication.REST.Saik
{
    public class SaikJsonSerializer : ISerializer, IDeserializer
    {
        private readonly Newtonsoft.Json.JsonSerializer _serializer;

        public SaikJsonSerializer()
        {

            ContentType = "application/json";
            // The date format has no fraction or time zone, so milliseconds and offsets are lost
            // whenever dates are written.
            _serializer = new Newtonsoft.Json.JsonSerializer()
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
                DefaultValueHandling = DefaultValueHandling.Include,
                DateFormatString = "yyyy-MM-ddTHH:mm:ss"
            };
            _serializer.Error += _serializer_Error;
        }
        private void _serializer_Error(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            Console.WriteLine(e.ErrorContext.ToString());
        }

        /// <summary>
        /// The supplied serializer keeps its own settings rather than the ones above, and it gains
        /// this instance's error handler. Reusing one serializer across several instances therefore
        /// stacks several handlers on it.
        /// </summary>
        public SaikJsonSerializer(Newtonsoft.Json.JsonSerializer serializer)
        {
            ContentType = "application/json";
            _serializer = serializer;
            _serializer.Error += _serializer_Error;
        }

        /// <summary>
        /// Serialize the object as JSON
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>JSON as String</returns>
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

        /// <summary>
        /// Unserialize the raw response from Json
        /// </summary>
        /// <typeparam name="T">Type of object to Deserialize to</typeparam>
        /// <param name="response">Raw Http Response</param>
        /// <returns>Strongly Typed Response Data</returns>
        public T Deserialize<T>(IRestResponse response)
        {
            // response.Content must not be null, since StringReader rejects a null string.
            using (var stringReader = new StringReader(response.Content))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return _serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        /// <summary>
        /// These are required by the RestSharp interfaces; nothing here reads them.
        /// </summary>
        public string DateFormat { get; set; }
        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string ContentType { get; set; }
    }
}
