namespace Quasaren.Common.Structs.Devices.Alarm
{
    /// <summary>
    /// The full description of one alarm panel that is added to or removed from a panel system.
    /// </summary>
    public class StructCentralAll : StructCentralMain
    {
    }
}
