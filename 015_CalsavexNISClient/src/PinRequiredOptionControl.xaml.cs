using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// The options of an order that asks for a code with prefix: whether the code is required,
    /// whether it is declared, and the declared code. PinRequiredWithTimePeriodOptionControl adds
    /// the time period.
    /// </summary>
    public partial class PinRequiredOptionControl : UserControl
    {
        public PinRequiredOptionControl()
        {
            InitializeComponent();
            OrderOption.Content = Translation.dictionary.Instance["Option"];
            cbPasswordRequired.Content = Translation.dictionary.Instance["Code with prefix is required"];
            cbPasswordIsDeclared.Content = Translation.dictionary.Instance["Code with prefix is declared"];
            passwordControl.textBlock_Title.Content = Translation.dictionary.Instance["Code with prefix"];
        }
    }
}
