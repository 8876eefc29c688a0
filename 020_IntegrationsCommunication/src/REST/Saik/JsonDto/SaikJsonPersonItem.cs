/*
 * Maps Saik person records, and the smaller objects around them, to JSON through Newtonsoft.Json.
 * A person item owns lists of assigned keys and assigned timezones, which are created empty at
 * construction. It also has an array of identifiers that stays null until the JSON supplies one.
 * Key assignments use Newtonsoft's ShouldSerialize convention on TableId to decide which of the
 * key or group id fields are written. Two further classes hold a person state and a key state
 * change, and they type the employee and key external ids as int, unlike the string ids used
 * elsewhere in the file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [Serializable]
    public class SaikJsonPersonItem
    {
        /// <summary>
        /// Both properties are still null here, so the lists always start empty, and a payload
        /// without them leaves empty lists. Identifiers gets no such default and stays null.
        /// </summary>
        public SaikJsonPersonItem() 
        {
            if (AssignedKeys == null)
            {
                AssignedKeys = new List<SaikJsonPersonAssignedKey>();
            }

            if (AssignedTimezones == null)
            {
                AssignedTimezones = new List<SaikJsonPersonAssignedTimezone>();
            }
        }

        [JsonProperty("access_level")]
        public int AccessLevel { get; set; }

        [JsonProperty("assigned_keys")]
        public List<SaikJsonPersonAssignedKey> AssignedKeys { get; set; }

        [JsonProperty("assigned_timezones")]
        public List<SaikJsonPersonAssignedTimezone> AssignedTimezones { get; set; }

        [JsonProperty("desc1")]
        public string Desc1 { get; set; }

        [JsonProperty("desc2")]
        public string Desc2 { get; set; }

        [JsonProperty("desc3")]
        public string Desc3 { get; set; }

        [JsonProperty("gsm_number")]
        public string PhoneNumber { get; set; }

        [JsonProperty("desc4")]
        public string Desc4 { get; set; }
        
        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("employee_ext_id")]
        public string ExternallEmployeeId { get; set; }

        [JsonProperty("employee_id")]
        public int EmployeeId { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("group_id")]
        public int GroupId { get; set; }
        
        [JsonProperty("homatic_access_level")]
        public int HomaticAccessLevel { get; set; }

        /// <summary>
        /// An array rather than a list, and not created by the constructor, so readers must handle
        /// null when the field is absent.
        /// </summary>
        [JsonProperty("identifiers")]
        public SaikJsonPersonIdentifier[] Identifiers { get; set; }

        [JsonProperty("key_collect_limit")]
        public int KeyCollectionLimit { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("middlename")]
        public string Middlename { get; set; }
        
        [JsonProperty("valid_until")]
        public string ValidUntil { get; set; }

        /// <summary>
        /// Same reflective dump as the other items: " Name = value" for each public property, with
        /// a leading space and null values as empty text. The lists and the array show only their
        /// type names.
        /// </summary>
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

    [Serializable]
    public class SaikJsonPersonAssignedKey
    {
        public SaikJsonPersonAssignedKey() 
        { }

        /// <summary>
        /// JSON assign_id maps to Id here, while the timezone assignment below maps the same field
        /// to AssignId.
        /// </summary>
        [JsonProperty("assign_id")]
        public int Id { get; set; }

        [JsonProperty("group_id")]
        public int GroupId { get; set; }

        [JsonProperty("group_ext_id")]
        public string ExternallGroupId { get; set; }

        [JsonProperty("key_ext_id")]
        public string ExternallKeyId { get; set; }

        [JsonProperty("key_id")]
        public int KeyId { get; set; }
        
        [JsonProperty("valid_from")]
        public string ValidFrom { get; set; }

        [JsonProperty("valid_until")]
        public string ValidUntil { get; set; }

        [JsonProperty("priority")]
        public int Priority { get; set; }

        [JsonProperty("table_id")]
        public int TableId { get; set; }

        /// <summary>
        /// With TableId 100 the key id and key external id are written and the group fields are
        /// left out. With 104 only the two group fields are written. Any other TableId writes none
        /// of the four. Deserialization still reads all of them.
        /// </summary>
        public bool ShouldSerializeKeyId() { return TableId == 100; }
        public bool ShouldSerializeExternallKeyId() { return TableId == 100; }
        public bool ShouldSerializeGroupId() { return TableId == 104; }
        public bool ShouldSerializeExternallGroupId() { return TableId == 104; }
    }

    [Serializable]
    public class SaikJsonPersonAssignedTimezone
    {
        public SaikJsonPersonAssignedTimezone()
        { }

        [JsonProperty("assign_id")]
        public int AssignId { get; set; }

        [JsonProperty("priority")]
        public int Priority { get; set; }

        [JsonProperty("table_id")]
        public int TableId { get; set; }

        [JsonProperty("timezone_id")]
        public int TimezoneId { get; set; }

        [JsonProperty("valid_from")]
        public string ValidFrom { get; set; }

        [JsonProperty("valid_until")]
        public string ValidUntil { get; set; }
    }

    [Serializable]
    public class SaikJsonPersonIdentifier
    {
        public SaikJsonPersonIdentifier()
        { }

        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Dates stay as the strings received; nothing here parses them or checks their order.
        /// </summary>
        [JsonProperty("date_from")]
        public string DateFrom { get; set; }

        [JsonProperty("date_to")]
        public string DateTo { get; set; }

        [JsonProperty("nr_ident")]
        public int IdentificatorNb { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    [Serializable]
    public class SaikJsonPersonStateItemRequest
    {
        public SaikJsonPersonStateItemRequest()
        {}

        /// <summary>
        /// Typed int, so copying a person item's string ExternallEmployeeId into it needs an
        /// explicit conversion.
        /// </summary>
        [JsonProperty("employee_ext_id")]
        public int ExternallEmployeeId { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("eventDateTime")]
        public int EventDateTime { get; set; }
    }

    [Serializable]
    public class SaikJsonPersonChangeStateInfo
    {
        public SaikJsonPersonChangeStateInfo()
        { }

        [JsonProperty("employee_ext_id")]
        public int ExternallEmployeeId { get; set; }

        /// <summary>
        /// Plain ints with no nullable option, so an unset key id or state is sent as 0.
        /// </summary>
        [JsonProperty("key_ext_id")]
        public int ExternallKeyId { get; set; }

        [JsonProperty("state")]
        public int State { get; set; }

        [JsonProperty("eventDateTime")]
        public int EventDateTime { get; set; }
    }

}
