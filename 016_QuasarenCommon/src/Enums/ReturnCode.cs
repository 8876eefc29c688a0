namespace Quasaren.Common.Enums
{
    /// <summary>
    /// Result of a device, camera or data operation. OK is 0; the other names of success (Ok,
    /// Success, Successful) stand for the same value, as do the spellings of one and the same
    /// failure.
    /// </summary>
    public enum ReturnCode
    {
        OK = 0,
        None,
        NoAction,
        NewData,
        NoDataAccepted,
        OKNotAllowed,
        Error,
        GeneralError,
        Unknown,
        Undefined,
        NotImplemented,
        CommandNotSupported,
        BadParameter,
        InvalidVariable,
        NullReference,
        DataInvalidFrame,
        Busy,
        DeviceBusy,
        DeviceDisconnected,
        DeviceNotFound,
        DeviceIsNotInitialized,
        InitNotCompite,
        ConnectError,
        NetErrorConnection,
        ConnectionsLimitExceeded,
        LoginIncorrect,
        LoginBlocked,
        CameraPlayError,
        FailedToRunLiveVideo,
        OnvifNotCompatible,
        Rtp_newSegment,
        RtspCountLimitCrossed,
        NotCalsavexDevice,
        WrongMACFormat,

        Ok = OK,
        Success = OK,
        Successful = OK,
        error = Error,
        noOperation = NoAction,
        UNDEFINED = Undefined,
        CMD_NOT_IMPLEMENTED = NotImplemented,
        DEVICE_DONT_SUPPORT_CMD = CommandNotSupported
    }
}
