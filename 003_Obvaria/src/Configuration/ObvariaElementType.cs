/*
 * Defines the element kinds as one serializable enum of thirteen values, 0 to 12, plus alias names
 * that reuse those same values. Only the first block carries EnumMember strings. Every alias is
 * marked XmlIgnore. An alias and its target are one value, so code may use either name.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obvaria.Configuration
{
    [Serializable]
    public enum ObvariaElementType
    {
        /// <summary>
        /// Each EnumMember string spells out its member's own implicit number, so text and integer
        /// match. Inserting a member above would shift the integers but not these strings.
        /// </summary>
        [EnumMember(Value = "0")]
        ObvariaCentralUnit,
        [EnumMember(Value = "1")]
        ObvariaArea,
        [EnumMember(Value = "2")]
        ObvariaSector,
        [EnumMember(Value = "3")]
        ObvariaMonitoringUnit,
        [EnumMember(Value = "4")]
        ObvariaExpander,
        [EnumMember(Value = "5")]
        ObvariaDetector,
        [EnumMember(Value = "6")]
        ObvariaCamera,
        [EnumMember(Value = "7")]
        ObvariaInput,
        [EnumMember(Value = "8")]
        ObvariaOutput,
        [EnumMember(Value = "9")]
        ObvariaRelay,
        [EnumMember(Value = "10")]
        ObvariaExpanderInput,
        [EnumMember(Value = "11")]
        ObvariaExpanderOutput,
        [EnumMember(Value = "12")]
        ObvariaExpanderRelay,

        /// <summary>
        /// The aliases add no new values: CentralUnit equals ObvariaCentralUnit, and so on. A
        /// switch therefore can't list an alias and its target as separate cases.
        /// </summary>
        [XmlIgnore]
        CentralUnit = ObvariaCentralUnit,
        [XmlIgnore]
        Area = ObvariaArea,
        [XmlIgnore]
        Sector = ObvariaSector,
        [XmlIgnore]
        MonitoringUnit = ObvariaMonitoringUnit,
        [XmlIgnore]
        Expander = ObvariaExpander,
        [XmlIgnore]
        Detector = ObvariaDetector,
        /// <summary>
        /// Central-unit Input, Output and Relay take a CentralUnit prefix here, while the expander
        /// ones keep an Expander prefix; ObvariaCamera has no alias in either block.
        /// </summary>
        [XmlIgnore]
        CentralUnitInput = ObvariaInput,
        [XmlIgnore]
        CentralUnitOutput = ObvariaOutput,
        [XmlIgnore]
        CentralUnitRelay = ObvariaRelay,
        [XmlIgnore]
        ExpanderInput = ObvariaExpanderInput,
        [XmlIgnore]
        ExpanderOutput = ObvariaExpanderOutput,
        [XmlIgnore]
        ExpanderRelay = ObvariaExpanderRelay,

        // The names the Varya configuration import gives the elements it makes from a project file.
        [XmlIgnore]
        CentralUnitManual = ObvariaCentralUnit,
        [XmlIgnore]
        AreaManual = ObvariaArea,
        [XmlIgnore]
        SectorManual = ObvariaSector,
        [XmlIgnore]
        MonitoringUnitManual = ObvariaMonitoringUnit,
        [XmlIgnore]
        ExpanderManual = ObvariaExpander,
        [XmlIgnore]
        DetectorManual = ObvariaDetector,
        [XmlIgnore]
        ManuaCentralUnitInput = ObvariaInput,
        [XmlIgnore]
        ManualCentralUnitOutput = ObvariaOutput,
        [XmlIgnore]
        ManualCentralUnitRelay = ObvariaRelay,
        [XmlIgnore]
        ManuaExpanderInput = ObvariaExpanderInput,
        [XmlIgnore]
        ManualExpanderOutput = ObvariaExpanderOutput,
        [XmlIgnore]
        ManualExpanderRelay = ObvariaExpanderRelay
    }
}
