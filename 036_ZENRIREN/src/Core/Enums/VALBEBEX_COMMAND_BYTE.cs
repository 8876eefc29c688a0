/*
 * Byte command codes that each command class returns from its Command property. Some values are
 * shared by two names, so a byte read back cannot always name its command.
 */
namespace ZENRIREN.Core.Enums
{
    internal enum VALBEBEX_COMMAND_BYTE : byte
    {
        ENTER_MONITORING_MODE = 0xD7,
        EXIT_MONITORING_MODE = 0xD9,

        ADJUST_TIME = 0xBE,
        FORMAT_MEMORY = 0xC6,

        INIT_CONTROLLER = 0xB0,
        GET_CONTROLLER_ADDRESS = 0xD0,
        GET_CONTROLLER_VERSION = 0xD1,
        GET_EVENTS = 0xD3,
        GET_ALARMS = 0xD4,
        GET_INFORM_TO_SEND_STATE = 0xD8,
        GET_STATES = 0xE2,
        GET_START_UPLOAD_MONITOR = 0xA2,

        SET_PROGRAM_CARD = 0x01,
        SET_CONTROLLER_TYPE = 0xC7,
        SET_CUSTOM_READER_PROTOCOL = 0xC8,
        SET_READER_PROTOCOL = 0xC9,

        SET_ARM_PASSWORD = 0xEB,
        /// <summary>
        /// Shares 0x01 with SET_PROGRAM_CARD. With duplicate values, Enum.ToString may return
        /// either name, so text output cannot tell the two apart.
        /// </summary>
        SET_ENABLE_PROGRAM_CARD_FUNCTION = 0x01,
        SET_INTERLOCK_GROUPS = 0xB5,
        SET_PREVENT_BACK_GROUPS = 0xB4,
        SET_WEEK_SCHEDULE = 0xB8,
        SET_HOLIDAY_SCHEDULE = 0xB9,

        OPEN_DOOR = 0xBF,
        FORCE_OPEN_DOOR = 0xC0,
        /// <summary>
        /// Has the same 0xC0 as FORCE_OPEN_DOOR, so the command byte alone does not distinguish the
        /// two.
        /// </summary>
        FORCE_CLOSE_DOOR = 0xC0,
        RESET_DOOR = 0xC2,
        SET_DOOR_LOCK_RELAY = 0xCA,
        SET_DOOR_LOCK_DELAY = 0xB2,
        SET_DOOR_MODE_INPUT = 0xB3,
        SET_DOOR_SWITCH = 0xB6,
        SET_DOOR_OPEN_MODE = 0xBD,

        SET_READER = 0xB1,
        ASSOCIATE_ELEMENTS = 0xC5,
        ASSOCIATE_ELEMENTS_TO_EXTENSION = 0xC4,
        TOOGLE_ON_OUTPUT = 0xE7,
        TOOGLE_OFF_OUTPUT = 0xE8,
        TOGGLE_ON_EX_OUTPUT = 0xE9,
        TOGGLE_OFF_EX_OUTPUT = 0xEA,
        SET_INPUT = 0xB7,
        SET_EX_INPUT = 0xE5,

        ADD_MODIFY_CARD = 0xBC,
        /// <summary>
        /// Has the same 0xBC as ADD_MODIFY_CARD, whose payload carries a constant 3 after the
        /// password bytes.
        /// </summary>
        DELETE_CARD = 0xBC,

        SET_GROUP = 0xBA
    }
}
