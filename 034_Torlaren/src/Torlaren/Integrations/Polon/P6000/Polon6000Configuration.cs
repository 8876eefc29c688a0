/*
 * Maps a configuration XML onto objects for XmlSerializer. XmlPolonSystem is the root and holds
 * lists of alarm variants, nodes, modules, lines, conventional lines, zones, line elements, output
 * groups and criterions, plus the bus topology and the timers. Criterions contain criterion
 * inputs, which list the elements they use by id. Groups and criterions carry integer id lists.
 * Constructors create the lists up front so that absent XML sections read as empty. Lines,
 * conventional lines and zones take their description from "description", then from "descripton",
 * then from a translated generic label with their number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torlaren.Integrations.Polon.P6000
{
    /// <summary>
    /// One output group; its number and flags stay raw text for callers to parse, while criterion
    /// and output ids are integers, so a non-numeric &lt;id&gt; fails deserialization.
    /// </summary>
    [XmlType("group")]
    public class XmlPolonGroup
    {
        /// <summary>
        /// Creating the lists here means a group without &lt;criterions&gt; or &lt;outputs&gt;
        /// yields empty lists, not null.
        /// </summary>
        public XmlPolonGroup()
        {
            GroupCriterions = new List<int>();
            GroupOutputs = new List<int>();
        }

        [XmlElement("nr")]
        public string GroupNumber { get; set; }

        [XmlElement("editable")]
        public string IsGroupToEditable { get; set; }

        [XmlElement("to_ack")]
        public string IsContinualActivation { get; set; }
        [XmlElement("delay_time")]
        public string DelayTime { get; set; }

        [XmlElement("device_type")]
        public string DeviceType { get; set; }
        
        /// <summary>
        /// Expects
        /// &lt;criterions&gt;&lt;id&gt;3&lt;/id&gt;&lt;id&gt;7&lt;/id&gt;&lt;/criterions&gt;, which
        /// gives [3, 7].
        /// </summary>
        [XmlArray("criterions")]
        [XmlArrayItem("id",typeof(int))]
        public List<int> GroupCriterions { get; set; }
        
        [XmlArray("outputs")]
        [XmlArrayItem("id", typeof(int))]
        public List<int> GroupOutputs { get; set; }

        /// <summary>
        /// Description below wraps this property so that a missing element reads as "" rather than
        /// null.
        /// </summary>
        [XmlElement("description")]
        public string _description { get; set; }
        [XmlElement("description")]
        public string Description { get { if (_description != null) return _description; else return ""; } }
    }

    [XmlType("element")]
    public class XmlPolonCriterionInputElement
    {
        [XmlElement("id")]
        public string ElementId { get; set; }
    }

    /// <summary>
    /// One input of a criterion; every scalar stays raw text, and the elements it uses are listed
    /// as &lt;element&gt;&lt;id&gt;..&lt;/id&gt;&lt;/element&gt; entries.
    /// </summary>
    [XmlType("criterion_input")]
    public class XmlPolonCriterionInput
    {
        /// <summary>
        /// Elements starts empty so an input with no &lt;elements&gt; block can be iterated without
        /// a null check.
        /// </summary>
        public XmlPolonCriterionInput()
        { Elements = new List<XmlPolonCriterionInputElement>(); }

        [XmlElement("nr")]
        public string CriterionInputNumber { get; set; }
        [XmlElement("mask")]
        public string Mask { get; set; }
        [XmlElement("event_type")]
        public string EventType { get; set; }
        [XmlElement("range")]
        public string Range { get; set; }

        [XmlArray("elements")]
        [XmlArrayItem("element",typeof(XmlPolonCriterionInputElement))]
        public List<XmlPolonCriterionInputElement> Elements { get; set; }
        
        
        [XmlElement("coincidence")]
        public string Coincidence { get; set; }
        [XmlElement("logic")]
        public string Logic { get; set; }
        [XmlElement("k_param")]
        public string KParam { get; set; }
        [XmlElement("k_frozenTimeS")]
        public string KFrozenTimeS { get; set; }
        [XmlElement("k_doPotwierdzenia")]
        public string KDoPotwierdzenia { get; set; }
        /// <summary>
        /// Bound to &lt;criterion_nr&gt;, which is separate from this input's own &lt;nr&gt;.
        /// </summary>
        [XmlElement("criterion_nr")]
        public string OtherCriterionNumber {get;set;}
    }

    /// <summary>
    /// A criterion with its inputs and the group ids listed under &lt;output_groups&gt;.
    /// </summary>
    [XmlType("criterion")]
    public class XmlPolonCriterion
    {
        public XmlPolonCriterion()
        { CriterionInputs = new List<XmlPolonCriterionInput>(); OutputGroups = new List<int>(); }

        [XmlElement("nr")]
        public string CriterionNumber {get; set; }
        [XmlElement("name")]
        public string CriterionName {get; set; }
        [XmlElement("logic")]
        public string CriterionLogic {get; set; }

        /// <summary>
        /// The element name is matched literally, so only a wrapper spelled criteron_inputs fills
        /// this list; any other spelling leaves it empty.
        /// </summary>
        [XmlArray("criteron_inputs")]
        [XmlArrayItem("criterion_input",typeof(XmlPolonCriterionInput))]
        public List<XmlPolonCriterionInput> CriterionInputs { get; set; }

        [XmlArray("output_groups")]
        [XmlArrayItem("id", typeof(int))]
        public List<int> OutputGroups { get; set; }

        [XmlElement("coincidence")]
        public string CriterionCoincidence {get; set; }
        [XmlElement("k_param")]
        public string CriterionKParam {get; set; }
    }

    /// <summary>
    /// Root object; with no XmlRoot or XmlType attribute, XmlSerializer expects the class name as
    /// the root element unless the caller supplies another.
    /// </summary>
    public class XmlPolonSystem
    {
        /// <summary>
        /// Every list is created here so an omitted section reads as an empty list; bus_topology
        /// and Timers have no default and stay null when absent.
        /// </summary>
        public XmlPolonSystem()
        {
            Zones = new List<XmlPolonZone>();
            Lines = new List<XmlPolonLine>();
            AlarmVariants = new List<XmlPolonAlarmVariant>();
            Nodes = new List<XmlPolonNode>();
            Modules = new List<XmlPolonModule>();
            LineElements = new List<XmlPolonLineElement>();
            OutputGroups = new List<XmlPolonGroup>();
            Criterions = new List<XmlPolonCriterion>();
            ConventionalLines = new List<XmlPolonConventionalLine>();
        }

        [XmlElement("bus")]
        public XmlPolonBus bus_topology { get; set; }

        [XmlArray("alarm_variants")]
        [XmlArrayItem("alarm_variant", Type = typeof(XmlPolonAlarmVariant))]
        public List<XmlPolonAlarmVariant> AlarmVariants { get; set; }
        [XmlElement("timers")]
        public XmlPolonTimers Timers { get; set; }
        [XmlArray("nodes")]
        [XmlArrayItem("node", Type = typeof(XmlPolonNode))]
        public List<XmlPolonNode> Nodes { get; set; }

        [XmlArray("modules")]
        [XmlArrayItem("module", Type = typeof(XmlPolonModule))]
        public List<XmlPolonModule> Modules { get; set; }

        [XmlArray("lines")]
        [XmlArrayItem("line", Type = typeof(XmlPolonLine))]
        public List<XmlPolonLine> Lines { get; set; }

        [XmlArray("conventional_lines")]
        [XmlArrayItem("conventional_line", Type = typeof(XmlPolonConventionalLine))]
        public List<XmlPolonConventionalLine> ConventionalLines { get; set; }

        [XmlArray("zones")]
        [XmlArrayItem("zone", Type = typeof(XmlPolonZone))]
        public List<XmlPolonZone> Zones { get; set; }

        [XmlArray("line_elements")]
        [XmlArrayItem("line_element", Type = typeof(XmlPolonLineElement))]
        public List<XmlPolonLineElement> LineElements { get; set; }

        [XmlArray("output_groups")]
        [XmlArrayItem("group",Type= typeof(XmlPolonGroup))]
        public List<XmlPolonGroup> OutputGroups { get; set; }
        [XmlArray("criterions")]
        [XmlArrayItem("criterion", Type = typeof(XmlPolonCriterion))]
        public List<XmlPolonCriterion> Criterions { get; set; }
    }
    /// <summary>
    /// Timer values and enable flags are kept as raw text, and their interpretation is left to
    /// callers.
    /// </summary>
    [Serializable]
    public class XmlPolonTimers
    {
        [XmlElement("t1")]
        public string T1 { get; set; }
        [XmlElement("t2")]
        public string T2 { get; set; }
        [XmlElement("t2_enable")]
        public string T2Enabled { get; set; }
        [XmlElement("t3")]
        public string T3 { get; set; }
        [XmlElement("t3_enable")]
        public string T3Enabled { get; set; }
        [XmlElement("t4")]
        public string T4 { get; set; }
        [XmlElement("t4_enable")]
        public string T4Enabled { get; set; }
        [XmlElement("t5")]
        public string T5 { get; set; }
    }

    /// <summary>
    /// Numeric fields are ints, so an empty or non-numeric element makes deserialization fail
    /// rather than default to 0.
    /// </summary>
    [XmlType("conventional_line")]
    public class XmlPolonConventionalLine
    {
        public XmlPolonConventionalLine()
        { }
        public Calsavex.NIS.Common.Config6000ElemModbus ModbusConfiguration { get; set; }

        [XmlElement(ElementName="nr")]
        public int LogicalLineNumber { get; set; }

        [XmlElement(ElementName="active")]
        public int isActive { get; set; }

        [XmlElement(ElementName = "prereset")]
        public int isPrereset { get; set; }

        [XmlElement(ElementName="prereset_time")]
        public int PreresetTime { get; set; }

        [XmlElement(ElementName="zone")]
        public int ZoneNumber { get; set; }

        /// <summary>
        /// Both spellings are accepted; whichever element is present fills its own property, and
        /// Description takes the first non-null one.
        /// </summary>
        [XmlElement(ElementName="description")]
        public string _description { get; set; }

        [XmlElement(ElementName="descripton")]
        public string _descripton { get; set; }

        public string Description
        {
            get
            {
                if (_description != null) return _description;
                if (_descripton != null) return _descripton;
                return Translation.dictionary.Instance["Conventional line"] + " " + this.LogicalLineNumber.ToString();
            }

        }

    }

    /// <summary>
    /// An addressable line, with the same description fallback as conventional lines and "Line" as
    /// the generic label.
    /// </summary>
    [XmlType("line")]
    public class XmlPolonLine
    {
        public Calsavex.NIS.Common.Config6000ElemModbus ModbusConfiguration { get; set; }

        [XmlElement(ElementName="nr")]
        public int LogicalLineNumber { get; set; }

        [XmlElement(ElementName = "type")]
        public int Type { get; set; }

        [XmlElement(ElementName = "replace_detection")]
        public int Replace_detection { get; set; }

        [XmlElement(ElementName="description")]
        public string _description { get; set; }

        [XmlElement(ElementName="descripton")]
        public string _descripton { get; set; }

        public string Description { get 
        {
            // An empty <description/> gives "" and stops the fallback, because only null moves on
            // to the next source.
            if (_description != null) return _description;
            if (_descripton != null) return _descripton;
            return Translation.dictionary.Instance["Line"] + " " + this.LogicalLineNumber.ToString();
        }  }

    }

    /// <summary>
    /// A zone; the variant fields stay text, and Nr feeds the generic label.
    /// </summary>
    [XmlType("zone")]
    public class XmlPolonZone
    {
        [XmlElement(ElementName="nr")]
        public int Nr { get; set; }

        [XmlElement(ElementName="variant")]
        public string Variant{ get; set; }

        [XmlElement(ElementName="variant_PN")]
        public string Variant_PN { get; set; }
        
        [XmlElement(ElementName="description")]
        public string _description { get; set; }

        [XmlElement(ElementName="descripton")]
        public string _descripton { get; set; }

        /// <summary>
        /// Falls back like lines, so zone 12 with no description gives the translated "Zone" text
        /// followed by " 12".
        /// </summary>
        public string Description { get {
                if (_description != null) return _description;
                if (_descripton != null) return _descripton;
                return Translation.dictionary.Instance["Zone"] + " " + this.Nr.ToString();
            } }

        public Calsavex.NIS.Common.Config6000ElemModbus ModbusConfiguration { get; set; }
    }
}
