/*
 * Edits a command output in a property panel: the constructor copies the output's name, partition
 * and number into the input controls and caps the partition and number ranges by the type of the
 * parent device, and each change handler writes the edited value straight back into the same
 * object. NewDevices is then read to get the result: it shows a message and returns null when the
 * parent already has an output with that number, and otherwise returns a list holding the edited
 * output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CommandOutputPropControl.xaml
    /// </summary>
    public partial class CommandOutputPropControl : UserControl, INewDevice
    {
        ICommandOutput commandOutputs;
        List<AppObject> devices;

        /// <summary>
        /// Write-only: assigning stores the object and fills the three controls from it, while the
        /// rest of the class reads the plain field.
        /// </summary>
        ICommandOutput _commandOutputs
        {
            set
            {
                commandOutputs = value;
                nTextBoxName.Value = commandOutputs.Name;
                nUpDownPartitionNb.Value = commandOutputs.PartitionNb;
                nUpDownNb.Value = commandOutputs.commandOutputNb;
            }
        }

        public CommandOutputPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownPartitionNb.Title = Translation.dictionary.Instance["DSC Partition"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
        }

        public CommandOutputPropControl(ICommandOutput co, List<AppObject> devices) : this()
        {
            _commandOutputs = co;
            DataContext = commandOutputs;
            this.devices = devices;
            SetMaxNumberAndPartitionForControls(co, devices);
        }

        /// <summary>
        /// Looks up the parent by ParentId in devices; a DSC gets limits from its CentralType, a
        /// DSCNEO gets the fixed NEO limits, and any other parent, or none found (FirstOrDefault
        /// gives null, which is neither type), leaves the controls' own maximums unchanged.
        /// </summary>
        private void SetMaxNumberAndPartitionForControls(ICommandOutput co, List<AppObject> devices)
        {
            AppObject parent = devices.Where(x => x.Id == co.ParentId).FirstOrDefault();
            if (parent is DSC)
            {
                nUpDownPartitionNb.Max = DSCCentralInfo.maxNumberPartition((parent as DSC).CentralType);
                nUpDownNb.Max = DSCCentralInfo.maxNumberCommandOutput((parent as DSC).CentralType);
            }
            else if (parent is DSCNEO)
            {
                nUpDownPartitionNb.Max = DSCCentralInfo.maxDscNeoNumberPartition();
                nUpDownNb.Max = DSCCentralInfo.maxDscNeoNumberCommandOutput();
            }
        }

        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            commandOutputs.Name = nTextBoxName.Value;
        }

        private void nUpDownPartitionNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            commandOutputs.PartitionNb = (int)nUpDownPartitionNb.Value;
        }

        private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
        {
            commandOutputs.commandOutputNb = (int)nUpDownNb.Value;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Only ParentId and commandOutputNb are compared, so output 3 in partition 1 and
                // output 3 in partition 2 of one panel still count as a duplicate.
                if (devices.Cast<AppObject>().Where(ob => (ob is ICommandOutput) && 
                                                          ((ICommandOutput)ob).ParentId == commandOutputs.ParentId &&  
                                                          ((ICommandOutput)ob).commandOutputNb == commandOutputs.commandOutputNb).Any())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
                    // Null rather than an empty list marks the refusal.
                    return null;
                }
                List<AppObject> result = new List<AppObject>();
                // An ICommandOutput that is not an AppObject yields an empty list, not null.
                AppObject appObject = commandOutputs as AppObject;
                if (appObject != null)
                    result.Add(appObject);
                return result;
            }
        }
    }
}
