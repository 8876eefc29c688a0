/*
 * Holds a monitoring unit and the detectors listed under its "fla" key. The unit stores an IP
 * address, a port and an RS485 address, plus mode, preferred-com, receive and bypass integers.
 * Each detector carries its own integer flm, sector, area and bypass values. Every scalar passes
 * through an Obvaria converter, and Newtonsoft builds the detector array by its default handling.
 */
using Newtonsoft.Json;
using System.Net;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONMonitoringUnit
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmId { get; set; }

        [JsonProperty(PropertyName = "sn")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string FlmSerialNumber { get; set; }

        [JsonProperty(PropertyName = "ip")]
        [JsonConverter(typeof(ObvariaJSONIpConverter))]
        public IPAddress FlmIP { get; set; }

        [JsonProperty(PropertyName = "port")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmPort { get; set; }

        [JsonProperty(PropertyName = "rs485_address")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmRS485Address { get; set; }

        [JsonProperty(PropertyName = "prefered_com")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmPreferedCom { get; set; }

        [JsonProperty(PropertyName = "mode")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmMode { get; set; }

        [JsonProperty(PropertyName = "recv_flm")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Flmreceive { get; set; }

        [JsonProperty(PropertyName = "bypass")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmBypass { get; set; }

        /// <summary>
        /// The detector list is read from the key "fla", and an absent key leaves it null.
        /// </summary>
        [JsonProperty(PropertyName = "fla")]
        public VaryaJSONDetector[] Detectors { get; set; }
    }

    public class VaryaJSONDetector
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int DetectorId { get; set; }

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int DetectorType { get; set; }

        /// <summary>
        /// This FlmId comes from the detector's own "flm" key. Deserialization does not fill it
        /// from the enclosing unit.
        /// </summary>
        [JsonProperty(PropertyName = "flm")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmId { get; set; }

        [JsonProperty(PropertyName = "sector")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int SectorId { get; set; }

        /// <summary>
        /// Required.Default makes area optional, but the type is a plain int. A missing area
        /// therefore reads as 0 and cannot be told apart from area 0.
        /// </summary>
        [JsonProperty(PropertyName = "area", Required = Required.Default)]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int AreaId { get; set; }

        [JsonProperty(PropertyName = "bypass")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Bypass { get; set; }
    }
}
