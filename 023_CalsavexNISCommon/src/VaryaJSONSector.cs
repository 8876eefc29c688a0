/*
 * Maps one sector with its id, name and an integer "flm" value, an optional area, and an "order"
 * key that fills SectorNb.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONSector
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int SectorId { get; set; }

        [JsonProperty(PropertyName = "name")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string SectorName { get; set; }

        [JsonProperty(PropertyName = "flm")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmId { get; set; }

        /// <summary>
        /// Unlike VaryaJSONDetector.AreaId, this is nullable, so a missing area stays null instead
        /// of becoming 0.
        /// </summary>
        [JsonProperty(PropertyName = "area", Required = Required.Default)]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int? AreaNb { get; set; }

        [JsonProperty(PropertyName = "order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int SectorNb { get; set; }
    }
}
