/*
 * A numeric entry box whose value lives in the string Text property, bounded by Min and Max and
 * moved by Step with plus and minus buttons. Each button handler parses Text, asks Inc or Dec for
 * the neighbouring value, and writes it back only if it stays in range and differs from the
 * current text. Edits typed into the inner TBMain box are checked in TBMain_TextChanged. A valid
 * in-range number is copied into Text; anything else replaces the box text with Min.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для NNumberTextBox.xaml
    /// </summary>
    public partial class NNumberTextBox
    {
        public static readonly DependencyProperty ForegroundTextBoxProperty = DependencyProperty.Register(
            "ForegroundTextBox", typeof(Brush), typeof(NNumberTextBox), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BackgroundTextBoxProperty = DependencyProperty.Register(
            "BackgroundTextBox", typeof(Brush), typeof(NNumberTextBox), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ForegroundTitleProperty = DependencyProperty.Register(
            "ForegroundTitle", typeof(Brush), typeof(NNumberTextBox), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BorderBrushTextBoxProperty = DependencyProperty.Register(
            "BorderBrushTextBox", typeof(Brush), typeof(NNumberTextBox), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Hides the inherited Text with this type's own string property, defaulting to empty and
        /// binding two-way unless a binding says otherwise; Min, Max and Step below bind two-way
        /// too.
        /// </summary>
        public new static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NNumberTextBox),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(NNumberTextBox),
                new FrameworkPropertyMetadata((double) 0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(NNumberTextBox),
                new FrameworkPropertyMetadata((double) 10000,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(NNumberTextBox),
                new FrameworkPropertyMetadata((double) 1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public NNumberTextBox()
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
            // parses where that separator is a comma.
            if (Text != null && double.TryParse(Text.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out var res))
            {
                res = Inc(res);
                // An out-of-range result makes the click do nothing: with Max 10000 and Text
                // "10000", Inc gives 10001 and Text stays unchanged.
                if (res >= Min && res <= Max && Text != res.ToString())
                {
                    Text = res.ToString();
                }
            }
        }

        private double Inc(double res)
        {
            // The precision comes from Step: Step 1 gives 0.1/1, rounded to 0 decimals. With Step
            // 1, res 3.4 rounds to 3, the loop does not run, and 3 is not above 3.4, so 4 is
            // returned; res 3.6 rounds to 4, already above, so 4 again.
            var num = System.Math.Round(res, (int) System.Math.Round(0.1 / Step));
            // Walks up only when rounding dropped num by a full Step or more; the loop relies on
            // Step being positive.
            while (num + Step <= res)
            {
                num += Step;
            }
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
            // Mirror of Inc: with Step 1, res 3.6 rounds to 4, which is not below 3.6, so 3 is
            // returned; res 3.4 rounds to 3, already below, so 3 as well.
            var num = System.Math.Round(res, (int) System.Math.Round(0.1 / Step));
            while (num - Step >= res)
            {
                num -= Step;
            }
            return num < res 
                ? num
                : num - Step;
        }

        /// <summary>
        /// Subscribers attach directly to the inner TBMain box, so they also see raw edits that the
        /// handler below rejects and rewrites.
        /// </summary>
        public new event TextChangedEventHandler TextChanged
        {
            add => TBMain.TextChanged += value;
            remove => TBMain.TextChanged -= value;
        }

        private void TBMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Unlike the button handlers, the typed text is parsed as is, with no dot replacement.
            // Empty, non-numeric or out-of-range text is replaced by Min, and that write raises
            // TextChanged again, which then copies Min into Text when Min is not above Max.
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
