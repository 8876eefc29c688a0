/*
 * Where a bar sits, Left by default, and whether it is docked, Docked by default.
 */
namespace Calsavex.NIS.Common
{
    public enum SlidableBarPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }
   
    public enum SlidableBarsDockStatus
    {
        Docked,
        Undocked
    }
}
