/*
 * Editor control for a single user. It reports whether the current application objects include a
 * Stentofon, lists the Stentofon stations among those objects for binding, and lets the bound user
 * receive a new password through an input dialog.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;

namespace Calsavex.NIS.Client.Controls
{
    public partial class CfgUser : UserControl
    {
        public CfgUser()
        {
            InitializeComponent();
        }

        public bool HasStentofon => ClientSide.Instance.CurrentAppObjects.Exists(x => x is Common.Stentofon);

        public System.Collections.Generic.IEnumerable<StentofonStation> Stations => ClientSide.Instance.CurrentAppObjects.OfType<StentofonStation>();

        private void ButtonSetPassword_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as User;
            var newPassword = string.Empty;

            // The stored encoded password is replaced only when the dialog returns true, so
            // cancelling leaves it unchanged.
            if (InputPasswordWindow.ShowInput(ref newPassword))
            {
                user.EncodedPass = N_MD5.EncodePassword(newPassword);
            }
        }
    }
}
