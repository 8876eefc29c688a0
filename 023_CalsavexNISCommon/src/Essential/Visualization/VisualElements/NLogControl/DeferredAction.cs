/*
 * Runs an action on the application's UI dispatcher once a delay has passed; calling Defer again
 * before it fires restarts the wait.
 */
using System;
using System.Threading;
using System.Windows;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{

    public class DeferredAction : IDisposable
    {
        private Timer _timer;

        public static DeferredAction Create(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            return new DeferredAction(action);
        }

        DeferredAction(Action action)
        {
            // No due time is set here, so nothing runs until Defer is called.
            _timer = new Timer(a => Application.Current.Dispatcher.Invoke(action));
        }

        public void Defer(TimeSpan delay)
        {
            // A period of -1 ms makes it fire once.
            _timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
