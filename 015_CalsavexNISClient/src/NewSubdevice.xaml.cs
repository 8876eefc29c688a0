/*
 * Shows a dialog where the user picks a kind of child element to add under an existing system or
 * selected object. The dialog then builds a property editor for that kind and hands back the new
 * elements. The three-argument constructor stores the parent system, the selected tree object and
 * the full object list, then fills the type combo box from their runtime types. Choosing a type
 * creates a default model element and its editor control, places the editor in the main panel and
 * ties the Add button's enabled state to it. On Add the editor's NewDevices list is copied into
 * NewDevicesList and DialogResult is set, so callers read NewDevicesList after a true result.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для NewSubdevice.xaml
    /// </summary>
    public partial class NewSubdevice : ToolWindowBase
    {
        /// <summary>
        /// Elements produced by the current editor when Add is clicked. It is null if Add closes
        /// the dialog with no type chosen, and it is only assigned from an editor's NewDevices.
        /// </summary>
        private List<AppObject> newDevicesList;
        public List<AppObject> NewDevicesList { get { return newDevicesList; } }
        /// <summary>
        /// Parent system. Most branches in both the type list and the selection handler test its
        /// runtime type, and many new elements take its Id as their owner.
        /// </summary>
        private CommonSystem parent;
        /// <summary>
        /// Tree object the user had selected. FillDevicesTypeList consults it only after every
        /// parent-type test has failed. The selection handler uses its Id as owner for groups,
        /// locations, phone entries and station inputs and outputs.
        /// </summary>
        private AppObject selectedObject;
        /// <summary>
        /// Full list of existing objects. It is passed to almost every editor control and is also
        /// counted to limit how many lines one parent may have.
        /// </summary>
        private List<AppObject> appObjects;
        /// <summary>
        /// Editor currently shown in stackPanelMain. It is replaced on each combo change and read
        /// by the Add handler.
        /// </summary>
        private UserControl selectedDeviceControl = null;
        /// <summary>
        /// Translated labels. Each one is both the text shown in the combo box and the key the
        /// selection handler compares against, so both methods must use the same field for a given
        /// type. They are read from the dictionary once, when the window instance is created.
        /// </summary>
        string sFLUCentralUnit = Translation.dictionary.Instance["Central unit"] + " FLU";
        string sFLMMonitoringUnit = Translation.dictionary.Instance["Monitoring unit"] + " FLM";
        private string sFLEExpander = Translation.dictionary.Instance["Expander"];
        private string sSector = Translation.dictionary.Instance["Sector"];
        private string sRelay = Translation.dictionary.Instance["Relay"];

        private string sDSCPartition = Translation.dictionary.Instance["DSC Partition"];
        private string sPartition = Translation.dictionary.Instance["Partition"];
        private string sControler = Translation.dictionary.Instance["Controler"];
        private string sOutput = Translation.dictionary.Instance["Output"];
        private string sInput = Translation.dictionary.Instance["Input"];
        private string sDetector = Translation.dictionary.Instance["Detector"];
        private string sGalaxyGroup = Translation.dictionary.Instance["Groups"];
        private string sGalaxyRio = Translation.dictionary.Instance["RIO"];
        private string sCommandOutput = Translation.dictionary.Instance["CommandOutput"];
        private string sDoor = Translation.dictionary.Instance["Door"];
        private string sAnalogInput = Translation.dictionary.Instance["AnalogInput"];
        private string sDigitalInput = Translation.dictionary.Instance["DigitalInput"];
        private string sPWMOutput = Translation.dictionary.Instance["PWMOutput"];
        private string sSocket = Translation.dictionary.Instance["Socket"];
        private string sSensor = Translation.dictionary.Instance["Temperature sensor"];
        private string sSensor1Wire = Translation.dictionary.Instance["Temperature sensor One Wire"];
        private string sSensorI2c = Translation.dictionary.Instance["I2C sensor"];
        private string sKeyManagement = Translation.dictionary.Instance["Key Management"];
        private string sKey = Translation.dictionary.Instance["Key"];
        private string sGalaxyModuleDCM = Translation.dictionary.Instance["DCM module"];
        private string sGalaxyKeypad = Translation.dictionary.Instance["Keypad"];
        private string sVirtualGroup = Translation.dictionary.Instance["Virtual Group"];
        private string sValbeBexController = Translation.dictionary.Instance["Controller IP"];
        
        private string sVAlertLine = Translation.dictionary.Instance["Line"];
        private string sVAlertSensor = Translation.dictionary.Instance["Sensor"];
        private string sPhoneUser = Translation.dictionary.Instance["User"];
        private string sPhoneGroup = Translation.dictionary.Instance["PhoneGroup"];
        /// <summary>
        /// Composite label made of the translated word for location, an underscore and the
        /// translated kind. If the dictionary returned its keys unchanged, this would give
        /// "Location_Bed".
        /// </summary>
        private string sAscomLocationBed = Translation.dictionary.Instance["Location"]+ "_"+Translation.dictionary.Instance["Bed"];
        private string sAscomLocationBuilding = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Building"];
        private string sAscomLocationCorridor = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Corridor"];
        private string sAscomLocationFloor = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Floor"];
        private string sAscomLocationRoom = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Room"];
        private string sZone = Translation.dictionary.Instance["Zone"];
        private string sAscomLocationToilet = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Toilet"];
        
        /// <summary>
        /// Sets up fixed UI texts and the combo handler. It does not fill the type list, because
        /// that needs the parent and object list supplied by the other constructor.
        /// </summary>
        public NewSubdevice()
        {
            InitializeComponent();
            nComboBoxType.Title = Translation.dictionary.Instance["New device type:"];

            // Every change of selection rebuilds the editor through this handler, including the
            // change to no selection.
            nComboBoxType.SelectionChanged += new SelectionChangedEventHandler(comboBoxDevices_SelectionChanged);
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            buttonAdd.Content = Translation.dictionary.Instance["Add"];
            // Add starts enabled. After a type is chosen, the binding or the handlers set up in
            // the selection code may change this.
            buttonAdd.IsEnabled = true;
            this.Title = Translation.dictionary.Instance["New element"];
            // The window is its own data context, so XAML bindings can reach its public properties
            // such as NewDevicesList.
            this.DataContext = this;
        }

        /// <summary>
        /// Fills the combo box with the element types allowed under the current context. All
        /// parent-type tests come before the selected-object tests, so a matching parent decides
        /// the list alone and selectedObject is ignored. If no test matches, the box stays empty
        /// and no editor can be chosen.
        /// </summary>
        void FillDevicesTypeList()
        {
            // Clearing first keeps labels from an earlier fill from piling up.
            nComboBoxType.Items.Clear();

            // Each parent kind offers a fixed set of labels. The order of Add calls is the order
            // shown to the user.
            if (parent is DSC)
            {
                nComboBoxType.Items.Add(sDetector);
                nComboBoxType.Items.Add(sDSCPartition);
                nComboBoxType.Items.Add(sCommandOutput);
            }
            else if (parent is DSCNEO)
            {
                // This parent kind offers only command outputs, handled by the same editor control
                // as the kind above.
                nComboBoxType.Items.Add(sCommandOutput);
            }
            else if (parent is KaDeSystem)
            {
                nComboBoxType.Items.Add(sControler);
            }
            else if (parent is Galaxy)
            {
                nComboBoxType.Items.Add(sGalaxyGroup);
                nComboBoxType.Items.Add(sDetector);
                nComboBoxType.Items.Add(sOutput);
                nComboBoxType.Items.Add(sGalaxyModuleDCM);
                nComboBoxType.Items.Add(sGalaxyRio);
                nComboBoxType.Items.Add(sGalaxyKeypad);
            }
            else if (parent is Siemens)
            {
                nComboBoxType.Items.Add(sDetector);
                nComboBoxType.Items.Add(sOutput);
                nComboBoxType.Items.Add(sPartition);
                nComboBoxType.Items.Add(sDoor);
            }
            /* Hartmann */
            else if (parent is HartmannDataBase)
            {
                nComboBoxType.Items.Add(sKeyManagement);
            }
            /* LAN Controller */
            else if (parent is LANController)
            {
                // Controller-type parents offer their input and output channel kinds. The set
                // differs between the older and newer controller classes tested below.
                nComboBoxType.Items.Add(sDigitalInput);
                nComboBoxType.Items.Add(sAnalogInput);
                nComboBoxType.Items.Add(sOutput);
                nComboBoxType.Items.Add(sPWMOutput);
            }
            else if (parent is IPPowerSocket)
            {
                // Both power-socket parent kinds offer sockets and temperature sensors. The second
                // kind also offers I2C sensors and digital inputs.
                nComboBoxType.Items.Add(sSocket);
                nComboBoxType.Items.Add(sSensor);
            }
            else if (parent is MPDUSocket)
            {
                nComboBoxType.Items.Add(sSocket);
                nComboBoxType.Items.Add(sSensor);
                nComboBoxType.Items.Add(sSensorI2c);
                nComboBoxType.Items.Add(sDigitalInput);
            }
            else if (parent is LanControllerV4)
            {
                nComboBoxType.Items.Add(sOutput);
                nComboBoxType.Items.Add(sPWMOutput);
                nComboBoxType.Items.Add(sDigitalInput);
                nComboBoxType.Items.Add(sSensor1Wire);
                nComboBoxType.Items.Add(sAnalogInput);
                nComboBoxType.Items.Add(sSensorI2c);
            }
            /* VAlert */
            else if (parent is VAlert)
            {
                // Offers both a line and a sensor. In the selection handler, editors for these
                // labels are built only when selectedObject, not parent, is of this type.
                nComboBoxType.Items.Add(sVAlertLine);
                nComboBoxType.Items.Add(sVAlertSensor);                
            }
            else if (parent is ListecCentral)
            {
                // Caps lines per parent at two. It counts objects of the line type whose ParentId
                // equals parent.Id: with 0 or 1 existing lines the Line entry is offered, and with
                // 2 or more the list stays empty.
                if (appObjects.Where(x => (x is ListecLine) && ((x as ListecLine).ParentId == parent.Id)).ToList().Count < 2)
                    nComboBoxType.Items.Add(sVAlertLine);
            }
            else if (selectedObject is AccessSystem)
            {
                nComboBoxType.Items.Add(sValbeBexController);
            }
            else if (selectedObject is ElementGroup)
            {
                // Specialized groups each offer exactly one child kind matching the group. Any
                // other group type in this family adds nothing.
                if (selectedObject is VaryaElementGroup)
                {
                    if (selectedObject is VaryaAreaGroup)
                    {
                        nComboBoxType.Items.Add(sPartition);
                    }
                    else if (selectedObject is VaryaSectorGroup)
                    {
                        nComboBoxType.Items.Add(sSector);
                    }
                    else if (selectedObject is VaryaCentralUnitFLUGroup)
                    {
                        nComboBoxType.Items.Add(sFLUCentralUnit);
                    }
                    else if (selectedObject is VaryaDetectorGroup)
                    {
                        nComboBoxType.Items.Add(sDetector);
                    }
                    else if (selectedObject is VaryaExpanderGroup)
                    {
                        nComboBoxType.Items.Add(sFLEExpander);
                    }
                    else if (selectedObject is VaryaMonitoringUnitFLMGroup)
                    {
                        nComboBoxType.Items.Add(sFLMMonitoringUnit);
                    }
                    else if (selectedObject is VaryaInputGroup)
                    {
                        nComboBoxType.Items.Add(sInput);
                    }
                    else if (selectedObject is VaryaOutputGroup)
                    {
                        nComboBoxType.Items.Add(sOutput);
                    }
                    else if (selectedObject is VaryaRelayGroup)
                    {
                        nComboBoxType.Items.Add(sRelay);
                    }
                }
                else if (selectedObject is ListecGroup)
                {
                    // This group family offers zones only when GroupType is Area. Other group
                    // types leave the list empty.
                    if ((selectedObject as ListecGroup).GroupType == ListecElementType.Area)
                    {
                        nComboBoxType.Items.Add(sZone);
                    }
                }
                else
                {
                    nComboBoxType.Items.Add(sVirtualGroup);
                    nComboBoxType.Items.Add(sValbeBexController);
                }
            }
            else if (selectedObject is StentofonStation)
            {
                // Stations offer inputs and outputs, both owned by the station itself in the
                // selection handler.
                nComboBoxType.Items.Add(sInput);
                nComboBoxType.Items.Add(sOutput);
            }
            else if (selectedObject is AscomNismRoom)
            {
                // The location hierarchy offers, at each level, the kinds that may sit below it. A
                // room gets only bed and toilet, a building gets floor down to toilet, and a
                // server or generic location gets all six.
                nComboBoxType.Items.Add(sAscomLocationBed);
                nComboBoxType.Items.Add(sAscomLocationToilet);
            }
            else if (selectedObject is AscomNismBuilding)
            {
                nComboBoxType.Items.Add(sAscomLocationFloor);
                nComboBoxType.Items.Add(sAscomLocationCorridor);
                nComboBoxType.Items.Add(sAscomLocationRoom);
                nComboBoxType.Items.Add(sAscomLocationBed);
                nComboBoxType.Items.Add(sAscomLocationToilet);
            }
            else if (selectedObject is AscomNismFloor)
            {
                nComboBoxType.Items.Add(sAscomLocationCorridor);
                nComboBoxType.Items.Add(sAscomLocationRoom);
                nComboBoxType.Items.Add(sAscomLocationBed);
                nComboBoxType.Items.Add(sAscomLocationToilet);
            }
            else if (selectedObject is AscomNismCorridor)
            {
                nComboBoxType.Items.Add(sAscomLocationRoom);
                nComboBoxType.Items.Add(sAscomLocationBed);
                nComboBoxType.Items.Add(sAscomLocationToilet);
            }
            else if (selectedObject is AscomNismServer || selectedObject is AscomNismLocation)
            {
                nComboBoxType.Items.Add(sAscomLocationBed);
                nComboBoxType.Items.Add(sAscomLocationBuilding);
                nComboBoxType.Items.Add(sAscomLocationCorridor);
                nComboBoxType.Items.Add(sAscomLocationFloor);
                nComboBoxType.Items.Add(sAscomLocationRoom);
                nComboBoxType.Items.Add(sAscomLocationToilet);
            }
            else if (selectedObject is UniteServer)
            {
                // The phone server offers users and phone groups, which are created under
                // selectedObject.
                nComboBoxType.Items.Add(sPhoneUser);
                nComboBoxType.Items.Add(sPhoneGroup);
            }
        }


        /// <summary>
        /// Main constructor. It stores the context before FillDevicesTypeList runs, because that
        /// method reads parent, selectedObject and appObjects. Chaining to this() first runs
        /// InitializeComponent, so nComboBoxType exists when it is filled.
        /// </summary>
        public NewSubdevice(CommonSystem parent, AppObject selectedOb, List<AppObject> appObjects) : this()
        {
            // Subscribes to a static event. Both button handlers remove the subscription again;
            // otherwise the static delegate list would keep a reference to this window.
            UserControlWithValidationInfo.OnValidationPropertyChanged += OnValid;
            this.parent = parent;
            selectedObject = selectedOb;
            this.appObjects = appObjects;
            FillDevicesTypeList();
        }

        /// <summary>
        /// Handler for the static validation event; it takes no action.
        /// </summary>
        void OnValid()
        {
        }

        /// <summary>
        /// Collects the new elements from the shown editor and, when a list is available, sets
        /// DialogResult to true.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Detaches from the static event first, even when the click ends up not setting
            // DialogResult.
            UserControlWithValidationInfo.OnValidationPropertyChanged -= OnValid;
            // With nothing chosen, the dialog still ends with a true result while NewDevicesList
            // stays null, so callers have to check the list as well as the result.
            if (nComboBoxType.SelectedValue == null)
            {
                DialogResult = true;
                return;
            }
            
            // When the chosen type built no editor, the click sets nothing and the window stays
            // open.
            if (selectedDeviceControl != null)
            {
                // For the key-management editor, once AllSet is true, the grid's selected row
                // index is copied. That index then selects an entry in systemsInfo, whose
                // _systemID is stored as selectedDBSysIndex before NewDevices is read.
                if ((selectedDeviceControl is HartmannPropControl) && ((selectedDeviceControl as HartmannPropControl).AllSet))
                {
                    (selectedDeviceControl as HartmannPropControl).selectedSystemsInfoIndex = (selectedDeviceControl as HartmannPropControl).systemsDataGrid.SelectedIndex;

                    (selectedDeviceControl as HartmannPropControl).selectedDBSysIndex = (selectedDeviceControl as HartmannPropControl).systemsInfo[(selectedDeviceControl as HartmannPropControl).selectedSystemsInfoIndex]._systemID;
                }
                // These three editor kinds get SetProp called before NewDevices is read. Other
                // editors are read without it.
                if (selectedDeviceControl is AscomUnitePhonePropControl)
                {
                    (selectedDeviceControl as ISetProp).SetProp();
                }
                if (selectedDeviceControl is AscomUnitePhoneGroupPropControl)
                {
                    (selectedDeviceControl as ISetProp).SetProp();
                }
                if (selectedDeviceControl is AscomNISMLocationPropControl)
                {
                    (selectedDeviceControl as ISetProp).SetProp();
                }
                // The editor is read through INewDevice. A null list leaves DialogResult unset, so
                // the window stays open.
                newDevicesList = (selectedDeviceControl as INewDevice).NewDevices;
                if (newDevicesList != null)
                    DialogResult = true;
            }
        }

        /// <summary>
        /// Rebuilds the editor for the chosen type. It removes the old editor, then walks the label
        /// comparisons to create a default element with its owner Id and wrap it in the fitting
        /// control. Any label or owner type without a matching branch leaves selectedDeviceControl
        /// null and the panel empty.
        /// </summary>
        private void comboBoxDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old editor is removed even when the new choice builds nothing, so the panel
            // never shows an editor for a different type.
            if (selectedDeviceControl != null)
            {
                stackPanelMain.Children.Remove(selectedDeviceControl);
            }
            selectedDeviceControl = null;

            // The combo holds plain strings, so SelectedValue is the chosen label, or null when
            // nothing is selected. C# string == compares by value, which is why comparing against
            // the label fields works.
            string selectedValue = nComboBoxType.SelectedValue as string;

            // The first block is an else-if chain, so at most one branch in it runs. From the
            // key-management test on, the tests are separate ifs and each is still checked.
            if (selectedValue == sCommandOutput)
            {
                if (parent is DSC)
                {
                    // Both command-output classes use the same editor control; only the element
                    // class depends on the parent kind.
                    CommandOutput ElementObj = new CommandOutput(sCommandOutput, 1, 1, parent.Id);
                    selectedDeviceControl = new CommandOutputPropControl(ElementObj, appObjects);
                }
                else if (parent is DSCNEO)
                {
                    DscNeoCommandOutput ElementObj = new DscNeoCommandOutput(sCommandOutput, 1, 1, parent.Id);
                    selectedDeviceControl = new CommandOutputPropControl(ElementObj, appObjects);
                }
            }
            else if (selectedValue == sDetector)
            {
                // The specific detector parent is tested before the general one, so a parent
                // matching both gets the specific detector class. Both branches cap the number and
                // partition inputs by the limits for the parent's CentralType.
                if (parent is DSC4401)
                {
                    DetectorDSC4020A ElementObj = new DetectorDSC4020A(sDetector, parent.Id, 1);
                    selectedDeviceControl = new DetectorPropControl(ElementObj, appObjects);
                    (selectedDeviceControl as DetectorPropControl).nUpDownNb.Max = DSCCentralInfo.maxNumberDetector((parent as DSC).CentralType);
                    (selectedDeviceControl as DetectorPropControl).nUpDownPartitionNb.Max = DSCCentralInfo.maxNumberPartition((parent as DSC).CentralType);
                }
                else if (parent is DSC)
                {
                    DSCDetector ElementObj = new DSCDetector(sDetector, parent.Id, 1);
                    selectedDeviceControl = new DetectorPropControl(ElementObj, appObjects);
                    (selectedDeviceControl as DetectorPropControl).nUpDownNb.Max = DSCCentralInfo.maxNumberDetector((parent as DSC).CentralType);
                    (selectedDeviceControl as DetectorPropControl).nUpDownPartitionNb.Max = DSCCentralInfo.maxNumberPartition((parent as DSC).CentralType);
                }
                else if (parent is Galaxy)
                {
                    // Detector editors for this parent kind receive an extra true flag; the same
                    // flag is passed to the module and keypad editors further down.
                    GalaxyDetector detectorObj = new GalaxyDetector(sDetector, parent.Id, 1, 1);
                    selectedDeviceControl = new GalaxyDetectorPropControl(detectorObj, appObjects, true);
                }
                else if (parent is Siemens)
                {
                    SiemensDetector detectorObj = new SiemensDetector(sDetector, parent.Id, 1, 1);
                    selectedDeviceControl = new SiemensDetectorPropControl(detectorObj, appObjects);
                }
                else if (selectedObject is VaryaDetectorGroup)
                {
                    VaryaDetectorPropControl dControl = new VaryaDetectorPropControl(new VaryaDetector(sDetector, selectedObject.Id, 1), appObjects);
                    // If the control is also a UserControlWithValidationInfo, the binding applied
                    // near the end of this method replaces this local value.
                    buttonAdd.IsEnabled = !dControl.hasError;
                    dControl.OnSubDeviceAdded += Errors;
                    selectedDeviceControl = dControl;

                }
                else
                {
                    // Fallback detector for parents and objects not caught by the tests above.
                    Detector detectorObj = new Detector(sDetector, parent.Id, 1);
                    selectedDeviceControl = new DetectorPropControl(detectorObj, appObjects);
                }
            }
            else if (selectedValue == sFLUCentralUnit)
            {


            }
            else if (selectedValue == sDoor)
            {
                if (parent is Siemens)
                {
                    Calsavex.NIS.Common.Door ElementObj;
                    ElementObj = new SiemensDoor(sDoor, parent.Id, 1);
                    // The door editor gets the door element type code, and its number and name
                    // fields are switched on explicitly.
                    selectedDeviceControl = new DoorPropControl(ElementObj, appObjects, (long)SimpleElementType.Door);
                    (selectedDeviceControl as DoorPropControl).nUpDownNb.IsEnabled = true;
                    (selectedDeviceControl as DoorPropControl).nTextBoxName.IsEnabled = true;
                }
            }
            else if (selectedValue == sDSCPartition)
            {
                if (parent is DSC)
                {
                    Partition ElementObj;
                    ElementObj = new Partition(sDSCPartition, parent.Id, 1);


                    selectedDeviceControl = new PartitionPropControl(ElementObj, appObjects);
                    (selectedDeviceControl as PartitionPropControl).nUpDownNb.Max = DSCCentralInfo.maxNumberPartition((parent as DSC).CentralType);
                }
            }
            else if (selectedValue == sPartition)
            {
                if (parent is Siemens)
                {
                    Partition ElementObj;
                    ElementObj = new SiemensArea(sPartition, parent.Id, 1);


                    selectedDeviceControl = new PartitionPropControl(ElementObj, appObjects);
                }
            }
            else if (selectedValue == sInput)
            {

                // Station inputs and outputs are owned by selectedObject rather than parent.
                if (selectedObject is StentofonStation)
                {
                    StentofonInput ElementObj = new StentofonInput(sInput, 1, selectedObject.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
            }
            else if (selectedValue == sDigitalInput)
            {
                // Each controller parent kind gets its own input class. The older two share the
                // simple numbered editor.
                if (parent is LANController)
                {
                    Calsavex.NIS.Common.LANControllerInput ElementObj;
                    ElementObj = new Calsavex.NIS.Common.LANControllerInput(sDigitalInput, 1, parent.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
                else if (parent is MPDUSocket)
                {
                    Calsavex.NIS.Common.MPDUSocketInput ElementObj;
                    ElementObj = new Calsavex.NIS.Common.MPDUSocketInput(sDigitalInput, 1, parent.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
                else if (parent is LanControllerV4)
                {
                    Calsavex.NIS.Common.LanControllerV4InputDigital ElementObj =
                        new Calsavex.NIS.Common.LanControllerV4InputDigital(sDigitalInput, 1, parent.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);

                }
            }
            else if (selectedValue == sOutput)
            {
                // The output class and editor depend on the owner. Parent kinds are tested before
                // the station check, except the newer controller, which comes after it.
                if (parent is Siemens)
                {
                    Calsavex.NIS.Common.Output ElementObj;
                    ElementObj = new Calsavex.NIS.Common.SiemensOutput(sOutput, 1, parent.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
                else if (parent is Galaxy)
                {
                    Calsavex.NIS.Common.GalaxyOutput outputObj = new Calsavex.NIS.Common.GalaxyOutput(sOutput, 1, parent.Id);
                    selectedDeviceControl = new GalaxyOutputPropControl(outputObj, appObjects);
                }
                else if (parent is LANController)
                {
                    Calsavex.NIS.Common.LANControllerOutput ElementObj;
                    ElementObj = new Calsavex.NIS.Common.LANControllerOutput(sOutput, 1, parent.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
                else if (selectedObject is StentofonStation)
                {
                    StentofonOutput ElementObj = new StentofonOutput(sOutput, 1, selectedObject.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
                else if (parent is LanControllerV4)
                {
                    Calsavex.NIS.Common.LanControllerV4Output ElementObj =
                        new Calsavex.NIS.Common.LanControllerV4Output(sOutput, 1, parent.Id);
                    selectedDeviceControl = new LanControllerV4OutputPropControl(ElementObj, appObjects);
                }
            }
            else if (selectedValue == sGalaxyGroup)
            {
                // Groups hang under selectedObject, whose Id passes through Convert.ToInt64 before
                // reaching the constructor.
                GalaxyGroup groupObj = new GalaxyGroup(sGalaxyGroup, Convert.ToInt64(selectedObject.Id), 1);
                selectedDeviceControl = new GalaxyPartitionPropControl(groupObj, appObjects);
            }
            else if (selectedValue == sAnalogInput)
            {
                if (parent is LANController)
                {
                    Calsavex.NIS.Common.LANControllerAnalogInput ElementObj;
                    ElementObj = new Calsavex.NIS.Common.LANControllerAnalogInput(sAnalogInput, 1, parent.Id);
                    selectedDeviceControl = new LANAnalogInputPropControl(ElementObj, appObjects);
                }
                else if (parent is LanControllerV4)
                {
                    Calsavex.NIS.Common.LanControllerV4AnalogInput ElementObj =
                        new Calsavex.NIS.Common.LanControllerV4AnalogInput(sAnalogInput, 9, parent.Id);
                    selectedDeviceControl = new LanControllerV4AnalogInputPropControl(ElementObj, appObjects);
                }
            }
            else if (selectedValue == sPWMOutput)
            {
                if (parent is LANController)
                {
                    Calsavex.NIS.Common.LANControllerPWMOutput ElementObj;
                    ElementObj = new Calsavex.NIS.Common.LANControllerPWMOutput(sPWMOutput, 1, parent.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
                else if (parent is LanControllerV4)
                {
                    Calsavex.NIS.Common.LanControllerV4PWMOutput ElementObj =
                        new Calsavex.NIS.Common.LanControllerV4PWMOutput(sPWMOutput, 1, parent.Id);
                    selectedDeviceControl = new SimpleElemWithNbPropControl(ElementObj, appObjects);
                }
            }
            else if (selectedValue == sSocket)
            {
                // Each socket parent kind has a matching pair of element class and editor; other
                // parents build nothing.
                if (parent is IPPowerSocket)
                {
                    selectedDeviceControl = new SocketPropControl(new Calsavex.NIS.Common.Socket(sSocket, 1, parent.Id), appObjects);
                }
                else if (parent is MPDUSocket)
                {
                    selectedDeviceControl = new SocketPropControlMpdu(new Calsavex.NIS.Common.SocketMpdu(sSocket, 1, parent.Id), appObjects);
                }
            }
            else if (selectedValue == sSensor)
            {
                if (parent is IPPowerSocket)
                {
                    selectedDeviceControl = new TemperatureSensorPropControl(new Calsavex.NIS.Common.TemperatureSensor(sSensor, 1, parent.Id), appObjects);
                }
                else if (parent is MPDUSocket)
                {
                    selectedDeviceControl = new TemperatureSensorPropControlMpdu(new Calsavex.NIS.Common.TemperatureSensorMpdu(sSensor, 1, parent.Id), appObjects);
                }
            }
            else if (selectedValue == sSensorI2c)
            {
                // The I2C sensor exists for two parent kinds, each with its own class and editor.
                if (parent is MPDUSocket)
                {
                    selectedDeviceControl = new TemperatureI2CPropControlMpdu(new Calsavex.NIS.Common.TemperatureI2CMpdu(sSensorI2c, 9, parent.Id), appObjects);
                }
                else if (parent is LanControllerV4)
                {
                    selectedDeviceControl = new LanControllerV4I2CSensorPropControl(
                        new Calsavex.NIS.Common.LanControllerV4I2CSensor(sSensorI2c, 12, parent.Id), appObjects);
                }
            }
            else if (selectedValue == sSensor1Wire)
            {
                if (parent is LanControllerV4)
                {
                    selectedDeviceControl = new LanControllerV4DsSensorPropControl(
                        new Calsavex.NIS.Common.LanControllerV4DsSensor(sSensor1Wire, 1, parent.Id), appObjects);
                }
            }
            else if (selectedValue == sGalaxyModuleDCM)
            {
                // The module and keypad take their default names from the dictionary, while the
                // RIO module below uses a fixed literal name.
                GalaxyDCMModule galaksiiModuleDCM = new GalaxyDCMModule(Translation.dictionary.Instance["modul"], parent.Id, 1, 1);
                selectedDeviceControl = new GalaxyDCMModulePropControl(galaksiiModuleDCM, appObjects, true);
            }
            else if (selectedValue == sGalaxyKeypad)
            {
                GalaxyKeypad galaksiiKeypad;

                galaksiiKeypad = new GalaxyKeypad(Translation.dictionary.Instance["keypad"], parent.Id, 1);

                selectedDeviceControl = new GalaxyKeypadPropControl(galaksiiKeypad, appObjects, true);
            }
            else if (selectedValue == sGalaxyRio)
            {
                GalaxyRioModule galaksiiRio;

                galaksiiRio = new GalaxyRioModule("RIO", parent.Id, 1, 0, 0);
                selectedDeviceControl = new GalaxyRIOModulePropControl(galaksiiRio, appObjects, true);
            }
            // Independent test: if it matches, it replaces any editor built earlier in this
            // method.
            if (selectedValue == sKeyManagement)
            {
                // The key-management editor receives the database parent instead of appObjects.
                Hartmann key = new Hartmann(sKeyManagement, parent.Id, parent as HartmannDataBase, 0);
                selectedDeviceControl = new HartmannPropControl(key, parent as HartmannDataBase);
            }
            // Requires both the label and the parent type. The controller starts with a literal
            // default address string.
            if ((selectedValue == sControler) && (parent is KaDeSystem))
            {
                KaDeControlerD controler = new KaDeControlerD(sControler, "192.168.1.1", parent.Id);
                selectedDeviceControl = new KaDeControlerPropControl(controler, appObjects);
            }
            // The same group editor is built whether the owner is an access system or another
            // element group. The new group's owner is selectedObject.
            if (selectedValue == sVirtualGroup)
            {
                if(selectedObject is AccessSystem)
                {
                    ElementGroup controler = new ElementGroup(sVirtualGroup, selectedObject.Id);
                    selectedDeviceControl = new ElementGroupControl(controler, appObjects);
                }
                else if(selectedObject is ElementGroup)
                {
                    ElementGroup controler = new ElementGroup(sVirtualGroup, selectedObject.Id);
                    selectedDeviceControl = new ElementGroupControl(controler, appObjects);
                }
            }
            // The line label is shared by two system kinds, and the branch is picked by
            // selectedObject's type. The second kind names the line after its owner, so an owner
            // named "C1" gives "C1-" followed by Texts.Line, and Cable is set to Texts.Default.
            if (selectedValue == sVAlertLine)
            {
                if (selectedObject is VAlert)
                {
                    VAlert valert = selectedObject as VAlert;
                    VAlertLine line = new VAlertLine(Translation.Texts.Line,1, selectedObject.Id);
                    selectedDeviceControl = new VAlertLinePropControl(line, appObjects, valert, true);
                }
                else if(selectedObject is ListecCentral)
                {
                    ListecCentral listecCentral = selectedObject as ListecCentral;
                    ListecLine linePlate = new ListecLine(selectedObject.Name+"-"+Translation.Texts.Line, 1, selectedObject.Id);
                    linePlate.Cable= Translation.Texts.Default;
                    selectedDeviceControl = new ListecLinePropControl(linePlate, appObjects, listecCentral, true);
                }
            }
            // The sensor editor is built only when selectedObject is the alarm system type. Any
            // other owner leaves no editor.
            if (selectedValue == sVAlertSensor)
            {
                if(selectedObject is VAlert)
                {
                    VAlert valert = selectedObject as VAlert;
                    VAlertSensor sensor = new VAlertSensor(Translation.Texts.Sensor,1, selectedObject.Id);
                    selectedDeviceControl = new VAlertSensorPropControl(sensor, appObjects, valert, true);
                }
            }

            // Each location label creates its concrete location under selectedObject and views it
            // through the common location base type, so one editor control serves all six kinds.
            if(selectedValue == sAscomLocationBed)
            {
                AscomNismBed bed = new AscomNismBed(sAscomLocationBed, selectedObject.Id);
                AscomNismLocation locationMod = bed as AscomNismLocation;
                selectedDeviceControl = new AscomNISMLocationPropControl(locationMod, appObjects);
            }
            if (selectedValue == sAscomLocationBuilding)
            {
                AscomNismBuilding building = new AscomNismBuilding(sAscomLocationBuilding, selectedObject.Id);
                AscomNismLocation locationMod = building as AscomNismLocation;
                selectedDeviceControl = new AscomNISMLocationPropControl(locationMod, appObjects);
            }
            if (selectedValue == sAscomLocationCorridor)
            {
                AscomNismCorridor corridor = new AscomNismCorridor(sAscomLocationCorridor, selectedObject.Id);
                AscomNismLocation locationMod = corridor as AscomNismLocation;
                selectedDeviceControl = new AscomNISMLocationPropControl(locationMod, appObjects);
            }
            if (selectedValue == sAscomLocationFloor)
            {
                AscomNismFloor floor = new AscomNismFloor(sAscomLocationFloor, selectedObject.Id);
                AscomNismLocation locationMod = floor as AscomNismLocation;
                selectedDeviceControl = new AscomNISMLocationPropControl(locationMod, appObjects);
            }
            if (selectedValue == sAscomLocationRoom)
            {
                AscomNismRoom room = new AscomNismRoom(sAscomLocationRoom, selectedObject.Id);
                AscomNismLocation locationMod = room as AscomNismLocation;
                selectedDeviceControl = new AscomNISMLocationPropControl(locationMod, appObjects);
            }
            if (selectedValue == sAscomLocationToilet)
            {
                AscomNismToilet toilet = new AscomNismToilet(sAscomLocationToilet, selectedObject.Id);
                AscomNismLocation locationMod = toilet as AscomNismLocation;
                selectedDeviceControl = new AscomNISMLocationPropControl(locationMod, appObjects);
            }
            if (selectedValue == sPhoneUser)
            {
                // Phone users and phone groups start with PhoneNumber "0". Their editors are among
                // those that get SetProp on Add.
                Calsavex.NIS.Common.UnitePhone unitePhone = new UnitePhone(sPhoneUser,selectedObject.Id) { PhoneNumber = "0" };
                selectedDeviceControl = new AscomUnitePhonePropControl(unitePhone, appObjects);

            }
            if (selectedValue == sPhoneGroup)
            {
                Calsavex.NIS.Common.UnitePhoneGroup unitePhoneGroup = new UnitePhoneGroup(sPhoneGroup, selectedObject.Id) { PhoneNumber = "0" };
                selectedDeviceControl = new AscomUnitePhoneGroupPropControl(unitePhoneGroup,appObjects);
                
            }

            // Shows the new editor only if one was built.
            if (selectedDeviceControl != null)
            {
                // For validating editors, Add's IsEnabled is bound two-way to the editor's
                // hasError property, so it follows whatever that property reports. SetBinding
                // replaces any earlier local value, such as the one set for the group-based
                // detector.
                if(selectedDeviceControl is UserControlWithValidationInfo)
                {
                    Binding b = new Binding
                    {
                        Path = new PropertyPath("hasError"),
                        Mode = BindingMode.TwoWay,
                        Source = selectedDeviceControl as UserControlWithValidationInfo
                    };
                    BindingOperations.SetBinding(buttonAdd, IsEnabledProperty, b);
                }
                stackPanelMain.Children.Add(selectedDeviceControl);
                // Aligns the editor to the top of its slot in the panel.
                selectedDeviceControl.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        /// <summary>
        /// Runs when the group-based detector control raises OnSubDeviceAdded. It changes Add only
        /// when the current editor is a central-unit editor, copying that editor's hasError into
        /// IsEnabled; otherwise it does nothing.
        /// </summary>
        private void Errors(object sender, EventArgs e)
        {
            if ((selectedDeviceControl) is VaryaCentralUnitPropControl frame)
            {
                buttonAdd.IsEnabled= frame.hasError ? true : false;
            }
                
        }

        /// <summary>
        /// Detaches from the static event, as the Add handler does, then calls DoClose without
        /// touching DialogResult or NewDevicesList.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            UserControlWithValidationInfo.OnValidationPropertyChanged -= OnValid;
            DoClose();
        }


   
    }
}
