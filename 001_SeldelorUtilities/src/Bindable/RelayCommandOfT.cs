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

        public void RaiseCanExecuteChanged()
        {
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
