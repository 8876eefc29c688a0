/*
 * Top-level shape of the configuration JSON, holding the project under "project".
 */
using Newtonsoft.Json;
namespace Calsavex.NIS.Common
{
    public class ObvariaJSONFile
    {
        [JsonProperty("project")]
        public ProjectObvaria project
        {
            get;
            set;
        }
    }
}
