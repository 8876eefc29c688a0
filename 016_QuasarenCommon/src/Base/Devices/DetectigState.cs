namespace Quasaren.Common.Base.Devices
{
    /// <summary>
    /// Progress of checking one address found by a device search.
    /// </summary>
    public enum DetectigState
    {
        AddressToCheck = 0,
        Connecting,
        Detected,
        Success,
        Exist,
        Unsupported,
        Failed
    }
}
