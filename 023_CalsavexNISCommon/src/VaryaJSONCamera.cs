/*
 * Holds one camera from the JSON configuration together with its presets. Scalar fields pass
 * through the Obvaria integer, string and IP converters. Newtonsoft's default array handling
 * builds the presets array into Preset objects, whose numeric fields again use the integer
 * converter.
 */
using Newtonsoft.Json;
using System.Net;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONCamera
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int CameraId { get; set; }

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int CameraType { get; set; }

        [JsonProperty(PropertyName = "protocol_id")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string ProtocolId { get; set; }

        [JsonProperty(PropertyName = "protocol_name")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string ProtocolName { get; set; }

        [JsonProperty(PropertyName = "name")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string Name { get; set; }

        /// <summary>
        /// Read through the IP converter into an IPAddress; a missing ip key leaves it null.
        /// </summary>
        [JsonProperty(PropertyName = "ip")]
        [JsonConverter(typeof(ObvariaJSONIpConverter))]
        public IPAddress Ip { get; set; }

        [JsonProperty(PropertyName = "port")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "rs485_address")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int RS485Address { get; set; }

        [JsonProperty(PropertyName = "presets_cnt")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int PresetsCnt { get; set; }

        /// <summary>
        /// With no converter, an absent presets key leaves the array null. PresetsCnt is a separate
        /// field and is not checked against this array's length.
        /// </summary>
        [JsonProperty(PropertyName = "presets")]
        public Preset[] CameraPresets { get; set; }
    }

    public class Preset
    {
        [JsonProperty(PropertyName = "order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int PresetNumber { get; set; }

        [JsonProperty(PropertyName = "priority")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Priority { get; set; }

        /// <summary>
        /// Unlike the numeric Preset fields, the two detector bounds are plain strings with no
        /// converter.
        /// </summary>
        [JsonProperty(PropertyName = "detector_first")]
        public string DetectorFirst { get; set; }

        [JsonProperty(PropertyName = "detector_last")]
        public string DetectorLast { get; set; }
    }
}
