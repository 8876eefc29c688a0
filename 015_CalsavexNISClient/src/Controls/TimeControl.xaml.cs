/*
 * A WPF date-and-time picker that shows its Value as text in a label and lets the user edit it
 * through a calendar and a time panel inside a popup. Value is a dependency property whose change
 * callback reformats the label and moves the calendar's display date. Picking a calendar day
 * writes back into Value and keeps the current hour and minute. The toggle button opens and closes
 * the popup and flips the arrow image, and moving the mouse out of the popup closes it. Once the
 * control is loaded, its window's move and resize events nudge the popup so it follows the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace Calsavex.NIS.Client.Controls
{
    public partial class TimeControl
    {
        /// <summary>
        /// The default DateTime.Now is evaluated once, when the property is registered, so every
        /// instance that never sets Value starts at that same moment rather than at its own
        /// creation time.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register(
              nameof(Value),
              typeof(DateTime),
              typeof(TimeControl),
              new UIPropertyMetadata(DateTime.Now, OnValueChanged)
           );

        public static readonly DependencyProperty ControlMinWidthProperty =
           DependencyProperty.Register(
              nameof(ControlMinWidth),
              typeof(double),
              typeof(TimeControl),
              new PropertyMetadata(185.0)
           );

        /// <summary>
        /// OnValueChanged reads this to decide whether the label includes HH:mm; it changes only
        /// through IsTimeShowed.
        /// </summary>
        private bool isTimeShowed = true;
        private bool showMinutes = true;

        public TimeControl()
        {
            InitializeComponent();

            Loaded += TimeControl_Loaded;
        }

        private void TimeControl_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not inside a window, and then no handlers
            // are attached.
            var window = Window.GetWindow(LabelMain);
            if (window != null)
            {
                window.LocationChanged += (s, args) =>
                {
                    // Changing the offset and restoring it makes the popup recompute its position,
                    // since an open Popup does not move with its window on its own.
                    var offset = PopupMain.HorizontalOffset;
                    PopupMain.HorizontalOffset = offset + 1;
                    PopupMain.HorizontalOffset = offset;
                };

                window.SizeChanged += (s, e2) =>
                {
                    var offset = PopupMain.HorizontalOffset;
                    PopupMain.HorizontalOffset = offset + 1;
                    PopupMain.HorizontalOffset = offset;
                };
            }
        }

        public DateTime Value
        {
            get => (DateTime)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// This goes straight to the time picker and does not use the showMinutes field.
        /// </summary>
        public bool ShowMinutes
        {
            get => timePicker.ShowMinutes;
            set => timePicker.ShowMinutes = value;
        }

        public bool IsTimeShowed
        {
            get => isTimeShowed;
            set
            {
                isTimeShowed = value;
                if (isTimeShowed)
                {
                    PanelTime.Visibility = Visibility.Visible;
                    LabelMain.Content = Value.ToString("dd MMMM yyyy HH:mm");
                }
                else
                {
                    PanelTime.Visibility = Visibility.Collapsed;
                    LabelMain.Content = Value.ToString("dd MMMM yyyy");
                }
            }
        }

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var tc = obj as TimeControl;
            if (tc != null)
            {
                // DateTime.MinValue means no date: the label is blanked and the calendar's display
                // date is left as it was.
                if ((DateTime)e.NewValue == DateTime.MinValue)
                {
                    tc.LabelMain.Content = "";
                    return;
                }

                tc.calendar.DisplayDate = (DateTime)e.NewValue;

                if (tc.isTimeShowed)
                {
                    tc.LabelMain.Content = ((DateTime)e.NewValue).ToString("dd MMMM yyyy HH:mm");
                }
                else
                {
                    tc.LabelMain.Content = ((DateTime)e.NewValue).ToString("dd MMMM yyyy");
                }
            }
        }

        public void HidePopup()
        {
            PopupMain.IsOpen = false;
            // Only the rotated state is enforced here, so calling this while the popup is already
            // hidden leaves a rotated arrow unchanged.
            if (arrowImage.LayoutTransform == null)
                arrowImage.LayoutTransform = new RotateTransform(180);
        }

        private void buttonHideShow_Click(object sender, RoutedEventArgs e)
        {
            PopupMain.IsOpen = !PopupMain.IsOpen;
            if (arrowImage.LayoutTransform == null)
                arrowImage.LayoutTransform = new RotateTransform(180);
            else
                arrowImage.LayoutTransform = null;
        }

        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection yields MinValue and is ignored. A selected day comes at
            // midnight, so adding the old hour and minute keeps the time: a Value of 14:35:20
            // moved to another day becomes 14:35:00 on that day, because seconds are dropped.
            DateTime newDate = ((Calendar)e.OriginalSource).SelectedDate.GetValueOrDefault();
            if (newDate != DateTime.MinValue)
                Value = newDate.Add(TimeSpan.FromHours(Value.Hour) + TimeSpan.FromMinutes(Value.Minute));
        }

        /// <summary>
        /// This forwards the calendar's DisplayDateChanged, which also fires when OnValueChanged
        /// moves the display date, not only when the user browses months.
        /// </summary>
        public event EventHandler<CalendarDateChangedEventArgs> DateChanged
        {
            add => calendar.DisplayDateChanged += value;
            remove => calendar.DisplayDateChanged -= value;
        }

        public double ControlMinWidth
        {
            get => (double)GetValue(ControlMinWidthProperty);
            set => SetValue(ControlMinWidthProperty, value);
        }

        /// <summary>
        /// The popup closes as soon as the pointer leaves it.
        /// </summary>
        private void PopupMain_MouseLeave(object sender, MouseEventArgs e)
        {
            HidePopup();
        }
    }
}
