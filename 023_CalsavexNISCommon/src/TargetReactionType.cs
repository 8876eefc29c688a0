/*
 * Reaction target: none 0, source 1, all 2, or selected 3. Stations is an alias of All.
 */
namespace Calsavex.NIS.Common
{
    public enum TargetReactionType
    {
        None = 0,
        Source = 1,
        All = 2,
        Selected = 3,
        [System.Xml.Serialization.XmlIgnore] Stations = All
    }
}
