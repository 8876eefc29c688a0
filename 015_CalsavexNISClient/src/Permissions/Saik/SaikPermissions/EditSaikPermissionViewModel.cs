/*
 * Edits one SaikPermission's priority and validity dates in place. The priority and date setters
 * write straight through to the Permission object, and Save or Cancel only navigate back with true
 * or false. The constructor subscribes to its own PropertyChanged, sets Permission and registers
 * rules for both dates. It then calls Load, which fills the priority list, records the loaded
 * start date and copies the dates into the bound properties. Because each rule compares the two
 * dates, a change to either date re-validates both.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPermissions
{
    class EditSaikPermissionViewModel : SaikBaseViewModel
    {
        ObservableCollection<Tuple<int, string>> priorities = new ObservableCollection<Tuple<int, string>>();

        SaikPermission perm;
        /// <summary>
        /// Also raises change notices for the three properties computed from Permission, since they
        /// have no setters to raise them.
        /// </summary>
        public SaikPermission Permission
        {
            get
            {
                return perm;
            }
            set
            {
                SetProperty(ref perm, value);
                OnPropertyChanged(nameof(IsPersonKeyPermission));
                OnPropertyChanged(nameof(IsStartDateVisible));
                OnPropertyChanged(nameof(CanChangeStartDate));
            }
        }

        /// <summary>
        /// Decided by the permission's runtime type alone, and a null Permission gives false.
        /// </summary>
        public bool IsPersonKeyPermission
        {
            get
            {
                if (Permission != null)
                    if (Permission is SaikPermissionKey || Permission is SaikPermissionKeyEmployee)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Hidden only for timezone permissions whose TimezoneType is 11 or 13; every other
        /// permission, and a null one, shows it.
        /// </summary>
        public bool IsStartDateVisible
        {
            get
            {
                if (Permission != null)
                {
                    var t = Permission as SaikPermissionTimezone;
                    if (t != null)
                    {
                        if (t.TimezoneType == 11 || t.TimezoneType == 13)
                            return false;
                    }
                }
                return true;
            }
        }

        public bool IsNew
        {
            get
            {
                return Permission != null && Permission.Id == 0;
            }
        }

        /// <summary>
        /// Compares calendar days only. A start of yesterday at 23:00 locks the date, while a start
        /// earlier today or the unset default still allows changes.
        /// </summary>
        public bool CanChangeStartDate
        {
            get
            {
                if (StartDate != default(DateTime) && StartDate.Date < DateTime.Now.Date)
                    return false;
                return true;
            }
        }

        public ObservableCollection<Tuple<int, string>> Priorities { get { return priorities; } set { SetProperty(ref priorities, value); } }

        public EditSaikPermissionViewModel(INavigator n, SaikPermission p, long server, string name) : base(n, server, name)
        {
            // Each date change re-runs the rules for both dates.
            PropertyChanged += OnPropChanged;
            Permission = p;
            AddRule(nameof(StartDate), () => ValidateStartDate());
            AddRule(nameof(EndDate), () => ValidateEndDate());
            Load();
            CancelCommand = new RelayCommand(Cancel);
            SaveCommand = new RelayCommand(Save);
        }

        private void OnPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(StartDate) || e.PropertyName == nameof(EndDate))
            {
                Validate(nameof(StartDate));
                Validate(nameof(EndDate));
            }
        }

        /// <summary>
        /// Checked only while UseEndDate is on, and equal dates fail as well as an end before the
        /// start. An exception while checking is logged and the date counts as valid.
        /// </summary>
        RuleResult ValidateEndDate()
        {
            try
            {
                if (UseEndDate)
                {
                    if (StartDate > EndDate)
                        return new RuleResult(Translation.dictionary.Instance["DateTimeToCannotBeLessThanFrom"]);
                    if (StartDate == EndDate)
                        return new RuleResult(Translation.dictionary.Instance["DateTimeFromAndToCanNotBeTheSame"]);

                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Saik edit permission validation start date ", ex);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Compares against DateTime.Now including the time of day, so a start of today 08:00
        /// checked at 09:00 fails. The message appends the rejected start in yyyy-MM-dd HH:mm:ss
        /// form.
        /// </summary>
        RuleResult ValidateStartDate()
        {
            try
            {
                // Skipped while the start date is the loaded one and for hidden start dates, so an
                // existing past start does not block saving.
                if (StartDate != loadedStartDate && IsStartDateVisible)
                {
                    if (StartDate < DateTime.Now)
                        return new RuleResult(Translation.dictionary.Instance["DateTimeFromCanNotBeLessThan"] + " " + StartDate.ToString("yyyy-MM-dd HH:mm:ss"));
                    if (UseEndDate)
                    {
                        if (StartDate > EndDate)
                            return new RuleResult(Translation.dictionary.Instance["DateTimeFromCanNotBeBiggerThanTo"]);
                        if (StartDate == EndDate)
                            return new RuleResult(Translation.dictionary.Instance["DateTimeFromAndToCanNotBeTheSame"]);

                    }

                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Saik edit permission validation start date ", ex);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Needs Permission already set. It appends to Priorities without clearing them, so a
        /// second call would add the entries again.
        /// </summary>
        public void Load()
        {
            try
            {
                foreach (var v in Permission.AvailablePriorities)
                    Priorities.Add(new Tuple<int, string>(v.Key, v.Value));
                SelectedPriority = GetTupleFromList<int>(Permission.Priority, Priorities);
                // Set before StartDate so the start rule, run on the resulting change notice,
                // already sees the two as equal and skips the past-date check.
                loadedStartDate = Permission.StartDate;
                StartDate = Permission.StartDate;
                EndDate = Permission.EndDate == null ? default(DateTime) : Permission.EndDate.Value;
                // A null or default end date means no end date. Because EndDate is set first,
                // turning UseEndDate on keeps a loaded end date instead of replacing it with
                // tomorrow.
                UseEndDate = Permission.EndDate == null ? false : Permission.EndDate.Value != default(DateTime);
                // Run explicitly because the setters raise no change notice when a value equals
                // the field's current one, such as a default end date.
                Validate(nameof(StartDate));
                Validate(nameof(EndDate));
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Edit saik permission ", ex);
                ShowError(Translation.dictionary.Instance["Unknown error"]);
                CancelCommand?.Execute(null);
            }
        }
        public string LabelEndDate { get { return Translation.dictionary.Instance["End date"]; } }
        public string LabelStartDate { get { return Translation.dictionary.Instance["Start date"]; } }
        public string LabelUseEndDate { get { return Translation.dictionary.Instance["Use end date"]; } }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        /// <summary>
        /// Copies nothing, since every edit has already been written into Permission, which the
        /// caller holds.
        /// </summary>
        void Save(object parameter)
        {
            Navigator.GoBack(true);
        }
        void Cancel(object parameter)
        {
            Navigator.GoBack(false);
        }

        Tuple<int, string> selectedPriority;
        public Tuple<int, string> SelectedPriority
        {
            get
            {
                return selectedPriority;
            }
            set
            {
                // A null selection leaves Permission.Priority at its last value.
                if (SetProperty(ref selectedPriority, value))
                {
                    if (value != null)
                        Permission.Priority = value.Item1;
                }
            }
        }

        DateTime startDate;
        DateTime loadedStartDate;
        bool useEndDate;
        DateTime endDate;
        /// <summary>
        /// Turning the flag on fills an unset end date with now plus one day, e.g. ticked at 10:00
        /// on the 5th gives 10:00 on the 6th. Turning it off resets EndDate to the default, which
        /// also reaches Permission.EndDate.
        /// </summary>
        public bool UseEndDate { get { return useEndDate; } set { if (SetProperty(ref useEndDate, value)) { if (value) { if (EndDate == default(DateTime)) EndDate = DateTime.Now.AddDays(1); } else EndDate = default(DateTime); } } }
        public DateTime StartDate { get { return startDate; } set { if (SetProperty(ref startDate, value)) Permission.StartDate = value; } }
        public DateTime EndDate { get { return endDate; } set { if (SetProperty(ref endDate, value)) Permission.EndDate = value; } }
    }
}
