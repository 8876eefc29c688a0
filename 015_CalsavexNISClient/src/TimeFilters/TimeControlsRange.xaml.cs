/*
 * A from/to numeric range editor for one time unit, with two radio modes: radioSpecific holds
 * absolute values, while radioCurrent holds values counted from the present. Dependency properties
 * push outside values into the inputs, and mouse-up and key-up events copy the inputs back.
 * GroupNameRadioButtons chooses the unit ("DayGroup", "MonthGroup", "MinuteGroup", "HourGroup",
 * "YearGroup") and, with it, the allowed bounds in each mode. In year mode, switching radios
 * converts between an absolute year and an offset of years back.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Calsavex.NIS.Client.TimeFilters
{
    public partial class TimeControlsRange
    {
        /// <summary>
        /// Year-back window: absolute years run from the current year minus 99 up to the current
        /// year, and offsets run from 0 to 99.
        /// </summary>
        private int yearBack = 99;
        /// <summary>
        /// This is false while the radios are changed through the Selected property. Checked
        /// handlers then only set bounds and leave the values alone, so an outside update does not
        /// trigger clamping or year conversion.
        /// </summary>
        private bool filterChange;

        #region UIPropertys

        public static DependencyProperty ActualTimeName = DependencyProperty.Register(
            "TimeName", typeof(string), typeof(TimeControlsRange), new FrameworkPropertyMetadata(ActualTimeNameChanged));

        public static DependencyProperty ActualGroupNameRadioButtons = DependencyProperty.Register(
            "GroupNameRadioButtons", typeof(string), typeof(TimeControlsRange), new FrameworkPropertyMetadata(ActualGroupNameRadioButtonsChanged));

        public static DependencyProperty ActualSelected = DependencyProperty.Register(
            "Selected", typeof(bool), typeof(TimeControlsRange), new FrameworkPropertyMetadata(ActualSelectedChanged));

        public static DependencyProperty ActualMaximumValue = DependencyProperty.Register(
            "MaximumValue", typeof(int), typeof(TimeControlsRange), new FrameworkPropertyMetadata(ActualMaximumValueChanged));

        public static DependencyProperty ActualValueFrom = DependencyProperty.Register(
            "ValueFrom", typeof(int), typeof(TimeControlsRange), new FrameworkPropertyMetadata(ActualValueFromChanged));

        public static DependencyProperty ActualValueTo = DependencyProperty.Register(
            "ValueTo", typeof(int), typeof(TimeControlsRange), new FrameworkPropertyMetadata(ActualValueToChanged));

        #endregion


        #region Propertys
        public string TimeName
        {
            get { return (string)GetValue(ActualTimeName); }
            set { SetValue(ActualTimeName, value); }
        }

        private static void ActualTimeNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeControlsRange)d).OnActualTimeNameChanged(e.OldValue, e.NewValue);
        }

        private void OnActualTimeNameChanged(object oldValue, object newValue)
        {
            controlName.Content = newValue.ToString();
        }

        public string GroupNameRadioButtons
        {
            get { return (string)GetValue(ActualGroupNameRadioButtons); }
            set { SetValue(ActualGroupNameRadioButtons, value); }
        }

        private static void ActualGroupNameRadioButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeControlsRange)d).OnActualGroupNameRadioButtonsChanged(e.OldValue, e.NewValue);
        }

        private void OnActualGroupNameRadioButtonsChanged(object oldValue, object newValue)
        {
            // Both radios share the given group so that WPF keeps them mutually exclusive.
            radioCurrent.GroupName = newValue.ToString();
            radioSpecific.GroupName = newValue.ToString();
        }

        public bool Selected
        {
            get { return (bool)GetValue(ActualSelected); }
            set { SetValue(ActualSelected, value); }
        }

        private static void ActualSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeControlsRange)d).OnActualSelectedChanged(e.OldValue, e.NewValue);
        }

        private void OnActualSelectedChanged(object oldValue, object newValue)
        {
            filterChange = false;
            // Setting IsChecked raises the Checked handlers, which run with filterChange false and
            // so only adjust bounds.
            if ((bool)newValue)
                radioSpecific.IsChecked = true;
            else
                radioCurrent.IsChecked = true;
            filterChange = true;
        }

        public int MaximumValue
        {
            get { return (int)GetValue(ActualMaximumValue); }
            set { SetValue(ActualMaximumValue, value); }
        }

        private static void ActualMaximumValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeControlsRange)d).OnActualMaximumValueChanged(e.OldValue, e.NewValue);
        }

        private void OnActualMaximumValueChanged(object oldValue, object newValue)
        {
            // Both inputs share this cap; for minute and hour units it stays the only maximum,
            // since mode changes alter only their minimum.
            fromValue.Maximum = (int)(newValue);
            toValue.Maximum = (int)(newValue);
        }

        public int ValueFrom
        {
            get { return (int)GetValue(ActualValueFrom); }
            set { SetValue(ActualValueFrom, value); }
        }

        private static void ActualValueFromChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeControlsRange)d).OnActualValueFromChanged(e.OldValue, e.NewValue);
        }

        private void OnActualValueFromChanged(object oldValue, object newValue)
        {
            fromValue.Value = (int)newValue;
        }

        public int ValueTo
        {
            get { return (int)GetValue(ActualValueTo); }
            set { SetValue(ActualValueTo, value); }
        }

        private static void ActualValueToChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeControlsRange)d).OnActualValueToChanged(e.OldValue, e.NewValue);
        }

        private void OnActualValueToChanged(object oldValue, object newValue)
        {
            toValue.Value = (int)newValue;
        }

        #endregion

        public TimeControlsRange()
        {
            InitializeComponent();
            // This runs before the Checked handlers are attached, so it only ticks radioSpecific
            // and, through the callback, leaves filterChange true from then on.
            Selected = true;
            radioCurrent.Checked += Current_Checked;
            radioSpecific.Checked += Specific_Checked;
            // Values are copied back when a mouse button or key is released over an input, not on
            // every change of the inner value.
            fromValue.PreviewMouseUp += From_ValueChanged;
            toValue.PreviewMouseUp += To_ValueChanged;
            fromValue.KeyUp += From_ValueChanged;
            toValue.KeyUp += To_ValueChanged;
        }

        private void Specific_Checked(object sender, RoutedEventArgs e)
        {
            ChangedRadioSpecific();
            // If Selected is already true, no change callback fires and the radio state is left as
            // is.
            Selected = true;
            // Bounds are set by ChangedRadioSpecific before the year conversion, so the converted
            // values already fit the new range.
            if (GroupNameRadioButtons.Equals("YearGroup") && filterChange)
                ClickRadioButton((RadioButton)sender);
        }

        private void Current_Checked(object sender, RoutedEventArgs e)
        {
            ChangedRadioCurrent();
            Selected = false;
            if (GroupNameRadioButtons.Equals("YearGroup") && filterChange)
                ClickRadioButton((RadioButton)sender);
        }

        private void To_ValueChanged(object sender, EventArgs e)
        {
            ValueTo = toValue.Value;
        }

        private void From_ValueChanged(object sender, EventArgs e)
        {
            ValueFrom = fromValue.Value;
        }

        private void ChangedRadioSpecific()
        {
            if (GroupNameRadioButtons.Equals("DayGroup") || GroupNameRadioButtons.Equals("MonthGroup"))
            {
                // Absolute days and months start at 1, so a value of 0 left from current mode
                // becomes 1 when the user switches.
                if (fromValue.Value == 0 && filterChange)
                    ValueFrom = 1;
                if (toValue.Value == 0 && filterChange)
                    ValueTo = 1;
                fromValue.Minimum = 1;
                toValue.Minimum = 1;
                if (GroupNameRadioButtons.Equals("MonthGroup"))
                {
                    fromValue.Maximum = 12;
                    toValue.Maximum = 12;
                }
                else if (GroupNameRadioButtons.Equals("DayGroup"))
                {
                    fromValue.Maximum = 31;
                    toValue.Maximum = 31;
                }
            }
            else if (GroupNameRadioButtons.Equals("MinuteGroup") || GroupNameRadioButtons.Equals("HourGroup"))
            {
                fromValue.Minimum = 0;
                toValue.Minimum = 0;
            }
            else if (GroupNameRadioButtons.Equals("YearGroup"))
            {
                // If the current year is Y, absolute years are limited to Y − 99 through Y in both
                // inputs.
                fromValue.Minimum = DateTime.Now.Year - yearBack;
                fromValue.Maximum = DateTime.Now.Year;

                toValue.Minimum = DateTime.Now.Year - yearBack;
                toValue.Maximum = DateTime.Now.Year;
            }
        }

        private void ChangedRadioCurrent()
        {
            fromValue.Minimum = 0;
            toValue.Minimum = 0;
            // In current mode every unit starts at 0; month offsets stop at 11 and day offsets
            // stop at 30.
            if (GroupNameRadioButtons.Equals("YearGroup"))
            {
                fromValue.Maximum = yearBack;
                toValue.Maximum = yearBack;
            }
            else if (GroupNameRadioButtons.Equals("MonthGroup"))
            {
                // A month of 12 would exceed the new maximum of 11, so it drops to 11 before the
                // bound shrinks; days do the same with 31 becoming 30.
                if (fromValue.Value == 12 && filterChange)
                    ValueFrom = 11;
                if (toValue.Value == 12 && filterChange)
                    ValueTo = 11;
                fromValue.Maximum = 11;
                toValue.Maximum = 11;
            }
            else if (GroupNameRadioButtons.Equals("DayGroup"))
            {
                if (fromValue.Value == 31 && filterChange)
                    ValueFrom = 30;
                if (toValue.Value == 31 && filterChange)
                    ValueTo = 30;
                fromValue.Maximum = 30;
                toValue.Maximum = 30;
            }
        }

        private void ClickRadioButton(RadioButton radioButton)
        {
            int year = DateTime.Now.Year;
            // Values are converted only when they are still in the range of the mode being left:
            // offsets 0–99 on entering specific, years Y − 99 to Y on entering current. A second
            // click therefore does not convert them twice.
            if ((radioButton.Name.Equals("radioSpecific") && (fromValue.Value >= 0 && fromValue.Value <= yearBack && toValue.Value >= 0 && toValue.Value <= yearBack))
               || (radioButton.Name.Equals("radioCurrent") && (fromValue.Value >= year - yearBack && fromValue.Value <= year && toValue.Value >= year - yearBack && toValue.Value <= year)))
            {
                // Y − v maps an offset to a year and a year back to an offset. For example, an
                // offset of 3 becomes Y − 3, and Y − (Y − 3) gives 3 again.
                ValueFrom = DateTime.Now.Year - ValueFrom;
                ValueTo = DateTime.Now.Year - ValueTo;
                // The inputs are also set directly, in case a property's value did not change and
                // its callback did not run.
                fromValue.Value = ValueFrom;
                toValue.Value = ValueTo;
            }
        }
    }


}
