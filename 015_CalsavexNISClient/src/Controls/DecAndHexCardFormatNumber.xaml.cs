using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A card number typed in decimal or in hexadecimal; each box follows the other. ValueChanged
    /// passes the new number (a long) as its sender; the owner shows the card statement when the
    /// number does not fit the card.
    /// </summary>
    public partial class DecAndHexCardFormatNumber : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(long), typeof(DecAndHexCardFormatNumber),
            new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private bool updating;

        public DecAndHexCardFormatNumber()
        {
            InitializeComponent();
            cardStatement.Text = Translation.dictionary.Instance["Card number is out of range"];
        }

        public event EventHandler ValueChanged;

        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool cardStatementIsVisible()
        {
            return cardStatement.Visibility == Visibility.Visible;
        }

        public void showOrHideCardStatement(bool show)
        {
            cardStatement.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DecAndHexCardFormatNumber)d;
            control.ShowValue((long)e.NewValue);
            control.ValueChanged?.Invoke(e.NewValue, EventArgs.Empty);
        }

        private void ShowValue(long value)
        {
            if (updating)
            {
                return;
            }
            updating = true;
            textBoxDec.Text = value.ToString(CultureInfo.InvariantCulture);
            textBoxHex.Text = value.ToString("X", CultureInfo.InvariantCulture);
            updating = false;
        }

        private void textBoxDec_TextChanged(object sender, TextChangedEventArgs e)
        {
            TakeTyped(textBoxDec, NumberStyles.None, textBoxHex, "X");
        }

        private void textBoxHex_TextChanged(object sender, TextChangedEventArgs e)
        {
            TakeTyped(textBoxHex, NumberStyles.AllowHexSpecifier, textBoxDec, "D");
        }

        /// <summary>
        /// A number typed in one box becomes the value and is written into the other box.
        /// </summary>
        private void TakeTyped(TextBox typed, NumberStyles style, TextBox other, string otherFormat)
        {
            if (!updating && long.TryParse(typed.Text, style, CultureInfo.InvariantCulture, out long value))
            {
                updating = true;
                Value = value;
                other.Text = value.ToString(otherFormat, CultureInfo.InvariantCulture);
                updating = false;
            }
        }
    }
}
