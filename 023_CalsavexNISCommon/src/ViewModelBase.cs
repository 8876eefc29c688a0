/*
 * A view-model base that remembers the dispatcher of the thread that built it, and runs actions on
 * that thread when called from elsewhere.
 */
using System;
using System.Windows.Threading;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Common
{
    public abstract class ViewModelBase : BindableBase
    {
        protected Dispatcher dispatcher;

        protected ViewModelBase()
        {
            // Dispatcher.FromThread returns null when the constructing thread has no dispatcher.
            // Invoke and BeginInvoke then run the action directly on the caller's thread.
            dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
        }

        protected void Invoke(Action action)
        {
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Already on the dispatcher thread, the action runs at once and has finished before this
        /// returns; from another thread it is only queued.
        /// </summary>
        protected void BeginInvoke(Action action)
        {
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
