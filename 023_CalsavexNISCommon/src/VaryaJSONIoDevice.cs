/*
 * Describes an I/O device with IP and port values for local and external use, protocol numbers, a
 * community string, an access code, and arrays of inputs and outputs. Those entries are subclasses
 * of VaryaJSONInput and VaryaJSONOutput, so each one carries the inherited order, event, area and
 * negation keys along with its own oid string. Scalar values go through the Obvaria converters,
 * and the arrays use Newtonsoft's default handling.
 */
using Newtonsoft.Json;
using System.Net;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONIodevice
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int DeviceType { get; set; }

        [JsonProperty(PropertyName = "sn")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string SerialNumber { get; set; }

        [JsonProperty(PropertyName = "access_code")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string DeviceAccessCode { get; set; }

        [JsonProperty(PropertyName = "ip")]
        [JsonConverter(typeof(ObvariaJSONIpConverter))]
        public IPAddress Ip { get; set; }

        [JsonProperty(PropertyName = "port")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Port { get; set; }

        /// <summary>
        /// The external address and port are read separately from ip and port. Either IP property
        /// stays null when its key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "ext_ip")]
        [JsonConverter(typeof(ObvariaJSONIpConverter))]
        public IPAddress ExternIp { get; set; }

        [JsonProperty(PropertyName = "ext_port")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int ExternPort { get; set; }

        [JsonProperty(PropertyName = "proto_net")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int NetworkProtocol { get; set; }

        [JsonProperty(PropertyName = "proto_app")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int ApplicationProtocol { get; set; }

        [JsonProperty(PropertyName = "proto_ver")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int ProtocolVersion { get; set; }

        [JsonProperty(PropertyName = "bypass")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Bypass { get; set; }

        [JsonProperty(PropertyName = "community")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string CommunityString { get; set; }

        [JsonProperty(PropertyName = "inputs")]
        public VaryaJSONInputIODevice[] IODeviceInputs { get; set; }

        [JsonProperty(PropertyName = "outputs")]
        public VaryaJSONOutputIODevice[] IODeviceOutputs { get; set; }
    }

    /// <summary>
    /// Inherits all four keys of VaryaJSONInput, so each entry is read as one flat JSON object with
    /// oid beside those keys.
    /// </summary>
    public class VaryaJSONInputIODevice : VaryaJSONInput
    {
        [JsonProperty(PropertyName = "oid")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string ObjectId { get; set; }
    }

    /// <summary>
    /// Follows the same pattern as the input subclass, extending VaryaJSONOutput with an oid
    /// string.
    /// </summary>
    public class VaryaJSONOutputIODevice : VaryaJSONOutput
    {
        [JsonProperty(PropertyName = "oid")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string ObjectId { get; set; }
    }
}
