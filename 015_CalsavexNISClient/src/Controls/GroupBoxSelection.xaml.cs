using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled group box.
    /// </summary>
    public partial class GroupBoxSelection : UserControl
    {
        public GroupBoxSelection()
        {
            InitializeComponent();
        }
    }
}
