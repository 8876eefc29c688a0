using Newtonsoft.Json;
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// One area entry of the configuration file, consumed by the ObvariaArea constructor.
    /// </summary>
    public class ObvariaJSONArea
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int AreaId
        {
            get;
            set;
        }
        [JsonProperty("name")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string Name
        {
            get;
            set;
        }
        [JsonProperty("description")]
        [JsonConverter(typeof(ObvariaJSONStringConverter))]
        public string Description
        {
            get;
            set;
        }
        [JsonProperty("type")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Type
        {
            get;
            set;
        }
        /// <summary>
        /// Position of the area from "order"; copied into ObvariaArea.AreaOrdinalNb, not into its
        /// partition number.
        /// </summary>
        [JsonProperty("order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int AreaNb
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as an int, so any nonzero value from the file is passed on unchanged.
        /// </summary>
        [JsonProperty("enabled")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int IsEnabled
        {
            get;
            set;
        }
    }
}
