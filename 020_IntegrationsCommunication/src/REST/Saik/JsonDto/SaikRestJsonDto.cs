/*
 * Plain data classes that Newtonsoft.Json maps to and from the snake_case JSON of the Saik REST
 * API. Device, event and event-type records come back from list requests, an order request goes
 * out as a body, and the message and error classes carry server replies. Each JsonProperty
 * attribute binds a property to its JSON key, so a C# property can be renamed freely but changing
 * the attribute string breaks the mapping. Dates arrive as raw strings and are never parsed here.
 * The reflective ToString overrides print every public property and are meant for logging.
 */
using System;
using IntegrationsCommunication;
using IntegrationsCommunication.REST;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RestSharp.Extensions;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [System.Serializable]
    public class SaikJsonDeviceItem
    {
		
        /// <summary>
        /// The public parameterless constructor lets the serializer create an empty instance before
        /// it fills the properties from JSON.
        /// </summary>
        public SaikJsonDeviceItem() { }
        [JsonProperty("device_ext_id")]
        public string ExternalDeviceId { get; set; }

        [JsonProperty("device_id")]
        public int DeviceId { get; set; }

        [JsonProperty("device_type")]
        public int DeviceType { get; set; }

        [JsonProperty("group_id")]
        public int GroupId { get; set; }

        [JsonProperty("ip_addr")]
        public string Ip { get; set; }

        [JsonProperty("ip_gateway")]
        public string IpGateway { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("serial_nr")]
        public string SerialNumber { get; set; }

        [JsonProperty("server_mode")]
        public int ServerMode { get; set; }

        [JsonProperty("voice_nr")]
        public int VoiceNr { get; set; }

        [JsonProperty("voice_volume")]
        public int VoiceVolume { get; set; }

        /// <summary>
        /// Nullable, so a missing or null "connected" value stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("connected")]
        public int? State { get; set; }

        [JsonProperty("opened_doors")]
        public int OpenedDoors { get; set; }
        
        /// <summary>
        /// Walks the public properties through TypeDescriptor and appends " Name = value" for each
        /// one, so the result starts with a space, e.g. " ExternalDeviceId = ab DeviceId = 3 ...".
        /// The ?. operator makes a null property print as an empty value instead of throwing.
        /// </summary>
        public override string ToString()
        {
            string ret_val = "";
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(GetType()))
                ret_val = $"{ret_val} {descriptor.Name} = {descriptor.GetValue(this)?.ToString()}";
            return ret_val;
        }
    }
    
    [System.Serializable]
    public class SaikJsonEventItem
    {
        
        public SaikJsonEventItem() { }
        [JsonProperty("description")]
        public string Description { get; set; }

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

        [JsonProperty("last_transfer")]
        public string LastTransfer { get; set; }

        [JsonProperty("photo_date")]
        public string PhotoDate { get; set; }

        [JsonProperty("slot")]
        public int KeySlot { get; set; }

        [JsonProperty("supervisor_id")]
        public int SupervisorId { get; set; }

        [JsonProperty("upload_date")]
        public string UploadDate { get; set; }

        
        /// <summary>
        /// Two items count as equal when all eleven mapped properties match. String fields, dates
        /// included, are compared as exact text, so the same moment written in two formats is not
        /// equal. Any other object, including null or an item with different values, falls through
        /// to base.Equals, which compares references.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            
            if (obj is SaikJsonEventItem p && Description == p.Description && DeviceId == p.DeviceId &&
                EmployeeId == p.EmployeeId && EventDate == p.EventDate && EventType == p.EventType &&
                KeyId == p.KeyId && LastTransfer == p.LastTransfer && PhotoDate == p.PhotoDate && 
                SupervisorId == p.SupervisorId && KeySlot == p.KeySlot && UploadDate == p.UploadDate)
                return true;
            // Reached only when some field differs or obj is not an event item, so true here means
            // obj is this same instance.
            return base.Equals(obj);
        }
        
        public override string ToString()
        {
            string ret_val = "";
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(GetType()))
                ret_val = $"{ret_val} {descriptor.Name} = {descriptor.GetValue(this)?.ToString()}";
            return ret_val;
        }
    }
    
    public class SaikJsonEventTypeItem
    {
		
        public SaikJsonEventTypeItem() { }
        [JsonProperty("alarm_type")]
        public int AlarmType { get; set; }

        [JsonProperty("applies_to")]
        public int AppliesTo { get; set; }

        [JsonProperty("event_type")]
        public int EventType { get; set; }

        [JsonProperty("has_photo")]
        public bool HasPhoto { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
        
        public override string ToString()
        {
            string ret_val = "";
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(GetType()))
                ret_val = $"{ret_val} {descriptor.Name} = {descriptor.GetValue(this)?.ToString()}";
            return ret_val;
        }
    }
    
    
    [System.Serializable]
    public class SaikJsonOrderRequest
    {
		public SaikJsonOrderRequest() { }
        [JsonProperty("remote_order_type")]
        public int OrderType { get; set; }

        [JsonProperty("device_id")]
        public int DeviceId { get; set; }

        [JsonProperty("key_id")]
        public int KeyId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// The API key "param1" is exposed as Parameter, and what it holds depends on OrderType.
        /// </summary>
        [JsonProperty("param1")]
        public string Parameter { get; set; }
        
        
        
        /// <summary>
        /// Compact single-line form for logs, e.g. "Order:1, Device:2, Key:3, Desc:x, Param:y".
        /// </summary>
        public override string ToString()
        {
            return $"Order:{OrderType}, Device:{DeviceId}, Key:{KeyId}, Desc:{Description}, Param:{Parameter}";
        }
    }
	    
    [System.Serializable]
    public class SaikJsonMessageResponse
    {
		
        public SaikJsonMessageResponse() { }
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }
        
        
        
        public override string ToString()
        {
            // Returns the raw message, which is null when the reply had no "message" key.
            return Message;
        }
    }
    
    [System.Serializable]
    public class SaikJsonErrorMessage
    {
        /// <summary>
        /// Derived only from Error. JsonIgnore keeps it off the wire, so it is never read from or
        /// written to JSON.
        /// </summary>
        [JsonIgnore]
        public bool HasError
        {
            get
            {
                if (Error != null)
                    return true;
                return false;
            }
        }
		
        public SaikJsonErrorMessage() { }
        [JsonProperty("error")]
        public SaikJsonMessageResponse Error { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft.Json fills it with whatever JSON shape arrives: a
        /// JObject, a JArray or a primitive.
        /// </summary>
        [JsonProperty("info")]
        public object Info { get; set; }
        
        /// <summary>
        /// Returns an empty string when there is no error, otherwise the nested error's message
        /// text.
        /// </summary>
        public override string ToString()
        {
            string ret_val = "";
            if (HasError)
                ret_val = Error.Message;
            return ret_val;
        }
    }
}
