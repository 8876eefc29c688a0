/*
 * Extends ICommand with an Executed event and a way to raise CanExecuteChanged on demand.
 */
using System;
using System.Windows.Input;

namespace Seldelor.Utilities.Bindable
{
    public interface IRelayCommand : ICommand
    {
        event EventHandler Executed;

        void RaiseCanExecuteChanged();
    }
}
