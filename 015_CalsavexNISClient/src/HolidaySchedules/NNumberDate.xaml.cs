/*
 * A day-and-month entry control whose Day, Month and DaysInMonth values are dependency properties
 * that bind two-way by default, so a parent view can bind them without setting Mode. The
 * text-changed handler copies DaysInMonth into the day box's maximum and lowers any day already
 * entered above that limit.
 */
using Calsavex.NIS.Client.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.HolidaySchedules
{
    /// <summary>
    /// Interaction logic for NNumberDate.xaml
    /// </summary>
    public partial class NNumberDate : CfgControl
    {
        public NNumberDate()
        {
            InitializeComponent();
        }

        public static DependencyProperty DayProperty = DependencyProperty.Register("Day", typeof(string), typeof(NNumberDate), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static DependencyProperty MonthProperty = DependencyProperty.Register("Month", typeof(string), typeof(NNumberDate), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Defaults to 31.0, so the day is capped at 31 until a binding supplies another value.
        /// </summary>
        public static DependencyProperty DaysInMonthProperty = DependencyProperty.Register("DaysInMonth", typeof(double), typeof(NNumberDate), new FrameworkPropertyMetadata(31.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public string Day
        {
            get
            {
                return (string)GetValue(DayProperty);
            }
            set
            {
                SetValue(DayProperty, value);
            }
        }
        public string Month
        {
            get
            {
                return (string)GetValue(MonthProperty);
            }
            set
            {
                SetValue(MonthProperty, value);
            }
        }

        public double DaysInMonth
        {
            get
            {
                return (double)GetValue(DaysInMonthProperty);
            }
            set
            {
                SetValue(DaysInMonthProperty, value);
            }
        }

        private void numberMonth_TextChanged(object sender, TextChangedEventArgs e)
        {
            numberDay.Max = DaysInMonth;
            // The day is parsed only when the day box has text, and int.Parse throws on
            // non-numeric text. For example, with DaysInMonth at 30 and day text "31", 31 > 30, so
            // the text becomes "30". The cast truncates, so 28.9 acts as 28.
            if (!string.IsNullOrEmpty(numberDay.Text) && int.Parse(numberDay.Text) > (int)DaysInMonth)
            {
                numberDay.Text = ((int)DaysInMonth).ToString();
            }
        }
    }
}
