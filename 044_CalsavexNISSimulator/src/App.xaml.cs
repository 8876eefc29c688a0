using System.Threading;
using System.Windows;
using Translation;

namespace Calsavex.NIS.Simulator
{
    public partial class App : Application
    {
        #region Data Members

        // ===========================================================
        // Private Static Data Members
        // ===========================================================
        //
        private static EventWaitHandle s_event;

        #endregion


        #region Event Handlers

        // ===========================================================
        // Event Handlers
        // ===========================================================
        //
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            PreventMultipleInstancesRunning();
        }

        #endregion


        #region Private Functions

        // ============================================================================
        // Private Functions
        // ============================================================================

        // Use this method to determine whether an instances of our process is already running.
        private void PreventMultipleInstancesRunning()
        {
            // The Global\ prefix makes the name visible across all sessions on the machine.
            // Keeping the handle in a static field holds the name open until this process exits,
            // so every later copy gets createdNew false. Only the name matters; the event is never
            // signalled.
            bool createdNew;

            // Check whether other instances are running.
            s_event = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\TORLAREN Simulator", out createdNew);

            // exit if other instance exists
            if (!createdNew)
            {
                Client.MessageWindow.Show(dictionary.Instance["Application already running"], MessageBoxButton.OK);
                Current.Shutdown();
            }
        }

        #endregion
    }
}
