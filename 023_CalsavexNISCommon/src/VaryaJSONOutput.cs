/*
 * Maps one output entry with the same four keys as VaryaJSONInput. It is the base of
 * VaryaJSONOutputIODevice, which adds an oid key.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONOutput
    {
        [JsonProperty(PropertyName = "order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int OutputNumber { get; set; }

        /// <summary>
        /// Event and area are nullable, so an absent or null value stays separate from a real 0.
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
