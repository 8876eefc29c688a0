/*
 * Models an expander module. Integer and string fields use the Obvaria converters. Newtonsoft's
 * default collection handling fills the inputs, outputs and relays arrays with VaryaJSONInput,
 * VaryaJSONOutput and VaryaJSONRelay items.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONExpander
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int ExpanderId { get; set; }

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int ExpanderType { get; set; }

        [JsonProperty(PropertyName = "sn")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string ExpanderSerialNumber { get; set; }

        [JsonProperty(PropertyName = "bypass")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Bypass { get; set; }

        /// <summary>
        /// Each of the three arrays stays null when its key is missing from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "inputs")]
        public VaryaJSONInput[] ExpanderInputs { get; set; }

        [JsonProperty(PropertyName = "outputs")]
        public VaryaJSONOutput[] ExpanderOutputs { get; set; }

        [JsonProperty(PropertyName = "relays")]
        public VaryaJSONRelay[] ExpanderRelays { get; set; }
    }
}
