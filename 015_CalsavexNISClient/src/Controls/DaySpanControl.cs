/*
 * Edits a DaySpan through two DayTimeUpDown template parts, one for From and one for To. Minimum,
 * Maximum, Increment and Format share identity with DayTimeUpDown through AddOwner, and their
 * change callbacks forward each new value to whichever parts exist. A change to Value pushes its
 * two halves into the parts. A user edit in one part drags the other part along so From never
 * exceeds To, then writes a new DaySpan back into Value. Parts are found in OnApplyTemplate, and
 * the part setters copy in the current values so that settings made before the template applied
 * are kept.
 */
using Seldelor.Utilities.Date;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A template that lacks either named part still loads: the part resolves to null, and every
    /// forwarding step checks for that.
    /// </summary>
    [TemplatePart(Name = PART_FromDayTimeUpDown, Type = typeof(DayTimeUpDown))]
    [TemplatePart(Name = PART_ToDayTimeUpDown, Type = typeof(DayTimeUpDown))]
    public class DaySpanControl : Control
    {
        private const string PART_FromDayTimeUpDown = "PART_FromDayTimeUpDown";
        private const string PART_ToDayTimeUpDown = "PART_ToDayTimeUpDown";

        /// <summary>
        /// These fields are assigned in the static constructor, which also wires each one's change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;

        public static readonly DependencyProperty ValueProperty;

        public static readonly DependencyProperty IncrementProperty;
        public static readonly DependencyProperty FormatProperty;


        private DayTimeUpDown _fromDayTimeUpDown;
        private DayTimeUpDown _toDayTimeUpDown;

        static DaySpanControl()
        {
            // AddOwner reuses DayTimeUpDown's property identifier and adds this type's change
            // callback for instances of DaySpanControl.
            MinimumProperty = DayTimeUpDown.MinimumProperty.AddOwner(typeof(DaySpanControl),
                new FrameworkPropertyMetadata(
                    MinimumChanged));

            MaximumProperty = DayTimeUpDown.MaximumProperty.AddOwner(typeof(DaySpanControl),
                new FrameworkPropertyMetadata(
                    MaximumChanged));

            // Value is the only property registered fresh, because DayTimeUpDown has no span type;
            // it defaults to DaySpan.Empty.
            ValueProperty = DependencyProperty.Register(
                "Value",
                typeof(DaySpan),
                typeof(DaySpanControl),
                new FrameworkPropertyMetadata(
                    DaySpan.Empty,
                    ValueChanged,
                    CoerceValue));

            IncrementProperty = DayTimeUpDown.IncrementProperty.AddOwner(typeof(DaySpanControl),
                new FrameworkPropertyMetadata(
                    IncrementChanged));

            FormatProperty = DayTimeUpDown.FormatProperty.AddOwner(typeof(DaySpanControl),
                new FrameworkPropertyMetadata(
                    FormatChanged));

            // Makes WPF look up this control's default style, and so its template, by the
            // DaySpanControl type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DaySpanControl),
                new FrameworkPropertyMetadata(typeof(DaySpanControl)));
        }

        public DayTime Minimum
        {
            get { return (DayTime)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public DayTime Maximum
        {
            get { return (DayTime)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public DaySpan Value
        {
            get { return (DaySpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public TimeSpan Increment
        {
            get { return (TimeSpan)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public DayTimeUpDown.DayTimeUpDownFormat Format
        {
            get { return (DayTimeUpDown.DayTimeUpDownFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// The old part is unsubscribed first so that a replaced template no longer writes into
        /// this control's Value.
        /// </summary>
        private DayTimeUpDown FromDayTimeUpDown
        {
            get { return _fromDayTimeUpDown; }
            set
            {
                if (_fromDayTimeUpDown != null)
                {
                    _fromDayTimeUpDown.ValueChanged -= OnFromValueChanged;
                }

                _fromDayTimeUpDown = value;

                if (_fromDayTimeUpDown != null)
                {
                    // The part is seeded before its handler is attached, so this copy does not
                    // reach OnFromValueChanged. Minimum, Maximum, Increment and Format are copied
                    // as well, since their change callbacks may have run before the part existed.
                    _fromDayTimeUpDown.Minimum = Minimum;
                    _fromDayTimeUpDown.Maximum = Maximum;
                    _fromDayTimeUpDown.Increment = Increment;
                    _fromDayTimeUpDown.Format = Format;
                    _fromDayTimeUpDown.Value = Value.From;
                    _fromDayTimeUpDown.ValueChanged += OnFromValueChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors FromDayTimeUpDown, but seeds the part from Value.To and listens with
        /// OnToValueChanged.
        /// </summary>
        private DayTimeUpDown ToDayTimeUpDown
        {
            get { return _toDayTimeUpDown; }
            set
            {
                if (_toDayTimeUpDown != null)
                {
                    _toDayTimeUpDown.ValueChanged -= OnToValueChanged;
                }

                _toDayTimeUpDown = value;

                if (_toDayTimeUpDown != null)
                {
                    _toDayTimeUpDown.Minimum = Minimum;
                    _toDayTimeUpDown.Maximum = Maximum;
                    _toDayTimeUpDown.Increment = Increment;
                    _toDayTimeUpDown.Format = Format;
                    _toDayTimeUpDown.Value = Value.To;
                    _toDayTimeUpDown.ValueChanged += OnToValueChanged;
                }
            }
        }

        /// <summary>
        /// The Maximum, Increment and Format handlers below follow this same pattern, updating From
        /// and To whenever each exists.
        /// </summary>
        private void OnMinimumChanged(DayTime oldValue, DayTime newValue)
        {
            if (FromDayTimeUpDown != null)
            {
                FromDayTimeUpDown.Minimum = newValue;
            }

            if (ToDayTimeUpDown != null)
            {
                ToDayTimeUpDown.Minimum = newValue;
            }
        }

        private void OnMaximumChanged(DayTime oldValue, DayTime newValue)
        {
            if (FromDayTimeUpDown != null)
            {
                FromDayTimeUpDown.Maximum = newValue;
            }

            if (ToDayTimeUpDown != null)
            {
                ToDayTimeUpDown.Maximum = newValue;
            }
        }

        /// <summary>
        /// Pushes From first and then To into the parts, each only when its part exists.
        /// </summary>
        private void OnValueChanged(DaySpan oldValue, DaySpan newValue)
        {
            if (FromDayTimeUpDown != null)
            {
                FromDayTimeUpDown.Value = newValue.From;
            }

            if (ToDayTimeUpDown != null)
            {
                ToDayTimeUpDown.Value = newValue.To;
            }
        }

        /// <summary>
        /// Returns the value unchanged, so no clamping to Minimum or Maximum or ordering of From
        /// and To happens here.
        /// </summary>
        private DaySpan OnCoerceValue(DaySpan baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Assigning through the properties, not the fields, detaches any previous parts and seeds
        /// and subscribes the new ones.
        /// </summary>
        public override void OnApplyTemplate()
        {
            FromDayTimeUpDown = GetTemplateChild(PART_FromDayTimeUpDown) as DayTimeUpDown;
            ToDayTimeUpDown = GetTemplateChild(PART_ToDayTimeUpDown) as DayTimeUpDown;
        }


        private void OnIncrementChanged(TimeSpan oldValue, TimeSpan newValue)
        {
            if (FromDayTimeUpDown != null)
            {
                FromDayTimeUpDown.Increment = newValue;
            }

            if (ToDayTimeUpDown != null)
            {
                ToDayTimeUpDown.Increment = newValue;
            }
        }

        private void OnFormatChanged(DayTimeUpDown.DayTimeUpDownFormat oldValue, DayTimeUpDown.DayTimeUpDownFormat newValue)
        {
            if (FromDayTimeUpDown != null)
            {
                FromDayTimeUpDown.Format = newValue;
            }

            if (ToDayTimeUpDown != null)
            {
                ToDayTimeUpDown.Format = newValue;
            }
        }

        /// <summary>
        /// If the user raises From to 10:00 while To is 09:00, To becomes Max(10:00, 09:00) = 10:00
        /// and Value becomes (10:00, 10:00); if the To part is missing, Value is not updated at
        /// all.
        /// </summary>
        private void OnFromValueChanged(object sender, RoutedEventArgs e)
        {
            if (ToDayTimeUpDown != null)
            {
                ToDayTimeUpDown.Value = DayTime.Max(FromDayTimeUpDown.Value, ToDayTimeUpDown.Value);

                Value = new DaySpan(
                    FromDayTimeUpDown.Value, ToDayTimeUpDown.Value);
            }
        }

        /// <summary>
        /// If the user lowers To to 08:00 while From is 09:00, From becomes Min(08:00, 09:00) =
        /// 08:00 and Value becomes (08:00, 08:00).
        /// </summary>
        private void OnToValueChanged(object sender, RoutedEventArgs e)
        {
            if (FromDayTimeUpDown != null)
            {
                FromDayTimeUpDown.Value = DayTime.Min(ToDayTimeUpDown.Value, FromDayTimeUpDown.Value);

                Value = new DaySpan(
                    FromDayTimeUpDown.Value, ToDayTimeUpDown.Value);
            }
        }

        /// <summary>
        /// Each static callback casts the sender to DaySpanControl and unwraps the typed old and
        /// new values for its instance handler.
        /// </summary>
        private static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DaySpanControl)d).OnMinimumChanged((DayTime)e.OldValue, (DayTime)e.NewValue);
        }

        private static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DaySpanControl)d).OnMaximumChanged((DayTime)e.OldValue, (DayTime)e.NewValue);
        }

        private static void IncrementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DaySpanControl)d).OnIncrementChanged((TimeSpan)e.OldValue, (TimeSpan)e.NewValue);
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DaySpanControl)d).OnValueChanged((DaySpan)e.OldValue, (DaySpan)e.NewValue);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            return ((DaySpanControl)d).OnCoerceValue((DaySpan)baseValue);
        }

        private static void FormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DaySpanControl)d).OnFormatChanged((DayTimeUpDown.DayTimeUpDownFormat)e.OldValue, (DayTimeUpDown.DayTimeUpDownFormat)e.NewValue);
        }
    }
}
