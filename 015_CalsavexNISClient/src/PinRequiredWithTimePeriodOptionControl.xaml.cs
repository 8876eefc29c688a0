/*
 * Option editor for a PIN-with-time-period order. It sets translated labels for the declared and
 * required check boxes, the PIN field and the time-period box, and filters input so the PIN holds
 * only digits. When pinRequiredIsVisible is false, the required and time-period boxes are hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for PinRequiredWithTimePeriodOptionControl.xaml
    /// </summary>
    public partial class PinRequiredWithTimePeriodOptionControl : UserControl
    {
        public PinRequiredWithTimePeriodOptionControl()
        {
            InitializeComponent();
            OrderOption.Content = Translation.dictionary.Instance["Option"];
            cbPasswordRequired.Content = Translation.dictionary.Instance["Code with prefix is required"];
            cbPasswordIsDeclared.Content = Translation.dictionary.Instance["Code with prefix is declared"];
            passwordControl.textBlock_Title.Content = Translation.dictionary.Instance["Code with prefix"];
            userCanSetTimePeriod.Content = Translation.dictionary.Instance["User can set time period"];
        }

        private void passwordControl_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled discards the whole typed chunk if any character is not a
            // digit. Char.IsDigit also accepts Unicode decimal digits from other scripts.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void passwordControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is stopped at key level, separately from the digit filter on typed text.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private bool IsTextAllowed(string text)
        {
            // An empty string passes, because TrueForAll over no elements returns true.
            return Array.TrueForAll(text.ToCharArray(), c => Char.IsDigit(c));
        }

        public bool pinRequiredIsVisible
        {
            get { return (bool)this.GetValue(pinRequiredIsVisibleProperty); }
            set { this.SetValue(pinRequiredIsVisibleProperty, value); }
        }
        /// <summary>
        /// Defaults to true and binds two-way by default. The callback runs only when the value
        /// actually changes, so the default leaves the visibility set in XAML as it is.
        /// </summary>
        public static readonly DependencyProperty pinRequiredIsVisibleProperty =
          DependencyProperty.Register("pinRequiredIsVisible", typeof(bool),
          typeof(PinRequiredWithTimePeriodOptionControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValueChanged)));

        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PinRequiredWithTimePeriodOptionControl uc = (PinRequiredWithTimePeriodOptionControl)obj;
            if (uc.pinRequiredIsVisible)
            {
                uc.cbPasswordRequired.Visibility = Visibility.Visible;
                uc.userCanSetTimePeriod.Visibility = Visibility.Visible;
            }
            else
            {
                uc.cbPasswordRequired.Visibility = Visibility.Collapsed;
                uc.userCanSetTimePeriod.Visibility = Visibility.Collapsed;
                // When the boxes are hidden, the expander is opened so its remaining content
                // shows. Switching back to true does not collapse it again.
                uc.expander.IsExpanded = true;
            }
        }
    }
}
