/*
 * Edits a GalaxyGroup's name and number without a view model, with the change handlers writing
 * control values straight into the group object. The constructor finds the parent Galaxy in the
 * device list by ParentId and caps the number at its GalaxyInfoSystem.MaxGroup. Changing the
 * number to 1 or more also rewrites the name. NewDevices looks for an existing Partition with the
 * same parent and number, and on a clash it shows a message and returns null instead of the group.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for GalaxyPartitionPropControl.xaml
    /// </summary>
    public partial class GalaxyPartitionPropControl : UserControl, INewDevice
    {
        private GalaxyGroup partition;
        private List<AppObject> devices;
        private Galaxy parent;
        /// <summary>
        /// Setting the field also copies Name and PartitionNb into the two controls.
        /// </summary>
        private GalaxyGroup _Partition
        {
            get
            {
                return partition;
            }
            set
            {
                partition = value;
                nTextBoxName.Value = partition.Name;
                nUpDownNb.Value = partition.PartitionNb;
            }
        }

        public GalaxyPartitionPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = dictionary.Instance["Name"];
            nUpDownNb.Title = dictionary.Instance["Number"];
        }
        public GalaxyPartitionPropControl(GalaxyGroup partition, List<AppObject> devices) : this()
        {
            _Partition = partition;
            this.DataContext = partition;
            this.devices = devices;

            // First throws if no device has the parent's Id, and the as cast yields null when that
            // device is not a Galaxy, so the next line needs a Galaxy parent to be present.
            this.parent = devices.First(x => x.Id == partition.ParentId) as Galaxy;
            this.nUpDownNb.Max = parent.GalaxyInfoSystem.MaxGroup;
           
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            partition.PartitionNb = (int)nUpDownNb.Value;

            int val = (int)nUpDownNb.Value;
            partition.PartitionNb = val;

            // Numbers below 1 leave the name as it is; for 1 or more, the name becomes the
            // translated Group word, a space, and getGroupName of the number.
            if (val >= 1)
            {
                nTextBoxName.Value =  dictionary.Instance["Group"] + " " + GalaxyConfiguration.getGroupName(val);
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Any Partition sharing both ParentId and PartitionNb blocks the add, so callers
                // must handle a null result.
                if (devices.Cast<AppObject>().Where(ob => ob is Partition && ((Partition)ob).ParentId == partition.ParentId && ((Partition)ob).PartitionNb == partition.PartitionNb).Count() > 0)
                {
                    MessageWindow.Show(dictionary.Instance["Element with that address already exists"]);
                    return null;
                }

                else
                {
                    return new List<AppObject>() { partition };
                }
            }
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text edit is stored in the group at once, with no separate commit step.
            partition.Name = nTextBoxName.Value;
        }
    }
}
