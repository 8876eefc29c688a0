using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled slider from 0 to Max, with its value shown beside it.
    /// </summary>
    public partial class NSlider : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(NSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public NSlider()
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

        public double Max
        {
            get { return slider.Maximum; }
            set { slider.Maximum = value; }
        }
    }
}
