/*
 * Basic settings tab for a group. It fills a user-type picker with every UserType value, enabled
 * only for admins. It also lets the user pick the group's sleeper background colour through a
 * Windows Forms colour dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Calsavex.NIS.Client.Converters;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;


namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for GroupBasicTab.xaml
    /// </summary>
    public partial class GroupBasicTab : UserControl
    {
        public GroupBasicTab()
        {
            InitializeComponent(); 
            
            userTypesChangerControl.ItemsSource = System.Enum.GetValues(typeof(UserType));
            userTypesChangerControl.IsEnabled = LoggedUser.Instance.Type == UserType.Admin;
        }

        private void ColorButtonWorkControl_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var group = (DorsaTor.Essential.GroupWithUsers) DataContext;
            var dlg = new ColorDialog();
            // Cancelling the dialog leaves both the button and the group untouched.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The dialog's A, R, G and B channels are copied into a WPF brush shown on the
                // clicked button. StringToBrushConverter then turns that brush back into a string,
                // which is the form SleeperBackground stores.
                button.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B));
                var converter = new StringToBrushConverter();
                var strClr = (string) converter.ConvertBack(button.Background, typeof(string), null, null);
                group.SleeperBackground = strClr;
            }
        }
    }
}
