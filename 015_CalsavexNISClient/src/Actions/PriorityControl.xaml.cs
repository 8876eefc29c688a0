/*
 * Sets up the priority control: nUpDownPriority gets the translated "Priority" title and the
 * starting text "5".
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Actions
{
    public partial class PriorityControl : UserControl
    {
        public PriorityControl()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates nUpDownPriority from the XAML.
            nUpDownPriority.Title = Translation.dictionary.Instance["Priority"];
            nUpDownPriority.Text = "5";
        }
    }
}
