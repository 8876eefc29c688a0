/*
 * Edits one MPDU socket's name and number, and returns it as a new device when no sibling already
 * uses that number. The SocketMpdu is loaded through Output and also set as the DataContext. The
 * two-argument constructor supplies the existing devices that NewDevices checks against, and
 * switches the form to adding mode, with the number editable and the reset-time fields hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;

using Calsavex.NIS.Common;
using Calsavex.NIS.Client;


namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for SocketPropControlMpdu.xaml
    /// </summary>
    public partial class SocketPropControlMpdu : System.Windows.Controls.UserControl, INewDevice
    {
        SocketMpdu socket;

        List<AppObject> devices;
        public SocketPropControlMpdu()
        {
            this.InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            nTextBoxResetTime.Title = Translation.dictionary.Instance["ResetTime"] + " [s]";

            // The label explains that a reset time of 0 keeps normal socket operation.
            this.labelResetTime.Content = Translation.dictionary.Instance["For 0 normal socket work"];
        }

        public SocketPropControlMpdu(SocketMpdu sc)
            : this()
        {
            Output = sc;
            this.DataContext = sc;
        }

        public SocketPropControlMpdu(SocketMpdu sc, List<AppObject> _devices)
            : this(sc)
        {
            this.devices = _devices;
            // When adding, the number can be chosen and no reset time is offered.
            this.nUpDownNb.IsEnabled = true;
            this.nTextBoxResetTime.Visibility = Visibility.Collapsed;
            this.seperatorResetTime.Visibility = Visibility.Collapsed;
            this.labelResetTime.Visibility = Visibility.Collapsed;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A socket conflicts when another SocketMpdu has the same ParentId and Nb; then a
                // message is shown and null is returned, otherwise a one-item list. devices must
                // come from the two-argument constructor.
                if (devices.Cast<AppObject>().Where(
                        ob => ob is SocketMpdu &&
                            (ob as SocketMpdu).ParentId == socket.ParentId &&
                            (ob as SocketMpdu).Nb == socket.Nb
                    ).Count() > 0)
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
                else return new List<AppObject> { socket };

                return null;
            }
        }

        SocketMpdu Output
        {
            get { return socket; }
            set
            {
                socket = value;

                nTextBoxName.Value = socket.Name;
                nUpDownNb.Value = socket.Nb;
            }
        }

        private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                // A blank name is replaced with the translated socket label plus the current
                // number, so number 3 gives the label followed by 3.
                nTextBoxName.Value = Translation.dictionary.Instance["Socket"] + " " + this.nUpDownNb.Value.ToString();
                MessageWindow.Show(Translation.dictionary.Instance["Name of the socket is empty. Default name will be set."]);
            }
        }
    }
}
