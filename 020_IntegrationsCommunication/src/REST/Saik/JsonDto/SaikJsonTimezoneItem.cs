/*
 * Maps Saik timezone data to JSON through Newtonsoft.Json in three classes: a timezone item, a
 * request for active timezones within a date range, and that request's response. The item and the
 * response bind the same six wire fields and share the same reflective ToString, so either can
 * read the same payload shape. Dates and weekdays stay as strings, exactly as received.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    [Serializable]
    public class SaikJsonTimezoneItem
    {
        public SaikJsonTimezoneItem()
        {

        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("timezone_id")]
        public int TimezoneId { get; set; }

        [JsonProperty("timezone_type")]
        public int TimezoneType { get; set; }

        [JsonProperty("valid_from")]
        public string ValidFrom { get; set; }

        [JsonProperty("valid_until")]
        public string ValidUntil { get; set; }

        [JsonProperty("weekdays")]
        public string Weekdays { get; set; }

        /// <summary>
        /// Appends " Name = value" for each public property found by TypeDescriptor, giving a
        /// string with a leading space.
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
    public class SaikJsonActiveTimezoneRequest
    {
        public SaikJsonActiveTimezoneRequest()
        { }

        [JsonProperty("valid_from")]
        public string ValidFrom { get; set; }

        /// <summary>
        /// The request names its end field valid_to, while both timezone classes here read
        /// valid_until; renaming either property's JsonProperty would change the JSON on the wire.
        /// </summary>
        [JsonProperty("valid_to")]
        public string ValidTo { get; set; }
    }

      [Serializable]
    public class SaikJsonActiveTimezoneResponse
    {
        public SaikJsonActiveTimezoneResponse()
        { }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("timezone_id")]
        public int TimezoneId { get; set; }

        [JsonProperty("timezone_type")]
        public int TimezoneType { get; set; }

        [JsonProperty("valid_from")]
        public string ValidFrom { get; set; }

        [JsonProperty("valid_until")]
        public string ValidUntil { get; set; }

        [JsonProperty("weekdays")]
        public string Weekdays { get; set; }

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
