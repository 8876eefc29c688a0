/*
 * Maps key records of the Saik REST JSON to C# objects through Newtonsoft.Json, with each property
 * bound to its wire field by the JsonProperty name, so the C# names can change without altering
 * the JSON. A key item carries two nested lists, timezone assignments and employee assignments,
 * which its constructor creates empty. The employee assignment type uses Newtonsoft's
 * ShouldSerialize convention, keyed on TableId, to choose which identifier fields are written. The
 * key item also offers a joined description and a reflective ToString that lists every property.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [Serializable]
    public class SaikJsonKeyItem
    {
        /// <summary>
        /// Both properties are still null when the constructor runs, so both lists always start
        /// empty, and a payload that lacks either field leaves an empty list rather than null.
        /// </summary>
        public SaikJsonKeyItem()
        {
            if (AssignedEmployees == null)
            {
                AssignedEmployees = new List<SaikJsonKeyAssignedEmployees>();
            }

            if (AssignedTimezones == null)
            {
                AssignedTimezones = new List<SaikJsonKeyAssignedTimezone>();
            }
        }

        [JsonProperty("assigned_timezones")]
        public List<SaikJsonKeyAssignedTimezone> AssignedTimezones { get; set; }

        [JsonProperty("assigned_employees")]
        public List<SaikJsonKeyAssignedEmployees> AssignedEmployees { get; set; }

        [JsonProperty("assigned_slot")]
        public int AssignedSlot { get; set; }

        [JsonProperty("device_id")]
        public int DeviceId { get; set; }

        [JsonProperty("hw_code")]
        public string HwCode { get; set; }

        [JsonProperty("key_ext_id")]
        public string ExternallKeyId { get; set; }

        [JsonProperty("key_id")]
        public int KeyId { get; set; }

        [JsonProperty("key_type")]
        public int KeyType { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("pin")]
        public string Pin { get; set; }
        
        /// <summary>
        /// Nullable, unlike the other ints here, so a missing state stays null instead of becoming
        /// 0.
        /// </summary>
        [JsonProperty("state")]
        public int? KeyState { get; set; }

        [JsonProperty("supervised_collect")]
        public bool supervised_collect { get; set; }

        [JsonProperty("desc1")]
        public string DescriptionOne { get; set; }

        [JsonProperty("desc2")]
        public string DescriptionTwo { get; set; }

        /// <summary>
        /// Not part of the JSON; joins the two descriptions with one space and drops empty parts.
        /// "Hall" and "Box 3" give "Hall Box 3", and "Hall" and "" give "Hall", but "" and "Box 3"
        /// give " Box 3" with a leading space.
        /// </summary>
        [JsonIgnore] public string FullDesc => 
            (string.IsNullOrEmpty(DescriptionOne) ? "" : DescriptionOne) +
            (string.IsNullOrEmpty(DescriptionTwo) ? "" : " " + DescriptionTwo);

        /// <summary>
        /// Walks the public properties through TypeDescriptor and appends " Name = value" for each
        /// one. The result therefore starts with a space, null values show as nothing, FullDesc is
        /// included, and the two lists show only their type names.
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
    public class SaikJsonKeyAssignedEmployees
    {
        public SaikJsonKeyAssignedEmployees() 
        { }



        [JsonProperty("assign_id")]
        public int assign_id { get; set; }

        [JsonProperty("employee_ext_id")]
        public string ExternallEmployeeId { get; set; }

        [JsonProperty("employee_id")]
        public int EemployeeId { get; set; }

        [JsonProperty("valid_from")]
        public string valid_from { get; set; }

        [JsonProperty("valid_until")]
        public string valid_until { get; set; }

        [JsonProperty("table_id")]
        public int TableId { get; set; }

        [JsonProperty("priority")]
        public int Priority { get; set; }

        [JsonProperty("group_id")]
        public int GroupId { get; set; }

        [JsonProperty("group_ext_id")]
        public string ExternallGroupId { get; set; }

        /// <summary>
        /// Newtonsoft calls ShouldSerialize plus a property name before writing that property. With
        /// TableId 100 the employee external id is written and the two group fields are left out.
        /// With 101 only the two group fields are written. With any other value none of those three
        /// are written. Reading JSON is not affected.
        /// </summary>
        public bool ShouldSerializeEmployeeId() { return TableId == 100; }
        public bool ShouldSerializeExternallEmployeeId() { return TableId == 100; }
        public bool ShouldSerializeGroupId() { return TableId == 101; }
        public bool ShouldSerializeExternallGroupId() { return TableId == 101; }
    }

    [Serializable]
    public class SaikJsonKeyAssignedTimezone
    {
        public SaikJsonKeyAssignedTimezone() 
        { }

        [JsonProperty("assign_id")]
        public int assign_id { get; set; }

        [JsonProperty("timezone_id")]
        public int timezone_id { get; set; }

        [JsonProperty("valid_from")]
        public string valid_from { get; set; }

        [JsonProperty("valid_until")]
        public string valid_until { get; set; }

        [JsonProperty("table_id")]
        public int TableId { get; set; }

    }
}
