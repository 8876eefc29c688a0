namespace NorroTor.Enums
{
    /// <summary>
    /// Notification kinds sent asynchronously by the server. Most come in start/stop pairs with
    /// consecutive values, such as 20/21.
    /// </summary>
    public enum NotifiTypesMssg
    {
        Heartbeat = 1,
        StatusReport = 2,

        DeviceStateActivate = 10,
        DeviceStateRevoke = 11,

        AudioConnectionStart = 20,
        AudioConnectionStop = 21,

        AudioInputMute = 23,
        AudioInputUnmute = 24,

        AudioMulitcastStart = 25,
        AudioMulitacstStop = 26,

        ZoneDamaged = 30,
        ZoneUndamaged = 31,

        ZoneBlocked = 40,
        ZoneUnblocked = 41,

        ZoneStateChange = 45,

        FailureAccepted = 50,

        ControlInputState = 70,
        ControlOutputState = 71,

        /// <summary>
        /// Fallback for tags not listed above.
        /// </summary>
        UnknownTag = 1000,

        Alive = Heartbeat,
        Status = StatusReport,
        AudioInputUnMute = AudioInputUnmute,
        AudioMultiCastStart = AudioMulitcastStart,
        AudioMultiCastStop = AudioMulitacstStop,
        ControlInputStateNotifi = ControlInputState,
        ControlOutputStateNotifi = ControlOutputState,

        /// <summary>
        /// Kinds the server code skips by name; no tag of the server is known for them, so they
        /// sit beside UnknownTag and match no received frame.
        /// </summary>
        StatusLine = 1001,
        LoginError = 1002,
    }
}
