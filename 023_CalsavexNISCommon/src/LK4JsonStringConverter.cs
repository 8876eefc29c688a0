using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Reads a value of the LAN controller's JSON files as text whatever its JSON type: a number,
    /// a boolean or a string gives its text (numbers in invariant culture), null gives null, and an
    /// object or array gives its JSON. Written back as a JSON string.
    /// </summary>
    public class LK4JsonStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                case JsonToken.StartObject:
                case JsonToken.StartArray:
                    return JToken.Load(reader).ToString(Formatting.None);
                case JsonToken.Date:
                    return ((DateTime)reader.Value).ToString("o", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((string)value);
        }
    }
}
