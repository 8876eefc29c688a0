/*
 * Maps one relay with the same order, event, area and negation keys as inputs and outputs, as a
 * separate class with no shared base.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONRelay
    {
        [JsonProperty(PropertyName = "order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int RelayNumber { get; set; }

        /// <summary>
        /// Event and area may be missing from the JSON, and they then stay null.
        /// </summary>
        [JsonProperty(PropertyName = "event", Required = Required.Default)]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int? EventNumber { get; set; }

        [JsonProperty(PropertyName = "area", Required = Required.Default)]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int? AreaNumber { get; set; }

        [JsonProperty(PropertyName = "negation")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Negation { get; set; }
    }
}
