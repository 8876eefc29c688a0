/*
 * Shows a remote desktop session inside a WPF window. The constructor stores the connection
 * settings and sets the title. Window_Loaded_1 then builds an RdpAxControl from those settings and
 * places it in formHost. A remote disconnect shows a message and closes the window, while
 * MainWindow_Closing detaches that handler before ending the session itself.
 */
using RdpActiveXLib;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace Calsavex.NIS.Client.Devices.QUASAREN
{
    /// <summary>
    /// Interaction logic for QUASARENRemoteConfig.xaml
    /// </summary>
    public partial class QUASARENRemoteConfig : Window
    {
        private RdpAxControl ax;
        string login = "";
        string password = "";
        string ip = "";
        string name = "";
        WindowsFormsHost host = new WindowsFormsHost();
        public QUASARENRemoteConfig(string _ip, string _login, string _password, string _name)
        {
            InitializeComponent();
            // If any argument is null, Close is called straight from the constructor and all four
            // settings stay empty strings.
            if (_ip != null && _login != null && _password != null && _name != null)
            {
                login = _login;
                password = _password;
                ip = _ip;
                name = _name;
                Title = name + " " + ip.ToString();
            }
            else
            {
                this.Close();
            }
           
        }
        private void ax_Disconnected(object sender, EventArgs e)
        {
            // The same message appears for every reason the control reports a disconnect.
            MessageBox.Show("remote desktop is used now by another user or is disabled");
            Close();
        }
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the control cannot be created, ax stays null, and the catch block logs the
                // exception and closes the window.
                ax = new RdpAxControl(ip, login, password, name);
                ax.Disconnected += ax_Disconnected;
                formHost.Focus();
                formHost.Child = ax;
            }
            catch(Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                Close();
            }
            
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // ax is null when loading failed or never ran, so there is no session to end.
            if (ax == null)
                return;
            // The handler is removed first, so any Disconnected event raised by RdpDisconnect
            // below does not show the message or call Close again during closing.
            ax.Disconnected -= ax_Disconnected;
            ax.RdpDisconnect();
        }
    }
}
