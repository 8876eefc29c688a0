/*
 * Init mode with one value, 1, and an alias; 0 has no name.
 */
namespace Calsavex.NIS.Common.SlidableBars
{
    public enum SlidableBarInitMode : byte
    {
        ConfigMenu = 1,
        [System.Xml.Serialization.XmlIgnore] ForConfigMenu = ConfigMenu
    }
}
