/*
 * Non-generic RelayCommand<object>: both delegates, with canExecute defaulting to null, go
 * unchanged to the base constructor.
 */
using System;

namespace Seldelor.Utilities.Bindable
{
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null) : base(execute, canExecute)
        {
        }
    }
}
