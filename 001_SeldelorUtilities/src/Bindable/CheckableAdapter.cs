/*
 * Wraps any element as a checkable item named by its ToString text, with an enabled flag fixed at
 * construction.
 */
using System;

namespace Seldelor.Utilities.Bindable
{
    public class CheckableAdapter<T> : CheckableBase
    {
        public T Element { get; }
        public Boolean IsEnabled { get; }

        public CheckableAdapter(T element, Boolean isChecked, Boolean isEnabled = true) : base (isChecked)
        {
            Element = element;
            IsEnabled = isEnabled;
        }

        public override String Name => Element.ToString();
    }
}
