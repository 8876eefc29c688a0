/*
 * Wraps an inner numeric box with minus and plus buttons under a caption. It exposes brush
 * properties for styling, pixel widths for the two grid columns, a range that lives on the inner
 * box, and a string Text dependency property with a numeric Value view over it. Text-change
 * subscriptions go straight to the inner box. Clicks on either inner button are re-raised as one
 * ClickMinusAndPlusChanged event with this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFColors = System.Windows.Media.Color;
using WPFColorConverter = System.Windows.Media.ColorConverter;
using Translation;
using System.Data;

namespace CustomControls
{
    /// <summary>
    /// Логика взаимодействия для NUpDown.xaml
    /// </summary>
    public partial class NUpDown : UserControl
    {
        /// <summary>
        /// Defaults are black text and border on a white box; this class only stores these values
        /// and never reads them itself.
        /// </summary>
        public static readonly DependencyProperty ForegroundTextBoxProperty = DependencyProperty.Register("ForegroundTextBox", typeof(Brush), typeof(NUpDown), new PropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty BackgroundTextBoxProperty = DependencyProperty.Register("BackgroundTextBox", typeof(Brush), typeof(NUpDown), new PropertyMetadata(Brushes.White));
        public static readonly DependencyProperty ForegroundTitleProperty = DependencyProperty.Register("ForegroundTitle", typeof(Brush), typeof(NUpDown), new PropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty BorderBrushTextBoxProperty = DependencyProperty.Register("BorderBrushTextBox", typeof(Brush), typeof(NUpDown), new PropertyMetadata(Brushes.Black));

        public Brush ForegroundTextBox
        {
            get { return (Brush)GetValue(ForegroundTextBoxProperty); }
            set { SetValue(ForegroundTextBoxProperty, value); }
        }

        public Brush BackgroundTextBox
        {
            get { return (Brush)GetValue(BackgroundTextBoxProperty); }
            set { SetValue(BackgroundTextBoxProperty, value); }
        }

        public Brush ForegroundTitle
        {
            get { return (Brush)GetValue(ForegroundTitleProperty); }
            set { SetValue(ForegroundTitleProperty, value); }
        }

        public Brush BorderBrushTextBox
        {
            get { return (Brush)GetValue(BorderBrushTextBoxProperty); }
            set { SetValue(BorderBrushTextBoxProperty, value); }
        }

        /// <summary>
        /// Write-only: each set fixes the column to an absolute pixel width, replacing any star or
        /// auto sizing.
        /// </summary>
        public int NNumberTextBoxWidth { set => gridColumn1.Width = new GridLength(value, GridUnitType.Pixel); }
        public int LabelWidth { set => gridColumn0.Width = new GridLength(value, GridUnitType.Pixel); }


        /// <summary>
        /// There is no storage of its own, so reading Max returns whatever the inner box currently
        /// holds.
        /// </summary>
        public double Max
        {
            get { return textBox_Value.Max; }
            set { textBox_Value.Max = value; }
        }

        public double Min
        {
            get { return textBox_Value.Min; }
            set { textBox_Value.Min = value; }
        }
        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }
            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Handlers are attached to the inner box's own event, so they receive that box's sender
        /// and arguments, not this control.
        /// </summary>
        public event TextChangedEventHandler TextChanged
        {
            add { textBox_Value.TextChanged += value; }
            remove { textBox_Value.TextChanged -= value; }
        }

        public double Value
        {
            get
            {
                // Parses Text with the current culture, so a Text of "2.5" reads as 2.5 where the
                // period is the decimal separator, and non-numeric text makes Double.Parse throw a
                // FormatException.
                return Double.Parse(this.GetValue(TextProperty).ToString());
            }
            set
            {
                this.SetValue(TextProperty, value.ToString());
            }
        }

        public string Title
        {
            get { return (string)textBlock_Title.Content; }
            set { textBlock_Title.Content = value; }
        }

        /// <summary>
        /// Defaults to "1" and binds two-way by default, so a plain binding on Text pushes edits
        /// back to its source.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(NUpDown),
            new FrameworkPropertyMetadata("1", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        public delegate void ClickMinusAndPlusEventHandler(object sender, RoutedEventArgs e);
        public event ClickMinusAndPlusEventHandler ClickMinusAndPlusChanged;

        public NUpDown()
        {
            InitializeComponent();
            // Writes Min into the inner box directly rather than through the Text property, and
            // must follow InitializeComponent, which creates the inner box.
            textBox_Value.Text = this.Min.ToString();
            textBox_Value.btMinus.Click += btMinusPlus_Click;
            textBox_Value.btPlus.Click += btMinusPlus_Click;
        }

        private void btMinusPlus_Click(object sender, RoutedEventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler unsubscribes in between.
            ClickMinusAndPlusEventHandler clickMinusAndPlusChanged = ClickMinusAndPlusChanged;

            if (clickMinusAndPlusChanged != null)
                clickMinusAndPlusChanged(this, e);
        }
    }
}
