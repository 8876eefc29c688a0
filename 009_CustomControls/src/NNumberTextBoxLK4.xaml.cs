/*
 * A numeric entry box with a default Step of 0.1. Text holds the value, Min and Max bound it, plus
 * and minus buttons step it, and TBMain_TextChanged validates typed edits by copying an in-range
 * number into Text or resetting the inner box to Min. The two buttons step differently. Plus adds
 * Step to the parsed value without rounding. Minus first rounds to a precision derived from Step
 * and may land on that rounded value rather than a full Step lower.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для NNumberTextBoxLK4.xaml
    /// </summary>
    public partial class NNumberTextBoxLK4
    {
        public static readonly DependencyProperty ForegroundTextBoxProperty = DependencyProperty.Register(
            "ForegroundTextBox", typeof(Brush), typeof(NNumberTextBoxLK4), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BackgroundTextBoxProperty = DependencyProperty.Register(
            "BackgroundTextBox", typeof(Brush), typeof(NNumberTextBoxLK4), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ForegroundTitleProperty = DependencyProperty.Register(
            "ForegroundTitle", typeof(Brush), typeof(NNumberTextBoxLK4), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BorderBrushTextBoxProperty = DependencyProperty.Register(
            "BorderBrushTextBox", typeof(Brush), typeof(NNumberTextBoxLK4), new PropertyMetadata(Brushes.Black));

        public new static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NNumberTextBoxLK4),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(NNumberTextBoxLK4),
                new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(NNumberTextBoxLK4),
                new FrameworkPropertyMetadata((double) 10000,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The 0.1 default makes the 0.1/Step precision used in Dec equal to 1 decimal.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(NNumberTextBoxLK4),
                new FrameworkPropertyMetadata((double) 0.1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public NNumberTextBoxLK4()
        {
            InitializeComponent();
        }

        public Brush ForegroundTextBox
        {
            get => (Brush) GetValue(ForegroundTextBoxProperty);
            set => SetValue(ForegroundTextBoxProperty, value);
        }

        public Brush BackgroundTextBox
        {
            get => (Brush) GetValue(BackgroundTextBoxProperty);
            set => SetValue(BackgroundTextBoxProperty, value);
        }

        public Brush ForegroundTitle
        {
            get => (Brush) GetValue(ForegroundTitleProperty);
            set => SetValue(ForegroundTitleProperty, value);
        }

        public Brush BorderBrushTextBox
        {
            get => (Brush) GetValue(BorderBrushTextBoxProperty);
            set => SetValue(BorderBrushTextBoxProperty, value);
        }

        public new string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double Max
        {
            get => (double) GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        public double Min
        {
            get => (double) GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public double Step
        {
            get => (double) GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        private void btPlus_Click(object sender, RoutedEventArgs e)
        {
            // The dot is turned into the current culture's decimal separator so that "1.5" still
            // parses where the current culture uses a comma as decimal separator.
            if (Text != null && double.TryParse(Text.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out var res))
            {
                res = Inc(res);
                // The result is written only if it lies within Min and Max and differs from the
                // current text, so a click past a bound has no effect.
                if (res >= Min && res <= Max && Text != res.ToString())
                {
                    Text = res.ToString();
                }
            }
        }

        private double Inc(double res)
        {
            // num starts equal to res, so the test below is never true and the method always
            // returns res plus Step: 2.34 becomes about 2.44, with no snapping.
            var num = res;
            return num > res
                ? num
                : num + Step;
        }

        private void btMinus_Click(object sender, RoutedEventArgs e)
        {
            if (Text != null && double.TryParse(Text.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out var res))
            {
                res = Dec(res);
                if (res >= Min && res <= Max && Text != res.ToString())
                {
                    Text = res.ToString();
                }
            }
        }

        private double Dec(double res)
        {
            // Trace with Step 0.1 (1 decimal): 2.34 rounds to 2.3, which is below, so 2.3 is
            // returned; 2.36 rounds to 2.4, and 2.4 minus 0.1 is below 2.36, so about 2.3; 2.3
            // rounds to itself, so about 2.2 comes back.
            var num = System.Math.Round(res, (int) System.Math.Round(0.1 / Step));
            // The last branch covers rounding up by at least a Step: with Step 0.25 the precision
            // is 0 decimals, 2.6 rounds to 3, 3 minus 0.25 is 2.75, not below 2.6, so 2.6 minus
            // 0.25, which is 2.35, is returned.
            return num < res
                ? num
                : num - Step < res ? num - Step : res - Step;
        }

        /// <summary>
        /// Handlers attach straight to the inner TBMain box and receive its events, not events
        /// raised by this control.
        /// </summary>
        public new event TextChangedEventHandler TextChanged
        {
            add => TBMain.TextChanged += value;
            remove => TBMain.TextChanged -= value;
        }

        private void TBMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typed text is parsed without the dot replacement the buttons use; a failed parse or
            // an out-of-range number resets the inner box to Min, and that write runs this handler
            // again with Min.
            if (double.TryParse(((TextBox) e.OriginalSource).Text, out var res) && res >= Min && res <= Max)
            {
                if (Text != res.ToString())
                {
                    Text = res.ToString();
                }
            }
            else
            {
                ((TextBox) e.OriginalSource).Text = Min.ToString();
            }
        }
    }
}
