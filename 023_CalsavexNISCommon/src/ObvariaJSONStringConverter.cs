/*
 * Json.NET converter for string properties. It returns an empty string for a null JSON value and
 * the token's text otherwise, so a number 5 reads as "5". Writing passes the value through.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
namespace Calsavex.NIS.Common
{
    public class ObvariaJSONStringConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if ((reader.Value == null))
            {
                return "";
            }
            return reader.Value.ToString();
        }
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(string));
        }
    }
}
