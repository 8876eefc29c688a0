/*
 * Lets the user enter four ascending thresholds (min, low, high, max) in text boxes and reports
 * when they form a valid interval set. Each getter parses its box's text with the invariant
 * culture and yields 0 when parsing fails. AreCorrectValues checks strict ordering on those parsed
 * values. Text changes and Backspace key presses go through IntervalsChangedEvent, which raises
 * IntervalsHasChanged only while the ordering holds. The hysteresis methods bound a hysteresis
 * value by the narrowest gap between neighbouring thresholds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Calsavex.NIS.Client.AnalogInputControl
{
    /// <summary>
    /// Interaction logic for IntervalsControl.xaml
    /// </summary>
    public partial class IntervalsControl
    {      
        public IntervalsControl()
        {
            InitializeComponent();
            // Tooltip texts come from the translation dictionary, so they follow the current
            // language.
            textboxMin.ToolTip = GetToolTip(Translation.dictionary.Instance["Min value"]);
            textboxLow.ToolTip = GetToolTip(Translation.dictionary.Instance["Low value"]);
            textboxHigh.ToolTip = GetToolTip(Translation.dictionary.Instance["High value"]);
            textboxMax.ToolTip = GetToolTip(Translation.dictionary.Instance["Max value"]);
        }

        static ToolTip GetToolTip(string text)
        {
            return new ToolTip() { Placement = PlacementMode.Mouse, HorizontalOffset = 10, VerticalOffset = 20,
                                       Content = new TextBlock() { Text = text } };
        }

        private double min, low, high, max;

        public bool AreCorrectValues()
        {
            min = Min; low = Low; high = High; max = Max;
      
            // The comparisons are strict, so equal neighbours such as low 10 and high 10 are
            // rejected, and a box that fails to parse counts as 0.
            if (min < low && low < high && high < max)
            {
                return true;
            }
            return false;
        }

        public bool HisteresisIsCorrect(double histeresis)
        {
            return histeresis <= MaximumHisteresis;
        }

        public double MaximumHisteresis { get { return GetMaximumHisteresis(Min, Low, High, Max); } }

        public double GetMaximumHisteresis(double min, double low, double high, double max)
        {
            // Half the smallest gap, less 0.01, so a value equal to exactly half the gap is not
            // accepted. Example: 0, 10, 30, 40 gives gaps 10, 20, 10, so the result is 4.99.
            return (new List<double> { low - min, high - low, max - high }).Min() / 2 - 0.01;
        }

#region Convert Methods

        double Min
        {
             get
             {
                 double min;
                 // NumberStyles.Number accepts a sign, a decimal point and thousands separators;
                 // on failure the out value is 0.
                 double.TryParse(textboxMin.Text, NumberStyles.Number, CultureInfo.InvariantCulture , out min);
                 return min;
             }
        }

        double Low
        {
            get
            {
                double min;
                double.TryParse(textboxLow.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out min);
                return min;
            }
        }

        double High
        {
            get
            {
                double min;
                double.TryParse(textboxHigh.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out min);
                return min;
            }
        }

        double Max
        {
            get
            {
                double min;
                double.TryParse(textboxMax.Text, NumberStyles.Number, CultureInfo.InvariantCulture , out min);
                return min;
            }
        }

#endregion

        public void Enable(bool enable)
        {
            image.Opacity = enable ? 1.0 : 0.75;
            textboxMin.IsEnabled = enable;
            textboxLow.IsEnabled = enable;
            textboxHigh.IsEnabled = enable;
            textboxMax.IsEnabled = enable;
        }

        void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Handled becomes true when the typed text has any character other than a digit, dot
            // or minus.
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9.-]+").IsMatch(e.Text);
        }

#region Changed event
        
        public event EventHandler IntervalsHasChanged;

        void IntervalsChangedEvent()
        {
            if (AreCorrectValues())
            if (IntervalsHasChanged != null)
            {
                IntervalsHasChanged(this, EventArgs.Empty);

            }
        }

        void textbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back) IntervalsChangedEvent();
        }

        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // IsLoaded keeps text that is set while the control is still being built from raising
            // the event.
            if (IsLoaded)
            IntervalsChangedEvent();
        }
#endregion
    }
}
