/*
 * Wraps a Person as a checkable list item together with the system object it belongs to.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Events
{
    public class PersonAdapter : CheckableAdapter<Person>
    {
        public PersonAdapter(Person person, AppObject system, bool isChecked) : base(person, isChecked, true)
        {
            Device = system;
        }

        public AppObject Device { get; private set; }
        public string DeviceName
        {
            get
            {
                // A missing system gives an empty device name instead of a NullReferenceException.
                if (Device == null)
                    return string.Empty;

                return Device.Name;
            }
        }
    }
}
