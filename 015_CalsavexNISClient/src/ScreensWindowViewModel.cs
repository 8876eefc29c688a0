using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// The monitors of this computer, numbered from 1, and the one chosen (0 for none).
    /// </summary>
    public class ScreensWindowViewModel : ViewModelBase
    {
        public List<int> Screens { get; } =
            Enumerable.Range(1, System.Windows.Forms.Screen.AllScreens.Length).ToList();

        public int SelectedScreen { get; set; }

        public int Screen { get; set; }
    }
}
