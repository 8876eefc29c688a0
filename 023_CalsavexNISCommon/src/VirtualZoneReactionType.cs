/*
 * Zone reaction: change the zone's composition 0, or revert it 1.
 */
namespace Calsavex.NIS.Common
{
    public enum VirtualZoneReactionType
    {
        ChangeCompositionOfZone = 0,
        RevertCompositionOfZone = 1
    }
}
