/*
 * Fixed English texts for alarm states and for damage conditions, kept as const strings in two
 * static classes with no logic. Because they are const, every referencing assembly embeds the
 * literal at compile time, so a changed text reaches another assembly only after that assembly is
 * rebuilt. Every text across both classes is distinct, so an exact text maps back to one constant.
 * String equality in C# is ordinal and case-sensitive, so even a change in capitalisation alters
 * which text matches.
 */
using System.Linq;

namespace Torlaren.Integrations.Polon.P6000
{
    /// <summary>
    /// Five alarm texts. None of them equals any damage text, so a text can be classified by which
    /// class holds it.
    /// </summary>
    public static class Polon6000AlarmStateDescriptions
    {
        public const string ALARM_CONFIRMED = "Alarm confirmed";
        public const string FIRE_ALARM_FIRST_LEVEL = "Fire alarm first level";
        public const string FIRE_ALARM_SECOND_LEVEL = "Fire alarm second level";
        public const string PRELIMINARY_ALARM = "Preliminary fire alarm";
        public const string TEST_ALARM = "Test alarm";
    }

    /// <summary>
    /// Damage texts: generic device, line, power, memory and battery faults, then numbered families
    /// for control lines LK1 to LK8, relays PK1 to PK4 and signal lines LS1 to LS4, and printer
    /// conditions.
    /// </summary>
    public static class Polon6000DamageDescriptions
    {
        /// <summary>
        /// Alarm X and Alarm Y sit among the damage texts, not in the alarm class.
        /// </summary>
        public const string ALARM_X = "Alarm X";
        public const string ALARM_Y = "Alarm Y";
        public const string BREAK = "Break";
        /// <summary>
        /// Each LK number from 1 to 8 has one break text here and one short-circuit text below, in
        /// the same order.
        /// </summary>
        public const string CONTROL_LINE_LK1_BREAK = "Control line LK1: break";
        public const string CONTROL_LINE_LK2_BREAK = "Control line LK2: break";
        public const string CONTROL_LINE_LK3_BREAK = "Control line LK3: break";
        public const string CONTROL_LINE_LK4_BREAK = "Control line LK4: break";
        public const string CONTROL_LINE_LK5_BREAK = "Control line LK5: break";
        public const string CONTROL_LINE_LK6_BREAK = "Control line LK6: break";
        public const string CONTROL_LINE_LK7_BREAK = "Control line LK7: break";
        public const string CONTROL_LINE_LK8_BREAK = "Control line LK8: break";

        public const string CONTROL_LINE_LK1_SHORT_CIRCUIT = "Control line LK1: short circuit";
        public const string CONTROL_LINE_LK2_SHORT_CIRCUIT = "Control line LK2: short circuit";
        public const string CONTROL_LINE_LK3_SHORT_CIRCUIT = "Control line LK3: short circuit";
        public const string CONTROL_LINE_LK4_SHORT_CIRCUIT = "Control line LK4: short circuit";
        public const string CONTROL_LINE_LK5_SHORT_CIRCUIT = "Control line LK5: short circuit";
        public const string CONTROL_LINE_LK6_SHORT_CIRCUIT = "Control line LK6: short circuit";
        public const string CONTROL_LINE_LK7_SHORT_CIRCUIT = "Control line LK7: short circuit";
        public const string CONTROL_LINE_LK8_SHORT_CIRCUIT = "Control line LK8: short circuit";

