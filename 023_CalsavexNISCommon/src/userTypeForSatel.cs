/*
 * User types numbered by position, from normal 0 to schedule 10.
 */
namespace Calsavex.NIS.Common {
    public enum userTypeForSatel {
        normal = 0, single, time_renewable, time_not_renewable, duress, mono, bi, partition,
        accessToCacheMachine, guard, schedule
    }
}
