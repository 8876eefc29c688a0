namespace IntegrationsCommunication.REST.Saik.JsonDto
{
    /// <summary>
    /// Date format converter for json serialization.
    /// Format date time to only date format for RESTful requests.
    /// </summary>
    public class DateFormatConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        /// <summary>
        /// DateFormatConverter constructor.
        /// </summary>
        public DateFormatConverter(string format)
        {
            // The format applies to both writing and reading; a null or empty format falls back to
            // the ISO 8601 default.
            DateTimeFormat = format;
        }
    }
}
