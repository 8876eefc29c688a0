/*
 * Holds the clock's display time and date as strings for UserControlClock to bind to; each setter
 * goes through SetProperty with the property's own name, so each name string must match its
 * property.
 */
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Common
{
    public class TimeModel : BindableBase
    {
        private string displayTime;
        private string displayDate;

        public string DisplayTime
        {
            get { return displayTime; }
            set { this.SetProperty<string>(ref displayTime, value, "DisplayTime"); }
        }

        public string DisplayDate
        {
            get { return displayDate; }
            set { this.SetProperty<string>(ref displayDate, value, "DisplayDate"); }
        }

        public TimeModel()
        {
        }
    }
}
