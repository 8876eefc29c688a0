/*
 * Holds one persisted, bindable time filter. It keeps an id and name, the chosen preset or
 * Advanced mode, From/To values per unit with a flag marking each as absolute or relative, a
 * 35-slot weekday grid and a list of time-of-day ranges. CountDateTime reads these fields to
 * compute bounds and to test timestamps. The parameterless constructor leaves every field unset,
 * while the bool constructor applies defaults that let every time through.
 */
using Seldelor.Utilities.Bindable;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Entities;
using Translation;

namespace DorsaTor.Essential
{
    [Serializable]
    [XmlInclude(typeof(SimpleTimeRange))]
    public class SetTimeFilter : BindableBase, IElement, IIdentifiable, INameable
    {
        private string name;
        private SimpleRadioButtons selectedSimpleTime;
        private string timeFrom;
        private string timeFromH;
        private string timeTo;
        private string timeToH;
        private bool minuteSelectedTime;
        private int minuteFrom;
        private int minuteTo;
        private bool hourSelectedTime;
        private int hourFrom;
        private int hourTo;
        private bool daySelectedTime;
        private int dayFrom;
        private int dayTo;
        private bool monthSelectedTime;
        private int monthFrom;
        private int monthTo;
        private bool yearSelectedTime;
        private int yearFrom;
        private int yearTo;
        private List<SimpleTimeRange> simpleScheduleContainer;
        private bool[] daysOfWeekContainer;

        public SetTimeFilter()
        {

        }
        /// <summary>
        /// When newServerObject is true, the filter gets a fresh id and a name built from the
        /// translated label and that id; defaults are applied either way.
        /// </summary>
        public SetTimeFilter(bool newServerObject)
        {
            if (newServerObject)
            {
                Id = Kernel.GetNewId();
                Name = string.Format("{0} {1}", Texts.TimeFilter, Id);
            }
            SetDefaultSettings();
        }
        public override string ToString()
        {
            return Name;
        }
        private void SetDefaultSettings()
        {
            // A single 00:00-23:59 range covers the whole day (SimpleTimeRange stretches the end
            // to the end of that minute), and all 35 grid slots start enabled.
            AdvancedTime = false;
            SimpleScheduleContainer = new List<SimpleTimeRange>();
            SimpleScheduleContainer.Add(new SimpleTimeRange(new TimeSpan(0, 0, 0), new TimeSpan(23, 59, 0)));
            DaysOfWeekContainer = new bool[35];
            for (int i = 0; i < DaysOfWeekContainer.Length; i++)
            {
                DaysOfWeekContainer[i] = true;
            }
            // With DaySelectedTime left false, this default means a one-day offset.
            DayFrom = 1;
        }

        public long Id { get; set; }

        public string Name 
        { 
            get { return name; } 
            set { SetProperty(ref name, value); }
        }
        public SimpleRadioButtons SelectedSimpleTime
        {
            get { return selectedSimpleTime; }
            // Keeps AdvancedTime in step with the mode. AdvancedTime has no notifying setter, so
            // its change is raised by hand before the mode itself is stored.
            set {
                if (value == SimpleRadioButtons.Advanced)
                    AdvancedTime = true;
                else
                    AdvancedTime = false;
                OnPropertyChanged("AdvancedTime");
                SetProperty(ref selectedSimpleTime, value);
            }
        }

        /// <summary>
        /// These values are not written to XML and are empty after loading.
        /// </summary>
        [XmlIgnore]
        public bool NotEmptyContent { get; set; }

        /// <summary>
        /// These text forms of the bounds are not used by CountDateTime.
        /// </summary>
        [XmlIgnore]
        public string TimeFrom
        {
            get { return timeFrom; }
            set { SetProperty(ref timeFrom, value); }
        }
        [XmlIgnore]
        public string TimeFromH
        {
            get { return timeFromH; }
            set { SetProperty(ref timeFromH, value); }
        }
        [XmlIgnore]
        public string TimeTo
        {
            get { return timeTo; }
            set { SetProperty(ref timeTo, value); }
        }
        [XmlIgnore]
        public string TimeToH
        {
            get { return timeToH; }
            set { SetProperty(ref timeToH, value); }
        }
        /// <summary>
        /// Each unit has a flag and two values. With the flag set, a value is absolute (HourFrom 8
        /// means 08:00); with it cleared, the value is subtracted from now (HourFrom 8 means eight
        /// hours ago).
        /// </summary>
        public bool MinuteSelectedTime
        {
            get { return minuteSelectedTime; }
            set { SetProperty(ref minuteSelectedTime, value); }
        }
        public int MinuteFrom
        {
            get { return minuteFrom; }
            set { SetProperty(ref minuteFrom, value); }
        }
        public int MinuteTo
        {
            get { return minuteTo; }
            set { SetProperty(ref minuteTo, value); }
        }
        public bool HourSelectedTime
        {
            get { return hourSelectedTime; }
            set { SetProperty(ref hourSelectedTime, value); }
        }
        public int HourFrom
        {
            get { return hourFrom; }
            set { SetProperty(ref hourFrom, value); }
        }
        public int HourTo
        {
            get { return hourTo; }
            set { SetProperty(ref hourTo, value); }
        }
        public bool DaySelectedTime
        {
            get { return daySelectedTime; }
            set { SetProperty(ref daySelectedTime, value); }
        }
        public int DayFrom
        {
            get { return dayFrom; }
            set { SetProperty(ref dayFrom, value); }
        }
        public int DayTo
        {
            get { return dayTo; }
            set { SetProperty(ref dayTo, value); }
        }
        public bool MonthSelectedTime
        {
            get { return monthSelectedTime; }
            set { SetProperty(ref monthSelectedTime, value); }
        }
        public int MonthFrom
        {
            get { return monthFrom; }
            set { SetProperty(ref monthFrom, value); }
        }
        public int MonthTo
        {
            get { return monthTo; }
            set { SetProperty(ref monthTo, value); }
        }
        public bool YearSelectedTime
        {
            get { return yearSelectedTime; }
            set { SetProperty(ref yearSelectedTime, value); }
        }
        /// <summary>
        /// For Begin or End to pass validation, both year values must sit above 1500 when absolute
        /// and below it when relative.
        /// </summary>
        public int YearFrom
        {
            get { return yearFrom; }
            set { SetProperty(ref yearFrom, value); }
        }
        public int YearTo
        {
            get { return yearTo; }
            set { SetProperty(ref yearTo, value); }
        }
        /// <summary>
        /// A timestamp passes FilterDate when it falls inside any one of these ranges.
        /// </summary>
        public List<SimpleTimeRange> SimpleScheduleContainer
        {
            get { return simpleScheduleContainer; }
            set { SetProperty(ref simpleScheduleContainer, value); }
        }
        /// <summary>
        /// Five week-of-month slots per weekday, from Monday (0-4) to Sunday (30-34), matching
        /// FilterDate's indexing.
        /// </summary>
        public bool[] DaysOfWeekContainer
        {
            get { return daysOfWeekContainer; }
            set { SetProperty(ref daysOfWeekContainer, value); }
        }
        /// <summary>
        /// This value is serialized but raises no change notification itself; SelectedSimpleTime's
        /// setter keeps it in step.
        /// </summary>
        public bool AdvancedTime { get; set; }
    }
}
