/*
 * Edits a partition: the constructor fills the name and number controls from the Partition, the
 * change handlers write edits back into it, and NewDevices returns it in a one-item list unless
 * devices already holds a Partition with the same parent and number, in which case it shows a
 * message and returns null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for PartitionPropControl.xaml
    /// </summary>
    public partial class PartitionPropControl : UserControl, INewDevice
    {
        Partition partition;
        List<AppObject> devices;

        /// <summary>
        /// Setting stores the partition and copies its name and number into the controls; the
        /// getter only returns the field.
        /// </summary>
        Partition _Partition
        {
            get { return partition; }
            set
            {
                partition = value;
                nTextBoxName.Value = partition.Name;
                nUpDownNb.Value = partition.PartitionNb;
            }
        }

        public PartitionPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
        }

        public PartitionPropControl(Partition partition, List<AppObject> devices) : this()
        {
            _Partition = partition;
            DataContext = partition;
            this.devices = devices;
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            partition.PartitionNb = (int)nUpDownNb.Value;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A partition with a new name but a number already used under the same parent is
                // refused, since the name is not compared.
                if (devices.Cast<AppObject>().Where(ob => (ob is Partition) && ((Partition)ob).ParentId == partition.ParentId && ((Partition)ob).PartitionNb == partition.PartitionNb).Count() > 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
                    return null;
                }
                return new List<AppObject>() { (AppObject)partition };
            }
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            partition.Name = nTextBoxName.Value;
        }
    }
}
