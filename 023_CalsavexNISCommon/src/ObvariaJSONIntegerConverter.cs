/*
 * Json.NET converter for int properties. It reads a null or empty value as 0 and otherwise parses
 * the token's text, so both "12" and 12 give 12. Writing passes the value through.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
namespace Calsavex.NIS.Common
{
    public class ObvariaJSONIntegerConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (((reader.Value == null) || (reader.Value.ToString() == "")))
            {
                return 0;
            }
            // Text that is not an integer makes Convert.ToInt32 throw a FormatException, which
            // aborts deserialization.
            return Convert.ToInt32(reader.Value.ToString());
        }
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(int));
        }
    }
}
