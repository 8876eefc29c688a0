/*
 * Abstract base for holiday schedule view models: subclasses provide the name, the error flag and
 * ApplyChanges, and IsEmpty is set at construction.
 */
namespace Calsavex.NIS.Client.HolidaySchedules
{
    internal abstract class HolidayScheduleViewModelBase : Common.ViewModelBase
    {
        public abstract string Name { get; }

        public HolidayScheduleViewModelBase(bool isEmpty)
        {
            IsEmpty = isEmpty;
        }

        public bool IsEmpty { get; set; }

        public abstract bool HasError { get; set; }
        public abstract void ApplyChanges();
    }
}
