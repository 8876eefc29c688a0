/*
 * Adds four flags to a wrapped named item: whether it can be checked, whether it is checked,
 * whether it is busy, and whether it is the last entry. Each flag is written through the same
 * SetProperty path the base class uses for Component.
 */
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Client.Components
{
    internal class CheckableComponent<T> : ComponentBase<T> where T : INameable
    {
        private bool _canCheck;
        private bool _isChecked;
        private bool _isBusy;
        private bool _isLast;

        public CheckableComponent()
            : base()
        { }

        public CheckableComponent(T component)
            : base(component)
        { }

        /// <summary>
        /// Assigns through the properties, not the fields, so SetProperty also runs for these
        /// initial values.
        /// </summary>
        public CheckableComponent(T component, bool canCheck, bool isChecked, bool isBusy)
            : base(component)
        {
            CanCheck = canCheck;
            IsChecked = isChecked;
            IsBusy = isBusy;
        }

        public bool CanCheck
        {
            get { return _canCheck; }
            set { SetProperty(ref _canCheck, value); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public bool IsLast
        {
            get { return _isLast; }
            set { SetProperty(ref _isLast, value); }
        }
    }
}
