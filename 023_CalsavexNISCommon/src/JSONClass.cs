using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Top-level project model; names and IP fields go through the converters set on the
    /// properties.
    /// </summary>
    public class Project
    {
        /// <summary>
        /// Project name
        /// </summary>
        [JsonProperty("name")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string Name { get; set; }

        /// <summary>
        /// Contract number
        /// </summary>
        [JsonProperty("contract_number")]
        public string ContractNumber { get; set; }

        /// <summary>
        /// Control version
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// List of all available central units
        /// </summary>
        [JsonProperty("flu")]
        public VaryaJSONCentral[] UnitsCentral { get; set; }

        /// <summary>
        /// List of all available sectors
        /// </summary>
        [JsonProperty("sector")]
        public VaryaJSONSector[] Sectors { get; set; }

        /// <summary>
        /// List of all available areas
        /// </summary>
        [JsonProperty("area")]
        public VaryaJSONArea[] Areas { get; set; }
    }

    // Varya project central
    public class VaryaJSONCentral
    {
        /// <summary>
        /// Identifier of protected area
        /// </summary>
        [JsonProperty("id")]
        public int FluId { get; set; }

        /// <summary>
        /// Serial number of central
        /// </summary>
        [JsonProperty("sn")]
        public string FluSerialNumber { get; set; }

        /// <summary>
        /// Control unit access code
        /// </summary>
        [JsonProperty("access_code")]
        public string FluAccessCode { get; set; }

        /// <summary>
        /// IP adress of central
        /// </summary>
        [JsonProperty("ip")]
        [JsonConverter(typeof(ObvariaJSONIpConverter))]
        public IPAddress FluIP { get; set; }

        /// <summary>
        /// IP Port of central
        /// </summary>
        [JsonProperty("port")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FluPort { get; set; }

        /// <summary>
        /// External IP adress
        /// </summary>
        [JsonProperty("ext_ip")]
        [JsonConverter(typeof(ObvariaJSONIpConverter))]
        public IPAddress FluExternIP { get; set; }

        /// <summary>
        /// External IP port
        /// </summary>
        [JsonProperty("ext_port")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FluExternPort { get; set; }

        /// <summary>
        /// System bypass
        /// </summary>
        [JsonProperty("bypass")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FluBypass { get; set; }

        /// <summary>
        /// Array of system inputs
        /// </summary>
        [JsonProperty("inputs")]
        public VaryaJSONInput[] FluInputs { get; set; }

        /// <summary>
        /// Array of system outputs
        /// </summary>
        [JsonProperty("outputs")]
        public VaryaJSONOutput[] FluOutputs { get; set; }

        /// <summary>
        /// Array of system relays
        /// </summary>
        [JsonProperty("relays")]
        public VaryaJSONRelay[] FluRelays { get; set; }

        /// <summary>
        /// Array of system units
        /// </summary>
        [JsonProperty("flm")]
        public VaryaJSONMonitoringUnit[] MonitoringUnits { get; set; }

        /// <summary>
        /// mapped array (nulta je centralna/itd)
        /// </summary>
        [JsonProperty("fla")]
        public VaryaJSONDetector[] Detectors { get; set; }

        /// <summary>
        /// Array of maped system expanders
        /// </summary>
        [JsonProperty("fle")]
        public VaryaJSONExpander[] Expanders { get; set; }

        /// <summary>
        /// Array of maped system IO devices
        /// </summary>
        [JsonProperty("iodevice")]
        public VaryaJSONIodevice[] IODevices { get; set; }

        /// <summary>
        /// Array of maped system cameras
        /// </summary>
        [JsonProperty("camera")]
        public VaryaJSONCamera[] Cameras { get; set; }
    }
}
