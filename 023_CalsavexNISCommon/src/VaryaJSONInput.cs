/*
 * Maps one input entry and is the base of VaryaJSONInputIODevice, which adds an oid key.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONInput
    {
        [JsonProperty(PropertyName = "order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int InputNumber { get; set; }

        /// <summary>
        /// Required.Default lets the event key be absent or null, and the nullable int then holds
        /// null rather than 0.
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
