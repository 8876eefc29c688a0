/*
 * Restricts typing in a text box to input that matches a regular expression set through the
 * bindable Pattern property. Changing Pattern rebuilds the cached regex. Each text-input and
 * space-key preview event then tests only the newly entered characters against it, not the whole
 * resulting text.
 */
namespace Calsavex.NIS.Client.Controls
{
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class FilterableTextBox : TextBox
    {
        private static readonly Regex _anything;
        public static readonly DependencyProperty PatternProperty;
        private Regex _regex;

        static FilterableTextBox()
        {
            PatternProperty = DependencyProperty.Register("Pattern", typeof(string), typeof(FilterableTextBox), new FrameworkPropertyMetadata(new PropertyChangedCallback(PatternChanged)));
            // Matches any string, including empty and multi-line text, so an unset pattern lets
            // all input through.
            _anything = new Regex("(.|\n)*");
        }

        public FilterableTextBox()
        {
            this._regex = _anything;
        }

        public string Pattern
        {
            get => (string)this.GetValue(PatternProperty);
            set => this.SetValue(PatternProperty, value);
        }

        private static void PatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FilterableTextBox)d).OnPatternChanged((string)e.OldValue, (string)e.NewValue);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // IsMatch is unanchored, so a pattern of [0-9] accepts "a1" because one character
            // matches; anchor with ^ and $ to test the whole chunk.
            e.Handled = !this._regex.IsMatch(e.Text);
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is checked here because a text box handles the space key without raising
            // PreviewTextInput for it.
            if (e.Key == Key.Space)
            {
                e.Handled = !this._regex.IsMatch(" ");
            }
            base.OnPreviewKeyDown(e);
        }

        private void OnPatternChanged(string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                this._regex = _anything;
            }
            else
            {
                // A malformed pattern makes the Regex constructor throw ArgumentException during
                // the property set.
                this._regex = new Regex(newValue);
            }
        }
    }
}
