namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// RTSP (RFC 2326) methods, and the HTTP ones used to tunnel RTSP.
    /// </summary>
    public enum MethodTypes
    {
        UNKNOWN,
        OPTIONS,
        DESCRIBE,
        ANNOUNCE,
        SETUP,
        PLAY,
        PAUSE,
        TEARDOWN,
        GET_PARAMETER,
        SET_PARAMETER,
        REDIRECT,
        RECORD,
        PING,
        GET,
        POST,
        Describe = DESCRIBE,
        Setup = SETUP,
        Play = PLAY,
    }

    public enum MessageTypes
    {
        Request,
        Response,
        Interleaved,
    }

    public enum HeaderFieldTypes
    {
        Unknown,
        CSeq,
        Session,
        Transport,
        WWWAuthenticate,
        Authorization,
        Range,
        Accept,
        ContentBase,
        ContentType,
        UserAgent,
        Require,
        Public,
    }

    /// <summary>
    /// How the media of a session travels: interleaved on the RTSP connection (TCP), over UDP, or
    /// multicast. The other names are the ones the device settings use for the same modes.
    /// </summary>
    public enum StreamingMode
    {
        TCP,
        UDP,
        Multicast,
        RtpOverInterleaved = TCP,
        Unicast = TCP,
        Connectionless = UDP,
    }
}
