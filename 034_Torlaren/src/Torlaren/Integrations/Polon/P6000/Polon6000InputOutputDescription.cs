/*
 * Holds English display texts for extinguishing-related inputs and outputs, mostly in first-zone
 * and second-zone pairs. They are public static fields rather than constants. Any code can
 * therefore replace a text at run time, and every later reader sees the new value.
 */
namespace Torlaren.Integrations.Polon.P6000
{
    public class Polon6000InputOutputDescription
    {
        /// <summary>
        /// The texts are grouped as procedure and lock switching, remote confirmation and erasing,
        /// per-zone stage texts, manual control and lock, and then delay and access level.
        /// </summary>
        public static string TurnOnExtinguishProcedureZoneFirst = "Turn on extinguish procedure on first zone";
        public static string TurnOnExtinguishProcedureZoneSecond = "Turn on extinguish procedure on second zone";
        public static string TurnOnExtinguishLockZoneFirst = "Turn on extinguish lock on first zone";
        public static string TurnOnExtinguishLockZoneSecond = "Turn on extinguish lock on second zone";
        public static string RemoteConfirmationIgnis = "Remote confirmation on IGNIS";
        public static string RemoteAlarmErasingIgnis = "Remote alarm erasing on IGNIS";
        /// <summary>
        /// Each zone has the same four stage texts in order: countdown, after time, start of
        /// procedure and discharge.
        /// </summary>
        public static string CountingDownDelayOnFirstZone = "Counting down delay on first zone";
        public static string AfterTimeOnFirstZone = "After time on first zone";
        public static string StartExtinguishOnFirstZone = "Starting extinguish procedure on first zone";
        public static string DischargeOnFirstZone = "Discharge on first zone";
        public static string CountingDownDelayOnSecondZone = "Counting down delay on second zone";
        public static string AfterTimeOnSecondZone = "After time on second zone";
        public static string StartExtinguishOnSecondZone = "Starting extinguish procedure on second zone";
        public static string DischargeOnSecondZone = "Discharge on second zone";
        public static string ManualControlFirstZone = "Manual control on first zone";
        public static string LockExtinguishFirstZone = "Lock extinguish on first zone";
        public static string ManualControlSecondZone = "Manual control on second zone";
        public static string LockExtinguishSecondZone = "Lock extinguish on second zone";
        public static string TurningOffDelay = "Turning off delay";
        public static string TurningOnAccessLevel = "Turning on access level";
    }
}
