using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting;
using System.Security.Permissions;
using System.Speech.Synthesis;
using System.Windows;
using DorsaTor;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.ClientSide
{
    public sealed class ClientMethods
    {
        public static Func<int, int, IMainWindow> GetNewMainWindow;
        public static Action ShowLoginWindow;
        public static Action CloseOtherWindows;
        public static Action<string, string> AutoLoginAfterUserChange;
        public static Action ShowEventWindow;
        public static Action<string, int> ShowMessageWindowTimeout;
        public static Action<string> ShowMessageWindow;
        public static Action<DorsaTor.Essential.Trigger> ShowWindowToEditTriggerTimeWithResult;
        public static Func<string, string, MessageBoxResult> ShowMessageWindowWithResult;
        public static Func<bool> ShowPasswordWindow;
        public static Func<bool> ShowLockScreenPasswordWindow;
        public static Action<LoggedUser> ShowChangePasswordWindow;
        public static Action<string> Speak;
        public static Action<Calsavex.NIS.Common.Comunication.StateChangePacket> SetStateIfDevicesWindowVisible;
        public static Action<AppObject> AddDevIfDevicesWindowVisible;
        public static Action<List<AppObject>> ActualiseDevicesIfDevicesWindowVisible;
        public static Action<DeviceLog> ActualiseLogsIfEventViewVisible;
        public static Action<List<Person>> ShowCardsIfCardsWindowVisible;
        public static Action<AppObject> DelDevIfDevicesWindowVisible;
        public static Action<DeviceElement, System.Windows.Controls.Canvas> ShowPopup;
        public static Action<IEnumerable<ActionTrigger>, System.Windows.Controls.Canvas> ShowScenarioPopup;
        public static Action<DeviceElement, System.Windows.Controls.Canvas> ShowLegend;
        public static Action<string> RemoveFile;
        public static Action<bool> SetStateControlsIfDevicesWindowVisible;
        public static Func<Proportions, Proportions, bool> ProportionsCheckingAsk;
        public static Func<IToolWindow> GetNewToolWindow;
        public static Func<IAppObjectsTree> GetAppObjectsTree;
        public static Action StopSpeechReaderAndAlarmGong;
        public static Func<Window> GetHiddenWindow;
        public static Action ActivateWindowToDisplayControls;
        public static Action<List<ILogAdapter>> CommitAlarms;
        public static Action<List<ILogAdapter>, bool> MuteAlarms;
        public static Action StopSleeper;
        public static Action StartConnectionRestorer;
        public static Action SetCommandButtonVisibilityOnActiveWindow;
        public static Func<bool> CheckServerReadOnlyMode;
    }
}
