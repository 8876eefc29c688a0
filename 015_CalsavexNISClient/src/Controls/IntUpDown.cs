using System.Globalization;
using System.Windows;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A whole number between Minimum and Maximum, typed or stepped by 1 with the spin button.
    /// Its template (Themes/Generic.xaml) holds PART_TextBox and PART_SpinButton.
    /// </summary>
    public class IntUpDown : NumericUpDownBase<int>
    {
        static IntUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntUpDown), new FrameworkPropertyMetadata(typeof(IntUpDown)));
            UpdateMetadata(typeof(IntUpDown), int.MinValue, int.MaxValue, 1, NumberStyles.Integer);
        }

        public IntUpDown() : base(int.TryParse)
        {
        }

        protected override int IncrementValue(int value, int increment)
        {
            return value > int.MaxValue - increment ? int.MaxValue : value + increment;
        }

        protected override int DecrementValue(int value, int increment)
        {
            return value < int.MinValue + increment ? int.MinValue : value - increment;
        }
    }
}
