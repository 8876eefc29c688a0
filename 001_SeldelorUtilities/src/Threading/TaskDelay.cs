/*
 * Debounces an action. Start records the current time, and only the first call begins a wait loop.
 * Later calls made while the loop runs just refresh that timestamp, so they fold into one run of
 * the action.
 */
using Seldelor.Utilities.Date;
using System;
using System.Threading.Tasks;

namespace Seldelor.Utilities.Threading
{
    public class TaskDelay
    {
        private bool isRunning;
        private Action action;
        private int delay;
        private DateTime timeDelayUpdate = DateTime.MinValue;

        public TaskDelay(int timeDelay, Action action)
        {
            this.action = action;
            this.delay = timeDelay;
        }

        public async void Start()
        {
            // The timestamp is set before the isRunning check, so repeated calls extend the loop
            // that is already waiting.
            timeDelayUpdate = DateTime.Now;

            if (isRunning) return;
            isRunning = true;

            do
            {
                await Task.Delay(delay);
            } while (!timeDelayUpdate.IsTimeout(delay));

            isRunning = false;

            try
            {
                // Exceptions from the action are swallowed. Because the method is async void,
                // callers could not observe them anyway.
                action.Invoke();
            }
            catch { }
        }
    }
}
