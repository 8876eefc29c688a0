/*
 * These plain data classes are shaped for Json.NET, each string property tied to a camel-case JSON
 * key. Every string property is read and written through LK4JsonStringConverter rather than the
 * default string handling. LK4JsonFile holds version strings and an array of DsSensor, while
 * Frequency, PWM and Duty map their own small JSON objects.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    public class LK4JsonFile
    {
        [JsonProperty("hardwareVersion"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string HardwareVersion { get; set; }
        [JsonProperty("softwareVersion"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string SoftwareVersion { get; set; }
        /// <summary>
        /// Without a JsonProperty attribute, Json.NET uses the name "DsSensors" itself: reading
        /// matches it case-insensitively, and writing emits it exactly as spelled.
        /// </summary>
        public DsSensor[] DsSensors { get; set; }

    }
    /// <summary>
    /// One object carries eight fixed slots, so the JSON keys ds1 to ds8 sit together in each array
    /// element.
    /// </summary>
    public class DsSensor
    {
        [JsonProperty("ds1"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds1 { get; set; }
        [JsonProperty("ds2"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds2 { get; set; }
        [JsonProperty("ds3"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds3 { get; set; }
        [JsonProperty("ds4"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds4 { get; set; }
        [JsonProperty("ds5"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds5 { get; set; }
        [JsonProperty("ds6"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds6 { get; set; }
        [JsonProperty("ds7"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds7 { get; set; }
        [JsonProperty("ds8"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Ds8 { get; set; }
    }
    public class Frequency
    {
        /// <summary>
        /// The JSON key "pwmFrequency" comes from the attribute, so renaming the property keeps the
        /// mapping, but changing the attribute string does not.
        /// </summary>
        [JsonProperty("pwmFrequency"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string FrequencyType { get; set; }
    }
    public class PWM
    {
        [JsonProperty("pwm1"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string PWM1 { get; set; }
        [JsonProperty("pwm2"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string PWM2 { get; set; }
        [JsonProperty("pwm3"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string PWM3 { get; set; }

    }
    public class Duty
    {
        /// <summary>
        /// Keys pwmDuty1 to pwmDuty3 differ from the property names, so only the attribute strings
        /// must match the document.
        /// </summary>
        [JsonProperty("pwmDuty1"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Duty1 { get; set; }
        [JsonProperty("pwmDuty2"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Duty2 { get; set; }
        [JsonProperty("pwmDuty3"), JsonConverter(typeof(LK4JsonStringConverter))]
        public string Duty3 { get; set; }

    }
   
}
