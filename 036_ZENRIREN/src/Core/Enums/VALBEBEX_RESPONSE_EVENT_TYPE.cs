namespace ZENRIREN.Core.Enums
{
    /// <summary>
    /// Values run from 0 in declared order, so reordering changes the codes.
    /// </summary>
    public enum VALBEBEX_RESPONSE_EVENT_TYPE
    {
        PREVENT_BACK,
        CARD_ILLEGAL,
        CARD_LEGAL,
        OPEN_BY_PASSWORD,
        PASSWORD_ILLEGAL,
        OPEN_BY_EXIT_BUTTON,
        OPEN_BY_THREATEN_CODE,
        DOOR_STATE,
        RELAY,
        DISARM,
        ARM,
        RELAY_EX,
        INPUT_PIN_DISARM,
        INPUT_PIN_ARM,
        INPUT_PIN_EX_DISARM,
        INPUT_PIN_EX_ARM
    }
}
