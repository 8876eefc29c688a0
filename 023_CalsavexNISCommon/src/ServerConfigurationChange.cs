/*
 * Flags for changed server settings. Each one is a single bit, so port | backupsPath is 0x12, and
 * Port is an alias of port.
 */
namespace Calsavex.NIS.Common
{
    [System.Flags]
    public enum ServerConfigurationChange
    {
        language = 0x01,
        port = 0x02,
        reportsPath = 0x04,
        alarmBarSpecialMode = 0x08,
        backupsPath = 0x10,
        [System.Xml.Serialization.XmlIgnore] Port = port
    }
}
