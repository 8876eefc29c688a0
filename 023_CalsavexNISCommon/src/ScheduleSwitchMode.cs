/*
 * Arming mode. The two fixed modes are negative, and ArmedAccordingToSchedule, which is 0, is the
 * default.
 */
namespace Calsavex.NIS.Common
{
    public enum ScheduleSwitchMode
    {
        AlwaysUnarmed = -1,
        AlwaysArmed = -2,
        ArmedAccordingToSchedule = 0
    }

}
