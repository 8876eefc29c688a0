/*
 * Edits a Door's name and number, and offers it as a new device only if no Door in the device list
 * has the same parent and number. Setting _Door fills the controls and chooses how the number may
 * be edited. The number handler and the name handler write their values back into the door.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calsavex.NIS.Client
{
    public partial class DoorPropControl : UserControl, INewDevice
    {
        Door door;

        Door _Door
        {
            get { return door; }
            set
            {
                // DataContext is set to the same door object that the handlers write into.
                DataContext = value;
                door = value;
                nTextBoxName.Value = door.Name;
                nUpDownNb.Value = door.DoorNb;
                // An AssaDoor hides the number control completely. Any other door with a number
                // already set keeps that number, and only a door whose number is 0 can still be
                // edited.
                if (door is AssaDoor)
                {
                    nUpDownNb.Visibility = Visibility.Collapsed;
                }
                else if (door.DoorNb != 0)
                    nUpDownNb.IsEnabled = false;
            }
        }

        List<AppObject> devices;

        public DoorPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            // The name box is disabled here, so nTextBoxName_TextChanged is reached only if
            // something else enables it.
            nTextBoxName.IsEnabled = false;
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
        }

        public DoorPropControl(Door door, List<AppObject> devices, long maxDoorNumber = 128): this ()
        {
            _Door = door;
            this.devices = devices;
            // The maximum is applied after the door is loaded, and 128 is used when the caller
            // gives no value.
            nUpDownNb.Max = maxDoorNumber;
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            door.DoorNb = (int)nUpDownNb.Value;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Doors match on ParentId and DoorNb together, so the same number under a
                // different parent is allowed.
                if (devices.Cast<AppObject>().Where(ob => ob is Door && ((Door)ob).ParentId == door.ParentId && ((Door)ob).DoorNb == door.DoorNb).Count() > 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"],
                       System.Windows.MessageBoxButton.OK, MessageBoxImage.None);
                    return null;
                }
                else
                    return new List<AppObject>() { door };
            }
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            door.Name = nTextBoxName.Value;
        }
    }
}
