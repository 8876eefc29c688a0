/*
 * One sector entry of the configuration JSON. The id, flm, area and order values all pass through
 * ObvariaJSONIntegerConverter, so quoted or blank numbers are accepted, and the name passes
 * through the string converter. A missing "area" property leaves the nullable AreaNb null.
 */
using Newtonsoft.Json;
namespace Calsavex.NIS.Common
{
    public class ObvariaJSONSector
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int SectorId
        {
            get;
            set;
        }
        [JsonProperty("name")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string SectorName
        {
            get;
            set;
        }
        [JsonProperty("flm")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int FlmId
        {
            get;
            set;
        }
        /// <summary>
        /// Required.Default lets "area" be absent or null without a serialization error.
        /// </summary>
        [JsonProperty("area",Required=Required.Default)]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int? AreaNb
        {
            get;
            set;
        }
        [JsonProperty("order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int SectorNb
        {
            get;
            set;
        }
    }
}
