namespace Quasaren.Common.Enums.PTZ
{
    /// <summary>
    /// Serial PTZ protocol of a camera; the value is the protocol index PTZ.Packet takes (0-3).
    /// Unknown is outside that range, so no packet is built for it.
    /// </summary>
    public enum PTZprotocolType
    {
        NOVUSc = 0,
        NOVUSc1 = 1,
        NOVUSc2 = 2,
        PELCOd = 3,
        Unknown = 255,
    }
}
