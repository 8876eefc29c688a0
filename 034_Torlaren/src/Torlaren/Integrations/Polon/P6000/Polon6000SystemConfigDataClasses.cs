/*
 * Defines the shapes XmlSerializer uses for a system setup document: zones, modules with input and
 * output arrays, and line elements with input and output lists. Each public property's name is its
 * XML element name, so renaming one detaches it from the data. Optional values follow the
 * XxxSpecified convention, an XmlIgnore bool the serializer sets on read and checks before
 * writing. Collections have no initial value and stay null when absent, and values outside a
 * field's numeric range make deserialization fail.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Torlaren.Integrations.Polon.P6000
{
    /// <summary>
    /// AnonymousType = true marks this as an inline schema type, so the element name comes from the
    /// enclosing member rather than from the class name.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class setupSystemZone
    {
        /// <summary>
        /// The values live in these private fields, but XmlSerializer reaches them only through the
        /// public properties.
        /// </summary>
        private int nrField;

        private byte variant_PNField;

        private string descriptonField;

        /// <summary>
        /// nr is an int, so an empty &lt;nr/&gt; or non-numeric text fails deserialization.
        /// </summary>
        public int nr
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        /// <summary>
        /// As a byte, variant_PN accepts only 0-255, and text such as "A" fails deserialization;
        /// XmlPolonZone keeps the same element as a string instead.
        /// </summary>
        public byte variant_PN
        {
            get
            {
                return this.variant_PNField;
            }
            set
            {
                this.variant_PNField = value;
            }
        }

        /// <summary>
        /// Only the "descripton" spelling binds here; a "description" element is skipped and this
        /// stays null.
        /// </summary>
        public string descripton
        {
            get
            {
                return this.descriptonField;
            }
            set
            {
                this.descriptonField = value;
            }
        }
    }

    /// <summary>
    /// A module with its node, type code, input and output arrays, and three optional settings.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class setupSystemModule
    {
        /// <summary>
        /// id is a uint, wider than nr (a ushort, up to 65535) and node (a byte, up to 255).
        /// </summary>
        private uint idField;

        private ushort nrField;

        private byte nodeField;

        private byte typeField;

        private setupSystemModuleInput[] inputsField;

        private byte lock_dischargeField;

        /// <summary>
        /// Paired with lock_discharge: false means the element was absent or should not be written,
        /// and lock_discharge then reads 0, which cannot be told apart from an explicit 0 without
        /// this flag.
        /// </summary>
        private bool lock_dischargeFieldSpecified;

        private byte charging_currentField;

        private bool charging_currentFieldSpecified;

        private setupSystemModuleOutput[] outputsField;

        private byte pso_master_blockField;

        private bool pso_master_blockFieldSpecified;

        public uint id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public ushort nr
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        /// <summary>
        /// node accepts 0-255; a larger number fails the whole Deserialize call, not just this
        /// module.
        /// </summary>
        public byte node
        {
            get
            {
                return this.nodeField;
            }
            set
            {
                this.nodeField = value;
            }
        }

        /// <summary>
        /// The byte can be passed to GetModuleName(byte); &lt;type&gt;83&lt;/type&gt; becomes "83"
        /// there and returns "MPK-60".
        /// </summary>
        public byte type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <summary>
        /// Expects &lt;inputs&gt;&lt;input&gt;...&lt;/input&gt;&lt;/inputs&gt;; with IsNullable =
        /// false, a null entry is omitted on write rather than written as xsi:nil.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("input", IsNullable = false)]
        public setupSystemModuleInput[] inputs
        {
            get
            {
                return this.inputsField;
            }
            set
            {
                this.inputsField = value;
            }
        }

        public byte lock_discharge
        {
            get
            {
                return this.lock_dischargeField;
            }
            set
            {
                this.lock_dischargeField = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML, while the serializer still finds it
        /// through the lock_dischargeSpecified name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lock_dischargeSpecified
        {
            get
            {
                return this.lock_dischargeFieldSpecified;
            }
            set
            {
                this.lock_dischargeFieldSpecified = value;
            }
        }

        public byte charging_current
        {
            get
            {
                return this.charging_currentField;
            }
            set
            {
                this.charging_currentField = value;
            }
        }

        /// <summary>
        /// The same pattern applies to charging_current: set this to true together with the value,
        /// or the value is not written.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool charging_currentSpecified
        {
            get
            {
                return this.charging_currentFieldSpecified;
            }
            set
            {
                this.charging_currentFieldSpecified = value;
            }
        }

        /// <summary>
        /// This is null when no &lt;outputs&gt; element is present, so check for null before
        /// iterating.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("output", IsNullable = false)]
        public setupSystemModuleOutput[] outputs
        {
            get
            {
                return this.outputsField;
            }
            set
            {
                this.outputsField = value;
            }
        }

        public byte pso_master_block
        {
            get
            {
                return this.pso_master_blockField;
            }
            set
            {
                this.pso_master_blockField = value;
            }
        }

        /// <summary>
        /// Governs whether pso_master_block is written; a module read without that element keeps
        /// both at false and 0.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pso_master_blockSpecified
        {
            get
            {
                return this.pso_master_blockFieldSpecified;
            }
            set
            {
                this.pso_master_blockFieldSpecified = value;
            }
        }
    }

    /// <summary>
    /// One module input; id, nr and zone are ushorts (0-65535), while mode, level and timing values
    /// are bytes capped at 255.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class setupSystemModuleInput
    {
        private ushort idField;

        private ushort nrField;

        private byte modeField;

        private byte nc_modeField;

        private byte levelField;

        /// <summary>
        /// zone is a ushort here but a uint on line-element inputs, so a line-element zone above
        /// 65535 does not fit this type.
        /// </summary>
        private ushort zoneField;

        private byte state_modeField;

        /// <summary>
        /// Both delay times are single bytes, so 255 is the largest value the XML can carry.
        /// </summary>
        private byte on_control_delay_timeField;

        private byte off_control_delay_timeField;

        /// <summary>
        /// output_id is a byte, limited to 0-255, while setupSystemModuleOutput.id is a ushort.
        /// </summary>
        private byte output_idField;

        private string descriptionField;

        private string device_on_messageField;

        private string device_damage_messageField;

        public ushort id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public ushort nr
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        /// <summary>
        /// mode and nc_mode are separate bytes, and nothing here ties one to the other.
        /// </summary>
        public byte mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        public byte nc_mode
        {
            get
            {
                return this.nc_modeField;
            }
            set
            {
                this.nc_modeField = value;
            }
        }

        public byte level
        {
            get
            {
                return this.levelField;
            }
            set
            {
                this.levelField = value;
            }
        }

        public ushort zone
        {
            get
            {
                return this.zoneField;
            }
            set
            {
                this.zoneField = value;
            }
        }

        public byte state_mode
        {
            get
            {
                return this.state_modeField;
            }
            set
            {
                this.state_modeField = value;
            }
        }

        public byte on_control_delay_time
        {
            get
            {
                return this.on_control_delay_timeField;
            }
            set
            {
                this.on_control_delay_timeField = value;
            }
        }

        public byte off_control_delay_time
        {
            get
            {
                return this.off_control_delay_timeField;
            }
            set
            {
                this.off_control_delay_timeField = value;
            }
        }

        public byte output_id
        {
            get
            {
                return this.output_idField;
            }
            set
            {
                this.output_idField = value;
            }
        }

        /// <summary>
        /// The three texts are plain strings and stay null when their elements are absent.
        /// </summary>
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public string device_on_message
        {
            get
            {
                return this.device_on_messageField;
            }
            set
            {
                this.device_on_messageField = value;
            }
        }

        public string device_damage_message
        {
            get
            {
                return this.device_damage_messageField;
            }
            set
            {
                this.device_damage_messageField = value;
            }
        }
    }

    /// <summary>
    /// One module output; id and nr are ushorts, and every timing, pulse and mode setting is a
    /// byte.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class setupSystemModuleOutput
    {
        private ushort idField;

        private ushort nrField;

        /// <summary>
        /// group is a byte, so only group numbers 0-255 can be referenced.
        /// </summary>
        private byte groupField;

        private byte modeField;

        private byte on_delayField;

        private byte off_delayField;

        private byte on_timeField;

        private byte off_timeField;

        /// <summary>
        /// Each timing and pulse value caps at 255, and a larger XML value fails deserialization
        /// instead of wrapping.
        /// </summary>
        private byte number_of_pulsesField;

        private byte continuity_controlField;

        /// <summary>
        /// fail_safe and continuity_control have no Specified flag, so they are always written, as
        /// 0 when unset.
        /// </summary>
        private byte fail_safeField;

        private string descriptionField;

        public ushort id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <summary>
        /// nr is a ushort, so module output numbers run 0-65535.
        /// </summary>
        public ushort nr
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        public byte group
        {
            get
            {
                return this.groupField;
            }
            set
            {
                this.groupField = value;
            }
        }

        public byte mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        public byte on_delay
        {
            get
            {
                return this.on_delayField;
            }
            set
            {
                this.on_delayField = value;
            }
        }

        public byte off_delay
        {
            get
            {
                return this.off_delayField;
            }
            set
            {
                this.off_delayField = value;
            }
        }

        public byte on_time
        {
            get
            {
                return this.on_timeField;
            }
            set
            {
                this.on_timeField = value;
            }
        }

        public byte off_time
        {
            get
            {
                return this.off_timeField;
            }
            set
            {
                this.off_timeField = value;
            }
        }

        public byte number_of_pulses
        {
            get
            {
                return this.number_of_pulsesField;
            }
            set
            {
                this.number_of_pulsesField = value;
            }
        }

        public byte continuity_control
        {
            get
            {
                return this.continuity_controlField;
            }
            set
            {
                this.continuity_controlField = value;
            }
        }

        public byte fail_safe
        {
            get
            {
                return this.fail_safeField;
            }
            set
            {
                this.fail_safeField = value;
            }
        }

        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
    }

    /// <summary>
    /// A device on a line, addressed by line and nr, with a serial number, description, zone,
    /// group, and lists of inputs and outputs.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class setupSystemLine_element
    {
        /// <summary>
        /// id is a uint while line and nr are bytes, so a line or device number above 255 cannot be
        /// represented.
        /// </summary>
        private uint idField;
        private byte lineField;

        private byte nrField;

        /// <summary>
        /// Kept as text, so leading zeros in the serial number survive a read and write.
        /// </summary>
        private string serial_nrField;

        /// <summary>
        /// Bound to a &lt;descript&gt; element, which differs from the description element names
        /// used by the other types here.
        /// </summary>
        private string descriptField;

        private byte mode_wzField;

        private byte modeField;

        /// <summary>
        /// zone is a uint here and on line-element inputs, but a ushort on module inputs.
        /// </summary>
        private uint zoneField;

        private byte groupField;

        /// <summary>
        /// These are Lists rather than arrays as in setupSystemModule; they are still null when the
        /// element is absent, because nothing initialises them.
        /// </summary>
        private List<setupSystemLine_elementInput> inputsField;

        private List<setupSystemLine_elementOutput> outputsField;

        public uint id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public byte line
        {
            get
            {
                return this.lineField;
            }
            set
            {
                this.lineField = value;
            }

        }

        public byte nr
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        public string serial_nr
        {
            get
            {
                return this.serial_nrField;
            }
            set
            {
                this.serial_nrField = value;
            }
        }

        public string descript
        {
            get
            {
                return this.descriptField;
            }
            set
            {
                this.descriptField = value;
            }
        }

        /// <summary>
        /// mode_wz and mode are two independent bytes, and both are always written.
        /// </summary>
        public byte mode_wz
        {
            get
            {
                return this.mode_wzField;
            }
            set
            {
                this.mode_wzField = value;
            }
        }

        public byte mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        public uint zone
        {
            get
            {
                return this.zoneField;
            }
            set
            {
                this.zoneField = value;
            }
        }

        /// <summary>
        /// group is a byte, as on module outputs.
        /// </summary>
        public byte group
        {
            get
            {
                return this.groupField;
            }
            set
            {
                this.groupField = value;
            }
        }

        /// <summary>
        /// Items are &lt;input&gt; elements; callers can add entries, but must first assign a list
        /// when the XML had none.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("input", IsNullable = false)]
        public List<setupSystemLine_elementInput> inputs
        {
            get
            {
                return this.inputsField;
            }
            set
            {
                this.inputsField = value;
            }
        }

        /// <summary>
        /// Outputs follow the same pattern with &lt;output&gt; items.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("output", IsNullable = false)]
        public List<setupSystemLine_elementOutput> outputs
        {
            get
            {
                return this.outputsField;
            }
            set
            {
                this.outputsField = value;
            }
        }
    }

    /// <summary>
    /// One input of a line element; it adds an optional control_delay_time beside the on and off
    /// delays.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class setupSystemLine_elementInput
    {
        private byte idField;

        private byte nrField;

        private byte modeField;

        private byte nc_modeField;

        private byte levelField;

        private uint zoneField;

        private byte state_modeField;

        private byte on_control_delay_timeField;

        private byte off_control_delay_timeField;

        /// <summary>
        /// This is the only field in this class with a Specified flag; the other bytes are always
        /// written, as 0 when unset.
        /// </summary>
        private byte control_delay_timeField;

        private bool control_delay_timeFieldSpecified;

        private byte output_idField;

        private string descriptionField;

        private string device_on_messageField;

        private string device_damage_messageField;

        /// <summary>
        /// id and nr are bytes here, against ushorts on module inputs, so each allows at most 256
        /// values.
        /// </summary>
        public byte id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public byte nr
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        public byte mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        public byte nc_mode
        {
            get
            {
                return this.nc_modeField;
            }
            set
            {
                this.nc_modeField = value;
            }
        }

        public byte level
        {
            get
            {
                return this.levelField;
            }
            set
            {
                this.levelField = value;
            }
        }

        /// <summary>
        /// zone is a uint, matching the owning element's zone width.
        /// </summary>
        public uint zone
        {
            get
            {
                return this.zoneField;
            }
            set
            {
                this.zoneField = value;
            }
        }

        public byte state_mode
        {
            get
            {
                return this.state_modeField;
            }
            set
            {
                this.state_modeField = value;
            }
        }

        /// <summary>
        /// The on and off delays are always written, unlike control_delay_time.
        /// </summary>
        public byte on_control_delay_time
        {
            get
            {
                return this.on_control_delay_timeField;
            }
            set
            {
                this.on_control_delay_timeField = value;
            }
        }

        public byte off_control_delay_time
        {
            get
            {
                return this.off_control_delay_timeField;
            }
            set
            {
                this.off_control_delay_timeField = value;
            }
        }

        public byte control_delay_time
        {
            get
            {
                return this.control_delay_timeField;
            }
            set
            {
                this.control_delay_timeField = value;
            }
        }

        /// <summary>
        /// The serializer sets this to true when &lt;control_delay_time&gt; was present; code that
        /// builds data must set it too, or the value is dropped on write.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool control_delay_timeSpecified
        {
            get
            {
                return this.control_delay_timeFieldSpecified;
            }
            set
            {
                this.control_delay_timeFieldSpecified = value;
            }
        }

        public byte output_id
        {
            get
            {
                return this.output_idField;
            }
            set
            {
                this.output_idField = value;
            }
        }

        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <summary>
        /// Messages are free text, and absent elements leave null, so check for null before
        /// formatting them.
        /// </summary>
        public string device_on_message
        {
            get
            {
                return this.device_on_messageField;
            }
            set
            {
                this.device_on_messageField = value;
            }
        }

        public string device_damage_message
        {
            get
            {
                return this.device_damage_messageField;
            }
            set
            {
                this.device_damage_messageField = value;
            }
        }
    }

    /// <summary>
    /// One output of a line element; id stays a ushort while nr is a byte, whereas module outputs
    /// use ushort for both.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class setupSystemLine_elementOutput
    {
        private ushort idField;

        private byte nrField;

        private byte groupField;

        private byte modeField;

        private byte on_delayField;

        private byte off_delayField;

        private byte on_timeField;

        private byte off_timeField;

        private byte number_of_pulsesField;

        private byte continuity_controlField;

        /// <summary>
        /// With no Specified flag, fail_safe is written even when it is 0.
        /// </summary>
        private byte fail_safeField;

        private string descriptionField;

        /// <summary>
        /// A ushort id allows 0-65535, even though nr is limited to 255.
        /// </summary>
        public ushort id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public byte nr
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        /// <summary>
        /// A byte group matches the owning element's group width.
        /// </summary>
        public byte group
        {
            get
            {
                return this.groupField;
            }
            set
            {
                this.groupField = value;
            }
        }

        public byte mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        /// <summary>
        /// Timing and pulse bytes cap at 255, as on module outputs.
        /// </summary>
        public byte on_delay
        {
            get
            {
                return this.on_delayField;
            }
            set
            {
                this.on_delayField = value;
            }
        }

        public byte off_delay
        {
            get
            {
                return this.off_delayField;
            }
            set
            {
                this.off_delayField = value;
            }
        }

        public byte on_time
        {
            get
            {
                return this.on_timeField;
            }
            set
            {
                this.on_timeField = value;
            }
        }

        public byte off_time
        {
            get
            {
                return this.off_timeField;
            }
            set
            {
                this.off_timeField = value;
            }
        }

        public byte number_of_pulses
        {
            get
            {
                return this.number_of_pulsesField;
            }
            set
            {
                this.number_of_pulsesField = value;
            }
        }

        public byte continuity_control
        {
            get
            {
                return this.continuity_controlField;
            }
            set
            {
                this.continuity_controlField = value;
            }
        }

        public byte fail_safe
        {
            get
            {
                return this.fail_safeField;
            }
            set
            {
                this.fail_safeField = value;
            }
        }

        /// <summary>
        /// This is null when no &lt;description&gt; element is present.
        /// </summary>
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
    }
}
