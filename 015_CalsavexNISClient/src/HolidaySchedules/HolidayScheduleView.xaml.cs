/*
 * Code-behind for a CfgControl view; the constructor only loads its XAML content and sets no data
 * context.
 */
using Calsavex.NIS.Client.Controls;
using System.Windows;

namespace Calsavex.NIS.Client.HolidaySchedules
{
    /// <summary>
    /// Interaction logic for HolidayScheduleView.xaml
    /// </summary>
    public partial class HolidayScheduleView : CfgControl
    {
        public HolidayScheduleView()
        {
            InitializeComponent();
        }
    }
}
