/*
 * Provides a generic spin-box control that keeps a numeric Value and its Text in step with a
 * templated text box and spin button. Dependency-property callbacks route each change through the
 * instance methods: Value is clipped to Minimum and Maximum, Text is parsed with the derived
 * class's parser and rewritten when invalid or out of range, and spins add or subtract Increment.
 * A shared source flag records which side started an update, so the nested callbacks it triggers
 * do not feed the change back. Derived classes supply the parser and arithmetic, and may call
 * UpdateMetadata to set per-type defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{

    /// <summary>
    /// A template lacking either part leaves it null, and the matching text sync or spin handling
    /// is skipped.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_SpinButton", Type = typeof(SpinButton))]
    public abstract class NumericUpDownBase<T> : Control
    {
        private const string PART_TextBox = "PART_TextBox";
        private const string PART_SpinButton = "PART_SpinButton";

        private TextBox textBox;
        private SpinButton spinButton;

        /// <summary>
        /// Parser given by the derived class, used with NumberStyle and the current culture to
        /// validate text in OnCoerceText and to turn text into Value in OnTextChanged.
        /// </summary>
        private FromText fromText;
        /// <summary>
        /// Which side started the update in progress, None between updates; each entry point claims
        /// it only when it is None and releases it only if it claimed it, so nested callbacks see
        /// the original source.
        /// </summary>
        private ChangeSource source;

        protected NumericUpDownBase(FromText fromText)
        {
            this.fromText = fromText;
        }

        public T Minimum
        {
            get => (T) GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public T Maximum
        {
            get => (T) GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public T Value
        {
            get => (T) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public T Increment
        {
            get => (T) GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        public NumberStyles NumberStyle
        {
            get => (NumberStyles) GetValue(NumberStyleProperty);
            set => SetValue(NumberStyleProperty, value);
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Results of both operations pass through ClipValue in OnSpin, so implementations need not
        /// keep them within Minimum and Maximum.
        /// </summary>
        protected abstract T IncrementValue(T value, T increment);

        protected abstract T DecrementValue(T value, T increment);

        protected TextBox TextBox
        {
            get => textBox;
            set
            {
                if (textBox != null)
                    textBox.TextChanged -= TextBoxTextChanged;

                textBox = value;

                if (textBox != null)
                {
                    // The text is filled before the handler is attached, so this initial fill does
                    // not run TextBoxTextChanged and set Text.
                    textBox.Text = Value.ToString();
                    textBox.TextChanged += TextBoxTextChanged;
                }
            }
        }

        protected SpinButton SpinButton
        {
            get => spinButton;
            set
            {
                if (spinButton != null)
                    spinButton.Spin -= OnSpinButtonSpin;

                spinButton = value;

                if (spinButton != null)
                    spinButton.Spin += OnSpinButtonSpin;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetTemplateChild with as yields null for a missing or wrongly typed part, which the
            // property setters accept as detached.
            TextBox = GetTemplateChild(PART_TextBox) as TextBox;
            SpinButton = GetTemplateChild(PART_SpinButton) as SpinButton;
        }

        protected T OnCoerceMinimum(T baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Raising the minimum above Value pulls Value up to it; e.g. Value 3 and new Minimum 5
        /// give Value 5, which then updates Text.
        /// </summary>
        protected virtual void OnMinimumChanged(T oldValue, T newValue)
        {
            if (LessThan(Value, newValue))
                Value = newValue;
        }

        protected T OnCoerceMaximum(T baseValue)
        {
            return baseValue;
        }

        protected virtual void OnMaximumChanged(T oldValue, T newValue)
        {
            // Lowers Value to a new maximum that is below it.
            if (GreaterThan(Value, newValue))
                Value = newValue;
        }

        /// <summary>
        /// With the registered defaults, Minimum and Maximum both equal default(T), so until they
        /// are set any Value collapses to default(T); e.g. for int, setting 7 yields 0.
        /// </summary>
        protected virtual T OnCoerceValue(T baseValue)
        {
            return ClipValue(baseValue, Minimum, Maximum);
        }

        /// <summary>
        /// Text is rewritten only when Value was assigned directly; when the change came from Text
        /// or typing, source is already set, which avoids re-entry and leaves the typed text as is.
        /// </summary>
        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
            if (source == ChangeSource.None)
                source = ChangeSource.Value;

            if (source == ChangeSource.Value)
                Text = Value.ToString();

            if (source == ChangeSource.Value)
                source = ChangeSource.None;
        }

        protected virtual T OnCoerceIncrement(T baseValue)
        {
            return baseValue;
        }

        protected virtual void OnIncrementChanged(T oldValue, T newValue)
        {
        }

        /// <summary>
        /// Any TextChanged raised while another update holds source, such as the write-backs from
        /// OnCoerceText or OnTextChanged, is ignored here.
        /// </summary>
        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (source == ChangeSource.None)
            {
                source = ChangeSource.TextBox;

                var textBox = (TextBox)sender;
                Text = textBox.Text;

                source = ChangeSource.None;
            }
        }

        /// <summary>
        /// Unparsable input is replaced by the current Value's text and an out-of-range number by
        /// its clipped value; e.g. with Minimum 0 and Maximum 10, "15" becomes "10" and "abc"
        /// becomes the text of the current Value.
        /// </summary>
        protected virtual string OnCoerceText(string baseValue)
        {
            T value;

            var result = baseValue;
            if (!fromText(baseValue, NumberStyle, CultureInfo.CurrentCulture, out value))
            {
                result = Value.ToString();
            }
            else
            {
                var newValue = ClipValue(value, Minimum, Maximum);
                if (!Equals(value, newValue))
                    result = newValue.ToString();
            }

            // Only while typing is the corrected text pushed back into the box; the reference
            // check skips the write when the input was accepted unchanged.
            if (source == ChangeSource.TextBox)
                if (TextBox != null)
                    if (!ReferenceEquals(baseValue, result))
                        TextBox.Text = result;

            return result;
        }

        protected virtual void OnTextChanged(string oldValue, string newValue)
        {
            if (source == ChangeSource.None)
                source = ChangeSource.Text;

            T value;
            // Empty or unparsable text falls back to default(T), which is then clipped like a
            // parsed value.
            if (string.IsNullOrEmpty(newValue) ||
                !fromText(newValue, NumberStyle, CultureInfo.CurrentCulture, out value))
                value = default(T);

            value = ClipValue(value, Minimum, Maximum);

            // Value-driven: Value is already set, so only the box is updated. Typing: the box
            // already shows the text, so only Value is set. Direct Text assignment: both are
            // updated.
            if (source == ChangeSource.Value)
            {
                if (TextBox != null)
                    TextBox.Text = newValue;
            }
            else if (source == ChangeSource.TextBox)
            {
                Value = value;
            }
            else
            {
                Value = value;
                if (TextBox != null)
                    TextBox.Text = newValue;
            }

            if (source == ChangeSource.Text)
                source = ChangeSource.None;
        }

        /// <summary>
        /// Any direction other than Increment counts as a decrement; e.g. Value 9, Increment 2 and
        /// Maximum 10 give 10 when IncrementValue adds.
        /// </summary>
        protected virtual void OnSpin(SpinEventArgs e)
        {
            switch (e.Direction)
            {
                case SpinDirection.Increment:
                    Value = ClipValue(IncrementValue(Value, Increment), Minimum, Maximum);
                    break;
                default:
                    Value = ClipValue(DecrementValue(Value, Increment), Minimum, Maximum);
                    break;
            }
        }

        /// <summary>
        /// Overrides the defaults for the given type only; WPF throws if metadata for the same type
        /// is overridden twice. The base change and coerce callbacks stay in effect, since the new
        /// metadata names none.
        /// </summary>
        protected static void UpdateMetadata(Type type, T minimum, T maximum, T increment, NumberStyles numberStyle)
        {
            MinimumProperty.OverrideMetadata(type,
                new FrameworkPropertyMetadata(minimum));
            MaximumProperty.OverrideMetadata(type,
                new FrameworkPropertyMetadata(maximum));
            IncrementProperty.OverrideMetadata(type,
                new FrameworkPropertyMetadata(increment));
            NumberStyleProperty.OverrideMetadata(type,
                new FrameworkPropertyMetadata(numberStyle));
        }

        private void OnSpinButtonSpin(object sender, SpinEventArgs e)
        {
            OnSpin(e);
        }

        private static object CoerceText(DependencyObject d, object baseValue)
        {
            return ((NumericUpDownBase<T>)d).OnCoerceText((string)baseValue);
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDownBase<T>)d).OnTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        private static object CoerceMinimum(DependencyObject d, object baseValue)
        {
            return ((NumericUpDownBase<T>)d).OnCoerceMinimum((T)baseValue);
        }

        private static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDownBase<T>)d).OnMinimumChanged((T)e.OldValue, (T)e.NewValue);
        }

        private static object CoerceMaximum(DependencyObject d, object baseValue)
        {
            return ((NumericUpDownBase<T>)d).OnCoerceMaximum((T)baseValue);
        }

        private static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDownBase<T>)d).OnMaximumChanged((T)e.OldValue, (T)e.NewValue);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            return ((NumericUpDownBase<T>)d).OnCoerceValue((T)baseValue);
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDownBase<T>)d).OnValueChanged((T)e.OldValue, (T)e.NewValue);
        }

        private static object CoerceIncrement(DependencyObject d, object baseValue)
        {
            return ((NumericUpDownBase<T>)d).OnCoerceIncrement((T)baseValue);
        }

        private static void IncrementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDownBase<T>)d).OnIncrementChanged((T)e.OldValue, (T)e.NewValue);
        }

        private static bool LessThan(T value0, T value1)
        {
            return Comparer<T>.Default.Compare(value0, value1) < 0;
        }

        private static bool GreaterThan(T value0, T value1)
        {
            return Comparer<T>.Default.Compare(value0, value1) > 0;
        }

        /// <summary>
        /// Equality means the comparer returns zero; OnCoerceText uses it to tell whether clipping
        /// changed the parsed value.
        /// </summary>
        private static bool Equals(T value0, T value1)
        {
            return Comparer<T>.Default.Compare(value0, value1) == 0;
        }

        /// <summary>
        /// Minimum is tested first, so if Minimum exceeds Maximum the result depends on the side:
        /// with 10 and 5, 7 gives 10 and 12 gives 5.
        /// </summary>
        private static T ClipValue(T value, T minimum, T maximum)
        {
            if (LessThan(value, minimum))
                return minimum;
            if (GreaterThan(value, maximum))
                return maximum;

            return value;
        }

        #region Dependency Properties



        private static DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum",
                typeof(T),
                typeof(NumericUpDownBase<T>),
                new FrameworkPropertyMetadata(default(T),
                    MinimumChanged,
                    CoerceMinimum));

        private static DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum",
                typeof(T),
                typeof(NumericUpDownBase<T>),
                new FrameworkPropertyMetadata(default(T),
                    MaximumChanged,
                    CoerceMaximum));

        private static DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                typeof(T),
                typeof(NumericUpDownBase<T>),
                new FrameworkPropertyMetadata(
                    default(T),
                    ValueChanged,
                    CoerceValue));

        private static DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment",
                typeof(T),
                typeof(NumericUpDownBase<T>),
                new FrameworkPropertyMetadata(
                    default(T),
                    IncrementChanged,
                    CoerceIncrement));

        /// <summary>
        /// NumberStyles.Any lets the parser accept signs, separators, exponents and currency
        /// symbols unless a derived type narrows it.
        /// </summary>
        private static DependencyProperty NumberStyleProperty =
            DependencyProperty.Register("NumberStyle",
                typeof(NumberStyles),
                typeof(NumericUpDownBase<T>),
                new FrameworkPropertyMetadata(NumberStyles.Any));

        private static DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                typeof(string),
                typeof(NumericUpDownBase<T>),
                new FrameworkPropertyMetadata(string.Empty,
                    TextChanged,
                    CoerceText));

        #endregion

        #region Nested Types

        private enum ChangeSource
        {
            None,
            Value,
            Text,
            TextBox
        }

        /// <summary>
        /// Shaped like the numeric TryParse overloads, so a derived class can pass int.TryParse
        /// directly.
        /// </summary>
        protected delegate bool FromText(string s, NumberStyles style, IFormatProvider provider, out T result);

        #endregion

    }

}
