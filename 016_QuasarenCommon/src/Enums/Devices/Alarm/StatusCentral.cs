namespace Quasaren.Common.Enums.Devices.Alarm
{
    /// <summary>
    /// Link state of an alarm panel as a whole (see ITargetAlarmSystem.SetCentralState).
    /// </summary>
    public enum StatusCentral
    {
        Unknown = 0,
        Connected,
        Disconnected
    }
}