        /// <summary>
        /// Device, Module, Module in channel A or B, Module with this input or output, and Line
        /// module each have their own no-answer text; none of these texts is the same as another.
        /// </summary>
        public const string DEVICE_DOESNT_ANSWER = "Device doesn't answer";
        public const string ERROR_OF_OPENING_IO_SYSTEM = "Error of opening IO system";
        public const string ERROR_OF_CONFIGURATION_OF_IO_SYSTEM = "Error of configuration of IO system";
        public const string EXCEEDED_INTERNAL_RESISTANCE_OF_BATTERY = "Exceeded internal resistance of battery";
        public const string EXCEEDED_CURRENT_CONSUMPTION = "Exceeded current consumption";
        public const string FAULT_OF_EEPROM = "Fault of EEPROM";
        public const string FAULT_OF_INSULATOR = "Fault of insulator";
        public const string FAULT_OF_DEVICE = "Fault of device";
        public const string FAULT_OF_LINE = "Fault of line";
        public const string FAULT_OF_RELAY = "Fault of relay";
        public const string FAULT_OF_POWER_SUPPLY = "Fault of power supply";
        public const string FAULT_OF_BATTERY = "Fault of battery";
        public const string FAULT_OF_MICROPROCESSOR = "Fault of microprocessor";
        public const string FAULT_OF_POWER_SUPPLY_IN_CHANNEL_A = "Fault of power supply in channel A";
        public const string FAULT_OF_POWER_SUPPLY_IN_CHANNEL_B = "Fault of power supply in channel B";
        public const string FAULT_OF_SETUP_MEMORY = "Fault of SETUP memory";
        public const string FAULT_OF_FRAM_MEMORY = "Fault of FRAM memory";
        public const string FAULT_OF_FLASH_MEMORY = "Fault of FLASH memory";
        public const string FAULT_OF_SYSTEM_MODULE = "Fault of system's module";
        public const string FAULT_OF_VOLTAGE_24V = "Fault of voltage 24 V";
        public const string FAULT_OF_VOLTAGE_230V = "Fault of voltage 230 V";
        public const string FAULT_OF_TEMPERATURE_PROBE = "Fault of temperature probe";
        public const string FAULTY_CHARGING_CIRCUIT = "Faulty charging circuit";
        public const string FAULTY_CONTROL_CIRCUIT = "Faulty control circuit";
        public const string GROUND_FAULT = "Ground fault";
        public const string ELEVATED_AMBIENT_TEMPERATURE_OF_BATTERY = "Elevated ambient temperature of battery";
        public const string INCORRECT_CONFIGURATION = "Incorrect configuration";
        /// <summary>
        /// The trailing A or B is part of the literal, not a placeholder. The channel A text ends
        /// with status B, and the channel B text ends with status A.
        /// </summary>
        public const string INCORRECT_STATUS_IN_CHANNEL_A = "Incorrect status in channel A. Channel's status = B";
        public const string INCORRECT_STATUS_IN_CHANNEL_B = "Incorrect status in channel B. Channel's status = A";
        /// <summary>
        /// LOW_BATTERY carries the Radio detector prefix, while the plain Low battery text belongs
        /// to LOW_VOLTAGE_OF_BATTERY.
        /// </summary>
        public const string LOW_BATTERY = "Radio detector: low battery";
        public const string LOW_VOLTAGE_OF_BATTERY = "Low battery";
        public const string MODULE_DOESNT_ANSWER = "Module doesn't answer";
        public const string MODULE_DOESNT_ANSWER_IN_CHANNEL_A = "Module doesn't answer in channel A";
        public const string MODULE_DOESNT_ANSWER_IN_CHANNEL_B = "Module doesn't answer in channel B";
        public const string MODULE_WITH_THIS_INPUT_DOESNT_ANSWER = "Module with this input doesn't answer";
        public const string MODULE_WITH_THIS_OUTPUT_DOESNT_ANSWER = "Module with this output doesn't answer";
        public const string NO_CONTINUITY = "No continuity";

        // Reserve
        public const string RESERVE = "Reserve";

        public const string NO_PRINTER = "No printer";

        public const string NO_TRANSMISSION_WITH_UPG = "No transmission with uPG";

        public const string NO_PAPER_PRINTER = "No paper in printer";

        public const string LOW_PAPER_PRINTER = "Low paper in printer";

        public const string PRINTER_FAULT_POWER_SUPPLY = "Fault power suply in printer";

        public const string PRINTER_ERROR = "Error in printer";


