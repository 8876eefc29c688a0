using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Calteto.Enums
{
    #region ENUMS

    /// <summary>
    /// Defines different door types.
    /// </summary>
    public enum DoorType
    { 
        /// <summary>
        /// -1 marks a value that could not be mapped. The first real type starts at 0, and
        /// RF_wireless_escutcheon takes 1 implicitly.
        /// </summary>
        unknown = -1,
        /// <summary>
        /// Control unit with NeoKred IP (network) mode
        /// </summary>
        Control_Unit_IP_door = 0,
        /// <summary>
        /// Escutcheon containing a RF receiver board
        /// </summary>
        RF_wireless_escutcheon,
    }

    /// <summary>
    /// Defines the possible values for the communication status.
    /// </summary>
    public enum CommunicationStatus
    { 
        /// <summary>
        /// Same convention as the other status enums: -1 unknown, 0 the base state.
        /// </summary>
        unknown = -1,
        no_communication = 0,
        communication_is_OK = 1,
    }

    /// <summary>
    /// Defines the possible values for the battery status.
    /// </summary>
    public enum BatteryStatus
    {
        unknown = -1,
        normal = 0,
        low = 1,
        very_low = 2,
    }

    /// <summary>
    /// Defines the possible values for the tamper status.
    /// </summary>
    public enum TamperStatus
    {
        unknown = -1,
        normal = 0,
        alarmed = 1,

        [System.Xml.Serialization.XmlIgnore] COVER_OPEN = alarmed,
    }

    /// <summary>
    /// Defines the possible values for the door status.
    /// </summary>
    public enum DoorStatus
    {
        unknown = -1,
        opened = 0,
        closed = 1,
        left_opened = 2,
        intrusion = 3,
        emergency_open = 4,
        emergency_close = 5,
        initializing = 6,

        [System.Xml.Serialization.XmlIgnore] DOOR_OPENED = opened,
        [System.Xml.Serialization.XmlIgnore] DOOR_CLOSED = closed,
        [System.Xml.Serialization.XmlIgnore] DOOR_OPENED_TOO_LONG = left_opened,
        [System.Xml.Serialization.XmlIgnore] DOOR_FORCED_OPEN = intrusion,
        [System.Xml.Serialization.XmlIgnore] DOOR_OPENED_BY_PRIVILEGE = emergency_open,
        [System.Xml.Serialization.XmlIgnore] DOOR_BLOCKED_BY_PRIVILEGE = emergency_close,
        [System.Xml.Serialization.XmlIgnore] DOOR_INITIALIZING = initializing,
    }

    /// <summary>
    /// Unlike the other status enums, unknown is 3, not -1. OrderReadKey reads a locker ID only
    /// when the status is not 3, so this value must not change.
    /// </summary>
    public enum LockerStatus
    {
        closed = 1,
        opened = 2,
        unknown = 3,
    }
    
    /// <summary>
    /// Specifies the combinations of opening modes and sub-modes that CALTETO doors 
    /// support; specifies the second part of a one-byte code used to identify the 
    /// door’s opening mode.
    /// </summary>
    public enum OpeningMode
    {
        /// <summary>
        /// Standard opening mode
        /// </summary>
        Standard = 0,
        /// <summary>
        /// Office opening mode
        /// </summary>
        Office = 1,
        /// <summary>
        /// The value is the sub-mode part of the opening-mode code. Renumbering would change what
        /// is sent and parsed.
        /// </summary>
        Timed_office = 2,
        /// <summary>
        /// Automatic opening opening mode
        /// </summary>
        Automatic_opening = 3,
        /// <summary>
        /// Toggle opening mode
        /// </summary>
        Toggle = 4,
        /// <summary>
        /// Timed toggle opening mode
        /// </summary>
        Timed_toggle = 5,
        /// <summary>
        /// Keypad only opening mode
        /// </summary>
        Keypad_only = 6,
        /// <summary>
        /// Timed keypad opening mode
        /// </summary>
        Timed_keypad = 7,
        /// <summary>
        /// Kay pin opening mode
        /// </summary>
        Key_pin = 8,
        /// <summary>
        /// Timed key pin opening mode
        /// </summary>
        Timed_key_pin = 9,
        /// <summary>
        /// Automatic opening office opening mode
        /// </summary>
        Automatic_opening_office = 10,
        /// <summary>
        /// Automatic opening toggle opening mode
        /// </summary>
        Automatic_opening_toggle = 11,
        /// <summary>
        /// Automatic changes opening mode
        /// </summary>
        Automatic_changes = 12,
        /// <summary>
        /// Exit leaves open opening mode
        /// </summary>
        Exit_leaves_open = 13,
        /// <summary>
        /// Toggle exit leaves open opening mode
        /// </summary>
        Toggle_exit_leaves_open = 14,
        /// <summary>
        /// Keypad exit leaves open opening mode
        /// </summary>
        Keypad_exit_leaves_open = 15,
    }

    /// <summary>
    /// Values are raw audit-log operation codes and are not contiguous. Members are declared out of
    /// numeric order, so the numbers, not the positions, carry the meaning. The Description text is
    /// for display.
    /// </summary>
    public enum CaltetoLogOperation
    {
        /// <summary>
        /// NULL entry, used to identify
        /// uninitialized entries.
        /// </summary>
        NoneNULL = 0x00,
        /// <summary>
        /// Door opened without monitoring
        /// using the inside handle
        /// </summary>
        [Description("Door opened: inside handle.")]
        DoorOpenedInsideHandle = 0x10,
        /// <summary>
        /// Door opened without monitoring
        /// using this key
        /// </summary>
        [Description("Door opened: key.")]
        DoorOpenedKey = 0x11,
        /// <summary>
        /// Door opened without monitoring
        /// using a key and the keyboard
        /// </summary>
        [Description("Door opened: key and kayboard.")]
        DoorOpenedKeyAndKeyboard = 0x12,
        /// <summary>
        /// Door opened without monitoring
        /// using a multiple guest key
        /// </summary>
        [Description("Door opened: multiple guest key.")]
        DoorOpenedMultipleGuestKey = 0x13,
        /// <summary>
        /// Door opened without monitoring
        /// using a unique opening key
        /// </summary>
        [Description("Door opened: unique opening.")]
        DoorOpenedUniqueOpening = 0x14,
        /// <summary>
        /// Door opened without monitoring
        /// using the switch
        /// </summary>
        [Description("Door opened: switch.")]
        DoorOpenedSwitch = 0x15,
        /// <summary>
        /// Door opened without monitoring
        /// using the mechanical key
        /// </summary>
        [Description("Door opened: mechanical key.")]
        DoorOpenedMechanicalKey = 0x16,
        /// <summary>
        /// Double card first presentation
        /// </summary>
        [Description("First double card read")]
        FirstDoubleCardRead = 0x17,
        /// <summary>
        /// Door opened without monitoring
        /// after presentation of second
        /// double card
        /// </summary>
        [Description("Door opened after second double card presented.")]
        DoorOpenedAfterSDCP = 0x18,
        /// <summary>
        /// Door opened without monitoring
        /// using a pre-programmed door
        /// </summary>
        [Description("Door opened: PPD.")]
        DoorOpenedPPD = 0x19,
        /// <summary>
        /// Door opened without monitoring
        /// using only the keyboard
        /// </summary>
        [Description("Door opened: keyboard.")]
        DoorOpenedKeyboard = 0x1a,
        /// <summary>
        /// Door opened without monitoring
        /// using a spare card
        /// </summary>
        [Description("Door opened: spare card (hotel).")]
        DoorOpenedSpareCard = 0x1b,
        /// <summary>
        /// Door opened without monitoring
        /// using an online command
        /// </summary>
        [Description("Door opened: online command.")]
        DoorOpenedOnlineCommand = 0x1c,
        /// <summary>
        /// Door most probably opened without
        /// monitoring using a key and the PIN
        /// code, but it has not been possible
        /// to read all the data from the remote
        /// device to confirm this
        /// </summary>
        [Description("Door most probably opened: key and PIN.")]
        DoorMostProbablyOpenedKeyAndPIN = 0x1d,
        /// <summary>
        /// Door closed using this key
        /// </summary>
        [Description("Door closed: key.")]
        DoorClosedKey = 0x21,
        /// <summary>
        /// Door closed using this key
        /// and the keyboard
        /// </summary>
        [Description("Door closed: key and keyboard.")]
        DoorClosedKeyAndKeyboard = 0x22,
        /// <summary>
        /// Door closed just using the keyboard
        /// </summary>
        [Description("Door closed: keyboard.")]
        DoorClosedKeyboard = 0x23,
        /// <summary>
        /// Door closed using the switch
        /// </summary>
        [Description("Door closed: switch.")]
        DoorClosedSwitch = 0x24,
        /// <summary>
        /// Key inserted in energy saving device
        /// </summary>
        [Description("Key inserted (energy saving device).")]
        KeyInserted = 0x25,
        /// <summary>
        /// Key removed from energy saving device
        /// </summary>
        [Description("Key removed (energy saving device).")]
        KeyRemoved = 0x26,
        /// <summary>
        /// Room prepared by the energy-saving device
        /// </summary>
        [Description("Room prepared (energy saving device).")]
        RoomPrepared = 0x27,
        /// <summary>
        /// Door closed with privacy
        /// </summary>
        [Description("Start of privacy.")]
        StartOfPrivacy = 0x28,
        /// <summary>
        /// Door closed without privacy
        /// </summary>
        [Description("End of privacy.")]
        EndOfPrivacy = 0x29,
        /// <summary>
        /// Door open stating the end of declaration
        /// </summary>
        [Description("End of office mode (keypad).")]
        EndOfOfficeModeKeypad = 0x30,
        /// <summary>
        /// Door open stating the start of the office
        /// mode
        /// </summary>
        [Description("Start of office mode.")]
        StartOfOfficeMode = 0x31,
        /// <summary>
        /// Door closed stating the end of office mode
        /// </summary>
        [Description("End of office mode.")]
        EndOfOfficeMode = 0x32,
        /// <summary>
        /// Hotel guest cancelled
        /// </summary>
        [Description("Hotel guest cancelled.")]
        HotelGuestCancelled = 0x33,
        /// <summary>
        /// Door programmed with spare key
        /// (first step of anti-intrusion)
        /// </summary>
        [Description("Door programmed with spare key.")]
        DoorProgrammedWithSpareKey = 0x36,
        /// <summary>
        /// New key for hotel guest
        /// </summary>
        [Description("New hotel guest key.")]
        NewHotelGuestKey = 0x37,
        /// <summary>
        /// Communication with the CALTETO
        /// software has been lost (warning of
        /// the possible dimming of leds due to
        /// low battery supply)
        /// </summary>
        [Description("Communication with Calteto software lost.")]
        CommunicationWithCaltetoSoftwareLost = 0x4f,
        /// <summary>
        /// Communication with the CALTETO
        /// software has been established
        /// </summary>
        [Description("Communication with Calteto software established.")]
        CommunicationWithCaltetoSoftwareEstablished = 0x50,
        /// <summary>
        /// Online message - Office on
        /// </summary>
        [Description("Start of office mode (online).")]
        StartOfOfficeModeOnline = 0x41,
        /// <summary>
        /// Online message - Office off
        /// </summary>
        [Description("End of office mode (online).")]
        EndOfOfficeModeOnline = 0x42,
        /// <summary>
        /// Online revival message
        /// </summary>
        [Description("Automatic change.")]
        AutomaticChange = 0x44,
        /// <summary>
        /// Online message - Frz on (FreeZone)
        /// </summary>
        [Description("Start of forced opening (online).")]
        StartOfForcedOpening = 0x38,
        /// <summary>
        /// Online message - Frz off (FreeZone)
        /// </summary>
        [Description("End of forced opening (online).")]
        EndOfForcedOpening = 0x39,
        /// <summary>
        /// Online message - Dz on (DeadZone)
        /// </summary>
        [Description("Start of forced closing (online).")]
        StartOfForcedClosing = 0x3a,
        /// <summary>
        /// Online message - Dz off (DeadZone)
        /// </summary>
        [Description("End of forced closing (online).")]
        EndOfForcedClosing = 0x3b,
        /// <summary>
        /// Saving in AUDIT the reading on the key or
        /// the door of the configuration or status of
        /// IP peripheral devices: ValidationReader,
        /// RemoteReder, TTLReader, DigOutputBoard.
        /// </summary>
        [Description("Online peripheral updated.")]
        OnlinePeripheralUpdated = 0x48,
        /// <summary>
        /// Saving an anonymous event sent by the
        /// key (logged off key)
        /// </summary>
        [Description("RF Locak updated.")]
        RFLockUpdated = 0x76,
        /// <summary>
        /// New code renov. for a key in the door
        /// logs (in online mode)
        /// </summary>
        [Description("New renovation code for key (online).")]
        NewRenovationCodeForKey = 0x08,
        /// <summary>
        /// Key updated in out-of-site mode
        /// </summary>
        [Description("Key updated in out-of-site mode (Online).")]
        KeyUpdatedInOutOfSiteMode = 0x45,
        /// <summary>
        /// Key reverted to a new online
        /// configuration
        /// </summary>
        [Description("Key updated (online).")]
        KeyUpdated = 0x4c,
        /// <summary>
        /// Online update event received while the
        /// key still hasn’t been updated
        /// </summary>
        [Description("Warning: key has not been completely updated (online).")]
        WarningKeyHasNotBeenCompletelyUpdated = 0x63,
        /// <summary>
        /// Key cancelled by Cancelled Key List
        /// </summary>
        [Description("Key deleted (online).")]
        KeyDeleted = 0x68,
        /// <summary>
        /// Offline message - PSC (Post Service
        /// Check) – Expiration automatically
        /// extended
        /// </summary>
        [Description("Expiration automatically extended (offline).")]
        ExpirationAutiomaticallyExtended = 0x46,
        /// <summary>
        /// Blacklisted key detected when updating
        /// in a door
        /// </summary>
        [Description("Blacklisted key deleted.")]
        BlacklistedKeyDeleted = 0x4e,
        /// <summary>
        /// Key not activated
        /// </summary>
        [Description("Opening not allowed: key no activated.")]
        ONAKeyNoActivated = 0x51,
        /// <summary>
        /// Key expired
        /// </summary>
        [Description("Opening not allowed: key expired.")]
        ONAKeyExpired = 0x52,
        /// <summary>
        /// Key out of date
        /// </summary>
        [Description("Opening not allowed: key out of date.")]
        ONAKeyOutOfDate = 0x53,
        /// <summary>
        /// Key not allowed in this door
        /// </summary>
        [Description("Opening not allowed: key not allowed in this door.")]
        ONAKeyNotAllowedInThisDoor = 0x54,
        /// <summary>
        /// Out of time (time limit for opening is
        /// curtailed)
        /// </summary>
        [Description("Opening not allowed: out of time.")]
        ONAOutOfTime = 0x55,
        /// <summary>
        /// Key does not over-ride privacy
        /// </summary>
        [Description("Opening not allowed: key does not override privacy.")]
        ONAKeyDNotOverridePrivacy = 0x57,
        /// <summary>
        /// Door not opened: old hotel guest key
        /// </summary>
        [Description("Opening not allowed: old hotel guest key.")]
        ONAOldHotelGuestKey = 0x58,
        /// <summary>
        /// Door not opened: hotel guest key
        /// cancelled
        /// </summary>
        [Description("Opening not allowed: hotel guest key cancelled.")]
        ONAHotelGuestKeyCancelled = 0x59,
        /// <summary>
        /// Antipassback
        /// </summary>
        [Description("Opening not allowed: antipassback.")]
        ONAAntipassback = 0x5a,
        /// <summary>
        /// Double card (second still not presented)
        /// </summary>
        [Description("Opening not allowed: second double card not presented.")]
        ONASecondDoubleCardNotPresented = 0x5b,
        /// <summary>
        /// No associated authorization when
        /// associated authorization needed
        /// </summary>
        [Description("Opening not allowed: no associated authorization.")]
        ONANoAssociatedAuthorization = 0x5c,
        /// <summary>
        /// Invalid PIN code
        /// </summary>
        [Description("Opening not allowed: invalid PIN.")]
        ONAInvalidPIN = 0x5d,
        /// <summary>
        /// In emergency state - deadzone
        /// </summary>
        [Description("Opening not allowed: door in emergency state.")]
        ONADoorInEmergencyState = 0x5f,
        /// <summary>
        /// Key cancelled
        /// </summary>
        [Description("Opening not allowed: key cancelled.")]
        ONAKeyCancelled = 0x60,
        /// <summary>
        /// Unique opening key already used
        /// </summary>
        [Description("Opening not allowed: unique opening key already used.")]
        ONAUniqueOpeningKeyAlreadyUsed = 0x61,
        /// <summary>
        /// Delayed key in which the new
        /// configuration has not been committed
        /// </summary>
        [Description("Opening not allowed: key with old renovation number.")]
        ONAKeyWithOldRenovationNumber = 0x62,
        /// <summary>
        /// Keycard discharged before processing
        /// the event
        /// </summary>
        [Description("Opening not allowed: run out of battery.")]
        ONARunOutOfBattery = 0x64,
        /// <summary>
        /// It is not possible to audit the event on
        /// the key
        /// </summary>
        [Description("Opening not allowed: unable to audit on the key.")]
        ONAUnableToAuditOnTheKey = 0x65,
        /// <summary>
        /// Valid key but in intermediate state due
        /// to occupancy timeout
        /// </summary>
        [Description("Opening not allowed: locker occupancy timeout.")]
        ONALockerOccupancyTimeout = 0x66,
        /// <summary>
        /// Opening access denied by host software
        /// </summary>
        [Description("Opening not allowed: denied by host.")]
        ONADeniedByHost = 0x67,
        /// <summary>
        /// Key with wrongly formatted data
        /// </summary>
        [Description("Opening not allowed: key with data manipulated.")]
        ONAKeyWithDataManipulated = 0x6b,
        /// <summary>
        /// Closing not allowed: deadzone
        /// </summary>
        [Description("Closing not allowed: door in emergency state.")]
        CNADoorInEmergencyState = 0x6f,
        /// <summary>
        /// New renov. code in door logs
        /// </summary>
        [Description("New renovation code.")]
        NewRenowationCode = 0x70,
        /// <summary>
        /// PPD connection
        /// </summary>
        [Description("PPD connection.")]
        PPDConnection = 0x71,
        /// <summary>
        /// Time modified (daylight saving time)
        /// </summary>
        [Description("Time modified (daylight saving time).")]
        TimeModified = 0x72,
        /// <summary>
        /// Low battery level
        /// </summary>
        [Description("Low battery level.")]
        LowBatteryLevel = 0x73,
        /// <summary>
        /// Incorrect clock value for this type of RF
        /// Lock
        /// </summary>
        [Description("Incorrect clock value.")]
        IncorrectClockValue = 0x74,
        /// <summary>
        /// RF Lock date has been updated within
        /// specified tolerance and a valid time
        /// reference exists
        /// </summary>
        [Description("RF Lock date and time updated.")]
        RFLockDateAndTimeUpdated = 0x75,
        /// <summary>
        /// Unable to perform the open/close
        /// operation, due to a hardware failure on an
        /// Online device
        /// </summary>
        [Description("Unable to perform open/close operation due to a hardware failure.")]
        UnableToPerformOpenClose = 0x77,
        /// <summary>
        /// Duress alarm, causing the door to open
        /// without monitoring
        /// </summary>
        [Description("\"Duress\" alarm.")]
        DuressAlarm = 0x2A,
        /// <summary>
        /// intrusion, at least via password
        /// (real time software connection).
        /// </summary>
        [Description("Alarm: intrusion (online).")]
        AlaramIntrusion = 0x3c,
        /// <summary>
        /// Door control unit lid has been
        /// opened and reset (not in DeadZone of
        /// FreeZone).
        /// </summary>
        [Description("Alarm: tamper (online).")]
        AlarmTamper = 0x3d,
        /// <summary>
        /// Door opened for too long at least via
        /// password (real time connection)
        /// </summary>
        [Description("Door left opened (DLO).")]
        DoorLeftOpened = 0x3e,
        /// <summary>
        /// Door has been closed after being left
        /// opened too long.
        /// </summary>
        [Description("End of DLO (door left opened).")]
        EndOfDLO = 0x3f,
        /// <summary>
        /// Intrusion (online)
        /// </summary>
        [Description("End of intrusion.")]
        EndOfIntrusion = 0x40,
        /// <summary>
        /// Tamper fixed.
        /// </summary>
        [Description("End of tamper.")]
        EndOfTamper = 0x43,
    }

    /// <summary>
    /// Implicit values: None is 0, and the rest are 1 to 3 in declaration order. ObjectToXmlString
    /// sends these as integers, so reordering members changes the value sent.
    /// </summary>
    public enum AppTypeMobile
    {
        None,
        /// <summary>
        /// The Description holds the display name; the numeric value is what goes into the XML.
        /// </summary>
        [Description("JustIN mSVN")]
        CaltetoJustINmSVN,
        [Description("JustIN mobile")]
        CaltetoJustINMobile,
        [Description("JustIN SDK")]
        CaltetoJustINSDK,
    }

    #endregion ENUMS
}
