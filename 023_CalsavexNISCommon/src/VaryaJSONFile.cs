/*
 * Root object of the JSON file, wrapping the top-level "project" value.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class VaryaJSONFile
    {
        [JsonProperty(PropertyName = "project")]
        public Project project { get; set; }
    }
}
