namespace IntegrationsCommunication.Texecom
{
    // The members below are the ones the code names. The panel's own numbers for them are not in
    // the code: apart from 0 (zone not used) the values are only consecutive and must be checked
    // against the panel's protocol document before they are matched with a live panel.

    /// <summary>
    /// Event type, byte 0 of an event log entry.
    /// </summary>
    public enum TexecomEventType
    {
        EVENT_ZONE_INSTANT = 1,
        EVENT_ZONE_FINAL_EXIT,
        EVENT_ZONE_ALARM,
        EVENT_ZONE_PRE_ALARM,
        EVENT_ZONE_DAY_ZONE,
        EVENT_ZONE_CONFIRMED_ALARM,
        EVENT_ZONE_ACCESS,
        EVENT_ZONE_INTERIOR_FOLLOWER,
        EVENT_ZONE_INTERIOR,
        EVENT_ZONE_PERIMETER_FOLLOWER,
        EVENT_ZONE_PERIMETER,
        EVENT_ZONE_DELAY2,
        EVENT_ZONE_DELAY1,
        EVENT_ZONE_PA_ALARM,
        EVENT_ZONE_FIRE_ALARM,
        EVENT_ZONE_PA_ZONE,
        EVENT_ZONE_SEALED,
        EVENT_ZONE_TAMPER,
        EVENT_SYSTEM_CABINET_TAMPER,
        EVENT_SYSTEM_AUXILIARY_INPUT_SEALED,
        EVENT_SYSTEM_EXP1_TAMPER,
        EVENT_SYSTEM_EXP2_TAMPER,
        EVENT_KEYPAD_KEY_MULTI_KEY,
        EVENT_KEYPAD_KEY_DOORBELL,
        EVENT_KEYPAD_KEY_BELL,
        EVENT_REMOTE_BUTTON_0
    }

    /// <summary>
    /// Group type, the low 6 bits of byte 1 of an event log entry.
    /// </summary>
    public enum TexecomGroupType
    {
        Inputs = 1,
        Zones,
        RemoteWirelessKeyfob,
        ZoneTAMPER,
        ZoneBypass,
        ZoneUnbypass,
        Telecommunication
    }

    /// <summary>
    /// Zone type, byte 0 of a zone query reply.
    /// </summary>
    public enum TexecomZoneType
    {
        notUsed = 0,
        DelayA,
        SealedContact,
        Instant,
        PanicButton,
        PanicOneKeypress
    }

    /// <summary>
    /// Key codes for the K (key press) command; no caller names a key.
    /// </summary>
    public enum TexecomKeyData
    {
    }
}
