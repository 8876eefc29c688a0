using Newtonsoft.Json;
using System;
using System.Net;
namespace Calsavex.NIS.Common
{
    public class ObvariaJSONIpConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if ((reader.Value == null || string.IsNullOrEmpty(reader.Value.ToString()) || string.IsNullOrWhiteSpace(reader.Value.ToString())))
            {
                return IPAddress.Parse("0.0.0.0");
            }
            // IPAddress.Parse throws a FormatException on text that is not a valid address, so a
            // malformed "ip" value stops reading the file.
            return IPAddress.Parse(reader.Value.ToString());
        }
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(IPAddress));
        }
    }
}
