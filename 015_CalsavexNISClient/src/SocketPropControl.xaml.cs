/*
 * Edits a Socket in a WPF form bound through DataContext; the private Output setter also copies
 * the socket's name and number into their fields. The two-argument constructor prepares the form
 * for a new socket: it unlocks the number, hides the reset-time fields and supplies the device
 * list that NewDevices searches for an address clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;


namespace Calsavex.NIS.Client
{
    public partial class SocketPropControl : UserControl, INewDevice
    {
        Socket socket;
        private List<AppObject> devices;

        public SocketPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            nTextBoxResetTime.Title = Translation.dictionary.Instance["ResetTime"] + " [s]";
            labelResetTime.Content= Translation.dictionary.Instance["For 0 normal socket work"];
        }

        public SocketPropControl(Socket sc) : this()
        {
            // Goes through Output so the name and number fields are filled as well as bound.
            Output = sc;
            DataContext = sc;
        }

        public SocketPropControl(Socket sc, List<AppObject> _devices) : this(sc)
        {
            devices = _devices;
            nUpDownNb.IsEnabled = true;
            nTextBoxResetTime.Visibility = Visibility.Collapsed;
            seperatorResetTime.Visibility = Visibility.Collapsed;
            labelResetTime.Visibility = Visibility.Collapsed;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A clash is another Socket with the same ParentId and Nb. On a clash the message
                // is shown and null returned; otherwise the socket is returned with no further
                // validation.
                if (devices.Cast<AppObject>().
                    Where(ob => ob is Socket && ((Socket)ob).ParentId == socket.ParentId &&
                                ((Socket)ob).Nb == socket.Nb).Count() > 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"],
                                       MessageBoxButton.OK);
                }
                else
                    return new List<AppObject> { socket };

                return null;
            }
        }

        private Socket Output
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
                // An empty or whitespace name is replaced by the translated "Socket" text and the
                // number, so socket 4 gets that text plus " 4".
                nTextBoxName.Value = Translation.dictionary.Instance["Socket"] + " " + nUpDownNb.Value;
                MessageWindow.Show(Translation.dictionary.Instance["Name of the socket is empty. Default name will be set."],
                                   MessageBoxButton.OK);
            }
        }
    }
}
