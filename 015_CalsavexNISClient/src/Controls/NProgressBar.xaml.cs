using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A busy indicator, shown while the owner works.
    /// </summary>
    public partial class NProgressBar : UserControl
    {
        public NProgressBar()
        {
            InitializeComponent();
        }
    }
}
