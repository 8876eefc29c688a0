/*
 * Lets the user edit a time of day through up to four templated text boxes (hours, minutes,
 * seconds, milliseconds) and an optional spin button, keeping a DayTime Value between Minimum and
 * Maximum. OnApplyTemplate looks up the template parts, and their property setters attach the
 * text, focus and spin handlers. Typed input is filtered to digits and checked on every change.
 * Text that can't form a time in range is reverted at once, and valid text is committed to Value
 * only when the box loses focus. Any change to Value, whether from typing, spinning or code,
 * passes through coercion, rewrites every box's text and raises the bubbling ValueChanged event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Seldelor.Utilities.Date;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Every named part is optional. OnApplyTemplate casts each with as, so a template that omits a
    /// part, or supplies one of another type, leaves that part null and unwired.
    /// </summary>
    [TemplatePart(Name = PART_HourTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = PART_MinuteTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = PART_SecondTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = PART_MillisecondTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = PART_SpinButton, Type = typeof(SpinButton))]
    public class DayTimeUpDown
        : Control
    {
        /// <summary>
        /// Bubbling routed event raised at the end of OnValueChanged, after the text boxes already
        /// show the new value, so a handler on any ancestor element is told of each change of
        /// Value.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged",
                                             RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler),
                                             typeof(DayTimeUpDown));

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private const string PART_HourTextBox = "PART_HourTextBox";
        private const string PART_MinuteTextBox = "PART_MinuteTextBox";
        private const string PART_SecondTextBox = "PART_SecondTextBox";
        private const string PART_MillisecondTextBox = "PART_MillisecondTextBox";
        private const string PART_SpinButton = "PART_SpinButton";
        /// <summary>
        /// Zero-padding formats: hours, minutes and seconds use two digits (7 shows as 07),
        /// milliseconds use three (5 shows as 005).
        /// </summary>
        private const string TwoDigitFormat = "00";
        private const string ThreeDigitFormat = "000";

        /// <summary>
        /// Points DefaultStyleKey at this type so WPF takes the control's default template from a
        /// theme style keyed by DayTimeUpDown. Without a template, none of the part handlers are
        /// ever attached.
        /// </summary>
        static DayTimeUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DayTimeUpDown),
                                                     new FrameworkPropertyMetadata(typeof(DayTimeUpDown)));
        }

        #region MinimumProperty

        /// <summary>
        /// Lower bound for Value, DayTime.Minimum by default. Raising it above the current Value
        /// pulls Value up in OnMinimumChanged. OnCoerceValue and each Check method also read it.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(DayTime), typeof(DayTimeUpDown),
                                        new FrameworkPropertyMetadata(DayTime.Minimum,
                                                                      MinimumChanged,
                                                                      CoerceMinimum));

        public DayTime Minimum
        {
            get { return (DayTime)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private static void MinimumChanged(DependencyObject d,
                                           DependencyPropertyChangedEventArgs e)
        {
            ((DayTimeUpDown)d).OnMinimumChanged((DayTime)e.OldValue, (DayTime)e.NewValue);
        }

        private static object CoerceMinimum(DependencyObject d, object baseValue)
        {
            return ((DayTimeUpDown)d).OnCoerceMinimum((DayTime)baseValue);
        }

        #endregion MinimumProperty

        #region MaximumProperty

        /// <summary>
        /// Upper bound for Value, DayTime.Maximum by default. Lowering it below the current Value
        /// pulls Value down in OnMaximumChanged. OnCoerceValue and each Check method also read it.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(DayTime), typeof(DayTimeUpDown),
                                        new FrameworkPropertyMetadata(DayTime.Maximum,
                                                                      MaximumChanged,
                                                                      CoerceMaximum));

        public DayTime Maximum
        {
            get { return (DayTime)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private static void MaximumChanged(DependencyObject d,
                                           DependencyPropertyChangedEventArgs e)
        {
            ((DayTimeUpDown)d).OnMaximumChanged((DayTime)e.OldValue, (DayTime)e.NewValue);
        }

        private static object CoerceMaximum(DependencyObject d, object baseValue)
        {
            return ((DayTimeUpDown)d).OnCoerceMaximum((DayTime)baseValue);
        }

        #endregion MaximumProperty

        #region ValueProperty

        /// <summary>
        /// Defaults to DayTime.Minimum. Every assigned value goes through CoerceTimeValue before it
        /// is stored, and an actual change runs OnValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DayTime), typeof(DayTimeUpDown),
                                        new FrameworkPropertyMetadata(DayTime.Minimum,
                                                                      TimeValueChanged,
                                                                      CoerceTimeValue));

        public DayTime Value
        {
            get { return (DayTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void TimeValueChanged(DependencyObject d,
                                             DependencyPropertyChangedEventArgs e)
        {
            ((DayTimeUpDown)d).OnValueChanged((DayTime)e.OldValue, (DayTime)e.NewValue);
        }

        private static object CoerceTimeValue(DependencyObject d, object baseValue)
        {
            return ((DayTimeUpDown)d).OnCoerceValue((DayTime)baseValue);
        }

        #endregion ValueProperty

        #region IncrementProperty

        /// <summary>
        /// Step that the spin button adds or subtracts, one second by default. OnCoerceIncrement
        /// passes it through unchanged.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(TimeSpan), typeof(DayTimeUpDown),
                                        new FrameworkPropertyMetadata(TimeSpan.FromSeconds(1),
                                                                      IncrementChanged,
                                                                      CoerceIncrement));

        public TimeSpan Increment
        {
            get { return (TimeSpan)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        private static void IncrementChanged(DependencyObject d,
                                             DependencyPropertyChangedEventArgs e)
        {
            ((DayTimeUpDown)d).OnIncrementChanged((TimeSpan)e.OldValue, (TimeSpan)e.NewValue);
        }

        private static object CoerceIncrement(DependencyObject d, object baseValue)
        {
            return ((DayTimeUpDown)d).OnCoerceIncrement((TimeSpan)baseValue);
        }

        #endregion IncrementProperty

        #region FormatProperty

        /// <summary>
        /// Flags value naming which time fields the control shows; it defaults to HourMinute.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format",
                                        typeof(DayTimeUpDownFormat),
                                        typeof(DayTimeUpDown),
                                        new FrameworkPropertyMetadata(DayTimeUpDownFormat.HourMinute,
                                                                      FormatChanged));

        public DayTimeUpDownFormat Format
        {
            get { return (DayTimeUpDownFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        private static void FormatChanged(DependencyObject d,
                                          DependencyPropertyChangedEventArgs e)
        {
            ((DayTimeUpDown)d).OnFormatChanged((DayTimeUpDownFormat)e.OldValue,
                                               (DayTimeUpDownFormat)e.NewValue);
        }

        /// <summary>
        /// One bit per field, so the named combinations can be tested with HasFlag. For example,
        /// HourMinuteSecond is 8 | 4 | 2 = 14 and HourMinuteSecondMillisecond is 15.
        /// </summary>
        [Flags]
        public enum DayTimeUpDownFormat
        {
            None = 0,
            Millisecond = 1,
            Second = 2,
            Minute = 4,
            Hour = 8,
            SecondMillisecond = Second | Millisecond,
            MinuteSecond = Minute | Second,
            MinuteSecondMillisecond = Minute | Second | Millisecond,
            HourMinute = Hour | Minute,
            HourMinuteSecond = Hour | Minute | Second,
            HourMinuteSecondMillisecond = Hour | Minute | Second | Millisecond,
        }

        #endregion FormatProperty

        #region HourTextBox, MinuteTextBox, SecondTextBox, MillisecondTextBox

        /// <summary>
        /// Template parts. Any of them may be null when the template lacks it, so code that touches
        /// them outside their own handlers checks for null first.
        /// </summary>
        private TextBox _hourTextBox;
        private TextBox _secondTextBox;
        private TextBox _minuteTextBox;
        private TextBox _millisecondTextBox;

        /// <summary>
        /// Swapping in a new box first detaches all three handlers from the old one, so a
        /// re-applied template doesn't leave a discarded box still validating and writing Value.
        /// The new box's text is filled from Value before TextChanged is attached, so that first
        /// write doesn't run the validation handler.
        /// </summary>
        private TextBox HourTextBox
        {
            get { return _hourTextBox; }
            set
            {
                if (_hourTextBox != null)
                {
                    _hourTextBox.PreviewTextInput -= OnPreviewTextInput;
                    _hourTextBox.TextChanged -= OnHourTextChanged;
                    _hourTextBox.LostFocus -= OnHourLostFocus;
                }

                _hourTextBox = value;

                if (_hourTextBox != null)
                {
                    _hourTextBox.Text = Value.Hours.ToString(TwoDigitFormat);
                    _hourTextBox.PreviewTextInput += OnPreviewTextInput;
                    _hourTextBox.TextChanged += OnHourTextChanged;
                    _hourTextBox.LostFocus += OnHourLostFocus;
                }
            }
        }

        /// <summary>
        /// Same wiring as HourTextBox, for the minute field with two-digit padding.
        /// </summary>
        private TextBox MinuteTextBox
        {
            get { return _minuteTextBox; }
            set
            {
                if (_minuteTextBox != null)
                {
                    _minuteTextBox.PreviewTextInput -= OnPreviewTextInput;
                    _minuteTextBox.TextChanged -= OnMinuteTextChanged;
                    _minuteTextBox.LostFocus -= OnMinuteLostFocus;
                }

                _minuteTextBox = value;

                if (_minuteTextBox != null)
                {
                    _minuteTextBox.Text = Value.Minutes.ToString(TwoDigitFormat);
                    _minuteTextBox.PreviewTextInput += OnPreviewTextInput;
                    _minuteTextBox.TextChanged += OnMinuteTextChanged;
                    _minuteTextBox.LostFocus += OnMinuteLostFocus;
                }
            }
        }

        /// <summary>
        /// Same wiring as HourTextBox, for the second field with two-digit padding.
        /// </summary>
        private TextBox SecondTextBox
        {
            get { return _secondTextBox; }
            set
            {
                if (_secondTextBox != null)
                {
                    _secondTextBox.PreviewTextInput -= OnPreviewTextInput;
                    _secondTextBox.TextChanged -= OnSecondTextChanged;
                    _secondTextBox.LostFocus -= OnSecondLostFocus;
                }

                _secondTextBox = value;

                if (_secondTextBox != null)
                {
                    _secondTextBox.Text = Value.Seconds.ToString(TwoDigitFormat);
                    _secondTextBox.PreviewTextInput += OnPreviewTextInput;
                    _secondTextBox.TextChanged += OnSecondTextChanged;
                    _secondTextBox.LostFocus += OnSecondLostFocus;
                }
            }
        }

        /// <summary>
        /// Same wiring as HourTextBox, for the millisecond field, padded to three digits instead of
        /// two.
        /// </summary>
        private TextBox MillisecondTextBox
        {
            get { return _millisecondTextBox; }
            set
            {
                if (_millisecondTextBox != null)
                {
                    _millisecondTextBox.PreviewTextInput -= OnPreviewTextInput;
                    _millisecondTextBox.TextChanged -= OnMillisecondTextChanged;
                    _millisecondTextBox.LostFocus -= OnMillisecondLostFocus;
                }

                _millisecondTextBox = value;

                if (_millisecondTextBox != null)
                {
                    _millisecondTextBox.Text = Value.Milliseconds.ToString(ThreeDigitFormat);
                    _millisecondTextBox.PreviewTextInput += OnPreviewTextInput;
                    _millisecondTextBox.TextChanged += OnMillisecondTextChanged;
                    _millisecondTextBox.LostFocus += OnMillisecondLostFocus;
                }
            }
        }

        #endregion HourTextBox, MinuteTextBox, SecondTextBox, MillisecondTextBox

        #region SpinButton

        private SpinButton _spinButton;

        /// <summary>
        /// Moves the Spin subscription from the old spin button to the new one, just as the text
        /// box setters move their handlers.
        /// </summary>
        private SpinButton SpinButton
        {
            get { return _spinButton; }
            set
            {
                if (_spinButton != null)
                {
                    _spinButton.Spin -= OnSpinButtonSpin;
                }

                _spinButton = value;

                if (_spinButton != null)
                {
                    _spinButton.Spin += OnSpinButtonSpin;
                }
            }
        }

        #endregion SpinButton

        /// <summary>
        /// WPF calls this whenever a template is applied. Assigning through the properties rather
        /// than the fields is what unhooks the previous parts and hooks up the new ones.
        /// </summary>
        public override void OnApplyTemplate()
        {
            HourTextBox = GetTemplateChild(PART_HourTextBox) as TextBox;
            MinuteTextBox = GetTemplateChild(PART_MinuteTextBox) as TextBox;
            SecondTextBox = GetTemplateChild(PART_SecondTextBox) as TextBox;
            MillisecondTextBox = GetTemplateChild(PART_MillisecondTextBox) as TextBox;
            SpinButton = GetTemplateChild(PART_SpinButton) as SpinButton;
        }

        /// <summary>
        /// Raising Minimum above Value assigns the new minimum to Value: with Value 07:30 and
        /// Minimum set to 08:00, Value becomes 08:00. Lowering Minimum leaves Value alone.
        /// </summary>
        private void OnMinimumChanged(DayTime oldValue, DayTime newValue)
        {
            if (newValue > Value)
            {
                Value = newValue;
            }
        }

        /// <summary>
        /// Returns the bound as given, so Minimum may be set above Maximum. OnCoerceValue then
        /// yields Maximum, because its Min step is applied last.
        /// </summary>
        private DayTime OnCoerceMinimum(DayTime baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Lowering Maximum below Value assigns the new maximum to Value: with Value 17:30 and
        /// Maximum set to 17:00, Value becomes 17:00. Raising Maximum leaves Value alone.
        /// </summary>
        private void OnMaximumChanged(DayTime oldValue, DayTime newValue)
        {
            if (newValue < Value)
            {
                Value = newValue;
            }
        }

        /// <summary>
        /// Returns the bound as given; ordering between the two bounds is settled only by
        /// OnCoerceValue.
        /// </summary>
        private DayTime OnCoerceMaximum(DayTime baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Rewrites every present box from the new value. Each write fires that box's TextChanged
        /// handler, whose check passes when Value lies within the bounds, so no revert follows.
        /// </summary>
        private void OnValueChanged(DayTime oldValue, DayTime newValue)
        {
            if (HourTextBox != null)
            {
                HourTextBox.Text = newValue.Hours.ToString(TwoDigitFormat);
            }

            if (MinuteTextBox != null)
            {
                MinuteTextBox.Text = newValue.Minutes.ToString(TwoDigitFormat);
            }

            if (SecondTextBox != null)
            {
                SecondTextBox.Text = newValue.Seconds.ToString(TwoDigitFormat);
            }

            if (MillisecondTextBox != null)
            {
                MillisecondTextBox.Text = newValue.Milliseconds.ToString(ThreeDigitFormat);
            }

            // Raised last so handlers read boxes that already match Value.
            RoutedEventArgs e = new RoutedEventArgs(ValueChangedEvent);
            RaiseEvent(e);
        }

        /// <summary>
        /// Clamps into [Minimum, Maximum]. With bounds 08:00 and 17:00, 18:30 gives Max(08:00,
        /// 18:30) = 18:30 and then Min(18:30, 17:00) = 17:00, while 06:00 gives 08:00.
        /// </summary>
        private DayTime OnCoerceValue(DayTime baseValue)
        {
            return DayTime.Min(DayTime.Max(Minimum, baseValue), Maximum);
        }

        private void OnIncrementChanged(TimeSpan oldValue, TimeSpan newValue)
        {

        }

        private TimeSpan OnCoerceIncrement(TimeSpan baseValue)
        {
            return baseValue;
        }

        private void OnFormatChanged(DayTimeUpDownFormat oldValue,
                                     DayTimeUpDownFormat newValue)
        {

        }

        /// <summary>
        /// Adds or subtracts Increment, and the result goes through CoerceTimeValue, so spinning
        /// past a bound stops at it. For example, 16:59:59.500 plus one second with Maximum 17:00
        /// stores 17:00.
        /// </summary>
        private void OnSpinButtonSpin(object sender, SpinEventArgs e)
        {
            if (e.Direction == SpinDirection.Increment)
            {
                Value += Increment;
            }
            else
            {
                Value -= Increment;
            }
        }

        /// <summary>
        /// Runs on every edit, including the control's own writes. Text that fails the check is
        /// replaced at once with the current hour: typing a 4 after 2 gives 24, which fails the
        /// 0–23 test and reverts. An emptied box also reverts, because an empty string doesn't
        /// parse. Value is not changed here.
        /// </summary>
        private void OnHourTextChanged(object sender, TextChangedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckHourValue(HourTextBox.Text, out dayTime))
            {
                HourTextBox.Text = Value.Hours.ToString(TwoDigitFormat);
            }
        }

        /// <summary>
        /// Commits the hour on leaving the box. Valid text becomes Value, which is then coerced and
        /// echoed to every box; invalid text is restored from Value.
        /// </summary>
        private void OnHourLostFocus(object sender, RoutedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckHourValue(HourTextBox.Text, out dayTime))
            {
                HourTextBox.Text = Value.Hours.ToString(TwoDigitFormat);
            }
            else
            {
                Value = dayTime;
            }
        }

        /// <summary>
        /// Same live check as OnHourTextChanged, with minutes limited to 0–59.
        /// </summary>
        private void OnMinuteTextChanged(object sender, TextChangedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckMinuteValue(MinuteTextBox.Text, out dayTime))
            {
                MinuteTextBox.Text = Value.Minutes.ToString(TwoDigitFormat);
            }
        }

        /// <summary>
        /// Commits the minute field on focus loss, as OnHourLostFocus does for hours.
        /// </summary>
        private void OnMinuteLostFocus(object sender, RoutedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckMinuteValue(MinuteTextBox.Text, out dayTime))
            {
                MinuteTextBox.Text = Value.Minutes.ToString(TwoDigitFormat);
            }
            else
            {
                Value = dayTime;
            }
        }

        /// <summary>
        /// Same live check as OnHourTextChanged, with seconds limited to 0–59.
        /// </summary>
        private void OnSecondTextChanged(object sender, TextChangedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckSecondValue(SecondTextBox.Text, out dayTime))
            {
                SecondTextBox.Text = Value.Seconds.ToString(TwoDigitFormat);
            }
        }

        /// <summary>
        /// Commits the second field on focus loss, as OnHourLostFocus does for hours.
        /// </summary>
        private void OnSecondLostFocus(object sender, RoutedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckSecondValue(SecondTextBox.Text, out dayTime))
            {
                SecondTextBox.Text = Value.Seconds.ToString(TwoDigitFormat);
            }
            else
            {
                Value = dayTime;
            }
        }

        /// <summary>
        /// Live check for milliseconds, which allow 0–999 and revert with three-digit padding.
        /// </summary>
        private void OnMillisecondTextChanged(object sender, TextChangedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckMillisecondValue(MillisecondTextBox.Text, out dayTime))
            {
                MillisecondTextBox.Text = Value.Milliseconds.ToString(ThreeDigitFormat);
            }
        }

        /// <summary>
        /// Commits the millisecond field on focus loss, as OnHourLostFocus does for hours.
        /// </summary>
        private void OnMillisecondLostFocus(object sender, RoutedEventArgs e)
        {
            DayTime dayTime;
            if (!CheckMillisecondValue(MillisecondTextBox.Text, out dayTime))
            {
                MillisecondTextBox.Text = Value.Milliseconds.ToString(ThreeDigitFormat);
            }
            else
            {
                Value = dayTime;
            }
        }

        /// <summary>
        /// Shared by all four boxes. Marking the event handled cancels the whole input if any
        /// character is not a digit, so signs, spaces and separators never reach the box. Whatever
        /// text does reach a box is checked again by its TextChanged handler.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;

            for (int i = 0; i < text.Length; i++)
            {
                if (!char.IsDigit(text[i]))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a candidate by replacing only the hour of the current Value, and accepts it if
        /// the hour is 0–23 and the candidate lies within [Minimum, Maximum]. For example, Value
        /// 09:45 with Minimum 08:00 and text "07" gives 07:45, below the minimum, so the method
        /// returns false.
        /// </summary>
        private bool CheckHourValue(string text, out DayTime value)
        {
            int result;
            // int.TryParse rejects empty or non-numeric text; leading zeros parse normally, so
            // "07" gives 7.
            if (int.TryParse(text, out result) &&
                (0 <= result) && (result <= 23))
            {
                DayTime newValue = new DayTime(result,
                                               Value.Minutes,
                                               Value.Seconds,
                                               Value.Milliseconds);
                // The bounds are checked here instead of being left to coercion, so typed text
                // outside the range is reverted rather than silently clamped when focus leaves.
                if ((Minimum <= newValue) && (newValue <= Maximum))
                {
                    value = newValue;
                    return true;
                }
            }

            // On any failure the out value is the unchanged Value, so callers may read it either
            // way.
            value = Value;
            return false;
        }

        /// <summary>
        /// Same as CheckHourValue, but replaces only the minutes, which must be 0–59.
        /// </summary>
        private bool CheckMinuteValue(string text, out DayTime value)
        {
            int result;
            if (int.TryParse(text, out result) &&
                (0 <= result) && (result <= 59))
            {
                DayTime newValue = new DayTime(Value.Hours,
                                               result,
                                               Value.Seconds,
                                               Value.Milliseconds);
                if ((Minimum <= newValue) && (newValue <= Maximum))
                {
                    value = newValue;
                    return true;
                }
            }

            value = Value;
            return false;
        }

        /// <summary>
        /// Same as CheckHourValue, but replaces only the seconds, which must be 0–59.
        /// </summary>
        private bool CheckSecondValue(string text, out DayTime value)
        {
            int result;
            if (int.TryParse(text, out result) &&
                (0 <= result) && (result <= 59))
            {
                DayTime newValue = new DayTime(Value.Hours,
                                               Value.Minutes,
                                               result,
                                               Value.Milliseconds);
                if ((Minimum <= newValue) && (newValue <= Maximum))
                {
                    value = newValue;
                    return true;
                }
            }

            value = Value;
            return false;
        }

        /// <summary>
        /// Same as CheckHourValue, but replaces only the milliseconds, which must be 0–999. For
        /// example, text "1000" fails even when the bounds would allow it.
        /// </summary>
        private bool CheckMillisecondValue(string text, out DayTime value)
        {
            int result;
            if (int.TryParse(text, out result) &&
                (0 <= result) && (result <= 999))
            {
                DayTime newValue = new DayTime(Value.Hours,
                                               Value.Minutes,
                                               Value.Seconds,
                                               result);
                if ((Minimum <= newValue) && (newValue <= Maximum))
                {
                    value = newValue;
                    return true;
                }
            }

            value = Value;
            return false;
        }
    }
}
