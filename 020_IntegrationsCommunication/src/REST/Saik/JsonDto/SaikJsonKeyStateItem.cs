/*
 * Holds one key state event read from the Saik REST JSON: device, employee, key, slot, event type,
 * state, and the event date as a raw string. ToString lists every property as " Name = value"
 * through TypeDescriptor, so its output begins with a space.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [Serializable]
    public class SaikJsonKeyStateItem
    {
        public SaikJsonKeyStateItem()
        {
        
        }

        [JsonProperty("device_id")]
        public int DeviceId { get; set; }

        [JsonProperty("employee_id")]
        public int EmployeeId { get; set; }

        [JsonProperty("event_date")]
        public string EventDate { get; set; }

        [JsonProperty("event_type")]
        public int EventType { get; set; }

        [JsonProperty("key_id")]
        public int KeyId { get; set; }

        [JsonProperty("slot")]
        public int KeySlot { get; set; }

        /// <summary>
        /// Plain int, so a missing state field reads as 0.
        /// </summary>
        [JsonProperty("state")]
        public int KeyState { get; set; }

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
