namespace CalreVan.OAXMLMessages
{
    public enum AlarmType
    {
        regular,
        medical,
        fire,
        security,
        relay,
        timer,
        noConnectionAlert,
    }

    /// <summary>
    /// Availability codes of a handset, the same numbers as Status Type 2.
    /// </summary>
    public enum StatusCode
    {
        [System.Xml.Serialization.XmlEnum("200")] phonePresent = 200,
        [System.Xml.Serialization.XmlEnum("203")] phoneBusy = 203,
        [System.Xml.Serialization.XmlEnum("400")] phoneGeneralAbsent = 400,
        [System.Xml.Serialization.XmlEnum("401")] phoneDoNotDisturb = 401,
        [System.Xml.Serialization.XmlEnum("402")] phoneAbsent = 402,
        [System.Xml.Serialization.XmlEnum("403")] phoneOnMeet = 403,
        [System.Xml.Serialization.XmlEnum("404")] phoneInRecharging = 404,
        [System.Xml.Serialization.XmlEnum("405")] phoneOff = 405,

        [System.Xml.Serialization.XmlIgnore] present = phonePresent,
    }

    public enum LogStatusLevel
    {
        Normal_condition,
        debug,
        info,
        warning,
        error,
        critical,
    }

    public enum LogStatusCode
    {
        none,
        ok,
        senderNoConnection,
        recieverNoConnection,
    }

    public enum AppSpecStatusType
    {
        None,
        UniteStatus,
    }

    /// <summary>
    /// Answer of a handset to a message with confirmation request.
    /// </summary>
    public enum MCResponseStatus
    {
        distributed,
        confirmed,
        rejected,
    }

    public enum OAPMessageColour
    {
        red,
        yellow,
        green,
        blue,
        white,
    }

    public enum OAPMessageIntensity
    {
        normal,
        low,
        high,
    }

    public enum IMStickyMode
    {
        off,
        on,
    }

    public enum IMMethod
    {
        replace,
        append,
    }

    public enum IMRequestStatus
    {
        none,
        delivered,
        read,
    }

    public enum IMResponseUpdateStatus
    {
        none,
        updated,
    }

    public enum UserResponseDataType
    {
        text,
        numeric,
    }

    public enum OptionOnSelectionCallNumberMethod
    {
        normal,
        speech,
    }

    public enum OptionOnSelectionMicrophoneMode
    {
        on,
        off,
    }

    public enum InputStatus
    {
        inactive,
        active,
    }

    public enum OutputActivityType
    {
        off,
        on,
        pulse,
    }
}
