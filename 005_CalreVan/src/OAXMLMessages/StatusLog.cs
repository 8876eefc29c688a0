using System;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    /// <summary>
    /// Status log from an application. CheckError reports whether it signals a fault.
    /// </summary>
    [Serializable()]
    [XmlRoot(ElementName = "Status_Log")]
    public class StatusLog : OAPServiceBody
    {
        public override OAPMessageAction MessageEnumType => OAPMessageAction.OAXMLStatusLog;

        /// <summary>
        /// Name of the application that originated the status message log.
        /// </summary>
        [XmlElement("ApplicationName")]
        public string ApplicationName { get; set; }

        /// <summary>
        /// IP address of the application that originated the status log.
        /// </summary>
        [XmlElement("ApplicationAddress")]
        public string ApplicationAddress { get; set; }

        /// <summary>
        /// Name of the host where the application is running.
        /// </summary>
        [XmlElement("HostName")]
        public string HostName { get; set; }

        /// <summary>
        /// Name of the software package that the application belongs to.
        /// </summary>
        [XmlElement("PackageName")]
        public string PackageName { get; set; }

        /// <summary>
        /// Time when the status log was created (Format should follow Unix Time Stamp
        ///specifications: No. of milliseconds that elapsed since 1 Jan 1970 00:00:00 UTC.
        /// Since the 13 leap seconds that have been applied to UTC would effectively preclude
        /// the use of UTC+2 with Unix Time Stamp format, it is recommended to use UTC+0).
        /// </summary>
        [XmlElement("Time")]
        public string Time { get; set; }

        /// <summary>
        /// Indicates whether the status message log show a normal condition (e.g status foe
        /// successful notification or an event that indicates a warning condition or an error
        /// condition).
        /// </summary>
        [XmlElement("Level")]
        public LogStatusLevel Level { get; set; }

        /// <summary>
        /// Code used to classify event status logs (e.g. successful configuration or
        /// successful/unsuccessful activation, creation or deletion attempts).
        /// </summary>
        [XmlElement("Code")]
        public LogStatusCode Code { get; set; }


        /// <summary>
        /// Status log text message.
        /// </summary>
        [XmlElement("Text")]
        public string Text { get; set; }

        /// <summary>
        /// Remain quantities.
        /// </summary>
        [XmlElement("Remaining")]
        public StatusLogRemaining Remaining { get; set; }

        /// <summary>
        /// Application specific status codes.
        /// </summary>
        [XmlElement("AppSpec")]
        public Status_LogAppSpec AppSpec { get; set; }

        /// <summary>
        /// Reports an error when both the level is not Normal_condition and the code is not none.
        /// An AppSpec can also report an error on its own.
        /// </summary>
        public bool CheckError()
        {
            var s_status = this.Level != LogStatusLevel.Normal_condition && this.Code != LogStatusCode.none;
            if (this.AppSpec != null)
                return (AppSpec.Code != 0 && AppSpec.Type != AppSpecStatusType.None) || s_status || AppSpec.CentralRestart;
            return s_status;
        }
    }


    [Serializable()]
    public class StatusLogRemaining
    {
        public StatusLogRemaining() { }
    }

    [Serializable()]
    public class Status_LogAppSpec
    {
        /// <summary>
        /// True only for Type UniteStatus with Code 0x1C. It is not serialized.
        /// </summary>
        [XmlIgnore]
        public bool CentralRestart => this.Type == AppSpecStatusType.UniteStatus && this.Code == 0x1C;

        [XmlElement("Type")]
        public AppSpecStatusType Type { get; set; }

        /// <summary>
        /// Code is a byte, so it holds values from 0 to 255.
        /// </summary>
        [XmlElement("Code")]
        public Byte Code { get; set; }

        [XmlElement("Text")]
        public String Text { get; set; }

        [XmlElement("Data")]
        public Byte Data { get; set; }

        [XmlElement("Info")]
        public String Info { get; set; }

        /// <summary>
        /// Empty Text or Info gives an empty part, so the result always contains the separating
        /// space.
        /// </summary>
        public override string ToString()
        {
            return $"{(String.IsNullOrEmpty(Text) ? "" : Text)} {(String.IsNullOrEmpty(Info) ? "" : Info)}";
        }
    }
}
