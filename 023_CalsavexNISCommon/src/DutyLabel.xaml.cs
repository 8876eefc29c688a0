/*
 * Shows a rounded whole-number percentage: SetValue rounds and stores the number, then rewrites
 * the text, and Enable shows or hides that text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for DutyLabel.xaml
    /// </summary>
    public partial class DutyLabel : UserControl
    {
        int value;

        public DutyLabel()
        {
            InitializeComponent();
        }

        public void SetValue(double _value)
        {
            // Midpoints round outward, so 2.5 shows "3%" and -2.5 shows "-3%".
            value = (int)Math.Round(_value, MidpointRounding.AwayFromZero);
            RefreshText();
        }

        void RefreshText()
        {
            textBlock.Text = value + "%";
        }

        public void Enable(bool enable)
        {
            // Opacity 0 hides the text but keeps its layout space.
            textBlock.Opacity = enable ? 1 : 0;
        }
    }
}
