/*
 * A view model that edits one SaikTimeZone record through bindable properties, with every change
 * written straight back to that record. The constructor builds seven day checkboxes and registers
 * a Name rule. Load must then run to copy the record's id, type, weekday mask, name and times into
 * the properties. It also works out whether the zone is editable and whether it spans a whole day.
 * PrepareDays goes the other way, packing the checkboxes into the Weekdays string and forcing both
 * times to midnight when the whole-day option is on.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    internal class SaikTimezoneViewModel : SaikManageTimezonesViewModelBase
    {
        /// <summary>
        /// Backs SetWholeDay. Load sets it from the loaded times, and PrepareDays reads it.
        /// </summary>
        private bool setWholeDay;

        private DateTime timeFrom;

        private DateTime timeTo;

        /// <summary>
        /// The selected entry of TimezoneTypes. Item1 is the numeric type code stored in the record
        /// and Item2 is the translated label.
        /// </summary>
        private Tuple<int, string> timezoneType;

        private ObservableCollection<Tuple<int, string>> types = new ObservableCollection<Tuple<int, string>>();

        public ObservableCollection<SaikTimezoneDayCheckbox> Days
        {
            get
            {
                return days;
            }
            set
            {
                SetProperty(ref days, value, nameof(Days));
            }
        }

        public ObservableCollection<Tuple<int, string>> TimezoneTypes
        {
            get
            {
                return types;
            }
            set
            {
                SetProperty(ref types, value, nameof(TimezoneTypes));
            }
        }

        private ObservableCollection<SaikTimezoneDayCheckbox> days = new ObservableCollection<SaikTimezoneDayCheckbox>();

        /// <summary>
        /// Builds exactly seven checkboxes, Monday first and Sunday last. Load indexes Days[0] to
        /// Days[6] against the seven characters of Weekdays, so this must run before Load.
        /// </summary>
        private void InitDays()
        {
            if (Days == null)
            {
                Days = new ObservableCollection<SaikTimezoneDayCheckbox>();
            }
            Days.Clear();
            List<string> list = new List<string>();
            list.Add(Translation.dictionary.Instance["Monday"]);
            list.Add(Translation.dictionary.Instance["Tuesday"]);
            list.Add(Translation.dictionary.Instance["Wednesday"]);
            list.Add(Translation.dictionary.Instance["Thursday"]);
            list.Add(Translation.dictionary.Instance["Friday"]);
            list.Add(Translation.dictionary.Instance["Saturday"]);
            list.Add(Translation.dictionary.Instance["Sunday"]);
            foreach (string label in list)
            {
                SaikTimezoneDayCheckbox saikTimezoneDayCheckbox = new SaikTimezoneDayCheckbox(label);
                saikTimezoneDayCheckbox.PropertyChanged += Cb_PropertyChanged;
                Days.Add(saikTimezoneDayCheckbox);
            }
        }

        public void PrepareDays()
        {
            if (Days != null)
            {
                // Packs the checkboxes into one character per day in Monday-to-Sunday order, the
                // same order Load reads back with '1' meaning checked. Assigning Weekdays also
                // writes the string into TimeZone.
                Weekdays = string.Join("", Days.Select((SaikTimezoneDayCheckbox x) => Common.Tools.BoolToInt(x.IsChecked)));
            }
            // A whole-day zone is stored as midnight to midnight. Through the TimeFrom and TimeTo
            // setters the record receives "00:00" for both, which Load later recognises as whole
            // day because both hours are 0.
            if (SetWholeDay)
            {
                TimeFrom = DateTime.Now.Date;
                TimeTo = DateTime.Now.Date;
            }
        }

        private void Cb_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public string ToolTipText
        {
            get
            {
                // Yields up to two lines, the name and the type label, each ending in a newline.
                // It yields an empty string when there is no name and no type label.
                string text = "";
                if (!string.IsNullOrEmpty(Name))
                {
                    text = text + Translation.Texts.Name + ": " + Name + Environment.NewLine;
                }
                if (TimezoneType != null && !string.IsNullOrEmpty(TimezoneType.Item2))
                {
                    text = text + Translation.Texts.Type + ": " + TimezoneType.Item2 + Environment.NewLine;
                }
                return text;
            }
        }

        /// <summary>
        /// Fills the type list with five fixed codes, listed in display order rather than numeric
        /// order. CanSetWholeDay, CanShowTimeTo and TimeFromDescription branch on these codes.
        /// </summary>
        private void FillTypes()
        {
            if (TimezoneTypes == null)
            {
                TimezoneTypes = new ObservableCollection<Tuple<int, string>>();
            }
            TimezoneTypes.Clear();
            TimezoneTypes.Add(new Tuple<int, string>(1, Translation.dictionary.Instance["Normal zones"]));
            TimezoneTypes.Add(new Tuple<int, string>(2, Translation.dictionary.Instance["Excluding zones"]));
            TimezoneTypes.Add(new Tuple<int, string>(13, Translation.dictionary.Instance["Timezone to return key"]));
            TimezoneTypes.Add(new Tuple<int, string>(10, Translation.dictionary.Instance["Generating reports"]));
            TimezoneTypes.Add(new Tuple<int, string>(11, Translation.dictionary.Instance["Obligatory key return zones"]));
        }

        /// <summary>
        /// Setting this does not refresh the bound properties; call Load afterwards to copy the
        /// record's values in.
        /// </summary>
        public SaikTimeZone TimeZone { get; set; }

        private string name = "";

        private string weekdays = "";

        public SaikTimezoneViewModel(INavigator n, SaikTimeZone t, long id, string name)
            : base(n, id, name)
        {
            // The days are created before TimeZone is assigned. Load is not called here, so all
            // other properties keep their defaults until the caller runs it.
            InitDays();
            TimeZone = t;
            AddRule(
                "Name",
                () =>
                {
                    return ValidateTimezoneName();
                }
            );
        }

        private RuleResult ValidateTimezoneName()
        {
            try
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
                }
                // A clash needs an equal name, compared with case sensitivity, on an entry whose
                // id differs or whose TimeZone does not Equal this one's. An entry matching on
                // both id and record is not counted, so this entry does not clash with itself.
                if (base.Timezones != null && base.Timezones.Where((SaikTimezoneViewModel x) => x.Name == Name && (x.TimeZoneId != TimeZoneId || !x.TimeZone.Equals(TimeZone))).FirstOrDefault() != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Element already exists"]);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikTimezone validate error", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }

        public bool CanSetWholeDay
        {
            get
            {
                // Only types 1 and 2, normal and excluding zones, offer the whole-day option.
                if (TimezoneType != null && (TimezoneType.Item1 == 1 || TimezoneType.Item1 == 2))
                {
                    return true;
                }
                return false;
            }
        }

        public bool CanShowTimeTo
        {
            get
            {
                // Type 1 already satisfies CanSetWholeDay, so this is true only for type 1.
                if (TimezoneType != null && TimezoneType.Item1 == 1 && CanSetWholeDay)
                {
                    return true;
                }
                return false;
            }
        }

        public bool SetWholeDay
        {
            get
            {
                return setWholeDay;
            }
            set
            {
                if (SetProperty(ref setWholeDay, value, nameof(SetWholeDay)))
                {
                    OnPropertyChanged(nameof(CanShowTimeTo));
                }
            }
        }

        public string TimeFromDescription
        {
            get
            {
                if (TimezoneType != null)
                {
                    // Chooses the label for the first time field by type code. Code 10, or any
                    // code not named here, falls through to "Time".
                    if (TimezoneType.Item1 == 1 || TimezoneType.Item1 == 2)
                    {
                        return Translation.dictionary.Instance["From:"];
                    }
                    if (TimezoneType.Item1 == 11)
                    {
                        return Translation.dictionary.Instance["Return hour"];
                    }
                    if (TimezoneType.Item1 == 13)
                    {
                        return Translation.dictionary.Instance["Time to return"];
                    }
                    return Translation.dictionary.Instance["Time"];
                }
                return Translation.dictionary.Instance["Time"];
            }
        }

        public string TimeToDescription
        {
            get
            {
                return Translation.dictionary.Instance["To:"];
            }
        }

        public DateTime TimeFrom
        {
            get
            {
                return timeFrom;
            }
            set
            {
                // The record stores only hour and minute. For example, 08:30 on any date becomes
                // ValidFrom "08:30".
                if (SetProperty(ref timeFrom, value, nameof(TimeFrom)) && TimeZone != null)
                {
                    TimeZone.ValidFrom = value.ToString("HH:mm");
                }
            }
        }

        public DateTime TimeTo
        {
            get
            {
                return timeTo;
            }
            set
            {
                if (SetProperty(ref timeTo, value, nameof(TimeTo)) && TimeZone != null)
                {
                    TimeZone.ValidUntil = value.ToString("HH:mm");
                }
            }
        }

        public Tuple<int, string> TimezoneType
        {
            get
            {
                return timezoneType;
            }
            set
            {
                // The record's type code changes only when the selection actually changes. The two
                // dependent flags are re-announced because they are computed from the type.
                if (SetProperty(ref timezoneType, value, nameof(TimezoneType)))
                {
                    if (TimeZone != null)
                    {
                        // A null value here would throw, so bindings are expected to set a tuple
                        // from TimezoneTypes.
                        TimeZone.TimezoneType = value.Item1;
                    }
                    OnPropertyChanged(nameof(CanSetWholeDay));
                    OnPropertyChanged(nameof(CanShowTimeTo));
                }
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Keeps the record's name in step. The Name rule is not re-run here; Load triggers
                // it with Validate("Name").
                if (SetProperty(ref name, value, nameof(Name)) && TimeZone != null)
                {
                    TimeZone.Name = value;
                }
            }
        }

        private bool enabledTimezoneType;

        public bool EnabledTimezoneType
        {
            get
            {
                return enabledTimezoneType;
            }
            set
            {
                SetProperty(ref enabledTimezoneType, value, nameof(EnabledTimezoneType));
            }
        }

        private bool editable;

        public bool Editable
        {
            get
            {
                return editable;
            }
            set
            {
                SetProperty(ref editable, value, nameof(Editable));
            }
        }

        private int timezoneId;

        public int TimeZoneId
        {
            get
            {
                return timezoneId;
            }
            set
            {
                SetProperty(ref timezoneId, value, nameof(TimeZoneId));
            }
        }

        public string Weekdays
        {
            get
            {
                return weekdays;
            }
            set
            {
                // Any assigned string reaches the record, including the normalised "0000000" that
                // Load substitutes for a bad value.
                if (SetProperty(ref weekdays, value, nameof(Weekdays)) && TimeZone != null)
                {
                    TimeZone.Weekdays = value;
                }
            }
        }

        public bool IsSystemTimezone
        {
            get
            {
                // Ids 1 to 10 inclusive count as system zones.
                if (TimeZoneId > 0 && TimeZoneId <= 10)
                {
                    return true;
                }
                return false;
            }
        }

        internal void Load()
        {
            try
            {
                TimeZoneId = ((TimeZone != null) ? TimeZone.TimezoneId : 0);
                // The first branch wins. Ids above 5 are editable even though ids 6 to 10 also
                // satisfy IsSystemTimezone, so only ids 1 to 5 end up read-only. Id 0 and negative
                // ids are editable.
                if (TimeZoneId > 5)
                {
                    Editable = true;
                }
                else if (IsSystemTimezone)
                {
                    Editable = false;
                }
                else
                {
                    Editable = true;
                }
                EnabledTimezoneType = true;
                // The type list is filled once and reused on later Load calls.
                if (IsObservableColletionEmpty(TimezoneTypes))
                {
                    FillTypes();
                }
                // The type can be chosen only for a new zone with id 0. The earlier true
                // assignment is always overridden here.
                if (TimeZoneId == 0)
                {
                    EnabledTimezoneType = true;
                }
                else
                {
                    EnabledTimezoneType = false;
                }
                if (TimezoneTypes.Any())
                {
                    if (TimeZone != null)
                    {
                        // A record without a type code defaults to the first list entry, which is
                        // code 1 when the list came from FillTypes.
                        if (TimeZone.TimezoneType == 0)
                        {
                            TimezoneType = TimezoneTypes.FirstOrDefault();
                        }
                        else
                        {
                            TimezoneType = GetTupleFromList(TimeZone.TimezoneType, TimezoneTypes);
                        }
                    }
                    else
                    {
                        TimezoneType = TimezoneTypes.FirstOrDefault();
                    }
                }
                Weekdays = ((TimeZone != null) ? TimeZone.Weekdays : "0000000");
                // A missing mask, or one that is not exactly seven characters, becomes all days
                // unchecked. This keeps the loop below within the seven Days entries.
                if (string.IsNullOrEmpty(Weekdays) || Weekdays.Length != 7)
                {
                    Weekdays = "0000000";
                }
                for (int i = 0; i < Weekdays.Length; i++)
                {
                    // Any character other than '1' leaves the day unchecked. For example,
                    // "0100001" checks only Tuesday and Sunday.
                    Days[i].IsChecked = ((Weekdays[i] == '1'));
                }
                Name = ((TimeZone != null) ? TimeZone.Name : "");
                if (TimeZone != null)
                {
                    // Parses exactly two-digit hours and minutes. The result carries today's date,
                    // and a missing or malformed value falls back to today's midnight.
                    if (DateTime.TryParseExact(TimeZone.ValidFrom, "HH:mm", null, DateTimeStyles.None, out DateTime result))
                    {
                        TimeFrom = result;
                    }
                    else
                    {
                        TimeFrom = DateTime.Now.Date;
                    }
                    if (DateTime.TryParseExact(TimeZone.ValidUntil, "HH:mm", null, DateTimeStyles.None, out DateTime result2))
                    {
                        TimeTo = result2;
                    }
                    else
                    {
                        TimeTo = DateTime.Now.Date;
                    }
                }
                else
                {
                    TimeFrom = DateTime.Now.Date;
                    TimeTo = DateTime.Now.Date;
                }
                if (CanSetWholeDay)
                {
                    if (TimeZoneId == 0)
                    {
                        // A new whole-day-capable zone starts at 00:00 to 23:59. Because TimeTo's
                        // hour is then 23, the test below leaves SetWholeDay false.
                        TimeTo = DateTime.Now.Date.AddHours(23.0).AddMinutes(59.0);
                    }
                    // Only hours are compared, so stored times "00:00" to "00:00", or even "00:10"
                    // to "00:50", mark the zone as whole day.
                    if (TimeFrom.Hour == 0 && TimeTo.Hour == 0)
                    {
                        SetWholeDay = true;
                    }
                    else
                    {
                        SetWholeDay = false;
                    }
                }
                else
                {
                    SetWholeDay = false;
                }
                // Runs the Name rule registered in the constructor against the loaded name and the
                // other entries in Timezones.
                Validate("Name");
                // Raised unconditionally because the setters only notify on a change. Without
                // this, a reload with unchanged values would not refresh these flags.
                OnPropertyChanged(nameof(CanSetWholeDay));
                OnPropertyChanged(nameof(SetWholeDay));
                OnPropertyChanged(nameof(CanShowTimeTo));
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("SaikTimezoneViewModel load ", ex);
                ShowError(Translation.dictionary.Instance["Unknown error"]);
            }
        }
    }
}
