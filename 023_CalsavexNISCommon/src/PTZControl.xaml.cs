using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Control of the PTZ panel element: the joystick over the basic (display choice, zoom, focus,
    /// iris) and advanced (presets, tours, patterns) parts.
    /// </summary>
    public partial class PTZControl : UserControl
    {
        public PTZControl()
        {
            InitializeComponent();
        }
    }
}
