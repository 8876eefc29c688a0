namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The state a zone of the audio system reports (GetZoneState) or that a zone notification
    /// stands for. 0 is an idle zone; SimpleAudioTransponding and the codes above it, up to below
    /// 0x2000, are the kinds of audio a zone can play; the zone's other conditions sit from 0x2000 on.
    /// </summary>
    public enum AmbientZoneState : uint
    {
        SimpleAudioTransponding = 1,
        Updating = 0x2000,
        Blocked = 0x2001,
        Alarm = 0x2002,
        AlarmUndecorrelate = 0x2003
    }
}
