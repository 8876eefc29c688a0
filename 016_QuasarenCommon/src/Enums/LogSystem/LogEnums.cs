namespace Quasaren.Common.Enums.LogSystem
{
    /// <summary>
    /// Kind of an entry of the video log. The values are stored with the entries, so new kinds
    /// belong at the end of the list.
    /// </summary>
    public enum LogType
    {
        SystemEvent = 0,
        aplicationOn,
        aplicationOff,
        LocalUser,
        LocalUserOut,
        LogingInError,
        RemoteUser,
        HardDrive,
        Panic,
        ConfigurationChanged,
        Configuration_backup,
        serverStatus,
        serverConfiguration,
        firewall,
        fileSavingError,
        ftpError,
        emailError,
        applicationNotEnoughDiskSpace,
        CounterState,
        StreamSupervisor,
        EventScenarioConfig,
        EventScenarioState,
        UserIsSleeping,
        UserIsNotSleeping,
        UserClickedBadButton,
        System_Automat_Counter,
        System_Automat_StreamSupervisor_Tech,
        Server,
        Vic,
        RemoteConnectionManagement,
        deviceMotionDetection,
        deviceComunicateDetection,
        deviceAnalyticDetection,
        deviceThermal,
        deviceInput,
        deviceOutput,
        DeviceNetworkState,
        deviceNetworkLost,
        deviceLogRequest,
        devicePlayback,
        devicecameraStreamLive,
        deviceCameraStreamLost,
        deviceRecordAttachDirectory,
        DeviceConfigurationChanged,
        DEVICE_CONNECTED,
        DEVICE_CONNECTIONLOST,
        DEVICE_INPUT_STATE,
        DEVICE_OUTPUT_STATE,
        DEVICE_SABOTAGE,
        InputChanged,
        OutputChanged,
        HardwareDetection,
        MotionDetection,
        ComunicateDetection,
        CommunicationDetection,
        StreamStatus,
        StreamSource,
        StreamLost,
        StreamDownloading,
        CameraFrame,
        CameraConnectionLost,
        CameraSabotage,
        AnalogVideoLost,
        RecordStatus,
        RecordMode,
        RecordConfiguration,
        RecordBaseError,
        DeleteAfterDaysChanged,
        NBaseFileDeleted,
        FILE_SYSTEM,
        AviExport,
        AviExportBroken,
        alarmDeviceAlarm,
        alarmDeviceFault,
        alarmDeviceCommandOutput,
        alarmDeviceZoneBypassChanged,
        AlarmDevicePartitionState,
        SECVIO_ALARM_RESET,
        SECVIO_COMMAND,
        MsgDis
    }

    /// <summary>
    /// Weight of a log entry, from the least to the most urgent.
    /// </summary>
    public enum Priority
    {
        Low = 0,
        Info,
        Normal,
        Medium,
        Maintenance,
        Warning,
        High,
        Error,
        Urgent,
        Critical,

        Information = Info,
        HIGH = High,
        MAINTENANCE = Maintenance,
        CRITICAL = Critical,
        ERROR = Error
    }

    /// <summary>
    /// Whether an operator has to acknowledge a log entry.
    /// </summary>
    public enum Confirm
    {
        No = 0,
        Required,
        Receipt,
        NoMessage,
        Confirmed,

        NoConfirm = No,
        NotRequired = No,
        DO_NOT_REQUIRED = No,
        RECEIPT = Receipt
    }

    /// <summary>
    /// Kind of device a device log entry comes from.
    /// </summary>
    public enum DevTypes
    {
        Unknown = 0,
        Camera,
        CameraNetwork,
        CENTRAL,
        NVE
    }

    /// <summary>
    /// Group of log types shown together (see LogTypeAdditional.Category).
    /// </summary>
    public enum LogCategory
    {
        ApplicationLogs = 0,
        DeviceLogs = 1,

        Application = ApplicationLogs
    }
}
