namespace Quasaren.Common.Enums.Devices
{
    /// <summary>
    /// State of a live camera channel or of a playback channel.
    /// </summary>
    public enum ECameraState
    {
        Unknown = 0,
        NotInit,
        Initialize,
        Initialized,
        READY,
        Connect,
        GoLive,
        GoLive_auth,
        GoToLive,
        GoingLive,
        Live,
        LiveLost,
        Alive,
        StreamConnected,
        StreamLost,
        StreamNotFound,
        DeviceNotFound,
        ConnectionsExceeded,
        ePermissionDenied,
        Hibernated,
        Recording,
        Run,
        Stop,
        Stopped,
        Closed,
        Play,
        Playing,
        VideoPlaying,
        Playback,
        PlaybackReverse,
        PlayForward,
        PlayBackward,
        Forward,
        Back,
        Pause,
        Paused,
        PausedBackward,
        ReFill,
        Disconnected,

        Stoped = Stopped,
        PlayBack = Playback,
        ConnectionsLimitExceeded = ConnectionsExceeded,
        NotAvaible = Unknown
    }

    /// <summary>
    /// Role of a camera channel between the main stream and the division (second) stream.
    /// </summary>
    public enum CameraStreamMode
    {
        NotUsedStream = 0,
        MainStream,
        DivisionStream,
        ContentBothStreams,
        Disabled,

        NOT_SET = NotUsedStream,
        Main = MainStream,
        StreamMain = MainStream,
        ONLY_STREAM_MAIN = MainStream,
        ONLY_STREAM_DIVISION = DivisionStream,
        MAIN_AND_DIVISION_CHANGEABLE = ContentBothStreams
    }

    /// <summary>
    /// How an IP device lays out its streams over its cameras.
    /// </summary>
    public enum DeviceStreamMode
    {
        MAIN_AND_SECOND_STREAM = 0,
        EACH_STREAM_MAIN_AND_DIVISION,
        NO_PIP_AND_SECOND_STREAM,
        INDEPENDENT_STREAMS,
        ServerDynamic
    }

    /// <summary>
    /// Transport an IP device's streams are received with.
    /// </summary>
    public enum ConnectionType
    {
        Auto = 0,
        Unicast,
        Multicast,
        Connectionless,
        MediaServer,
        DradeRa,
        Unknown
    }

    /// <summary>
    /// Connection state of an IP device.
    /// </summary>
    public enum DeviceIPState
    {
        NOT_SET = 0,
        NOT_CREATED,
        NOT_INITIALIZED,
        Disconnected,
        InConnecting,
        InReconnecting,
        Connected,
        Disconnecting,
        ConnectionLost,
        ConnectingError,
        LoginFailed,
        AuthorizationFailed,

        authenticationError = LoginFailed
    }
}
