using System;
using System.Threading;

namespace Seldelor.Utilities.Bindable
{
    /// <summary>
    /// Runs an action for a command parameter of type T, when the optional predicate allows it.
    /// </summary>
    public class RelayCommand<T> : IRelayCommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly int contextThreadId = Thread.CurrentThread.ManagedThreadId;

        public event EventHandler CanExecuteChanged;
        public event EventHandler Executed;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
            Executed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises CanExecuteChanged at once; called from another thread than the one that made the
        /// command (a worker that polls the server), it is posted to that thread's context, where
        /// the bound controls live.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (context != null && Thread.CurrentThread.ManagedThreadId != contextThreadId)
                context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
            else
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises CanExecuteChanged later, on the thread that made the command (through its
        /// synchronization context), without waiting; with no context it is raised at once.
        /// </summary>
        public void RaiseCanExecuteChangedAsync()
        {
            if (context != null)
                context.Post(_ => RaiseCanExecuteChanged(), null);
            else
                RaiseCanExecuteChanged();
        }
    }
}
