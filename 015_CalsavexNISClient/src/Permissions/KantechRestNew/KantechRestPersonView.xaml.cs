/*
 * Highlights whichever input control in this person editing view has keyboard focus, and keeps the
 * PIN PasswordBox in step with the view model. Each named GotFocus handler forwards to a helper
 * for the control's type, which saves the control's current brush into the one shared field and
 * paints it green. The matching LostFocus helper puts the saved brush back. This only restores the
 * right brush if a control's GotFocus is followed by its own LostFocus before another control's
 * GotFocus. The PIN is copied into the PasswordBox when the DataContext changes and copied back to
 * the view model on each password edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Calsavex.NIS.Client.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Calsavex.NIS.Client.Permissions;
using Calsavex.NIS.Client;

namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    public partial class KantechRestPersonView
    {
        /// <summary>
        /// One slot shared by every highlighted control: it holds the border brush, or for check
        /// boxes the background, of the control that currently has focus. Example: moving focus
        /// from the user-name box to the card-types combo first restores the box's border from this
        /// field, then overwrites the field with the combo's border.
        /// </summary>
        private Brush oldBorderBrush;

        public KantechRestPersonView()
        {
            // Builds the element tree declared in the XAML part of this class, including named
            // controls such as textBoxPIN_Value that are used below.
            InitializeComponent();
        }

        private void ButtonRemoveImageEnabled(object sender, System.EventArgs e)
        {
        }

        private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
        }

        private void TextBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Acts on the routed event's Source, the element that raised the focus event, rather
            // than on sender; the wrappers pass e through unchanged, so only e decides which
            // control is repainted.
            TextBox textBox = e.Source as TextBox;
            // Saved before repainting because TextBoxLostFocus restores exactly this value, so the
            // two helpers must run as a pair for the same control.
            oldBorderBrush = textBox.BorderBrush;
            textBox.BorderBrush = Brushes.Green;
        }

        private void TextBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox textBox = e.Source as TextBox;
            textBox.BorderBrush = oldBorderBrush;
        }

        private void ComboBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same save-and-paint steps as for text boxes; despite the local variable's name, the
            // source here is a ComboBox.
            ComboBox textBox = e.Source as ComboBox;
            oldBorderBrush = textBox.BorderBrush;
            textBox.BorderBrush = Brushes.Green;
        }

        private void ComboBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ComboBox textBox = e.Source as ComboBox;
            textBox.BorderBrush = oldBorderBrush;
        }

        private void CheckBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox checkBox = e.Source as CheckBox;
            // Check boxes are marked by their background instead of their border, yet the value
            // goes into the same field, which therefore may hold a background brush.
            oldBorderBrush = checkBox.Background;
            checkBox.Background = Brushes.Green;
        }

        private void CheckBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox checkBox = e.Source as CheckBox;
            // Restores the background, not the border, mirroring CheckBoxGotFocus.
            checkBox.Background = oldBorderBrush;
        }

        private void ButtonGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Button textBox = e.Source as Button;
            oldBorderBrush = textBox.BorderBrush;
            textBox.BorderBrush = Brushes.Green;
        }

        private void ButtonLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Button textBox = e.Source as Button;
            textBox.BorderBrush = oldBorderBrush;
        }

        private void TimeControlGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only TimeControl's BorderBrush is used, in the same way as the other helpers.
            TimeControl timeControl = e.Source as TimeControl;
            oldBorderBrush = timeControl.BorderBrush;
            timeControl.BorderBrush = Brushes.Green;
        }

        private void TimeControlLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TimeControl timeControl = e.Source as TimeControl;
            timeControl.BorderBrush = oldBorderBrush;
        }

        private void buttonImage_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // The named per-control handlers hold no logic of their own; each picks the helper for
            // its control's type and passes sender and e through unchanged.
            ButtonGotFocus(sender, e);
        }

        private void buttonImage_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ButtonLostFocus(sender, e);
        }

        private void chkBoxWaitForKeypad_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void chkBoxWaitForKeypad_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void buttonCardInformation_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ButtonGotFocus(sender, e);
        }

        private void buttonCardInformation_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ButtonLostFocus(sender, e);
        }

        private void chkBoxUseEndDate_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void chkBoxUseEndDate_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void chkBoxDeleteWhenExpired_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void chkBoxExtendedDelay_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void chkBoxExtendedDelay_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void chkBoxDeleteWhenExpired_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void timeControlFrom_DateChanged(object sender, System.Windows.Controls.CalendarDateChangedEventArgs e)
        {
        }

        private void timeControlFrom_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both date controls use the TimeControl helpers, so they are highlighted the same way
            // as buttons and text boxes.
            TimeControlGotFocus(sender, e);
        }

        private void timeControlFrom_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TimeControlLostFocus(sender, e);
        }

        private void timeControlTo_DateChanged(object sender, System.Windows.Controls.CalendarDateChangedEventArgs e)
        {
        }

        private void timeControlTo_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TimeControlGotFocus(sender, e);
        }

        private void timeControlTo_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TimeControlLostFocus(sender, e);
        }

        private void textBoxUserName_Value_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBoxGotFocus(sender, e);
        }

        private void textBoxUserName_Value_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBoxLostFocus(sender, e);
        }

        private void cbCardTypes_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Card types, access groups and card states all use the combo-box helpers.
            ComboBoxGotFocus(sender, e);
        }

        private void cbCardTypes_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ComboBoxLostFocus(sender, e);
        }

        private void cbAccessGroups_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ComboBoxLostFocus(sender, e);
        }

        private void cbAccessGroups_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ComboBoxGotFocus(sender, e);
        }

        private void cbCardStates_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ComboBoxGotFocus(sender, e);
        }

        private void cbCardStates_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ComboBoxLostFocus(sender, e);
        }

        private void textBoxPIN_Value_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // PasswordBox has no shared helper, so the save-and-paint steps are written out here
            // and use the same shared field.
            PasswordBox textBox = e.Source as PasswordBox;
            oldBorderBrush = textBox.BorderBrush;
            textBox.BorderBrush = Brushes.Green;
        }

        private void textBoxPIN_Value_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PasswordBox textBox = e.Source as PasswordBox;
            textBox.BorderBrush = oldBorderBrush;
        }

        private void control_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void chkBoxDisablePassback_GotFocus(object sender, RoutedEventArgs e)
        {
            // The passback, multi-swipe, GoPass and email-notification check boxes all reuse the
            // check-box helpers, including cbEnableGoPass and cbSendEmailNotification despite
            // their cb prefix.
            CheckBoxGotFocus(sender, e);
        }

        private void chkBoxDisablePassback_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void chkBoxAllowMultiSwipe_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void chkBoxAllowMultiSwipe_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void textBoxUserEmail_Value_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxGotFocus(sender, e);
        }

        private void textBoxUserEmail_Value_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBoxLostFocus(sender, e);
        }

        private void cbEnableGoPass_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void cbEnableGoPass_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void cbSendEmailNotification_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxLostFocus(sender, e);
        }

        private void cbSendEmailNotification_GotFocus(object sender, RoutedEventArgs e)
        {
            CheckBoxGotFocus(sender, e);
        }

        private void cbCardStates_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's PIN when the DataContext is set,
        /// and each change is written back, so the PIN rule runs.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A missing view model and a null PIN both show as an empty password. Setting Password
            // here raises PasswordChanged, and the comparison in textBoxPIN_Value_PasswordChanged
            // then finds the two values equal.
            textBoxPIN_Value.Password = (e.NewValue as KantechRestPersonViewModel)?.PIN ?? "";
        }

        private void textBoxPIN_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The comparison stops an unchanged value from being written back. Example: with PIN
            // null, OnDataContextChanged sets the box to an empty string; null ?? "" gives an
            // empty string, which equals the box, so PIN stays null. Once a digit is typed, the
            // values differ and the setter runs.
            if (DataContext is KantechRestPersonViewModel vm && (vm.PIN ?? "") != textBoxPIN_Value.Password)
            {
                vm.PIN = textBoxPIN_Value.Password;
            }
        }
    }
}
