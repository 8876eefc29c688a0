/*
 * A trouble status with an active-damage flag, a description, and a similarity check against
 * another status.
 */
namespace Calsavex.NIS.Common.DeviceTrouble
{
    public interface ITroubleStatus
    {
        bool IsDamageActive { get; }
        string Description { get; }
        bool IsSimilar(ITroubleStatus status);
    }
}
