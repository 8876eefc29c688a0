/*
 * Presents one composite holiday schedule to the UI, building a child view model for each matching
 * entry and rolling the children's validation state up into HasError. The parent list view model
 * listens to Name and HasError changes on this object and writes HasNameError and IsEnabled back,
 * so the parent owns those two flags. ApplyChanges forwards to the children and is called before
 * the composites are saved.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.HolidaySchedules;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Calsavex.NIS.Client.HolidaySchedules
{
    /// <summary>
    /// Wraps one CompositeHolidaySchedule. Only ValbeBexHolidaySchedule entries get child view
    /// models, so other kinds are neither shown nor applied.
    /// </summary>
    internal class HolidayScheduleCompositeViewModel : ViewModelBase
    {
        private bool _hasError;
        private bool _hasNameError;
        private bool _isEnabled;
        private HolidayScheduleViewModelBase _selectedHoliday;
        /// <summary>
        /// Each child gets the composite's IsEmpty flag and is subscribed before SelectedHoliday is
        /// set, so validation changes from any child reach OnValbeBexChanged. With no matching
        /// entries, SelectedHoliday stays null.
        /// </summary>
        public HolidayScheduleCompositeViewModel(CompositeHolidaySchedule composite)
        {
            // Items start enabled; the parent list later changes IsEnabled through
            // SetEnabledItems.
            IsEnabled = true;

            Composite = composite;

            HolidaySchedules = new List<HolidayScheduleViewModelBase>();

            foreach (IHolidaySchedule schedule in Composite.Holidays)
            {
               
              if (schedule is ValbeBexHolidaySchedule)
                {
                    var model = new ValbeBexHolidayScheduleViewModel((ValbeBexHolidaySchedule)schedule, composite.IsEmpty);

                    model.PropertyChanged += OnValbeBexChanged;
                    HolidaySchedules.Add(model);
                }
            }
            SelectedHoliday = HolidaySchedules.FirstOrDefault();


        }

        public bool IsEmpty => Composite.IsEmpty;

        /// <summary>
        /// An empty composite shows the translated placeholder and ignores renames. Otherwise a
        /// real change is stored on the composite and announced, which makes the parent list run
        /// ValidationName.
        /// </summary>
        public string Name
        {
            get
            {
                if (Composite.IsEmpty)
                {
                    return Translation.dictionary.Instance["No holidays"];
                }
                else
                {
                    return Composite.Name;
                }
            }
            set
            {
                if (!Composite.IsEmpty && Composite.Name != value)
                {
                    Composite.Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Set only from OnValbeBexChanged; the parent reads it to gate Add and Save and to drive
        /// HasNoError.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }

        /// <summary>
        /// Written by the parent's ValidationName, not by this class.
        /// </summary>
        public bool HasNameError
        {
            get { return _hasNameError; }
            set { SetProperty(ref _hasNameError, value); }
        }


        public CompositeHolidaySchedule Composite { get; private set; }
        public List<HolidayScheduleViewModelBase> HolidaySchedules { get; private set; }
        public HolidayScheduleViewModelBase SelectedHoliday
        {
            get { return _selectedHoliday; }
            set { SetProperty(ref _selectedHoliday, value); }
        }

        public bool IsSelected => SelectedHoliday != null;

        /// <summary>
        /// Children write their edits in list order; the parent calls this on every composite
        /// before saving.
        /// </summary>
        public void ApplyChanges()
        {
            foreach (var item in HolidaySchedules)
            {
                item.ApplyChanges();
            }
        }

        /// <summary>
        /// HasError is true while any child reports HasError or does not report DayMonthNoError.
        /// It is recomputed over all children whenever one of them reports a change.
        /// </summary>
        private void OnValbeBexChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two validation properties trigger a recount; other child property changes
            // leave HasError alone. Example: one child with DayMonthNoError false makes HasError
            // true even when no child has HasError set.
            if(sender is ValbeBexHolidayScheduleViewModel)
            {
                if (e.PropertyName == nameof(ValbeBexHolidayScheduleViewModel.HasError))
                {
                    HasError = HolidaySchedules.OfType<ValbeBexHolidayScheduleViewModel>().Any(m => m.HasError || !m.DayMonthNoError);


                }
                if (e.PropertyName == nameof(ValbeBexHolidayScheduleViewModel.DayMonthNoError))
                {
                    HasError = HolidaySchedules.OfType<ValbeBexHolidayScheduleViewModel>().Any(m => m.HasError || !m.DayMonthNoError);
                }

            }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }
    }
}
