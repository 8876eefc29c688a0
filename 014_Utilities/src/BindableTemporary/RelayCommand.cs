/*
 * Fixes the generic relay command to object parameters; canExecute may be omitted.
 */
using System;
using Seldelor.Utilities.Bindable;

namespace Utilities.BindableTemporary
{
    public class RelayCommand : RelayCommand<Object>
    {
        public RelayCommand(Action<Object> execute, Predicate<Object> canExecute = null)
            : base(execute, canExecute)
        { }
    }
}
