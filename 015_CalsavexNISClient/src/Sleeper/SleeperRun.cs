/*
 * Holds one process-wide instance that runs one SleeperForm at a time. Start creates a new form
 * and calls SleeperRunning on it; Stop calls OnClosed on it and then drops it.
 */
using System.Windows;

namespace Calsavex.NIS.Client.Sleeper
{
    internal class SleeperRun
    {
        private static readonly SleeperRun instance;

        internal static SleeperRun Instance
        {
            get { return instance; }
        }

        static SleeperRun()
        {
            instance = new SleeperRun();
        }

        private SleeperForm SleeperForms { get; set; }

        private SleeperRun()
        { }

        internal void Start()
        {
            SleeperForms = new SleeperForm();
            SleeperForms.SleeperRunning();
        }

        internal void Stop()
        {
            // Calling Stop before Start, or a second time, does nothing.
            if (SleeperForms != null)
            {
                SleeperForms.OnClosed();
                SleeperForms = null;
            }
        }
    }
}
