/*
 * Names every Listec data item as an implicit int from 0 to 71. Items are grouped as device,
 * common, LED and relay, input, reset, sensor and zone.
 */
namespace Calsavex.NIS.Common.Listec
{
    public enum ListecCommandTag : int
    {
        /// <summary>
        /// No value is explicit, so inserting a member renumbers every one after it, and any value
        /// stored by number would then point at another tag.
        /// </summary>
        MODBUS_TABLE_VERSION,

        /// <summary>
        /// A whole item comes before its parts, e.g. DEVICE_FW_VERSION 1 then MAJOR 2 up to DEVEL
        /// 5, and DEVICE_RTC_DATE_TIME 17 then its six parts 18 to 23.
        /// </summary>
        DEVICE_FW_VERSION,
        DEVICE_FW_VERSION_MAJOR,
        DEVICE_FW_VERSION_MINOR,
        DEVICE_FW_VERSION_REVISION,
        DEVICE_FW_VERSION_DEVEL,
        DEVICE_VARIANT,
        DEVICE_TYPE,
        DEVICE_OPTIONS,
        DEVICE_STATUS,
        DEVICE_LAST_RESTART,
        DEVICE_LAST_RESTART_DATE_YYYY,
        DEVICE_LAST_RESTART_DATE_MM,
        DEVICE_LAST_RESTART_DATE_DD,
        DEVICE_LAST_RESTART_TIME_HH,
        DEVICE_LAST_RESTART_TIME_MM,
        DEVICE_LAST_RESTART_TIME_SS,
        DEVICE_RTC_DATE_TIME,
        DEVICE_RTC_DATE_YYYY,
        DEVICE_RTC_DATE_MM,
        DEVICE_RTC_DATE_DD,
        DEVICE_RTC_TIME_HH,
        DEVICE_RTC_TIME_MM,
        DEVICE_RTC_TIME_SS,
        DEVICE_SERVICE,
        DEVICE_SERVICE_DATE_YYYY,
        DEVICE_SERVICE_DATE_MM,
        DEVICE_SERVICE_DATE_DD,
        RESET,

        /// <summary>
        /// COMMON_STATUS is 29, and the common group ends at COMMON_SENSOR_COUNT_FAULT 38.
        /// </summary>
        COMMON_STATUS,
        COMMON_STATUS_LATCHED,
        COMMON_COMMAND,
        COMMON_SENSOR_COUNT_FOUND,
        COMMON_SENSOR_COUNT_CONFIGURED,
        COMMON_SENSOR_COUNT_DISABLED,
        COMMON_SENSOR_COUNT_ENABLED,
        COMMON_SENSOR_COUNT_SKIPPED,
        COMMON_SENSOR_COUNT_WARNING,
        COMMON_SENSOR_COUNT_FAULT,

        /// <summary>
        /// LED_1_STATUS is 39 and LED_9_STATUS is 47, followed by the two relay status tags 48 and
        /// 49.
        /// </summary>
        LED_1_STATUS,
        LED_2_STATUS,
        LED_3_STATUS,
        LED_4_STATUS,
        LED_5_STATUS,
        LED_6_STATUS,
        LED_7_STATUS,
        LED_8_STATUS,
        LED_9_STATUS,
        RELAY_RELAYBOARD_STATUS,
        RELAY_MAINBOARD_STATUS,

        DIGITAL_INPUT_STATUS,
        DIGITAL_INPUT_STATUS_LATCHED,

        EXTERNAL_RESET_STATUS,
        EXTERNAL_RESET_STATUS_LATCHED,

        /// <summary>
        /// SENSOR_STATUS is 54, and SENSOR_TEMP_0 to SENSOR_TEMP_7 take 57 to 64.
        /// </summary>
        SENSOR_STATUS,
        SENSOR_STATUS_LATCHED,
        SENSOR_COMMAND,
        SENSOR_TEMP_0,
        SENSOR_TEMP_1,
        SENSOR_TEMP_2,
        SENSOR_TEMP_3,
        SENSOR_TEMP_4,
        SENSOR_TEMP_5,
        SENSOR_TEMP_6,
        SENSOR_TEMP_7,

        /// <summary>
        /// ZONE_STATUS is 65, and ZONE_TEMP_0 to ZONE_TEMP_3 take 68 to 71, the last value.
        /// </summary>
        ZONE_STATUS,
        ZONE_STATUS_LATCHED,
        ZONE_COMMAND,
        ZONE_TEMP_0,
        ZONE_TEMP_1,
        ZONE_TEMP_2,
        ZONE_TEMP_3
    }
}
