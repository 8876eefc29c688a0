/*
 * Provides the shared startup, shutdown and error handling for client applications. A static
 * constructor runs once per process: it creates an off-screen helper window and routes mouse and
 * key input on every MainWindow through a lock-screen check. A derived app calls
 * StartupInitialization from its startup handler, and the order of its steps matters. It sets the
 * application name before the single-instance check, which builds its system-wide event name from
 * that name. Unhandled exceptions reach two loggers: one for the AppDomain and one for the
 * dispatcher, which can also show a dialog when the "monit" argument is given.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Enums = Utilities.Enums;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Utilities;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Base application for clients
	/// </summary>
	public class BaseClientApp : Application
    {
        /// <summary>
        /// Set from the "monit" command-line argument in StartupInitialization and read by the
        /// dispatcher exception handler.
        /// </summary>
        private bool showsAllExceptions;
        internal static Window HiddenWindow { get; private set; }
        public BaseClientApp()
        {
        }
        static BaseClientApp()
        {
            // A 1x1 tool window placed far above the screen and kept out of the taskbar, so it is
            // never seen while it exists.
            var hiddenWindow = new Window()
            {
                Width = 1,
                Height = 1,
                Top = -999999,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false
            };

            // Showing and then hiding the window makes it load once and leaves it invisible before
            // it is published through HiddenWindow.
            hiddenWindow.Show();
            hiddenWindow.Hide();            

            // Class handlers fire for every MainWindow instance at the Preview (tunnelling) stage,
            // so the lock check runs before any control inside the window sees the click or key.
            EventManager.RegisterClassHandler(typeof(MainWindow), UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(CheckLockedScreen));
            EventManager.RegisterClassHandler(typeof(MainWindow), UIElement.PreviewKeyDownEvent, new KeyEventHandler(CheckLockedScreen));
            HiddenWindow = hiddenWindow;
        }
        static void CheckLockedScreen(object sender, RoutedEventArgs e)
        {
            // When the screen is not locked, the event passes through untouched.
            if (ClientSide.Instance.IsScreenLocked)
            {
                if (!ClientMethods.ShowLockScreenPasswordWindow.Invoke())
                {
                    // Marking the preview event handled stops the click or key from reaching the
                    // window while the password is not accepted.
                    e.Handled = true;
                    return;
                }
                // The idle-lock state is sent before the local flag is cleared.
                ClientSide.Instance.SendLockIdle(false);
                ClientSide.Instance.IsScreenLocked = false;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Devices are disconnected before the base Application exit logic runs.
            Common.DisplayElement.DisconnectDevices();
            base.OnExit(e);
        }

        private void PreventMultipleInstancesRunning()
        {
            // The event name is "Global\\" plus Kernel.AppName, so it is shared across sessions
            // and depends on AppName having been set first. createdNew is false when another
            // process already holds an event with that name.
            s_event = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\" + Kernel.AppName, out bool createdNew);
            if (!createdNew)
            {
                MessageWindow.Show(Translation.dictionary.Instance["Application already running"], MessageBoxButton.OK, MessageBoxImage.None);
                // Another instance already owns the named event, so this one shuts down after
                // telling the user.
                Application.Current.Shutdown();
            }
        }

        //Logs error
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // When ExceptionObject is null, nothing is logged.
            string error = "";
            if (e.ExceptionObject != null)
            {
                error = e.ExceptionObject.ToString();
                // Exceptions are logged with their inner exceptions. Any other thrown object is
                // logged only as its string form.
                if (e.ExceptionObject is Exception)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Client Error: " + error, (Exception)e.ExceptionObject);
                }
                else
                {
                    Utilities.LogsTools.AddLogToFile("Client Error: " + error);
                }

            }
        }

        protected void StartupInitialization(string appName, ClientType clientType, StartupEventArgs e, string uriPath)
        {
            // Hooked first so that failures in the remaining startup steps are also logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            LogsTools.AddLog("Client Start", Enums.LogSectionType.Start);

            Kernel.AppName = appName;

            // A "monit" argument turns on the exception dialog in
            // Application_DispatcherUnhandledException.
            showsAllExceptions = e.Args.Contains("monit");
            Tools.InitFields();
            Tools.LoadLang(ClientSide.Instance.applicationLang);
            string uri = string.Format("pack://application:,,,/Client;component/{0}", uriPath);

            StartupUri =  new Uri(uri);
            // Runs after Kernel.AppName is assigned above, because the mutex-like event name is
            // built from it.
            PreventMultipleInstancesRunning();

            ApplicationType.SetAsClient();
            ClientInfo.AppClientType = clientType;
        }

        /// <summary>
        /// Held in a static field so the named event stays open for the life of the process.
        /// </summary>
        private static EventWaitHandle s_event;

        // Global app exception logging
        //Logs error
        protected void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The dialog only appears when "monit" was passed. The error is logged in either case.
            if (showsAllExceptions)
            {
                ExceptionMessageBox window = new ExceptionMessageBox(e.Exception);
                window.ShowDialog();
            }
            Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Client DispatcherException: ", e.Exception);
        }
        
    }
}
