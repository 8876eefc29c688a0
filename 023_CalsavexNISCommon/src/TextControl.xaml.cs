using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Control of the panel text elements: a text in a frame.
    /// </summary>
    public partial class TextControl : UserControl
    {
        public TextControl()
        {
            InitializeComponent();
        }
    }
}
