/*
 * Maps one area entry of the JSON configuration: the keys id, name, description, type, order and
 * enabled fill the properties, each passing through an Obvaria integer or string converter.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONArea
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int AreaId { get; set; }

        [JsonProperty(PropertyName = "name")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Type { get; set; }

        /// <summary>
        /// The key "order" fills AreaNb, so renaming the property leaves the file format unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int AreaNb { get; set; }

        [JsonProperty(PropertyName = "enabled")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int IsEnabled { get; set; }
    }
}
