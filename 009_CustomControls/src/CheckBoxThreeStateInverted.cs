using System.Windows;
using System.Windows.Controls;

namespace CustomControls
{
    /// <summary>
    /// A check box whose three states go round the other way: checked, unchecked, then
    /// indeterminate. The indeterminate state comes in only once the code has set it (a mixed
    /// selection); until then a click just toggles checked and unchecked.
    /// </summary>
    public class CheckBoxThreeStateInverted : CheckBox
    {
        protected override void OnIndeterminate(RoutedEventArgs e)
        {
            IsThreeState = true;
            base.OnIndeterminate(e);
        }

        protected override void OnToggle()
        {
            if (IsChecked == true)
            {
                IsChecked = false;
            }
            else if (IsChecked == false && IsThreeState)
            {
                IsChecked = null;
            }
            else
            {
                IsChecked = true;
            }
        }
    }
}
