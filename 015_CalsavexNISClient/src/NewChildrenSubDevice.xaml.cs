/*
 * Tool window that adds one child element under a given parent. The constructor stores the parent
 * and the app object list, then fills the type combo box with localized type names chosen by the
 * parent's runtime type. Selecting an entry swaps in a property control preloaded with a new
 * object of that type, and when that control is a UserControlWithValidationInfo, the Add button's
 * enabled state is bound to it. Clicking Add collects the control's NewDevices into NewDevicesList
 * and closes the window with a true DialogResult when that list is not null. The localized type
 * names double as keys, since the selection handler compares the selected string against the same
 * fields used to fill the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewChildrenSubDevice.xaml
    /// </summary>
    public partial class NewChildrenSubDevice : ToolWindowBase
    {
        /// <summary>
        /// Property control currently shown in mainGrid; it is replaced on every selection change.
        /// </summary>
        UserControl selectedDeviceControl;

        public NewChildrenSubDevice()
        {
            InitializeComponent();
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            buttonAdd.Content = Translation.dictionary.Instance["Add"];
            Title = Translation.dictionary.Instance["New element"];
        }

        #region var
        private Common.SystemElem parent;
        List<Common.AppObject> appObjects;

        /// <summary>
        /// These strings are shown in the combo box and also compared in
        /// CbSubDevices_SelectionChanged, so the fill and the handler must use the same fields.
        /// </summary>
        string sAscomLocationBed = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Bed"];
        string sAscomLocationBuilding = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Building"];
        string sAscomLocationCorridor = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Corridor"];
        string sAscomLocationFloor = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Floor"];
        string sAscomLocationRoom = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Room"];
        string sAscomLocationToilet = Translation.dictionary.Instance["Location"] + "_" + Translation.dictionary.Instance["Toilet"];


        string sReader = Translation.dictionary.Instance["Reader"];
        string sZone = Translation.dictionary.Instance["Zone"];
        string sSensor = Translation.dictionary.Instance["Sensor"];

        #endregion

        /// <summary>
        /// Uses an else-if chain, so only the first matching parent type adds items; a parent of
        /// any other type leaves the list empty with nothing selected.
        /// </summary>
        private void FillSubDevicesItems()
        {
            cbSubDevices.Items.Clear();
            if (parent is Common.GalaxyDCMModule)
            {
                cbSubDevices.Items.Add(sReader);
            }
            else if (parent is Common.ListecLine)
            {
                // A sensor is offered only while the line has fewer ListecSensor children than
                // MaxSensorsOnLine, so a full line gets an empty list.
                if (GlobalMethods.FindAllChildren(parent, appObjects).OfType<Common.ListecSensor>().Count() < Common.Essential.Integrations.Listec.ProtocolInfo.ListecTools.MaxSensorsOnLine)
                {
                    cbSubDevices.Items.Add(sSensor);
                }
            }
            else if (parent is Common.ListecGroup)
            {
                Common.ListecGroup g = parent as Common.ListecGroup;
                // Only groups of type Mepa accept zones; other groups get an empty list.
                if (g.GroupType == Common.Essential.Integrations.Listec.ProtocolInfo.ListecElementType.Mepa)
                {
                    cbSubDevices.Items.Add(sZone);
                }
            }
            else if (parent is Common.AscomNismRoom)
            {
                cbSubDevices.Items.Add(sAscomLocationBed);
                cbSubDevices.Items.Add(sAscomLocationToilet);
            }
            else if (parent is Common.AscomNismBuilding)
            {
                cbSubDevices.Items.Add(sAscomLocationFloor);
                cbSubDevices.Items.Add(sAscomLocationCorridor);
                cbSubDevices.Items.Add(sAscomLocationRoom);
                cbSubDevices.Items.Add(sAscomLocationBed);
                cbSubDevices.Items.Add(sAscomLocationToilet);
            }
            else if (parent is Common.AscomNismFloor)
            {
                cbSubDevices.Items.Add(sAscomLocationCorridor);
                cbSubDevices.Items.Add(sAscomLocationRoom);
                cbSubDevices.Items.Add(sAscomLocationBed);
                cbSubDevices.Items.Add(sAscomLocationToilet);
            }
            else if (parent is Common.AscomNismCorridor)
            {
                cbSubDevices.Items.Add(sAscomLocationRoom);
                cbSubDevices.Items.Add(sAscomLocationBed);
                cbSubDevices.Items.Add(sAscomLocationToilet);
            }
            else if (parent is Common.AscomNismLocation)
            {
                // A generic location parent is the only case offering Building.
                cbSubDevices.Items.Add(sAscomLocationBed);
                cbSubDevices.Items.Add(sAscomLocationBuilding);
                cbSubDevices.Items.Add(sAscomLocationCorridor);
                cbSubDevices.Items.Add(sAscomLocationFloor);
                cbSubDevices.Items.Add(sAscomLocationRoom);
                cbSubDevices.Items.Add(sAscomLocationToilet);
            }

            if (cbSubDevices.Items.Count > 0)
            {
                // Setting the index raises SelectionChanged, which builds the first property
                // control straight away.
                cbSubDevices.SelectedIndex = 0;
            }
        }



        public NewChildrenSubDevice(Common.SystemElem parent, List<Common.AppObject> appObjects)
            : this()
        {
            // Both fields must be set before FillSubDevicesItems, which reads them.
            this.parent = parent;
            this.appObjects = appObjects;

            cbSubDevices.Title = Translation.dictionary.Instance["New device type:"];



            // The handler is attached before the fill so that the default selection made there
            // creates the initial control.
            cbSubDevices.SelectionChanged += CbSubDevices_SelectionChanged;
            FillSubDevicesItems();
            DataContext = this;
        }

        private void CbSubDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Removing the old control keeps the current one as the grid's child that
            // buttonAdd_Click reads through Children[0].
            if (selectedDeviceControl != null)
            {
                mainGrid.Children.Remove(selectedDeviceControl);
            }
            selectedDeviceControl = null;
            // A null or unmatched selection leaves selectedDeviceControl null, so nothing is added
            // to the grid.
            string str = cbSubDevices.SelectedValue as string;

            if (str == sReader)
            {
                // The cast holds because sReader is offered only for GalaxyDCMModule parents. The
                // reader takes the parent's ParentId, the module's ModuleNb and literal 1s for its
                // other numbers.
                selectedDeviceControl = new GalaxyDCMReaderPropControl(new Common.GalaxyDCMReader(sReader, parent.ParentId, 1, ((Common.GalaxyDCMModule)parent).ModuleNb, 1), appObjects, true);
            }
            // These ifs are not chained with else, so each is tested; the parent-type checks guard
            // the casts.
            if (str == sSensor && parent is Common.ListecLine) //create sensor
            {
                // The name is the line's name plus "-" plus the translated sensor text, and the
                // line's Nb is passed through.
                var newSensor = new Common.ListecSensor(parent.Name + "-" + Translation.Texts.Sensor, parent.Id, 1, 1, ((Common.ListecLine)parent).Nb);
                newSensor.DeviceElementInformation = "";
                selectedDeviceControl = new ListecSensorPropControl(newSensor, appObjects);
                (selectedDeviceControl as ListecSensorPropControl).nTextBoxAddress.IsEnabled = true;
            }
            // Each Ascom element is named after its combo text, takes parent.Id and is edited with
            // the same AscomNISMLocationPropControl.
            if (str == sAscomLocationBed)
            {
                var newElem = new Common.AscomNismBed(sAscomLocationBed, parent.Id);
                selectedDeviceControl = new AscomNISMLocationPropControl(newElem, appObjects);
            }
            if (str == sAscomLocationBuilding)
            {
                var newElem = new Common.AscomNismBuilding(sAscomLocationBuilding, parent.Id);
                selectedDeviceControl = new AscomNISMLocationPropControl(newElem, appObjects);
            }
            if (str == sAscomLocationCorridor)
            {
                var newElem = new Common.AscomNismCorridor(sAscomLocationCorridor, parent.Id);
                selectedDeviceControl = new AscomNISMLocationPropControl(newElem, appObjects);
            }
            if (str == sAscomLocationFloor)
            {
                var newElem = new Common.AscomNismFloor(sAscomLocationFloor, parent.Id);
                selectedDeviceControl = new AscomNISMLocationPropControl(newElem, appObjects);
            }
            if (str == sAscomLocationRoom)
            {
                var newElem = new Common.AscomNismRoom(sAscomLocationRoom, parent.Id);
                selectedDeviceControl = new AscomNISMLocationPropControl(newElem, appObjects);
            }
            if (str == sAscomLocationToilet)
            {
                var newElem = new Common.AscomNismToilet(sAscomLocationToilet, parent.Id);
                selectedDeviceControl = new AscomNISMLocationPropControl(newElem, appObjects);
            }
            if (str == sZone && parent is Common.ListecGroup)
            {
                Common.ListecZone newZone = null;
                // Takes the lowest zone number not yet used under this group, searching up to
                // MaxZones.
                int freeNumberForZone = GetfreeNumberforSimpleElem<Common.ListecZone>(Common.Essential.Integrations.Listec.ProtocolInfo.ListecTools.MaxZones);
                newZone = new Common.ListecZone(Translation.Texts.Zone, parent.Id, freeNumberForZone);

                selectedDeviceControl = new ListecZonePropControl(newZone, appObjects);
            }

            if (selectedDeviceControl != null)
            {
                if (selectedDeviceControl is UserControlWithValidationInfo)
                {
                    // IsEnabled follows the control's hasError property directly, with no
                    // converter, in both directions.
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
                    binding.Path = new PropertyPath("hasError");
                    binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                    binding.Source = (selectedDeviceControl as UserControlWithValidationInfo);
                    System.Windows.Data.BindingOperations.SetBinding(buttonAdd, Button.IsEnabledProperty, binding);
                }
                mainGrid.Children.Add(selectedDeviceControl);
                selectedDeviceControl.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        /// <summary>
        /// Returns the lowest number in 1..maxVal not used as Nb by a T child of the parent.
        /// Example: existing numbers 1, 2 and 4 with maxVal 8 give 3. With a null parent, no such
        /// children, or all of 1..maxVal taken, it returns 1.
        /// </summary>
        private int GetfreeNumberforSimpleElem<T>(int maxVal) where T : Common.SimpleElemWithNb
        {
            int freeNumber = 1;
            if (parent != null)
            {
                var linearray = GlobalMethods.FindAllChildren(parent, appObjects).OfType<T>().Select(x => x.Nb).ToList();

                if (linearray.Count > 0)
                {
                    for (int i = 1; i <= maxVal; i++)
                    {
                        if (!linearray.Contains(i))
                        {
                            freeNumber = i;
                            break;
                        }
                    }
                }
            }
            return freeNumber;
        }


        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Nothing can be added when no type was offered or selected.
            if (mainGrid.Children.Count == 0)
            {
                return;
            }
            // Only location controls get an explicit SetProp before NewDevices is read.
            if (mainGrid.Children[0] is AscomNISMLocationPropControl)
            {
                ((AscomNISMLocationPropControl)mainGrid.Children[0]).SetProp();
            }
            // Assumes the shown control implements INewDevice; a null list leaves the window open.
            newDevicesList = ((INewDevice)mainGrid.Children[0]).NewDevices;
            if (newDevicesList != null)
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Stays null until Add gets a non-null list from the property control.
        /// </summary>
        List<Common.AppObject> newDevicesList;
        public List<Common.AppObject> NewDevicesList { get { return newDevicesList; } }
    }
}
