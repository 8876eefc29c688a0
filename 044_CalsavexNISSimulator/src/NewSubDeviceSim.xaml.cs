/*
 * Dialog for adding a child element under a simulated parent device. The constructor that takes a
 * parent fills the type combo according to the parent's runtime type. Choosing an entry builds a
 * new simulated object, wraps it in a DevicesSimPropControl and shows it in stackPanelMain. Add
 * reads the resulting devices through INewDevice into NewDevicesList and closes the dialog.
 * Entries are matched by their translated labels, so the dictionary text decides which branch
 * runs.
 */
using System.Collections.Generic;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Simulator
{
    /// <summary>
    /// Interaction logic for NewSubDeviceSim.xaml
    /// </summary>
    public partial class NewSubDeviceSim
    {
        public enum SubDeviceType
        {
            Door,
            KDController,
            Camera,
            InputCamera,
            OutputCamera,
            Partition,
            Detector,
            Zone,
            LanControllerAnalogInput
        }

        #region Variables
        /// <summary>
        /// Device the new element belongs to: its runtime type decides the offered entries and its
        /// Id becomes the new object's parent id.
        /// </summary>
        private AppObject parent;

        /// <summary>
        /// Starts empty in the parent constructor and is replaced by the property control's
        /// NewDevices when Add succeeds.
        /// </summary>
        private List<AppObject> newDevicesList;

        /// <summary>
        /// Existing objects handed to every DevicesSimPropControl; the parameterless constructor
        /// sets an empty list that the parent constructor replaces with the caller's.
        /// </summary>
        private List<AppObject> appObjects;

        /// <summary>
        /// Control currently in stackPanelMain, kept so the next selection can remove it before
        /// adding its own.
        /// </summary>
        private UserControl selectedDeviceControl = null;
        #endregion

        #region Properties
        public List<AppObject> NewDevicesList { get { return newDevicesList; } }
        #endregion

        #region Dictionary

        /// <summary>
        /// Each label is looked up once per instance and serves as both a combo item and the key
        /// compared on selection; two keys translating to the same text would fall into the first
        /// matching branch.
        /// </summary>
        private string sControler = Translation.dictionary.Instance["Controler"];
        private string sDoor = Translation.dictionary.Instance["Door"];
        private string sOutput = Translation.dictionary.Instance["Output"];
        private string sInput = Translation.dictionary.Instance["Input"];

        private string sAnalogInput = Translation.dictionary.Instance["AnalogInput"];
        private string sDigitalInput = Translation.dictionary.Instance["DigitalInput"];
        private string sPWMOutput = Translation.dictionary.Instance["PWMOutput"];
        private string sSocket = Translation.dictionary.Instance["Socket"];
        private string sSensor = Translation.dictionary.Instance["Temperature sensor"];
        private string sPartition = Translation.dictionary.Instance["Partition"];
        private string sFireDetector = Translation.dictionary.Instance["Fire detector"];

        private string sCamera = Translation.dictionary.Instance["Camera"];
        private string sDetector = Translation.dictionary.Instance["Detector"];
        private string sZone = Translation.dictionary.Instance["Zone"];
        private string sTemperature = Translation.dictionary.Instance["Temperature"];
        #endregion

        #region Constructor
        /// <summary>
        /// Sets the translated captions and hooks the selection handler; the combo stays empty here
        /// because items are added only when a parent is given.
        /// </summary>
        public NewSubDeviceSim()
        {
            InitializeComponent();
            this.buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            this.buttonAdd.Content = Translation.dictionary.Instance["Add"];
            this.Title = Translation.dictionary.Instance["New element"];
            // Hooked before any items exist, so filling the combo later does not itself produce a
            // selection.
            nComboBoxTypeDevice.SelectionChanged += comboBoxDevice_SelectionChanged;
            appObjects = new List<AppObject>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so captions and the handler are ready
        /// before the combo is filled.
        /// </summary>
        public NewSubDeviceSim(AppObject parent, List<AppObject> appObjects)
            : this()
        {
            this.parent = parent;
            InitComboBoxDeviceType();
            newDevicesList = new List<AppObject>();
            this.appObjects = appObjects;


        }
        #endregion


        #region Methods

        /// <summary>
        /// Checks run in order and the first matching type wins; a parent of any other type leaves
        /// the combo empty, for example a CCTVCentralInSim parent offers Camera, Input and Output.
        /// </summary>
        private void InitComboBoxDeviceType()
        {
            if (parent is KaDeCentralInSim)
            {
                nComboBoxTypeDevice.Items.Add(sControler);
            }
            else if (parent is CCTVCentralInSim)
            {
                nComboBoxTypeDevice.Items.Add(sCamera);
                nComboBoxTypeDevice.Items.Add(sInput);
                nComboBoxTypeDevice.Items.Add(sOutput);
            }
            else if (parent is PPOZCentralInSim)
            {
                nComboBoxTypeDevice.Items.Add(sZone);
            }
            else if (parent is SSWINCentralInSim)
            {
                nComboBoxTypeDevice.Items.Add(sPartition);
            }
            else if (parent is SSWINPartitionSim)
            {
                nComboBoxTypeDevice.Items.Add(sDetector);
            }
            else if (parent is V1000CentralInSim)
            {
                nComboBoxTypeDevice.Items.Add(sInput);
                nComboBoxTypeDevice.Items.Add(sOutput);
                nComboBoxTypeDevice.Items.Add(sTemperature);
                nComboBoxTypeDevice.Items.Add(sPWMOutput);
            }
            else if (parent is KaDeControlerSim)
            {
                nComboBoxTypeDevice.Items.Add(sDoor);
            }
            else if (parent is PPOZZoneSim)
            {
                nComboBoxTypeDevice.Items.Add(sFireDetector);

            }
        }


        /// <summary>
        /// Removes the previous property control, then builds a simulated object for the chosen
        /// label and shows it.
        /// </summary>
        private void comboBoxDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectedDeviceControl != null)
            {
                stackPanelMain.Children.Remove(selectedDeviceControl);
            }
            selectedDeviceControl = null;

            // Items were added as strings, so the selected value is the label itself; with nothing
            // selected it is null and no branch matches.
            var selectedType = nComboBoxTypeDevice.SelectedValue as string;
            if (selectedType == sControler)
            {
                selectedDeviceControl = new DevicesSimPropControl(new KaDeControlerSim(sControler, parent.Id), appObjects);
            }
            else if (selectedType == sDoor)
            {
                if (parent is KaDeControlerSim)
                {
                    // The door receives both the controller's own Id and the controller's
                    // ParentId, linking it to the controller and to the central above it.
                    KaDeControlerSim controller = parent as KaDeControlerSim;
                    if (controller != null)
                        selectedDeviceControl = new DevicesSimPropControl(new KaDeDoorSim(sDoor, controller.Id, controller.ParentId, 1), appObjects);
                }
            }
            else if (parent is CCTVCentralInSim)
            {
                // Input and Output labels are shared with the V1000 branch, so the parent type
                // tested above decides whether CCTV or LAN controller classes are created.
                if (selectedType == sCamera)
                {
                    selectedDeviceControl = new DevicesSimPropControl(new CCTVCameraSim(sCamera, parent.Id), appObjects);
                }
                else if (selectedType == sInput)
                {
                    selectedDeviceControl = new DevicesSimPropControl(new CCTVInputSim(sInput, 1, parent.Id), appObjects);
                }
                else if (selectedType == sOutput)
                {
                    selectedDeviceControl = new DevicesSimPropControl(new CCTVOutputSim(sOutput, 1, parent.Id), appObjects);
                }

            }
            else if (parent is V1000CentralInSim)
            {
                if (selectedType == sInput)
                {
                    selectedDeviceControl = new DevicesSimPropControl(new LANControllerInputSim(sInput, 1, parent.Id), appObjects);
                }
                else if (selectedType == sOutput)
                {
                    selectedDeviceControl = new DevicesSimPropControl(new LANControllerOutputSim(sOutput, 2, parent.Id), appObjects);
                }
                else if (selectedType == sTemperature)
                {
                    // Seeds a temperature input on a 0 to 60 °C scale with thresholds 20 and 40, a
                    // starting value of 25 and a fresh id from Kernel.GetNewId.
                    selectedDeviceControl = new DevicesSimPropControl(new LANControllerAnalogInputSim(1.0) { ParentId = parent.Id, Nb = 1, Name = sTemperature, Id = Kernel.GetNewId(), Min = 0.0, Low = 20.0, High = 40.0, Max = 60.0, Value = 25.0, AnglePercent = 46.66, Unit = "°C" }, appObjects);
                }
                else if (selectedType == sPWMOutput)
                {
                    selectedDeviceControl = new DevicesSimPropControl(new LANControllerPWMOutputSim(sPWMOutput, 1, parent.Id), appObjects);
                }
            }
            else if (selectedType == sZone)
            {
                selectedDeviceControl = new DevicesSimPropControl(new PPOZZoneSim(sZone, 1, parent.Id), appObjects);
            }
            else if (selectedType == sFireDetector)
            {
                if (parent is PPOZZoneSim)
                {
                    // The detector gets the zone's Id and its Nb.
                    PPOZZoneSim zone = parent as PPOZZoneSim;
                    if (zone != null)
                        selectedDeviceControl = new DevicesSimPropControl(new PPOZDetectorSim(sFireDetector, 1, zone.Id, zone.Nb), appObjects);
                }
            }
            else if (selectedType == sPartition)
            {
                selectedDeviceControl = new DevicesSimPropControl(new SSWINPartitionSim(sPartition, parent.Id, 1), appObjects);
            }
            else if (selectedType == sDetector)
            {
                if (parent is SSWINPartitionSim)
                {
                    // The detector gets the partition's ParentId rather than the partition's own
                    // Id, together with its PartitionNb.
                    SSWINPartitionSim partition = parent as SSWINPartitionSim;
                    if (partition != null)
                        selectedDeviceControl = new DevicesSimPropControl(new SSWINDetector(sDetector, partition.ParentId, 1, partition.PartitionNb), appObjects);
                }
            }




            // Nothing is shown when no branch matched, for example Door selected while the parent
            // is not a controller.
            if (selectedDeviceControl != null)
            {
                stackPanelMain.Children.Add(selectedDeviceControl);
                selectedDeviceControl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            }
        }

        private void buttonAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no entry chosen the dialog still closes with DialogResult true, and
            // NewDevicesList keeps its earlier value, an empty list when the parent constructor
            // ran.
            if (nComboBoxTypeDevice.SelectedValue == null)
            {
                DialogResult = true;
                return;
            }

            // The control is cast to INewDevice and its NewDevices becomes NewDevicesList; when
            // that is null, DialogResult is not set.
            if (selectedDeviceControl != null)
            {
                //We get the new devices
                newDevicesList = (selectedDeviceControl as INewDevice).NewDevices;

                if (newDevicesList != null)
                {
                    DialogResult = true;
                }
            }

        }
        #endregion
    }
}
