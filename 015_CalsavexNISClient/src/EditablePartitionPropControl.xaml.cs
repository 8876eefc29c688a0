/*
 * Shows an editor for a partition number, titled through the translation dictionary, and copies
 * each new value to every partition in a list handed in by the caller.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Translation;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for EditablePartitionPropControl.xaml
    /// </summary>
    public partial class EditablePartitionPropControl : UserControl
    {
        private List<IEditablePartition> device;

        public EditablePartitionPropControl()
        {
            this.InitializeComponent();

            nUpDownPartitionNb.Title = dictionary.Instance["Partition"];
        }

        public EditablePartitionPropControl(List<IEditablePartition> _device, int partitionNb, int maxPartNb) : this()
        {
            // The list is stored before Value is set, so if that assignment raises ValueChanged,
            // the handler already sees the partitions.
            device = _device;
            nUpDownPartitionNb.Value = partitionNb;
            nUpDownPartitionNb.Max = maxPartNb;
        }

        private void nUpDownPartitionNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            // The parameterless constructor leaves the list null, so value changes made then are
            // ignored.
            if (device == null)
            {
                return;
            }

            foreach (IEditablePartition partition in device)
            {
                // Every partition gets the same number; an empty list changes nothing.
                partition.PartitionNb = (int)nUpDownPartitionNb.Value;
            }
        }
    }
}
