using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControls
{
    /// <summary>
    /// A text box that shows a grey hint (Watermark) while it holds no text.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(string), typeof(WatermarkTextBox),
            new PropertyMetadata("", (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        private Brush textBackground;

        public WatermarkTextBox()
        {
            TextChanged += (sender, e) => UpdateWatermark();
            Loaded += (sender, e) => UpdateWatermark();
        }

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Font size of the typed text.
        /// </summary>
        public double FontSizeText
        {
            get { return FontSize; }
            set { FontSize = value; }
        }

        private void UpdateWatermark()
        {
            if (textBackground == null)
            {
                textBackground = Background ?? Brushes.White;
            }
            if (string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Watermark))
            {
                var hint = new TextBlock
                {
                    Text = Watermark,
                    Foreground = Brushes.Gray,
                    FontStyle = FontStyles.Italic,
                    Margin = new Thickness(3, 0, 0, 0)
                };
                Background = new VisualBrush(hint)
                {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Center
                };
            }
            else
            {
                Background = textBackground;
            }
        }
    }
}
