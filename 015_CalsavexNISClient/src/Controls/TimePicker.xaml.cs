/*
 * WPF control that edits a DateTime through two text fields, Hour and Minute, kept in step with
 * the Time dependency property. A change to Time writes its two-digit hour and minute strings. A
 * valid Hour or Minute rebuilds Time as its date plus GetTime, and an out-of-range value is reset
 * to "00". WPF raises property callbacks only when a value actually changes, so this round trip
 * stops once the strings match Time. The plus and minus buttons step whichever field had focus
 * last.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for TimePicker.xaml
    /// </summary>
    public partial class TimePicker : UserControl
    {
        /// <summary>
        /// Registered under the name "LblFGColor". Its callback copies the brush to the colon
        /// label.
        /// </summary>
        public static readonly DependencyProperty LblColorProperty =
        DependencyProperty.Register("LblFGColor", typeof(System.Windows.Media.Brush), typeof(TimePicker), new FrameworkPropertyMetadata(OnColorChanged));

        private static void OnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as TimePicker).lblColon.Foreground = (System.Windows.Media.Brush)e.NewValue;
        }

        public System.Windows.Media.Brush LblFGColor
        {
            get { return (System.Windows.Media.Brush)GetValue(LblColorProperty); }
            set { SetValue(LblColorProperty, value); }
        }

        #region Time property
        /// <summary>
        /// The default DateTime.Now is evaluated once, when the type's static fields initialize,
        /// and is shared by all instances. Because the callback does not run for the default value,
        /// Hour and Minute stay "" until Time is set.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
            "Time", typeof(DateTime), typeof(TimePicker), new PropertyMetadata(DateTime.Now, OnTimeChanged));

        public DateTime Time
        {
            get { return (DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {

            var picker = obj as TimePicker;
            picker.Hour = ((DateTime)e.NewValue).ToString("HH");
            picker.Minute = ((DateTime)e.NewValue).ToString("mm");
        }
        #endregion

        #region Hour property
        public static readonly DependencyProperty HourProperty = DependencyProperty.Register(
            "Hour", typeof(string), typeof(TimePicker), new PropertyMetadata("", OnHourChanged));

        public string Hour
        {
            get { return (string)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }

        /// <summary>
        /// Trace: Hour "7" is valid, so Time moves to 07:mm. OnTimeChanged then writes "07", which
        /// sets Time to the same value again and stops. An input like "24" is replaced by "00",
        /// which passes on the second call.
        /// </summary>
        private static void OnHourChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {

            var picker = obj as TimePicker;
            int h;
            if (int.TryParse(e.NewValue.ToString(), out h) && h < 24 && h >= 0)
            {
                picker.Time = picker.Time.Date.Add(picker.GetTime);
            }
            else
            {
                picker.Hour = "00";
            }
        }
        #endregion

        #region Minute property
        public static readonly DependencyProperty MinuteProperty = DependencyProperty.Register(
            "Minute", typeof(string), typeof(TimePicker), new PropertyMetadata("", OnMinuteChanged));

        public string Minute
        {
            get { return (string)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }

        private static void OnMinuteChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {

            var picker = obj as TimePicker;
            int m;
            if (int.TryParse(e.NewValue.ToString(), out m) && m < 60 && m >= 0)
            {
                picker.Time = picker.Time.Date.Add(picker.GetTime);
            }
            else
            {
                picker.Minute = "00";
            }
        }
        #endregion

        /// <summary>
        /// Parses both strings as numbers and falls back to the current clock hour or minute when a
        /// string does not parse. For example, "07" and "30" give 7.5 hours, which is 07:30.
        /// </summary>
        public TimeSpan GetTime
        {
            get
            {
                double h, m;
                if (!double.TryParse(Hour, out h))
                    h = DateTime.Now.Hour;
                if (!double.TryParse(Minute, out m))
                    m = DateTime.Now.Minute;

                return TimeSpan.FromHours(h) + TimeSpan.FromMinutes(m);
            }
        }

        //Show Minutes
        private bool showMinutes = true;
        /// <summary>
        /// A plain property, not a dependency property, so it does not take part in bindings.
        /// Hidden keeps the minute box's layout space.
        /// </summary>
        public bool ShowMinutes
        {
            get
            {
                return showMinutes;
            }

            set
            {
                showMinutes = value;

                if (showMinutes)
                {
                    TBMinute.Visibility = Visibility.Visible;
                    lblColon.Visibility = Visibility.Visible;
                }
                else
                {
                    TBMinute.Visibility = Visibility.Hidden;
                    lblColon.Visibility = Visibility.Hidden;
                }
            }
        }

        public TimePicker()
        {
            InitializeComponent();
        }

        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            if (showMinutes)
            {
                if (tbHourLastFocus)
                {
                    // At 23 this produces "24", which OnHourChanged resets to "00". The date does
                    // not change.
                    Hour = (Time.Hour + 1).ToString();
                }
                else
                {
                    int minPlus = Time.Minute + 1;
                    if (minPlus < 60)
                        Minute = minPlus.ToString();
                    else
                    {
                        if (minPlus == 60)
                        {
                            if (Time.Hour < 23)
                            {
                                // Minute is set first, which updates Time. Hour then adds one to
                                // that updated Time. At 23:59 nothing changes.
                                Minute = "00";
                                Hour = (Time.Hour + 1).ToString();
                            }
                        }
                    }
                }
            }
            else
            {
                Hour = (Time.Hour + 1).ToString();
            }
        }

        private void btMinus_Click(object sender, RoutedEventArgs e)
        {
            if (showMinutes)
            {
                if (tbHourLastFocus)
                {
                    // At hour 0 this gives "-1", which fails the range check and is reset to "00".
                    Hour = (Time.Hour - 1).ToString();
                }
                else
                {
                    int minPlus = Time.Minute - 1;

                    if (minPlus >= 0)
                        Minute = minPlus.ToString();
                    else
                    {
                        if (minPlus == -1)
                        {
                            if (Time.Hour > 0)
                            {
                                // Wraps from minute 0 to 59 of the previous hour. At 00:00 nothing
                                // changes.
                                Minute = "59";
                                Hour = (Time.Hour - 1).ToString();
                            }
                        }
                    }
                }
            }
            else
            {
                Hour = (Time.Hour - 1).ToString();
            }
        }

        /// <summary>
        /// Starts false, so the buttons step minutes until the hour box has received focus.
        /// </summary>
        bool tbHourLastFocus = false;
        private void TBHour_GotFocus(object sender, RoutedEventArgs e)
        {
            tbHourLastFocus = true;
        }

        private void TBMinute_GotFocus(object sender, RoutedEventArgs e)
        {
            tbHourLastFocus = false;
        }
    }
}
