/*
 * Lists Listec command codes for all sensors, one sensor and one zone. In each set 0 means no
 * command, and enable and disable are 1 and 2. Zone adds threshold and max-only choices 3 to 6.
 */
namespace Calsavex.NIS.Common.Listec
{
    public enum CommonCommand : int
    {
        NoCommand = 0x00,
        EnableAllSensors = 0x01,
        DisableAllSensors = 0x02,
        EnableRevision = 0x03,
        DisableRevision = 0x04,
    }

    public enum SensorCommand : int
    {
        NoCommand = 0x00,
        EnableSensor = 0x01,
        DisableSensor = 0x02,
    }

    public enum ZoneCommand : int
    {
        NoComand = 0x00,
        EnableZone = 0x01,
        DisableZone = 0x02,
        SelectAlternativeTreshold = 0x03,
        SelectNormalTreshold = 0x04,
        EnableMaxOnly = 0x05,
        DisableMaxOnly = 0x06
    }
}