        /// <summary>
        /// The 27 V supply has three texts: this one for no supply, plus the too-high and too-low
        /// texts further down.
        /// </summary>
        public const string NO_POWER_SUPPLY_27V = "No power supply 27 V";
        public const string NO_BATTERY = "No battery";
        /// <summary>
        /// These share the Radio detector: prefix with LOW_BATTERY above.
        /// </summary>
        public const string RADIO_DETECTOR_NO_ANSWER = "Radio detector: no answer";
        public const string RADIO_DETECTOR_SOCKET_REMOVAL = "Radio detector: removal of a detector from socket";
        public const string RESTART_OF_PROCESSOR = "Restart of processor";
        /// <summary>
        /// Each relay PK1 to PK4 has two texts, one ending in no continuity of line and one ending
        /// in no continuity, and they differ only by that suffix.
        /// </summary>
        public const string RELAY_PK1_NO_CONTINUITY_OF_LINE = "Relay PK1: no continuity of line";
        public const string RELAY_PK2_NO_CONTINUITY_OF_LINE = "Relay PK2: no continuity of line";
        public const string RELAY_PK3_NO_CONTINUITY_OF_LINE = "Relay PK3: no continuity of line";
        public const string RELAY_PK4_NO_CONTINUITY_OF_LINE = "Relay PK4: no continuity of line";
        public const string RELAY_PK1_NO_CONTINUITY = "Relay PK1: no continuity";
        public const string RELAY_PK2_NO_CONTINUITY = "Relay PK2: no continuity";
        public const string RELAY_PK3_NO_CONTINUITY = "Relay PK3: no continuity";
        public const string RELAY_PK4_NO_CONTINUITY = "Relay PK4: no continuity";
        /// <summary>
        /// Short circuit is a prefix of Short circuit of line and Short circuit of loop, so a
        /// StartsWith or Contains match would hit several constants; only exact equality keeps them
        /// apart.
        /// </summary>
        public const string SHORT_CIRCUIT = "Short circuit";
        /// <summary>
        /// Signal lines LS1 to LS4 follow the same break and short-circuit pairing as the LK
        /// control lines.
        /// </summary>
        public const string SIGNAL_LINE_LS1_BREAK = "Signal line LS1: break";
        public const string SIGNAL_LINE_LS2_BREAK = "Signal line LS2: break";
        public const string SIGNAL_LINE_LS3_BREAK = "Signal line LS3: break";
        public const string SIGNAL_LINE_LS4_BREAK = "Signal line LS4: break";
        public const string SIGNAL_LINE_LS1_SHORT_CIRCUIT = "Signal line LS1: short circuit";
        public const string SIGNAL_LINE_LS2_SHORT_CIRCUIT = "Signal line LS2: short circuit";
        public const string SIGNAL_LINE_LS3_SHORT_CIRCUIT = "Signal line LS3: short circuit";
        public const string SIGNAL_LINE_LS4_SHORT_CIRCUIT = "Signal line LS4: short circuit";
        public const string TOO_HIGH_POWER_SUPPLY_27V = "Too high power supply 27 V";
        public const string TOO_LOW_POWER_SUPPLY_27V = "Too low power supply 27 V";
        public const string TUNING_ERROR = "Tuning error";
        public const string SHORT_CIRCUIT_LINE = "Short circuit of line";
        public const string SHORT_CIRCUIT_LOOP = "Short circuit of loop";
        /// <summary>
        /// These line-level texts are separate constants from Fault of line and General damage of
        /// line is not a catch-all for them; each needs its own exact match.
        /// </summary>
        public const string ELEMENTS_CHANGED = "Elements have been changed";
        public const string UNDECLARED_ELEMENTS = "Undeclared elements";
        public const string BAD_LINE_PARAMETERS = "Bad Line parameters";
        public const string TOO_MUCH_DEVICES = "Too much devices on line";
        public const string LINE_MODULE_DOES_NOT_ANSWER = "Line module does not answer";
        public const string GENERAL_DAMAGE_OF_LINE = "General damage of line";
        public const string NO_FUSE_OUTPUT_12V = "No fuse 12V output";
        public const string MDG_MODULE_SYSTEM = "MDG module system";
    }
}
