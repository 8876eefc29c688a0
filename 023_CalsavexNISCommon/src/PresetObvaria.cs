/*
 * One preset entry of the configuration JSON. Order and priority are integers read through
 * ObvariaJSONIntegerConverter. The first and last detector values are kept as plain strings
 * without a converter, so a missing property stays null.
 */
using Newtonsoft.Json;
namespace Calsavex.NIS.Common
{
    public class PresetObvaria
    {
        [JsonProperty("order")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int PresetNumber
        {
            get;
            set;
        }
        [JsonProperty("priority")]
        [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
        public int Priority
        {
            get;
            set;
        }
        [JsonProperty("detector_first")]
        public string DetectorFirst
        {
            get;
            set;
        }
        [JsonProperty("detector_last")]
        public string DetectorLast
        {
            get;
            set;
        }
    }
}
