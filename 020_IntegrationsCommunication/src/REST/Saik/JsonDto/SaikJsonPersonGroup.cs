/*
 * Maps a person group from the Saik REST JSON: its own id and external id, its parent's id and
 * external id, a name and a table id. ToString appends " Name = value" for each public property
 * found through TypeDescriptor.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [Serializable]
    public class SaikJsonPersonGroup
    {
        public SaikJsonPersonGroup() { }



        [JsonProperty("group_ext_id")]
        public string ExternallGroupId { get; set; }
        
        [JsonProperty("group_ext_idp")]
        public string ExternallGroupParent { get; set; }

        [JsonProperty("group_id")]
        public int GroupId { get; set; }

        /// <summary>
        /// A missing parent id reads as 0, the same as an explicit zero.
        /// </summary>
        [JsonProperty("group_idp")]
        public int ParentGroupId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("table_id")]
        public int TableId { get; set; }

        public override string ToString()
        {
            var returnString = "";
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(GetType()))
            {
                returnString += " " + descriptor.Name + " = " + descriptor.GetValue(this);
            }
            return returnString;
        }
    }
}
