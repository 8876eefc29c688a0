/*
 * Shows a number as formatted text inside a viewbox, with range methods that set the text color
 * and width properties that convert between the label width and the viewbox width.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Calsavex.NIS.Common
{
    public partial class ValueLabel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Height-to-width ratio used by ValueLabelHeight and by AnalogInputElement when it derives
        /// a label-only height.
        /// </summary>
        internal static readonly double scaleHeightToWidth = 0.4;

        double scale;
        double value;
        string format;
        public ValueLabel()
        {
            this.InitializeComponent();
            // Factor between label width and viewbox width: ValueLabelWidth reads the viewbox
            // width times this and writes the value divided by it, so a round trip returns the
            // same value.
            this.scale = 0.7916666666666666;
        }

        public void SetValue(double _value)
        {
            this.value = _value;
            this.RefreshText();
        }

        public void SetMin()
        {
            this.textBlock.Foreground = Brushes.Navy;

        }
        public void SetLow()
        {
            this.textBlock.Foreground = Brushes.MediumBlue;
        }
        public void SetMedium()
        {
            this.textBlock.Foreground = Brushes.ForestGreen;
        }
        public void SetHigh()
        {
            this.textBlock.Foreground = Brushes.Crimson;
        }
        public void SetMax()
        {
            this.textBlock.Foreground = Brushes.DarkRed;
        }
        public void SetPrecision(int p)
        {
            // For p = 2 the format is F2, so 3.14159 shows as 3.14; before any call the format is
            // null and ToString falls back to the general format.
            this.format = "F" + p.ToString();

            // Invoke runs the refresh on the UI thread and waits for it to finish.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.RefreshText();
            }));

        }

        private void RefreshText()
        {
            this.textBlock.Text = this.value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        public void Enable(bool enable)
        {
            this.textBlock.Opacity = enable ? 1 : 0;
        }

        public double ValueLabelWidth
        {
            get
            {
                return this.ViewboxValueLabel.Width * this.scale;
            }
            set {
                this.ViewboxValueLabel.Width = value / this.scale;
            }
        }

        public double ValueLabelHeight
        {
            get
            {
                // This uses the raw viewbox width, not the scaled label width: a viewbox 100 wide
                // gives a height of 40.
                return this.ViewboxValueLabel.Width * ValueLabel.scaleHeightToWidth;
            }
        }
    }
}
