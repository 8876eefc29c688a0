using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled box for an IP address.
    /// </summary>
    public partial class IPControlWithLabel : UserControl
    {
        public IPControlWithLabel()
        {
            InitializeComponent();
        }
    }
}
