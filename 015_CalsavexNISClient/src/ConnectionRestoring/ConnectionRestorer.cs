/*
 * Runs a reconnect loop with two windows: a countdown window hosting WaitForAttemptControl, and a
 * ConnectingWindow. Start builds both and shows the countdown. When the countdown elapses, it is
 * hidden and a connect attempt runs. A failed attempt goes back to the countdown. A successful one
 * closes both windows, calls Logout(false) and reopens the current user's startup panels and
 * windows. Cancelling the countdown closes the connecting window. Start must run before any
 * handler fires, since the handlers use the fields it sets.
 */
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Common.ClientSide;
using Utilities.Enums;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Client.ConnectionRestoring
{
    class ConnectionRestorer
    {
        #region Singleton

        /// <summary>
        /// Created once in the static constructor; Instance always returns this same object.
        /// </summary>
        static readonly ConnectionRestorer singleton;

        internal static ConnectionRestorer Instance
        {
            get { return singleton; }
        }

        static ConnectionRestorer()
        {
            singleton = new ConnectionRestorer();
        }

        private ConnectionRestorer()
        {
        }

        #endregion

        WaitForAttemptControl waitControl;
        WindowToDisplayControls waitControlWindow;
        ConnectingWindow connectingWindow;

        internal void Start()
        {
            connectingWindow = new ConnectingWindow();
            // The sender is dropped and the event argument itself is passed on as the success
            // flag.
            connectingWindow.AttemptFinished += (s, e) => ConnectingWindow_AttemptFinished(e);

            waitControl = new WaitForAttemptControl();
            waitControl.TimeElapsed += WaitControl_TimeElapsed;
            waitControl.Canceled += WaitControl_Canceled;
            // The countdown window is placed on the screen number returned by FirstScreenNb.
            waitControlWindow = new WindowToDisplayControls(waitControl, MainWindows.Instance.FirstScreenNb());

            StartWaitingForNextTry();
        }

        private void WaitControl_TimeElapsed(object sender, System.EventArgs e)
        {
            StartConnectingAttempt();
        }

        private void WaitControl_Canceled(object sender, System.EventArgs e)
        {
            connectingWindow.DoClose();
        }

        private void ConnectingWindow_AttemptFinished(bool hasSucceeded)
        {
            if (hasSucceeded)
            {
                waitControlWindow.DoClose();
                connectingWindow.DoClose();

                Visualization.Instance.Logout(false);
                Visualization.Instance.OpenStartupPanelsAndWindowsForCurrentUser();
            }
            else
                StartWaitingForNextTry();
        }

        private void StartWaitingForNextTry()
        {
            DiagnosticLogTools.Instance.AddLog(LogSectionType.None, Utilities.Enums.LogsType.Debug, ">> Next Try - Start");
            // The connecting window is hidden first so that only the countdown is visible while
            // the timer restarts.
            connectingWindow.Hide();
            waitControl.RestartTimer();
            waitControlWindow.Show();
            DiagnosticLogTools.Instance.AddLog(LogSectionType.None, Utilities.Enums.LogsType.Debug, ">> Next Try - End");
        }

        private void StartConnectingAttempt()
        {
            DiagnosticLogTools.Instance.AddLog(LogSectionType.None, Utilities.Enums.LogsType.Debug, ">> StartConnectingAttempt - Start");
            waitControlWindow.Hide();
            connectingWindow.TryConnect();
            connectingWindow.Show();
            DiagnosticLogTools.Instance.AddLog(LogSectionType.None, Utilities.Enums.LogsType.Debug, ">> StartConnectingAttempt - End");
        }
    }
}
