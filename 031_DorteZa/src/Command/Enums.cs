using System;

namespace DorteZa.Command
{
    /// <summary>
    /// Kind of a Command: a question, or the answer to one (the answer keeps the question's Id).
    /// </summary>
    [Serializable]
    public enum CommandType : byte
    {
        Null = 0,
        Question,
        Answer,
        GetDeviceInfo
    }

    /// <summary>
    /// What a Command is about; its ParameterValue holds the matching object.
    /// </summary>
    [Serializable]
    public enum CommandParameters : byte
    {
        Null = 0,
        Hello,
        HelloMessage,
        Login,
        Password,
        UserName,
        ServerVersion,
        ServerInfo,
        TimeServer,
        DeviceList,
        IOList,
        IOStateUpdate,
        IOStateUpdateList,
        IOStateChange,
        StreamDescribe,
        OpenStream,
        CloseStream,
        LiveData,
        PlaybackData,
        PlaybackClose,
        PlaybackCloseSession = PlaybackClose,
        PlaybackExists,
        PlaybackRecordExists = PlaybackExists,
        PlaybackDaysList,
        PlaybackRecordsList,
        ExportDataRequest,
        ExportDataList,
        ExportDataDownload,
        ExportDataRemove,
        QuasarenHddStatus,
        LogEvent,
        LogReqList,
        LogDataTable,
        Pos,
        PosListUpdate,
        PosTextStream,
        ActionCountersListUpdate,
        ActionCountersValueUpdate,
        COUNTER_LIST,
        COUNTER_VALUE,
        Analytics,
        Thermal,
        AlarmTrigger,
        Panic,
        StartZone,
        NumberOfZones,
        PtzCommand,
        PtzStatus,
        SnlPtzCgi,
        SendAudoBackSample,
        DisconnectBackAudio
    }

    /// <summary>
    /// Outcome of a playback request.
    /// </summary>
    [Serializable]
    public enum PlaybackResponseCode
    {
        Ok = 0,
        Error,
        NoData,
        AccessDenied,
        LimitExceeded,

        OK = Ok
    }

    /// <summary>
    /// Where an export stands.
    /// </summary>
    [Serializable]
    public enum ExportDataState
    {
        New = 0,
        Requested,
        Cancel
    }

    /// <summary>
    /// File format of an export.
    /// </summary>
    [Serializable]
    public enum DataFormat
    {
        Avi = 0,
        Pak
    }
}
