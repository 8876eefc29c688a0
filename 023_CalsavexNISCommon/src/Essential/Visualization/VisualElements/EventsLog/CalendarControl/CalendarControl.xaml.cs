/*
 * A date-and-time picker: a text box shows Value, and a popup holds a calendar, hour and minute
 * boxes and plus/minus buttons. Value is the hub. Changing it moves the calendar's display date,
 * rewrites the boxes and reformats the text. Edits in the calendar or the boxes rebuild Value from
 * a date plus the parsed box time. The buttons act on whichever box last had focus. A two-second
 * timer, started when the mouse enters the popup, closes the popup at a tick when the mouse is no
 * longer over it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.EventsLog.CalendarControl
{
    /// <summary>
    /// Interaction logic for CalendarControl.xaml
    /// </summary>
    public partial class CalendarControl : UserControl
    {
        /// <summary>
        /// Set by the focus handlers: true makes the plus and minus buttons change the hour, and
        /// false (the start state) the minute.
        /// </summary>
        private bool tbHourLastFocus = false;
        /// <summary>
        /// The DateTime.Now default is read once, when the type initialises, so every instance
        /// starts from that same moment.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime), typeof(CalendarControl), new UIPropertyMetadata(DateTime.Now, OnValueChanged));

        private bool isTimeShowed = true;
        public CalendarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Configured by AttachPopupTimer and started by PopupMain_MouseEnter; its Elapsed handler
        /// runs off the UI thread.
        /// </summary>
        System.Timers.Timer hidePopupTimer = new System.Timers.Timer();
        bool IsMouseOverPopup;
        int lastX = System.Windows.Forms.Cursor.Position.X;

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MainTextBoxFontSize
        {
            get { return this.TextBoxMain.FontSize; }
            set { this.TextBoxMain.FontSize = value; }
        }

        public System.Windows.Media.Brush BorderBackground
        {
            get { return this.borderCalendar.Background; }
            set { this.borderCalendar.Background = value; }
        }

        public Visibility VisibilityButtonShowHide
        {
            get { return buttonHideShow.Visibility; }
            set { buttonHideShow.Visibility = value; }
        }

        public double HeightMainGrid
        {
            get { return mainGrid.Height; }
            set { mainGrid.Height = value; }
        }

        /// <summary>
        /// Setting this reformats the text at once, because OnValueChanged reformats only when
        /// Value itself changes.
        /// </summary>
        public bool IsTimeShowed
        {
            get
            {
                return isTimeShowed;
            }
            set
            {
                isTimeShowed = value;
                if (isTimeShowed)
                {
                    PanelTime.Visibility = Visibility.Visible;
                    TextBoxMain.Text = Value.ToString("dd.MM.yy HH:mm");
                }
                else
                {
                    PanelTime.Visibility = Visibility.Collapsed;
                    TextBoxMain.Text = Value.ToString("dd.MM.yy");
                }
            }
        }

        /// <summary>
        /// A default DateTime means no value, so the text is cleared and the calendar and boxes are
        /// left unchanged. Otherwise SetTime rewrites the boxes, which fires their TextChanged
        /// handlers in turn.
        /// </summary>
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = obj as CalendarControl;
            if (ctrl != null)
            {
                if ((DateTime)e.NewValue == new DateTime())
                {
                    ctrl.TextBoxMain.Text = "";
                    return;
                }
                ctrl.calendar.DisplayDate = (DateTime)e.NewValue;
                SetTime((DateTime)e.NewValue, ctrl);
                if (ctrl.isTimeShowed)
                {

                    ctrl.TextBoxMain.Text = ((DateTime)e.NewValue).ToString("dd.MM.yy HH:mm");
                }
                else
                {
                    ctrl.TextBoxMain.Text = ((DateTime)e.NewValue).ToString("dd.MM.yy");
                }
            }
        }

        /// <summary>
        /// Toggles the popup and leaves the close timer stopped at a two-second interval until the
        /// mouse enters the popup.
        /// </summary>
        private void buttonHideShow_Click(object sender, RoutedEventArgs e)
        {
            PopupMain.IsOpen = !PopupMain.IsOpen;
            AttachPopupTimer();
        }

        private static void SetTime(DateTime dt, CalendarControl ob)
        {
            ob.TBHour.Text = dt.ToString("HH");
            ob.TBMinute.Text = dt.ToString("mm");
        }

        /// <summary>
        /// Uses the current clock hour or minute for a box that does not parse. For "7" and "30" it
        /// returns 7 h + 30 min = 07:30.
        /// </summary>
        public TimeSpan GetTime
        {
            get
            {
                double h;
                if (!double.TryParse(TBHour.Text, out h))
                {
                    h = DateTime.Now.Hour;
                }
                double m;
                if (!double.TryParse(TBMinute.Text, out m))
                {
                    m = DateTime.Now.Minute;
                }
                return TimeSpan.FromHours(h) + TimeSpan.FromMinutes(m);
            }
        }

        /// <summary>
        /// Keeps the box time: picking a day with boxes at 14 and 05 sets Value to that day at
        /// 14:05.
        /// </summary>
        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            var date = ((Calendar)e.OriginalSource).SelectedDate.Value;
            if (date != new DateTime())
                Value = date.Add(GetTime);
        }

        /// <summary>
        /// Forwards to the calendar's DisplayDateChanged, which OnValueChanged also triggers by
        /// setting DisplayDate.
        /// </summary>
        public event EventHandler<CalendarDateChangedEventArgs> DateChanged
        {
            add { this.calendar.DisplayDateChanged += value; }
            remove { this.calendar.DisplayDateChanged -= value; }
        }

        /// <summary>
        /// The null check skips events raised before both boxes exist. A valid hour from 0 to 23
        /// rebuilds Value from the calendar's display date plus GetTime. Non-blank invalid text
        /// such as 24 or -1 is replaced by the current hour in two digits, and blank text is left
        /// as it is without changing Value.
        /// </summary>
        private void TBHour_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TBHour != null && TBMinute != null)
            {
                int h;
                if (int.TryParse((e.OriginalSource as TextBox).Text, out h) && h < 24 && h >= 0)
                    Value = calendar.DisplayDate.Date.Add(GetTime);
                else
                {
                    if (!string.IsNullOrWhiteSpace((e.OriginalSource as TextBox).Text))
                        (e.OriginalSource as TextBox).Text = Value.Hour.ToString("00");
                }
            }
        }

        /// <summary>
        /// Works only through the boxes' text, so the TextChanged handlers check the result. Hour
        /// 23 becomes 24, which is rejected and restored. Minute 59 rolls to 00 of the next hour,
        /// except at hour 23, where nothing happens.
        /// </summary>
        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            if (tbHourLastFocus)
            {
                TBHour.Text = (Value.Hour + 1).ToString();
            }
            else
            {
                int r = Value.Minute + 1;
                if (r < 60)
                {
                    TBMinute.Text = r.ToString();
                }
                else if (r == 60)
                {
                    if (Value.Hour < 23)
                    {
                        TBMinute.Text = "00";
                        TBHour.Text = (Value.Hour + 1).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors btPlus_Click: hour 0 becomes -1 and is restored, and minute 0 rolls back to 59
        /// of the previous hour, except at hour 0.
        /// </summary>
        private void btMinus_Click(object sender, RoutedEventArgs e)
        {
            if (tbHourLastFocus)
            {
                TBHour.Text = (Value.Hour - 1).ToString();
            }
            else
            {
                int r = Value.Minute - 1;
                if (r >= 0)
                {
                    TBMinute.Text = r.ToString();
                }
                else if (r == -1)
                {
                    if (Value.Hour > 0)
                    {
                        TBMinute.Text = "59";
                        TBHour.Text = (Value.Hour - 1).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as TBHour_TextChanged, with the range 0 to 59.
        /// </summary>
        private void TBMinute_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TBHour != null && TBMinute != null)
            {
                int h;
                if (int.TryParse((e.OriginalSource as TextBox).Text, out h) && h < 60 && h >= 0)
                    Value = calendar.DisplayDate.Date.Add(GetTime);
                else
                {
                    if (!string.IsNullOrWhiteSpace((e.OriginalSource as TextBox).Text))
                        (e.OriginalSource as TextBox).Text = Value.Minute.ToString("00");
                }
            }
        }

        private void TBHour_GotFocus(object sender, RoutedEventArgs e)
        {
            tbHourLastFocus = true;
        }

        private void TBMinute_GotFocus(object sender, RoutedEventArgs e)
        {
            tbHourLastFocus = false;
        }

        /// <summary>
        /// Sets a two-second interval and leaves the timer stopped, so it returns false.
        /// </summary>
        private bool AttachPopupTimer()
        {
            hidePopupTimer.Elapsed += HidePopupTimer_Elapsed;
            hidePopupTimer.Interval = 2000;
            hidePopupTimer.Enabled = false;

            return hidePopupTimer.Enabled;
        }

        /// <summary>
        /// Elapsed arrives on a pool thread, so the popup check runs through the UI dispatcher. The
        /// timer keeps ticking while the mouse stays over the popup.
        /// </summary>
        private void HidePopupTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Tools.DispatcherInvoke(() =>
            {
                if (PopupMain.IsOpen && !IsMouseOverPopup)
                {
                    PopupMain.IsOpen = false;
                    hidePopupTimer.Enabled = false;
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Compares only the horizontal cursor position and stores the new position in either case.
        /// </summary>
        private bool IsMouseMoved()
        {
            if (lastX != System.Windows.Forms.Cursor.Position.X)
            {
                lastX = System.Windows.Forms.Cursor.Position.X;
                return true;
            }
            lastX = System.Windows.Forms.Cursor.Position.X;
            return false;
        }

        /// <summary>
        /// Starts the close timer; MouseLeave only clears the flag, so the next tick closes the
        /// popup.
        /// </summary>
        private void PopupMain_MouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverPopup = true;
            hidePopupTimer.Enabled = true;
        }

        private void PopupMain_MouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOverPopup = false;
        }
    }
}
