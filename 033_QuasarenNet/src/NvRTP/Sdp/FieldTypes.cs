namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// The SDP line types (RFC 4566), one per field class.
    /// </summary>
    public enum FieldTypes
    {
        Version,
        Origin,
        Session,
        Info,
        Uri,
        Email,
        Phone,
        Connection,
        Bandwidth,
        Time,
        Attribute,
        Media,
    }
}
