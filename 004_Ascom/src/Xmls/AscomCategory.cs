using System.Xml.Serialization;

namespace Ascom.Xmls
{
    /// <summary>
    /// The XmlEnum values tie each member to the numeric text of the category attribute; a value
    /// outside 1 to 11 makes deserialization throw.
    /// </summary>
    public enum AscomCategory
    {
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
        Service = 11
    }
}
