using System.Windows.Controls;

namespace Calsavex.NIS.Client.TimeFilters
{
    /// <summary>
    /// Interaction logic for TimeFilters.xaml
    /// </summary>
    public partial class TimeFilters : UserControl
    {
        /// <summary>
        /// Only loads the XAML, whose grid is empty; this control has no behaviour of its own.
        /// </summary>
        public TimeFilters()
        {
            InitializeComponent();
        }
    }
}
