/*
 * Holds composite format strings for building object names with string.Format; callers supply the
 * arguments, and nothing here formats them. Most patterns take one argument, a number placed
 * between a fixed prefix and an optional underscore suffix, so every name for one numbered unit
 * shares the same stem. The input, output and relay patterns take three arguments, so one pattern
 * can serve any prefix. These are const strings, so their values are compiled into calling
 * assemblies, and changing one means rebuilding those callers.
 */
namespace Calsavex.NIS.Common
{
    public class SNMPPatternObjects
    {
        /// <summary>
        /// In the FLA group the bare pattern names the unit itself and each suffixed pattern names
        /// one of its values. string.Format(PATTERN_FLA, 4) gives "FLA4", and
        /// string.Format(PATTERN_FLA_VOLTAGE, 4) gives "FLA4_voltage".
        /// </summary>
        public const string PATTERN_FLA = "FLA{0}";
        public const string PATTERN_FLA_TYPE = "FLA{0}_type";
        public const string PATTERN_FLA_AREA = "FLA{0}_area";
        public const string PATTERN_FLA_SECTOR = "FLA{0}_sector";
        public const string PATTERN_FLA_OVERVOLTAGE = "FLA{0}_overvoltage";
        public const string PATTERN_FLA_UNDERVOLTAGE = "FLA{0}_undervoltage";
        public const string PATTERN_FLA_ARMED = "FLA{0}_armed";
        public const string PATTERN_FLA_ALARM = "FLA{0}_alarm";
        public const string PATTERN_FLA_SABOTAGE = "FLA{0}_sabotage";
        public const string PATTERN_FLA_MOVEMENT = "FLA{0}_movement";
        public const string PATTERN_FLA_WIND = "FLA{0}_wind";
        public const string PATTERN_FLA_OUT_OF_RANGE = "FLA{0}_out_of_range";
        public const string PATTERN_FLA_LOST = "FLA{0}_lost";
        public const string PATTERN_FLA_STATE = "FLA{0}_state";
        public const string PATTERN_FLA_RADIO_POWER_CORR = "FLA{0}_radio_power_corr";
        public const string PATTERN_FLA_VOLTAGE = "FLA{0}_voltage";
        public const string PATTERN_FLA_TEMPERATURE = "FLA{0}_temperature";
        /// <summary>
        /// The argument goes before the suffix, so unit 2 yields both "FLA2_rssi_pre" and
        /// "FLA2_rssi_pre_pre". A prefix match on "FLA2_rssi_pre" would therefore catch both names.
        /// </summary>
        public const string PATTERN_FLA_RSSI_PRE = "FLA{0}_rssi_pre";
        public const string PATTERN_FLA_RSSI_PRE_PRE = "FLA{0}_rssi_pre_pre";
        /// <summary>
        /// The FLM group has the same shape with its own suffixes;
        /// string.Format(PATTERN_FLM_SYNC_STATE, 1) gives "FLM1_sync_state".
        /// </summary>
        public const string PATTERN_FLM = "FLM{0}";
        public const string PATTERN_FLM_TAMPER_ACC = "FLM{0}_tamper_acc";
        public const string PATTERN_FLM_TAMPER_IR = "FLM{0}_tamper_ir";
        public const string PATTERN_FLM_SN_MISMATCH = "FLM{0}_sn_mismatch";
        public const string PATTERN_FLM_OVERVOLTAGE = "FLM{0}_overvoltage";
        public const string PATTERN_FLM_UNDERVOLTAGE = "FLM{0}_undervoltage";
        public const string PATTERN_FLM_UNSYNCHRONIZED = "FLM{0}_unsynchronized";
        public const string PATTERN_FLM_PREFERED_COM = "FLM{0}_prefered_com";
        public const string PATTERN_FLM_MODE = "FLM{0}_mode";
        public const string PATTERN_FLM_SYNC_STATE = "FLM{0}_sync_state";
        public const string PATTERN_FLM_STATE = "FLM{0}_state";
        public const string PATTERN_FLM_RADIO_CHANNEL = "FLM{0}_radio_channel";
        public const string PATTERN_FLM_RADIO_POWER_CORR = "FLM{0}_radio_power_corr";
        public const string PATTERN_FLM_RADIO_PERIOD = "FLM{0}_radio_period";
        public const string PATTERN_FLM_VOLTAGE = "FLM{0}_voltage";
        public const string PATTERN_FLM_CURRENT = "FLM{0}_current";
        public const string PATTERN_FLM_SN = "FLM{0}_sn";
        /// <summary>
        /// Besides its status values, the FLU group has history request and response names;
        /// PATTERN_FLU_HISTORY_REQUEST with 3 gives "FLU3_history_request".
        /// </summary>
        public const string PATTERN_FLU = "FLU{0}";
        public const string PATTERN_FLU_TAMPER_ACC = "FLU{0}_tamper_acc";
        public const string PATTERN_FLU_TAMPER_IR = "FLU{0}_tamper_ir";
        public const string PATTERN_FLU_SN_MISMATCH = "FLU{0}_sn_mismatch";
        public const string PATTERN_FLU_OVERVOLTAGE = "FLU{0}_overvoltage";
        public const string PATTERN_FLU_UNDERVOLTAGE = "FLU{0}_undervoltage";
        public const string PATTERN_FLU_STATE = "FLU{0}_state";
        /// <summary>
        /// These three suffixes contain other group prefixes in lower case, so "FLU1_flm_error"
        /// belongs to unit FLU1, not to any FLM unit.
        /// </summary>
        public const string PATTERN_FLU_FLE_ERROR = "FLU{0}_fle_error";
        public const string PATTERN_FLU_FLM_ERROR = "FLU{0}_flm_error";
        public const string PATTERN_FLU_FLQ_ERROR = "FLU{0}_flq_error";
        public const string PATTERN_FLU_VOLTAGE = "FLU{0}_voltage";
        public const string PATTERN_FLU_CURRENT = "FLU{0}_current";
        public const string PATTERN_FLU_SN = "FLU{0}_sn";
        public const string PATTERN_FLU_GENERAL_STATE = "FLU{0}_general_state";
        public const string PATTERN_FLU_HISTORY_REQUEST = "FLU{0}_history_request";
        public const string PATTERN_FLU_HISTORY_RESPONSE = "FLU{0}_history_response";
        public const string PATTERN_FLU_TIME = "FLU{0}_time";
        /// <summary>
        /// The FLE group has the same shape with a smaller set of suffixes; PATTERN_FLE_SN with 7
        /// gives "FLE7_sn".
        /// </summary>
        public const string PATTERN_FLE = "FLE{0}";
        public const string PATTERN_FLE_TAMPER_ACC = "FLE{0}_tamper_acc";
        public const string PATTERN_FLE_TAMPER_IR = "FLE{0}_tamper_ir";
        public const string PATTERN_FLE_SN_MISMATCH = "FLE{0}_sn_mismatch";
        public const string PATTERN_FLE_OVERVOLTAGE = "FLE{0}_overvoltage";
        public const string PATTERN_FLE_UNDERVOLTAGE = "FLE{0}_undervoltage";
        public const string PATTERN_FLE_STATE = "FLE{0}_state";
        public const string PATTERN_FLE_VOLTAGE = "FLE{0}_voltage";
        public const string PATTERN_FLE_CURRENT = "FLE{0}_current";
        public const string PATTERN_FLE_SN = "FLE{0}_sn";
        /// <summary>
        /// In the three-argument patterns, {0} is a prefix, {1} a number and {2} the input index.
        /// string.Format(PATTERN_INPUT_RAW, "FLU", 2, 5) gives "FLU2_inp5_raw", which shares the
        /// "FLU2" stem of the one-argument patterns.
        /// </summary>
        public const string PATTERN_INPUT = "{0}{1}_inp{2}";
        public const string PATTERN_INPUT_LOG = "{0}{1}_inp{2}_log";
        public const string PATTERN_INPUT_RAW = "{0}{1}_inp{2}_raw";
        public const string PATTERN_INPUT_REQ = "{0}{1}_inp{2}_req";
        public const string PATTERN_INPUT_EVENT = "{0}{1}_inp{2}_event";
        public const string PATTERN_INPUT_AREA = "{0}{1}_inp{2}_area";
        /// <summary>
        /// The output patterns mirror the input ones with "_out" and add the _flags and _neg
        /// suffixes; ("FLE", 1, 3) with PATTERN_OUTPUT_NEG gives "FLE1_out3_neg".
        /// </summary>
        public const string PATTERN_OUTPUT = "{0}{1}_out{2}";
        public const string PATTERN_OUTPUT_LOG = "{0}{1}_out{2}_log";
        public const string PATTERN_OUTPUT_RAW = "{0}{1}_out{2}_raw";
        public const string PATTERN_OUTPUT_REQ = "{0}{1}_out{2}_req";
        public const string PATTERN_OUTPUT_EVENT = "{0}{1}_out{2}_event";
        public const string PATTERN_OUTPUT_AREA = "{0}{1}_out{2}_area";
        public const string PATTERN_OUTPUT_FLAGS = "{0}{1}_out{2}_flags";
        public const string PATTERN_OUTPUT_NEG = "{0}{1}_out{2}_neg";
        /// <summary>
        /// The relay patterns use the same suffix set as the outputs with "_rel"; ("FLM", 2, 1)
        /// with PATTERN_RELAY gives "FLM2_rel1".
        /// </summary>
        public const string PATTERN_RELAY = "{0}{1}_rel{2}";
        public const string PATTERN_RELAY_LOG = "{0}{1}_rel{2}_log";
        public const string PATTERN_RELAY_RAW = "{0}{1}_rel{2}_raw";
        public const string PATTERN_RELAY_REQ = "{0}{1}_rel{2}_req";
        public const string PATTERN_RELAY_EVENT = "{0}{1}_rel{2}_event";
        public const string PATTERN_RELAY_AREA = "{0}{1}_rel{2}_area";
        public const string PATTERN_RELAY_FLAGS = "{0}{1}_rel{2}_flags";
        public const string PATTERN_RELAY_NEG = "{0}{1}_rel{2}_neg";
        /// <summary>
        /// IOS names take one argument, like the groups above; 6 gives "IOS6" and "IOS6_type".
        /// </summary>
        public const string PATTERN_IOS = "IOS{0}";
        public const string PATTERN_IOS_TYPE = "IOS{0}_type";
        /// <summary>
        /// Area names begin in lower case, so 5 gives "area5", "area5_state" and "area5_arm".
        /// </summary>
        public const string PATTERN_AREA = "area{0}";
        public const string PATTERN_AREA_STATE = "area{0}_state";
        public const string PATTERN_AREA_ARM = "area{0}_arm";
        /// <summary>
        /// Sector names take one number; 2 gives "sector2" and, for example, "sector2_propagation".
        /// </summary>
        public const string PATTERN_SECTOR = "sector{0}";
        public const string PATTERN_SECTOR_DETECTOR_FIRST = "sector{0}_detector_first";
        public const string PATTERN_SECTOR_DETECTOR_LAST = "sector{0}_detector_last";
        public const string PATTERN_SECTOR_ACC_ALARM = "sector{0}_acc_alarm";
        public const string PATTERN_SECTOR_ACC_WIND = "sector{0}_acc_wind";
        public const string PATTERN_SECTOR_ACC_SABOTAGE = "sector{0}_acc_sabotage";
        public const string PATTERN_SECTOR_PROPAGATION = "sector{0}_propagation";
    }
}
