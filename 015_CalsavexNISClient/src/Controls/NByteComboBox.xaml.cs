using System.Collections;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled choice among numbered entries (number and name pairs): it shows the names and
    /// selects by number.
    /// </summary>
    public partial class NByteComboBox : UserControl
    {
        public NByteComboBox()
        {
            InitializeComponent();
        }

        public IEnumerable ItemsSource
        {
            get { return cb.ItemsSource; }
            set { cb.ItemsSource = value; }
        }
    }
}
