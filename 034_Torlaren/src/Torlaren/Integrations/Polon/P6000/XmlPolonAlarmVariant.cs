/*
 * Maps an alarm_variant XML element onto properties, one per child element, for XmlSerializer.
 * Every value, including numbers and flags such as nr, editable or co_time, is kept as raw text,
 * so callers parse it themselves. A missing element leaves its property null.
 */
using System.Xml.Serialization;

namespace Torlaren.Integrations.Polon.P6000
{
    /// <summary>
    /// When ConvertNode reads this class as a root, the node's own name overrides this type name.
    /// </summary>
    [XmlType("alarm_variant")]
    public class XmlPolonAlarmVariant
    {
        [XmlElement("nr")]
        public string AlarmVariantNumber { get; set; }
        
        [XmlElement("base_variant")]
        public string BaseVariant { get; set; }
        
        [XmlElement("editable")]
        public string Editable { get; set; }

        [XmlElement("alarm_mode")]
        public string AlarmMode { get; set; }

        [XmlElement("pre_alarm")]
        public string PreAlarm { get; set; }

        /// <summary>
        /// XML names are case-sensitive, so PN_mode and ROP_mode must keep their capitals to match.
        /// </summary>
        [XmlElement("PN_mode")]
        public string PnMode { get; set; }

        [XmlElement("ROP_mode")]
        public string ROPMode { get; set;}

        [XmlElement("pre_alarm_reset")]
        public string PreAlarmReset { get; set; }

        [XmlElement("reset_time")]
        public string ResetTime { get; set; }

        [XmlElement("coincidence")]
        public string Coincidence { get; set; }

        [XmlElement("co_group")]
        public string CoincidenceGroupType { get; set; }

        [XmlElement("co_time")]
        public string CoincidenceTime { get; set; }

        [XmlElement("co_interactivity")]
        public string CoincidenceInteractivity { get; set; }

        [XmlElement("alarm_stage_2_acceleration")]
        public string AlarmStageTwoAcceleration { get; set; }

        [XmlElement("without_lock")]
        public string WithoutLock { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }
    }
}
