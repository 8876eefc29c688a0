/*
 * Maps the numeric category attribute of call messages to named values, with alias names for some
 * of the codes.
 */
using System.Xml.Serialization;

namespace Ascom.Xmls
{
    public enum AscomCategory
    {
        /// <summary>
        /// XmlEnum names are the attribute text, so category="3" deserializes to Emergency. Text
        /// outside "1" to "11" makes XmlSerializer throw, which DeserializeMessage logs and
        /// rethrows.
        /// </summary>
        [XmlEnum("1")]
        Patient = 1,
        [XmlEnum("2")]
        Assistence = 2,
        [XmlEnum("3")]
        Emergency = 3,
        [XmlEnum("4")]
        MedicalMedium = 4,
        [XmlEnum("5")]
        Error = 5,
        [XmlEnum("6")]
        NursePresent = 6,
        [XmlEnum("7")]
        Technical = 7,
        [XmlEnum("8")]
        Security = 8,
        [XmlEnum("9")]
        MedicalLow = 9,
        [XmlEnum("10")]
        MedicalHigh = 10,
        [XmlEnum("11")]
        Service = 11,

        /// <summary>
        /// Each alias shares its value with a primary member, and XmlIgnore keeps the serializer
        /// from mapping it. SERVICE and Service are therefore the same value, 11.
        /// </summary>
        [XmlIgnore]
        SERVICE = Service,
        [XmlIgnore]
        NURSES_ASSISTENCE = Assistence,
        [XmlIgnore]
        NURSES_TECHNOLOGY = Technical,
        [XmlIgnore]
        NURSES_STAFF_PRESENCE = NursePresent,
        [XmlIgnore]
        DAMAGE = Error,

        /// <summary>
        /// Categories the server code names with no code among 1 to 11; the category attribute
        /// never yields them.
        /// </summary>
        [XmlIgnore]
        NURSES_MEDICAL = 101,
        [XmlIgnore]
        NURSES_BATHROOM = 102,
        [XmlIgnore]
        BATHROOM = 103,
        [XmlIgnore]
        FORCED_OPENED = 104,
        [XmlIgnore]
        ALARM_AGAIN = 105,
        [XmlIgnore]
        ALARM_AUTO = 106,
        [XmlIgnore]
        GhostCall = 107
    }
}
