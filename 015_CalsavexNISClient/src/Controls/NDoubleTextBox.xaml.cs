using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled number box. The value is held between Min and Max; text that is not a number is
    /// not taken.
    /// </summary>
    public partial class NDoubleTextBox : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(NDoubleTextBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        private double min = double.MinValue;
        private double max = double.MaxValue;

        public NDoubleTextBox()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return textBlock_Title.Content as string; }
            set { textBlock_Title.Content = value; }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Min
        {
            get { return min; }
            set
            {
                min = value;
                CoerceValue(ValueProperty);
            }
        }

        public double Max
        {
            get { return max; }
            set
            {
                max = value;
                CoerceValue(ValueProperty);
            }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var box = (NDoubleTextBox)d;
            return Math.Min(Math.Max((double)baseValue, box.min), box.max);
        }
    }
}
