/*
 * Command codes for CDG frames, each fitting in one byte, from NONE 0x00 up to CMD_COMMAND_ERROR
 * 0xFF.
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum COMMAND
    {
        CMD_DETECTORS_VERSION_REQ = 0x90,
        CMD_DETECTORS_VERSION = 0x91,

        /// <summary>
        /// NONE is 0x00, so an unset COMMAND field reads as NONE.
        /// </summary>
        NONE = 0x00,
        CONF_CDG = 0xA1,
        CONF_mCDG = 0xA2,
        REQ_CONF_CDG = 0xA3,
        REQ_CONF_mCDG = 0xA4,

        CONF_EXTRA_TIME = 0x84,
        REQ_EXTRA_CONF = 0x83,
        EXTRA_CONF = 0x82,
        ACK_ZONE_TIME = 0x81,
        SYN = 0x80,

        ACK = 0x70,
        /// <summary>
        /// Request and reply codes mostly sit in adjacent pairs, such as REQ_STATE 0x42 and STATE
        /// 0x43. The order is not fixed: REQ_EXTRA_CONF 0x83 is above EXTRA_CONF 0x82, and
        /// REQ_CONF_CDG 0xA3 is above CONF_CDG 0xA1.
        /// </summary>
        REQ_CONF = 0x40,
        CONF = 0x41,
        REQ_STATE = 0x42,
        STATE = 0x43,
        REQ_EVENTS = 0x44,
        EVENTS = 0x45,
        REQ_DATETIME = 0x46,
        DATETIME = 0x47,
        CANCEL = 0x48,
        CONFIRM = 0x49,
        ERASE = 0x50,
        CLEAR_DATA = 0x51,
        REQ_ID = 0x52,
        ID = 0x53,
        LOCALISATION = 0x54,
        TEST_ON = 0x61,
        TEST_OFF = 0x62,
        TEST = 0x63,
        RESERVED_64 = 0x64,
        REQ_SOFT = 0x65,
        SOFT = 0x66,
        START_AUTO = 0x67,
        REQ_AUTO_STATE = 0x68,
        AUTO_STATUS = 0x69,
        CMD_ACTIONS_A = 0x71,
        CMD_REQ_ACTIONS_A = 0x72,
        CMD_ACTIONS_D = 0x73,
        CMD_REQ_ACTIONS_D = 0x74,
        CMD_EL_CONFIG = 0x75,
        CMD_REQ_EL_CONFIG = 0x76,
        CMD_COMMAND_ERROR = 0xFF
    };
}
