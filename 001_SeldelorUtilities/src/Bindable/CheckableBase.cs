/*
 * Base for named items with a checked flag that goes through BindableBase.SetProperty.
 */
using System;

namespace Seldelor.Utilities.Bindable
{
    public abstract class CheckableBase : BindableBase
    {
        public abstract String Name { get; }
        protected Boolean isChecked;

        protected CheckableBase()
        {
        }

        protected CheckableBase(Boolean isChecked)
        {
            // Assigns through the virtual property, so a derived override runs here before the
            // derived constructor body.
            IsChecked = isChecked;
        }

        public virtual Boolean IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value); }
        }
    }
}
