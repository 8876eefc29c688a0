/*
 * A titled up-down field built around an inner numeric element, textBox_Value, whose Min, Max and
 * TextChanged it forwards, plus a label and two grid columns whose widths can be set. The
 * constructor must call InitializeComponent first, because it then writes Min into the inner text
 * and hooks one handler onto both inner buttons. Every click on either button raises
 * ClickMinusAndPlusChanged with this control as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для NUpDownLK4.xaml
    /// </summary>
    public partial class NUpDownLK4
    {
        /// <summary>
        /// Same signature as RoutedEventHandler; ClickMinusAndPlusChanged uses it.
        /// </summary>
        public delegate void ClickMinusAndPlusEventHandler(object sender, RoutedEventArgs e);

        public static readonly DependencyProperty ForegroundTextBoxProperty = DependencyProperty.Register(
            "ForegroundTextBox", typeof(Brush), typeof(NUpDownLK4), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BackgroundTextBoxProperty = DependencyProperty.Register(
            "BackgroundTextBox", typeof(Brush), typeof(NUpDownLK4), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ForegroundTitleProperty = DependencyProperty.Register(
            "ForegroundTitle", typeof(Brush), typeof(NUpDownLK4), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BorderBrushTextBoxProperty = DependencyProperty.Register(
            "BorderBrushTextBox", typeof(Brush), typeof(NUpDownLK4), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// This control's own Text, defaulting to "1" and binding two-way by default; Value reads
        /// and writes it.
        /// </summary>
        public new static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NUpDownLK4),
                new FrameworkPropertyMetadata("1", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public NUpDownLK4()
        {
            InitializeComponent();
            // A Min set on this control in markup is applied only after the constructor finishes,
            // so it does not affect this initial text.
            textBox_Value.Text = Min.ToString();
            // One handler serves both buttons and passes this control on as sender, not the
            // clicked button.
            textBox_Value.btMinus.Click += btMinusPlus_Click;
            textBox_Value.btPlus.Click += btMinusPlus_Click;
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

        /// <summary>
        /// Write-only; sets the width of gridColumn1 in pixels.
        /// </summary>
        public int NNumberTextBoxWidth
        {
            set => gridColumn1.Width = new GridLength(value, GridUnitType.Pixel);
        }

        public int LabelWidth
        {
            set => gridColumn0.Width = new GridLength(value, GridUnitType.Pixel);
        }

        /// <summary>
        /// Stored on the inner element rather than here, so it is not a dependency property of this
        /// control and cannot be a binding target.
        /// </summary>
        public double Max
        {
            get => textBox_Value.Max;
            set => textBox_Value.Max = value;
        }

        public double Min
        {
            get => textBox_Value.Min;
            set => textBox_Value.Min = value;
        }

        public new string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double Value
        {
            // Parses Text in the current culture; a non-numeric Text throws, and a null Text fails
            // at ToString. The setter stores the number's current-culture string.
            get => double.Parse(GetValue(TextProperty).ToString());
            set => SetValue(TextProperty, value.ToString());
        }

        public string Title
        {
            get => (string) textBlock_Title.Content;
            set => textBlock_Title.Content = value;
        }

        public new event TextChangedEventHandler TextChanged
        {
            add => textBox_Value.TextChanged += value;
            remove => textBox_Value.TextChanged -= value;
        }

        public event ClickMinusAndPlusEventHandler ClickMinusAndPlusChanged;

        private void btMinusPlus_Click(object sender, RoutedEventArgs e)
        {
            ClickMinusAndPlusChanged?.Invoke(this, e);
        }
    }
}
