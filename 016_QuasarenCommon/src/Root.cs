using System.Collections.Generic;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Counters;
using Quasaren.Common.Base.Schedule;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Interfaces.Users;
using Quasaren.Common.Net;

namespace Quasaren.Common
{
    /// <summary>
    /// The objects of the running application that the libraries reach: its mode, its root
    /// (devices and users), the log and the servers. The program sets what it has; what it does
    /// not set stays null, except the log, which writes to the log folder (see LogSystem).
    /// Partial, so that the objects of further parts of the application are added beside these.
    /// </summary>
    public static partial class Root
    {
        public static ApplicationMode ModeRun { get; set; } = ApplicationMode.Unspecified;

        public static bool IsClientMode
        {
            get { return ModeRun == ApplicationMode.Client; }
        }

        public static QuasarenRootBase BaseQuasarenRoot { get; set; }

        public static ICurrentLogin CurrentLogin
        {
            get { return BaseQuasarenRoot?.CurrentLogin; }
        }

        public static ILogSystem LogSystemObject { get; set; } = new Base.LogSystem.LogSystem();
        public static IAdditionalLog AdditionalLog { get; set; }
        public static IQuasarenServer QuasarenServer { get; set; }
        public static IIOStateSender IntegrationServer { get; set; }
        public static IPosEngine PosssEngine { get; set; }
        public static IActionCountersEngine CountersEngine { get; set; }
        public static PlaybackList PlaybackContainer { get; set; } = new PlaybackList();
        public static ScheduleCollection RecorderSchedules { get; set; } = new ScheduleCollection();
        public static List<HddStatus> CurrentHddStatus { get; set; } = new List<HddStatus>();
        public static QuasarenSetup Setup { get; set; } = new QuasarenSetup();

        /// <summary>
        /// The main window's dock panel, where tool windows are docked.
        /// </summary>
        public static object ParentPanel { get; set; }

        public static bool IsPanic { get; set; }

        /// <summary>
        /// Flags of the operator wake-check (see Sleeper); the scenario inputs read them.
        /// </summary>
        public static bool UserClickedBadButton { get; set; }
        public static bool UserIsSleeping { get; set; }
        public static bool UserNotSleeping { get; set; }

        public static void LogException(string text)
        {
            LogSystemObject?.AddLogException(text);
        }

        public static void LogApplication(string text, Priority priority, LogType logType)
        {
            LogSystemObject?.AddLogApplication(text, priority, logType, CurrentLogin, null);
        }

        public static void LogDevice(LogType logType, Priority priority, Confirm confirm, IDevice device, IQuasarenObject camera, string note, object sender = null)
        {
            LogSystemObject?.AddLogDevice(logType, priority, camera != null ? DevTypes.Camera : DevTypes.Unknown, confirm, CurrentLogin, device, camera, note);
        }

        public static void LogCamera(LogType logType, Priority priority, Confirm confirm, ICamera camera, string note, object sender = null)
        {
            LogDevice(logType, priority, confirm, camera?.Device, camera, note, sender);
        }
    }

    /// <summary>
    /// Root objects of the application: its devices, its users and the operator-check inputs.
    /// </summary>
    public class QuasarenRootBase
    {
        public IDevicesContainer Devices { get; set; }
        public IUserManager UserManager { get; set; }

        public ICurrentLogin CurrentLogin
        {
            get { return UserManager?.CurrentLogin; }
        }

        public IInputBaseElement UserIsSleepingEvt { get; set; } = new UserSleepingEvent(true);
        public IInputBaseElement UserIsNotSleepingEvt { get; set; } = new UserSleepingEvent(false);
        public IInputBaseElement UserClickedBadButtonEvt { get; set; } = new UserClickedBadButtonEvent();
    }
}
