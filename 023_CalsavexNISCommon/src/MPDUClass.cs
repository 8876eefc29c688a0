using Seldelor.Utilities;
using Logs.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Calsavex.NIS.Common.Essential.MeasureData;
using System;
using System.Data.Entity;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// JSON Converter class which extend default converter behavior
    /// because TinyControl MPDU return strange value on JSON request
    /// when the field is empty they return null or empty string "" instead of 0
    /// </summary>
    public class TinyControlJSONIntegerConverter : JsonConverter
    {
        /// <summary>
        /// Write to JSON stream
        /// </summary>
        /// <param name="writer">JSON writer</param>
        /// <param name="value">Input value</param>
        /// <param name="serializer">Serializer</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Values are written back unchanged, so output is whatever the default writer produces
            // for an int; null and empty are not restored on the way out.
            writer.WriteValue(value);
        }

        /// <summary>
        /// Read from JSON stream
        /// </summary>
        /// <param name="reader">JSON reader</param>
        /// <param name="objectType">Type of object</param>
        /// <param name="existingValue">Current value</param>
        /// <param name="serializer">Serializer</param>
        /// <returns>Returns integer from JSON string</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Both a JSON null and an empty string map to 0, so an absent reading cannot be told
            // apart from a real zero after deserialization.
            if (reader.Value == null || reader.Value.ToString() == "")
            {
                // Value is null or empty string
                return 0;
            }

            // Parsing goes through ToString, so a numeric token and a quoted number such as "5"
            // both convert; non-numeric text makes Convert.ToInt32 throw a FormatException.
            return Convert.ToInt32(reader.Value.ToString());
        }

        /// <summary>
        /// Converter is valid only for integer type
        /// </summary>
        /// <param name="objectType">Object type</param>
        /// <returns>true if object type is integer</returns>
        public override bool CanConvert(Type objectType)
        {
            // Only exact int matches; nullable int and other integer widths are left to the
            // default handling.
            return (objectType == (typeof(int)));
        }
    }

    /// <summary>
    /// JSON Converter class which extend default converter behavior
    /// because TinyControl MPDU return strange value on JSON request
    /// when the field is empty they return null  instead of empty string ""
    /// </summary>
    public class TinyControlJSONStringConverter : JsonConverter
    {
        /// <summary>
        /// Write to JSON stream
        /// </summary>
        /// <param name="writer">JSON writer</param>
        /// <param name="value">Input value</param>
        /// <param name="serializer">Serializer</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }

        /// <summary>
        /// Read from JSON stream
        /// </summary>
        /// <param name="reader">JSON reader</param>
        /// <param name="objectType">Type of object</param>
        /// <param name="existingValue">Current value</param>
        /// <param name="serializer">Serializer</param>
        /// <returns>Returns empt string if reader is null otherwise return reader string</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Only null is replaced; an empty string passes through as is, so callers always get a
            // non-null string.
            if (reader.Value == null)
            {
                // Value is null
                return "";
            }

            // Non-string tokens such as numbers or booleans are turned into their text form rather
            // than rejected.
            return reader.Value.ToString();
        }

        /// <summary>
        /// Convert only if read object type is string
        /// </summary>
        /// <param name="objectType">Read object type</param>
        /// <returns>true if object type is string</returns>
        public override bool CanConvert(Type objectType)
        {
            // Applies only to string members; the attribute use below ties it to specific
            // properties anyway.
            return (objectType == (typeof(string)));
        }
    }

    /// <summary>
    /// Represent MPDU object with all possible fields
    /// </summary>
    public class PDUGeneralConfig
    {
        /// <summary>
        /// MPDU hardware version, represent revision of product
        /// </summary>
        [JsonProperty("hardwareVersion")]
        [JsonConverter(typeof(TinyControlJSONStringConverter))]
        public string HardwareVersion { get; set; }

        /// <summary>
        /// MPDU software version
        /// </summary>
        [JsonProperty("softwareVersion")]
        [JsonConverter(typeof(TinyControlJSONStringConverter))]
        public string SortwareVersion { get; set; }

        /// <summary>
        /// MQTT client identifier
        /// </summary>
        [JsonProperty("mqttDeviceID")]
        [JsonConverter(typeof(TinyControlJSONStringConverter))]
        public string MqttDeviceID { get; set; }

        /// <summary>
        /// Modem present flag
        /// </summary>
        [JsonProperty("modemPresent")]
        [JsonConverter(typeof(TinyControlJSONIntegerConverter))]
        public int ModemPresent { get; set; }
    }

    /// <summary>
    /// Represent general JSON output from device
    /// </summary>
    public class PDUJSONOutput
    {

    }

    /// <summary>
    /// Represent general JSON input from device
    /// </summary>
    public class TinyControlJSONFile
    {
        /// <summary>
        /// PDU project body
        /// </summary>
        [JsonProperty("project")]
        public PDUGeneralConfig project { get; set; }
    }
}
