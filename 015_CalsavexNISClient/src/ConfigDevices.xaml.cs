/*
 * Runs the device configuration page: it loads the client's app objects from the server, shows
 * them in nAppObjectsTree, and places an editor for the current selection in StackPanelDet. Every
 * handler works on the shared appObjects list. Adding, deleting, file imports, panel downloads and
 * server pushes change or replace that list, then CheckDevicesNumber recounts licensed objects
 * before DisplayLicenseDevices refreshes the license text and, when asked, the tree. A second
 * tree, streamTree, lists QUASAREN entries and streams; its checkboxes are loaded from the
 * selection's StreamIds and written back before the selection changes and on save. OnSave
 * validates the open editor, lets it write its values back and merges pending Polon 4000 results,
 * then Save sends either the whole list or a Polon6000 packet built from an open import window.
 * State changes pushed by the server reach the page through ProcessSetState only while the control
 * is loaded.
 */
using NorroTor.Interfaces;
using Obvaria.Interfaces;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Devices.QUASAREN;
using Calsavex.NIS.Client.Devices.SAIK;
using Calsavex.NIS.Client.PolonFactory;
using Calsavex.NIS.Client.PolonFactory.P6000;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Essential.Integrations;
using Calsavex.NIS.Common.Essential.Integrations.ASCOM.NISM;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Listec;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
using Calsavex.NIS.Common.Saik;
using ZENRIREN.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Varya.Interfaces;
using Stream = Calsavex.NIS.Common.Stream;

namespace Calsavex.NIS.Client
{
    public partial class ConfigDevices : CfgControl
    {
        /// <summary>
        /// Backs connectionStatus. Every change of the value runs OnConnectionStatusChanged, which
        /// passes it on to the open sensor or analog-input editor. SetState(AppObject) writes the
        /// negation of the selected object's IsConnected here, so selecting a disconnected object
        /// stores true.
        /// </summary>
        public static readonly DependencyProperty connectionStatusProperty = DependencyProperty.Register("connectionStatus", typeof(bool), typeof(ConfigDevices), new PropertyMetadata(false, OnConnectionStatusChanged));
        /// <summary>
        /// Import window of the Polon6000 configuration in progress. It is created by
        /// button_XML_Click or button_Actualise_Click, read by Save through
        /// IfPolon6000ElementsExists, and set back to null after a Polon6000 save or by
        /// CancelPolon6000Conf.
        /// </summary>
        Polon6000DeviceConfigurationWindow polonConfWindow;
        /// <summary>
        /// Working list of every device and element on the page. Handlers either edit it in place
        /// (add, remove, stream shots) or replace it outright (file updates, Galaxy configuration,
        /// ActualiseDevices, device updates). Save sends this list to the server.
        /// </summary>
        public List<AppObject> appObjects;
        /// <summary>
        /// Deep copy made by Cloner in InitControl and again in every Save. Deletions and the
        /// server-pushed AddDev and DelDev change it in step with appObjects, so it holds the same
        /// objects after each of these calls.
        /// </summary>
        List<AppObject> copyOfAppObjects;
        /// <summary>
        /// Items shown in streamTree. InitializeStreamTree rebuilds it from appObjects whenever
        /// devices are added or removed, and CleanLists hands it to streamTree.RemoveAsync.
        /// </summary>
        List<AppObject> quasarenObjects;
        /// <summary>
        /// Systems selected when the permanent-disconnection checkbox was last shown, each paired
        /// with its ifPermanentConnection value at that time. RestoreConnection uses the stored
        /// values to undo clicks, and SaveConnection re-pairs each system with its current value
        /// when the page is saved.
        /// </summary>
        private List<KeyValuePair<CommonSystem, bool>> _systems;

        /// <summary>
        /// if true license is exceeded by elements
        /// </summary>
        bool devicesLicenseExceeded = false;
        /// <summary>
        /// maximum 64K
        /// </summary>
        private ushort devicesCounter = 0;
        /// <summary>
        /// Gate for nComboBoxViewType_SelectionChanged. On the first InitControl it is still false
        /// while the combo is cleared and filled, so the items added by AddViewType do not rebuild
        /// the tree. It is set true at the end of InitControl and again by DisplayLicenseDevices
        /// before it changes the selected view.
        /// </summary>
        bool CanSetPolonViewType;
        /// <summary>
        /// Editor currently hosted in StackPanelDet, or null after a deletion. The validation
        /// properties, OnConnectionStatusChanged, SelectAppObject and OnSave all inspect it by its
        /// concrete type, and the CDG file update reads the detector count from its view model.
        /// </summary>
        private UserControl selectedDeviceControl;
        /// <summary>
        /// Clone of the Polon or Polon6000 central taken before an import. The factories work on
        /// this clone instead of the live object, DisplayXMLConfiguration reselects its Id in the
        /// tree, and OnSave checks whether it is a Polon before merging Polon 4000 results.
        /// </summary>
        private AppObject copySelectedObject;
        public bool connectionStatus
        {
            get { return (bool)GetValue(connectionStatusProperty); }
            set { SetValue(connectionStatusProperty, value); }
        }

        /// <summary>
        /// Forwards the new value to Enable on the open editor when it is one of seven sensor or
        /// analog-input editors. Any other editor, or no editor at all, is left unchanged because
        /// every type test fails. For example, SetState on a disconnected object stores true, so a
        /// LANAnalogInputPropControl gets Enable(true).
        /// </summary>
        static void OnConnectionStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControl ob = (d as ConfigDevices).selectedDeviceControl;
            if (ob is LANAnalogInputPropControl)
            {
                (ob as LANAnalogInputPropControl).Enable((bool)e.NewValue);
            }
            else if (ob is TemperatureSensorPropControl)
            {
                (ob as TemperatureSensorPropControl).Enable((bool)e.NewValue);
            }
            else if (ob is TemperatureSensorPropControlMpdu)
            {
                (ob as TemperatureSensorPropControlMpdu).Enable((bool)e.NewValue);
            }
            else if (ob is TemperatureI2CPropControlMpdu)
            {
                (ob as TemperatureI2CPropControlMpdu).Enable((bool)e.NewValue);
            }
            else if (ob is LanControllerV4DsSensorPropControl)
            {
                (ob as LanControllerV4DsSensorPropControl).Enable((bool)e.NewValue);
            }
            else if (ob is LanControllerV4AnalogInputPropControl)
            {
                (ob as LanControllerV4AnalogInputPropControl).Enable((bool)e.NewValue);
            }
            else if (ob is LanControllerV4I2CSensorPropControl)
            {
                (ob as LanControllerV4I2CSensorPropControl).Enable((bool)e.NewValue);
            }
        }

        /// <summary>
        /// Selection copied from the tree in nAppObjectsTree_SelectionChanged. It can hold one or
        /// several objects. RemoveSelectedAppObjects reads it to decide what to delete and then
        /// sets it to null, which also prevents Save from storing stream settings into deleted
        /// objects.
        /// </summary>
        public List<AppObject> SelectedAppObjects
        {
            get { return (List<AppObject>)GetValue(SelectedAppObjectsProperty); }
            set { SetValue(SelectedAppObjectsProperty, value); }
        }

        public static readonly DependencyProperty SelectedAppObjectsProperty = DependencyProperty.Register
            (
            "SelectedAppObjects",
            typeof(List<AppObject>),
            typeof(ConfigDevices),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Reads Polon 4000 XML exports for button_XML_Click. Its WasReadingXML flag tells
        /// nAppObjectsTree_XXX and OnSave to merge the results into appObjects through
        /// ActualizePolonConfiguration.
        /// </summary>
        public Polon_4000_Factory Polon4000_Factory = new Polon_4000_Factory();
        /// <summary>
        /// Shared by every Polon6000DeviceConfigurationWindow. SetRefer must be called with the
        /// cloned central, a cloned list and the file path before each window is created, because
        /// the window is built from this factory.
        /// </summary>
        public XMLPolon_6000_Factory Polon6000_Factory = new XMLPolon_6000_Factory();




        /// <summary>
        /// Hint placed below the editors of DSC, Polon, Polon6000, TinyControlDevice, MPDUSocket
        /// and LanControllerV4 objects. A single instance is reused, so ShowPropControl adds it
        /// again after each clear of StackPanelDet. SetState(StateChangePacket) shows or hides it
        /// when the selected object's state changes.
        /// </summary>
        private Label l = new Label()
        {
            Content = new TextBlock()
            {
                TextWrapping = TextWrapping.WrapWithOverflow,
                Text = Translation.dictionary.Instance["The new elements will be active after permanent disconnection and reconnection to the device."],
                Foreground = (Brush)new BrushConverter().ConvertFromString("#FFFF7200")
            }
        };
        /// <summary>
        /// Hint placed below KantechServer and KantechRestServer editors. Like l, it is one reused
        /// instance whose visibility follows the state packets of the selected server.
        /// </summary>
        private Label labelKantechVersion = new Label()
        {
            Content = new TextBlock()
            {
                TextWrapping = TextWrapping.WrapWithOverflow,
                Text = Translation.dictionary.Instance["Restart service after changing version of Kantech."],
                Foreground = (Brush)new BrushConverter().ConvertFromString("#FFFF7200")
            }
        };
        /// <summary>
        /// Four labels that ShowStatusWindow adds to StackPanelDet while a configuration is being
        /// read. DisplayStatus fills them in and HideStatusWindow removes them.
        /// </summary>
        public LabelStatus lStatus = new LabelStatus();
        public ConfigDevices()
        {
            // The named controls that InitControl uses only exist after InitializeComponent, so it
            // must run first.
            InitializeComponent();
            InitControl();
        }

        /// <summary>
        /// Also called by OnRefresh. It reloads everything from the server and resets button
        /// visibility, so any unsaved edits in the current list are discarded.
        /// </summary>
        private void InitControl()
        {
            // Fetches a fresh list from the server through the shared message sender. This
            // replaces the previous appObjects reference, which makes it the source for the copy
            // and both trees below.
            appObjects = Common.ClientSide.MessagesSender.Instance.GetAppObjects();

            // The count must be made before DisplayLicenseDevices, because the label shows
            // devicesCounter and the surplus message depends on devicesLicenseExceeded.
            CheckDevicesNumber(appObjects);

            SetTexts();

            // Snapshot of the list as loaded. Deletions and server pushes keep it in step with
            // appObjects afterwards.
            copyOfAppObjects = Cloner.CloneDevices(appObjects);
            // With updateTree true this also updates nAppObjectsTree from the new list. The Init
            // call further down then initialises the tree again with the possibly re-sorted list.
            DisplayLicenseDevices(appObjects, true);

            // Every action button starts hidden. SelectAppObject later shows the ones that apply
            // to the type of the chosen object.
            button_XML.Visibility = Visibility.Hidden;
            nComboBoxViewType.Visibility = Visibility.Hidden;
            button_Add.Visibility = Visibility.Hidden;
            button_Del.Visibility = Visibility.Hidden;
            button_Actualise.Visibility = Visibility.Hidden;
            btnFileActualise.Visibility = Visibility.Hidden;
            streamShotButton.Visibility = Visibility.Hidden;
            editStreamShotButton.Visibility = Visibility.Hidden;
            galaxyConfiguration.Visibility = Visibility.Hidden;
            button_subElementAdd.Visibility = Visibility.Hidden;
            streamTree.Visibility = Visibility.Hidden;
            stackDeviceElementInfo.Visibility = Visibility.Hidden;

            // Built before the main tree, so the stream tab's visibility already matches the new
            // list when the first selection arrives.
            InitializeStreamTree();

            // Passed by ref. When a Galaxy with sortByName produces a sorted list, appObjects
            // itself is replaced by that list before the tree is initialised.
            SortOtherThanDefault(ref appObjects);
            nAppObjectsTree.Init(appObjects, false, true);
            nAppObjectsTree.VisibleOnRefresh += ShowControlsOnRefreshTree;
            nComboBoxViewType.Title = Translation.dictionary.Instance["Select view type"];
            // Cleared before AddViewType runs, so repeated InitControl calls start from an empty
            // combo and do not keep view names from an earlier list.
            nComboBoxViewType.Items.Clear();
            AddViewType();
            CanSetPolonViewType = true;
        }

        /// <summary>
        /// Raised by the tree after it refreshes, with the flag used to enable or disable the page.
        /// When a search is active it also returns focus to the search box and puts the caret after
        /// the last character, so the user can keep typing.
        /// </summary>
        void ShowControlsOnRefreshTree(object sender, bool e)
        {
            this.SetStateControls(e);
            if (!String.IsNullOrEmpty(nAppObjectsTree.searchTextBox.Text))
            {
                nAppObjectsTree.searchTextBox.Focus();
                nAppObjectsTree.searchTextBox.textBox.Focus();
                nAppObjectsTree.searchTextBox.textBox.SelectionStart = nAppObjectsTree.searchTextBox.Text.Length;
            }
        }

        /// <summary>
        /// Only when the list holds a Galaxy does it fetch the tree-sorted list from the server.
        /// Every Galaxy in that list with sortByName sorts the whole fetched list, and the last
        /// such result wins. If no Galaxy sorts, or the sort returns an empty list, the ref
        /// argument is left as it was. The return value is the same list that the ref argument ends
        /// up holding.
        /// </summary>
        private List<AppObject> SortOtherThanDefault(ref List<AppObject> appObjects)
        {
            List<AppObject> appObjectsGetFromServer;
            List<AppObject> newSortedElement = new List<AppObject>();
            if (appObjects.Exists(dev => dev is Galaxy))
            {
                appObjectsGetFromServer = Common.ClientSide.MessagesSender.Instance.GetAppObjectsSortedByTree();
                appObjectsGetFromServer.ForEach(x =>
                {
                    if ((x is Galaxy galaxy) && galaxy.sortByName)
                    {
                        newSortedElement = (x as Galaxy).SortListByNumberOfElements(appObjectsGetFromServer);
                    }
                });
            }
            // An empty sort result keeps the original list. For example, a Galaxy whose sortByName
            // is false leaves appObjects exactly as the server first returned it.
            if (newSortedElement.Count > 0)
            {
                appObjects = newSortedElement;
            }
            return appObjects;
        }
        /// <summary>
        /// Offers Zone view when the list holds only Polon6000 zones, Line view when it holds only
        /// lines, and both when it holds both. With neither kind, or with no list, the combo is
        /// hidden. Each name is added only if it is missing, so repeated calls do not duplicate
        /// items.
        /// </summary>
        private void AddViewType()
        {
            if (appObjects != null)
            {
                if (appObjects.Any(x => x is Polon6000Zone) && !appObjects.Any(x => x is Polon6000Line))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                        // Setting SelectedIndex raises nComboBoxViewType_SelectionChanged. That
                        // handler rebuilds the tree only once CanSetPolonViewType is true.
                        nComboBoxViewType.SelectedIndex = 0;
                        nComboBoxViewType.Visibility = Visibility.Visible;
                    }
                }
                else if (appObjects.Any(x => x is Polon6000Line) && !appObjects.Any(x => x is Polon6000Zone))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                        nComboBoxViewType.SelectedIndex = 0;
                    }
                    // Unlike the zone-only branch, this sets the combo visible even when Line view
                    // was already present.
                    nComboBoxViewType.Visibility = Visibility.Visible;
                }
                else if (appObjects.Any(x => x is Polon6000Line) && appObjects.Any(x => x is Polon6000Zone))
                {
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                    }
                    if (!nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                    {
                        nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                    }
                    // Index 1 is picked only when the combo was collapsed. If both names were
                    // added by this call, Zone view comes first, so index 1 is Line view.
                    if (nComboBoxViewType.Visibility == Visibility.Collapsed)
                    {
                        nComboBoxViewType.Visibility = Visibility.Visible;
                        nComboBoxViewType.SelectedIndex = 1;
                    }
                }
                else
                {
                    nComboBoxViewType.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                nComboBoxViewType.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Fills button and label captions from the translation dictionary. The LED caption follows
        /// the tree's current IsConnectionStatus, using the same rule as LED_Click.
        /// </summary>
        private void SetTexts()
        {
            permanentDisconnectionCB.Content = Translation.dictionary.Instance["Permanently disconnected"];
            button_New.Content = Translation.dictionary.Instance["New device"];
            button_Add.Content = Translation.dictionary.Instance["New element"];
            button_Del.Content = Translation.dictionary.Instance["Remove"];
            button_Actualise.Content = Translation.dictionary.Instance["Update"];
            btnFileActualise.Content = Translation.dictionary.Instance["Update"];
            streamShotButton.Content = Translation.dictionary.Instance["Create view"];
            editStreamShotButton.Content = Translation.dictionary.Instance["Edit"];
            button_subElementAdd.Content = Translation.dictionary.Instance["New element"];

            TextBlockDetails.Text = Translation.dictionary.Instance["Details"];
            TextBlockRelatedStreams.Text = Translation.dictionary.Instance["RelatedStreams"];

            lblInformation.Content = Translation.dictionary.Instance["Information"];
            ButtonNMSRDP.Content = Translation.dictionary.Instance["Remote configuration"];

            LED.Content = nAppObjectsTree.IsConnectionStatus ? Translation.dictionary.Instance["Hide state"] : Translation.dictionary.Instance["Show state"];
        }

        #region [Property]
        /// <summary>
        /// True only when a Polon6000 import window exists and holds at least one result. Save uses
        /// this to decide between the Polon6000 packet and a plain list save.
        /// </summary>
        private bool IfPolon6000ElementsExists
        {
            get
            {
                var exists = false;
                if (polonConfWindow != null)
                {
                    if (this.polonConfWindow.AppObjectsResult.Count > 0)
                    {
                        exists = true;
                    }
                    else
                    {
                        exists = false;
                    }
                }
                return exists;
            }
        }

        /// <summary>
        /// False only when the open editor is one of the seven sensor or analog-input editors and
        /// it reports AllSetProperly as false. Any other editor, or none, passes. It is checked
        /// before creating devices, on mouse presses over the page, and before saving.
        /// </summary>
        bool checkIfAnalogInputConfigurationIsOk
        {
            get
            {
                var result = true;
                if (selectedDeviceControl is LANAnalogInputPropControl)
                {
                    if (!(selectedDeviceControl as LANAnalogInputPropControl).AllSetProperly)
                    {
                        result = false;
                    }
                }
                else if (selectedDeviceControl is TemperatureSensorPropControl)
                {
                    if (!(selectedDeviceControl as TemperatureSensorPropControl).AllSetProperly)
                    {
                        result = false;
                    }
                }
                else if (selectedDeviceControl is TemperatureSensorPropControlMpdu)
                {
                    if (!(selectedDeviceControl as TemperatureSensorPropControlMpdu).AllSetProperly)
                    {
                        result = false;
                    }
                }
                else if (selectedDeviceControl is TemperatureI2CPropControlMpdu)
                {
                    if (!(selectedDeviceControl as TemperatureI2CPropControlMpdu).AllSetProperly)
                    {
                        result = false;
                    }
                }
                else if (selectedDeviceControl is LanControllerV4DsSensorPropControl)
                {
                    if (!(selectedDeviceControl as LanControllerV4DsSensorPropControl).AllSetProperly)
                    {
                        result = false;
                    }
                }
                else if (selectedDeviceControl is LanControllerV4AnalogInputPropControl)
                {
                    if (!(selectedDeviceControl as LanControllerV4AnalogInputPropControl).AllSetProperly)
                    {
                        result = false;
                    }
                }
                else if (selectedDeviceControl is LanControllerV4I2CSensorPropControl)
                {
                    if (!(selectedDeviceControl as LanControllerV4I2CSensorPropControl).AllSetProperly)
                    {
                        result = false;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Asks a DetectorPropControl or SiemensDetectorPropControl to check its numbers. On
        /// failure it shows the "Number is already in use" message itself, so reading this property
        /// can open a dialog and callers only need to return.
        /// </summary>
        bool checkIfDscConfigurationIsOk
        {
            get
            {
                var result = true;
                if (selectedDeviceControl is DetectorPropControl)
                {
                    if (!(selectedDeviceControl as DetectorPropControl).checkElements())
                    {
                        result = false;
                    }
                }
                else if (selectedDeviceControl is SiemensDetectorPropControl)
                {
                    if (!(selectedDeviceControl as SiemensDetectorPropControl).checkElements())
                    {
                        result = false;
                    }
                }

                if (!result)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Number is already in use"], MessageBoxButton.OK);
                }

                return result;
            }
        }
        #endregion [Property]

        #region [Button]
        /// <summary>
        /// A new device can't be created while the open editor is invalid. The stream tree is
        /// rebuilt because the new device may be an QUASAREN or a stream, and the first new device is
        /// then selected.
        /// </summary>
        private void button_New_Click(object sender, RoutedEventArgs e)
        {
            // The DSC check runs first. When it fails, short-circuit evaluation skips the analog
            // check, so only one message is shown.
            if (!checkIfDscConfigurationIsOk || !checkIfAnalogInputConfigurationIsOk)
            {
                return;
            }

            NewDevice newWindow = new NewDevice(appObjects);
            Show.ControlInWindow(newWindow);

            // Nothing changes unless the dialog returns OK with a list. Cancelling leaves
            // appObjects, the license count and the tree untouched.
            if (System.Windows.Forms.DialogResult.OK == newWindow.DialogResult && newWindow.NewDevicesList != null)
            {
                this.appObjects.AddRange(newWindow.NewDevicesList);
                // Recounting before DisplayLicenseDevices makes the license label and the surplus
                // message include the new devices.
                CheckDevicesNumber(appObjects);
                this.nAppObjectsTree.Add(newWindow.NewDevicesList);
                // updateTree is false because nAppObjectsTree.Add has already placed the new
                // nodes, so a full update would be redundant.
                DisplayLicenseDevices(appObjects, false);
                if (newWindow.NewDevicesList.Count > 0)
                {
                    var newElement = newWindow.NewDevicesList[0];
                    this.InitializeStreamTree();
                    this.nAppObjectsTree.SelectWithDelay(newElement.Id);
                }
            }
        }

        AppObject selectedObject { set; get; }
        #endregion [Button]

        /// <summary>
        /// Shows the permanent-disconnection checkbox only when every selected object is a
        /// CommonSystem that allows permanent disconnection. If the selected systems carry
        /// different flags, the box gets null, its indeterminate state. For example, two panels
        /// with ifPermanentConnection true and false give IsChecked null.
        /// </summary>
        private void SetDisconnection(List<AppObject> selectedAppObjects)
        {
            if (selectedAppObjects.All(x => x is CommonSystem))
            {
                var selected = selectedAppObjects.Cast<CommonSystem>();
                if (selected.All(x => x.PermamentDisconnectionAvailable))
                {
                    var state = GetConnectionState(selected.ToList());
                    // Records each system's flag before the user clicks. An indeterminate click
                    // can then restore these values through RestoreConnection.
                    StoreConnection(selected);
                    permanentDisconnectionCB.IsChecked = state;
                    permanentDisconnectionCB.Visibility = Visibility.Visible;
                    return;
                }
            }

            permanentDisconnectionCB.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handles a selection of several objects. When all of them are partitions of one DSC,
        /// Siemens or Galaxy panel with the same number, it adds a single
        /// EditablePartitionPropControl for the whole group. In every non-null case it then loads
        /// the stream checkboxes and the information text for the group.
        /// </summary>
        private void SelectAppObjects(List<AppObject> selectedAppObjects)
        {
            if (selectedAppObjects != null)
            {
                if (ElementsAreFromEditablePartition(selectedAppObjects))
                {
                    var partitions = selectedAppObjects.Select(xx => xx as IEditablePartition).ToList();
                    // The panel found through the first partition's ParentId decides the highest
                    // partition number the editor allows.
                    CommonSystem selectedPanel = appObjects.Where(x => x.Id == (selectedAppObjects[0] as IEditablePartition).ParentId).Select(x => x as CommonSystem).FirstOrDefault();
                    int maxPartNb = getMaxPartNb(selectedPanel);
                    // The caller clears StackPanelDet before calling this method, so the partition
                    // editor is the only child here.
                    selectedDeviceControl = new EditablePartitionPropControl(partitions, partitions[0].PartitionNb, maxPartNb);
                    StackPanelDet.Children.Add(selectedDeviceControl);
                }
                CheckStreams(selectedAppObjects, streamTree);
                CheckDeviceElementsInfo(selectedAppObjects);
                streamTree.Visibility = Visibility.Visible;
            }
            else
            {
                streamTree.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// DSC panels take their limit from their central type. Siemens and Galaxy use the fixed
        /// values 128 and 32. Any other panel, including null, gives 0.
        /// </summary>
        private int getMaxPartNb(CommonSystem xxx)
        {
            if (xxx is DSC)
            {
                return DSCCentralInfo.maxNumberPartition((xxx as DSC).CentralType);
            }
            else if (xxx is Siemens)
            {
                return 128;
            }
            else if (xxx is Galaxy)
            {
                return 32;
            }
            return 0;
        }

        /// <summary>
        /// True only when the first item is an IEditablePartition whose parent is a DSC, Siemens or
        /// Galaxy panel, and every other item is also an IEditablePartition with the same
        /// PartitionNb and ParentId. For example, two partitions numbered 3 under panel 10 pass,
        /// while numbers 3 and 4 fail. A single partition passes, and an empty list fails.
        /// </summary>
        private bool ElementsAreFromEditablePartition(List<AppObject> selectedAppObjects)
        {
            if (selectedAppObjects.Count > 0 && selectedAppObjects[0] is IEditablePartition)
            {
                AppObject selectedPanel = appObjects.Where(x => x.Id == (selectedAppObjects[0] as IEditablePartition).ParentId).FirstOrDefault();
                if (selectedPanel is DSC || selectedPanel is Siemens || selectedPanel is Galaxy)
                {
                    int partitionNb = (selectedAppObjects[0] as IEditablePartition).PartitionNb;
                    long parentId = (selectedAppObjects[0] as IEditablePartition).ParentId;
                    for (int i = 1; i < selectedAppObjects.Count; i++)
                    {
                        if (!(selectedAppObjects[i] is IEditablePartition))
                        {
                            return false;
                        }
                        else if (selectedAppObjects[i] is IEditablePartition)
                        {
                            if ((selectedAppObjects[i] as IEditablePartition).PartitionNb != partitionNb ||
                                    (selectedAppObjects[i] as IEditablePartition).ParentId != parentId)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only a ListecGroup whose GroupType is Explosive accepts sub-elements. Any other object,
        /// including other Listec groups, gives false.
        /// </summary>
        private bool CanAddItemToListecGroup(AppObject ob)
        {
            bool result = false;
            var obj = ob as ListecGroup;

            if (obj != null)
            {
                return obj.GroupType == ListecElementType.Explosive;
            }

            return result;
        }

        /// <summary>
        /// An AscomNismLocation that is not marked IsLast can take child locations. Every other
        /// object gives false.
        /// </summary>
        private bool isAscomElement(AppObject ob)
        {
            var result = false;
            var el = ob as AscomNismLocation;
            if (el != null && !el.IsLast)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// For a ListecCentral it counts the lines and zones among its direct children, found
        /// through FindAllChildren. A new line is allowed while there are fewer than 2 lines or
        /// fewer than 254 zones. For example, 2 lines with 10 zones gives true, but 2 lines with
        /// 254 zones gives false.
        /// </summary>
        private bool CanAddNewListecLine(AppObject selected)
        {
            var result = false;

            if (selected is ListecCentral)
            {
                var allChildren = FindAllChildren(new List<AppObject> { selected });
                var lines = allChildren.OfType<ListecLine>().ToList();
                var zones = allChildren.OfType<ListecZone>().ToList();
                return lines.Count() < 2 || zones.Count() < 254;
            }

            return result;
        }

        /// <summary>
        /// Handles a single selection. It first lets the old editor write its values back through
        /// ISetProp.SetProp, then stores the new object and sets the visibility of every action
        /// button from the object's type. Finally it loads the streams, the information text, the
        /// editor and the state. A null argument hides most buttons and the stream tree.
        /// </summary>
        private void SelectAppObject(AppObject appObject)
        {
            // The write-back happens before selectedObject changes, so the edits land on the
            // object they were made for.
            if (selectedDeviceControl != null && selectedObject != null)
            {
                if (selectedDeviceControl is ISetProp)
                {
                    (selectedDeviceControl as ISetProp).SetProp();
                }
            }

            selectedObject = appObject;

            if (selectedObject != null)
            {
                // Only fish-eye streams can get a stream shot view.
                if (selectedObject is Stream && (selectedObject as Stream).IsFishEye)
                {
                    streamShotButton.Visibility = Visibility.Visible;
                }
                else
                {
                    streamShotButton.Visibility = Visibility.Hidden;
                }

                if (selectedObject is StreamShot)
                {
                    editStreamShotButton.Visibility = Visibility.Visible;
                }
                else
                {
                    editStreamShotButton.Visibility = Visibility.Hidden;
                }

                if (selectedObject is Galaxy)
                {
                    galaxyConfiguration.Visibility = Visibility.Visible;
                }
                else
                {
                    galaxyConfiguration.Visibility = Visibility.Hidden;
                }

                // button_Add follows the families that accept new sub-devices. A ListecCentral
                // qualifies only while CanAddNewListecLine allows another line.
                if (selectedObject is DSC
                    || selectedObject is VAlert
                    || selectedObject is Siemens
                    || selectedObject is LANController
                    || (selectedObject is ListecCentral && CanAddNewListecLine(selectedObject))
                    || selectedObject is IPPowerSocket
                    || selectedObject is MPDUSocket
                    || selectedObject is LanControllerV4
                    || selectedObject is HartmannDataBase
                    || selectedObject is KaDeSystem
                    || selectedObject is AccessSystem
                    || selectedObject is ElementGroup
                    || selectedObject is Galaxy
                    || selectedObject is StentofonStation
                    || selectedObject is DSCNEO
                    || selectedObject is CaltetoDoors
                    || selectedObject is AscomNismServer
                    || selectedObject is UniteServer)
                {
                    button_Add.Visibility = Visibility.Visible;
                }
                else
                {
                    button_Add.Visibility = Visibility.Hidden;
                }

                // These checks run after the list above, so the group types keep the button hidden
                // even if an earlier type test had shown it.
                if (selectedObject is ListecGroup)
                {
                    button_Add.Visibility = Visibility.Hidden;
                }

                if (selectedObject is VaryaElementGroup || selectedObject is ObvariaElementGroup)
                {
                    button_Add.Visibility = Visibility.Hidden;
                }

                if (selectedObject is CDGGroup || selectedObject is Polon6000Group)
                {
                    button_Add.Visibility = Visibility.Hidden;
                }

                if (selectedObject is Common.Polon || selectedObject is Polon6000)
                {
                    button_XML.Visibility = Visibility.Visible;
                }
                else
                {
                    button_XML.Visibility = Visibility.Hidden;
                }

                // The update button is for objects that can read their configuration from the
                // device. The Polon6000 check also routes the click to the download branch of
                // button_Actualise_Click.
                if (selectedObject is IUpdateConfiguration 
                    || selectedObject is GalaxyGroup 
                    || selectedObject is KantechServer 
                    || selectedObject is KantechRestServer 
                    || selectedObject is KaDe
                    || selectedObject is Polon6000)
                {
                    button_Actualise.Visibility = Visibility.Visible;
                }
                else
                {
                    button_Actualise.Visibility = Visibility.Hidden;
                }

                // A GalaxyDCMModule also gets the update button, overriding the choice made a few
                // lines above.
                if (selectedObject is GalaxyDCMModule || isAscomElement(selectedObject) || selectedObject is ListecLine || CanAddItemToListecGroup(selectedObject))
                {
                    button_subElementAdd.Visibility = Visibility.Visible;
                    if (selectedObject is GalaxyDCMModule)
                    {
                        button_Actualise.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    button_subElementAdd.Visibility = Visibility.Hidden;
                }

                if (selectedObject is VaryaCentralUnit
                    || selectedObject is AscomNismServer
                    || selectedObject is CDGCentral
                    || selectedObject is ListecCentral
                    || selectedObject is ObvariaCentralUnit)
                {
                    btnFileActualise.Visibility = Visibility.Visible;
                }
                else
                {
                    btnFileActualise.Visibility = Visibility.Hidden;
                }
                // The caption is set on every selection because CDGCentral changes it. Without
                // this reset another object would keep the "FromFile" caption.
                if (selectedObject is CDGCentral)
                {
                    btnFileActualise.Content = Translation.dictionary.Instance["FromFile"];
                }
                else
                {
                    btnFileActualise.Content = Translation.dictionary.Instance["Update"];
                }

                // For Polon6000 elements the view combo is shown only while the central has direct
                // children and the list holds Polon6000 zones or lines. Any other object hides the
                // combo.
                if (GlobalMethods.IsPolon6000Element(selectedObject))
                {


                    AddViewType();

                    Polon6000 central = GlobalMethods.FindPolon6000(selectedObject);
                    if (central != null)
                    {
                        // Any SystemElem whose ParentId equals the central's Id counts as a child
                        // of the central.
                        if (appObjects.Any(x => x is SystemElem sysElem && sysElem.ParentId == central.Id))
                        {
                            nComboBoxViewType.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            nComboBoxViewType.Visibility = Visibility.Hidden;
                        }


                        if (!appObjects.Any(x => x is Polon6000Zone))
                        {
                            if (!appObjects.Any(x => x is Polon6000Line))
                            {
                                nComboBoxViewType.Visibility = Visibility.Hidden;
                            }
                        }
                        nComboBoxViewType.IsEnabled = true;
                        central = null;
                    }

                }
                else
                {
                    nComboBoxViewType.Visibility = Visibility.Hidden;
                }

                // CommandBinding_CanDeleteDevice reads this visibility, so the delete command
                // follows the same rule as the button.
                button_Del.Visibility = CanDelete(selectedObject) ? Visibility.Visible : Visibility.Collapsed;

                streamTree.Visibility = Visibility.Visible;

                // Streams and information text are loaded first, then ShowPropControl replaces the
                // editor. SetState runs last, so a change of connectionStatus reaches the new
                // editor through OnConnectionStatusChanged.
                CheckStreams(selectedObject, streamTree);
                CheckDeviceElementsInfo(selectedObject);
                ShowPropControl(selectedObject);
                SetState(selectedObject);
            }
            else
            {
                // Only these controls are hidden here. For several selected objects the caller
                // sets the delete button afterwards from CanDeleteAll.
                button_XML.Visibility = Visibility.Hidden;
                galaxyConfiguration.Visibility = Visibility.Hidden;
                button_Actualise.Visibility = Visibility.Hidden;
                button_Add.Visibility = Visibility.Hidden;
                streamTree.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sets the control to Hidden, not Collapsed, so the layout keeps its space. Off the UI
        /// thread it calls itself again synchronously through LabelState's dispatcher.
        /// </summary>
        private void setCollapsed(Control c)
        {


            if (c.Dispatcher.CheckAccess())
            {
                c.Visibility = Visibility.Hidden;
            }
            else
            {
                this.LabelState.Dispatcher.Invoke(new Action(() => { this.setCollapsed(c); }));
            }

        }

        /// <summary>
        /// Shows the control on the UI thread. From any other thread it calls itself again
        /// synchronously through LabelState's dispatcher.
        /// </summary>
        private void setVisible(Control c)
        {

            if (c.Dispatcher.CheckAccess())
            {
                c.Visibility = Visibility.Visible;
            }
            else
            {
                this.LabelState.Dispatcher.Invoke(new Action(() => { this.setVisible(c); }));
            }

        }

        /// <summary>
        /// Delegate types used to send ClrState and SetState to LabelState's dispatcher when they
        /// are called from another thread.
        /// </summary>
        delegate void DelClrState(AppObject appObject);
        delegate void DelSetState(AppObject appObject);
        /// <summary>
        /// Shows state text only for objects whose PossibleStates contains default(State). For such
        /// objects it also sets connectionStatus to the opposite of IsConnected, so a disconnected
        /// object enables its editor. Other objects get empty text and leave connectionStatus as it
        /// was. Off the UI thread it runs itself again synchronously through Invoke.
        /// </summary>
        private void SetState(AppObject appObject)
        {
            if (this.LabelState.Dispatcher.CheckAccess())
            {
                if (appObject.PossibleStates.Contains(default(State)))
                {
                    this.connectionStatus = !appObject.IsConnected;
                    this.LabelState.Text = Translation.dictionary.Instance["State"] + ": " + appObject.GetStringStates();
                }
                else
                {
                    this.LabelState.Text = "";
                }
            }
            else
            {
                this.LabelState.Dispatcher.Invoke(new DelSetState(SetState), appObject);
            }
        }

        /// <summary>
        /// Shows the editor of the selected object's family below the tree. The hint that new
        /// elements need a reconnection follows the connected panels that have one (see SetState).
        /// </summary>
        private void ShowPropControl(AppObject appObject)
        {
            // Clearing removes both the old editor and the reused hint labels, which are then
            // added again below the new editor when they apply.
            StackPanelDet.Children.Clear();
            selectedDeviceControl = CreatePropControl(appObject);
            StackPanelDet.Children.Add(selectedDeviceControl);

            if (appObject is DSC || appObject is Common.Polon || appObject is Polon6000 || appObject is TinyControlDevice || appObject is MPDUSocket || appObject is LanControllerV4)
            {
                l.Visibility = appObject.IsConnected ? Visibility.Visible : Visibility.Hidden;
                StackPanelDet.Children.Add(l);
            }
            else if (appObject is KantechServer || appObject is KantechRestServer)
            {
                labelKantechVersion.Visibility = appObject.IsConnected ? Visibility.Visible : Visibility.Hidden;
                StackPanelDet.Children.Add(labelKantechVersion);
            }

            // The remote configuration button only applies to QUASAREN servers. Collapsed takes it
            // out of the layout for every other object.
            ButtonNMSRDP.Visibility = appObject is QUASAREN ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The editor of an existing object: numbers read from a panel are not editable there. A
        /// family without its own editor gets the name editor.
        /// </summary>
        private UserControl CreatePropControl(AppObject appObject)
        {
            // The first matching case wins. Where one type derives from another, the case for the
            // derived type must stay above the case for its base, or the base editor would be
            // chosen.
            switch (appObject)
            {
                case Polon6000 polon6000: return new Polon6000PropControl(polon6000, appObjects, this);
                case Polon6000AddressedLine line: return new Polon6000AddressedLinePropControl(line, appObjects);
                case Polon6000ConventionalLine line: return new Polon6000ConventionalLinePropControl(line, appObjects);
                case Polon6000BaseLinearElement element: return new Polon6000BaseLinearElementPropControl(element, appObjects);
                case Polon6000Input input: return new Polon6000InputPropControl(input, appObjects);
                case Common.Polon polon: return new PolonPropControl(polon, appObjects, PolonPropControl_HideShowPermanentConnection);
                case PolonInput input: return new PolonInputPropControl(input, appObjects);
                case PolonOutput output: return new PolonOutputPropControl(output, appObjects);
                case PolonLinearElement element: return new PolonLinearPropControl(element, appObjects);
                case PolonTSR tsr: return new PolonTSRPropControl(tsr, appObjects);
                case CDG6000 central: return new CDG6000PropControl(central, appObjects);
                case MCDG6000 central: return new MCDG6000PropControl(central, appObjects);
                case CDGInput input: return new CDGInputPropControl(input, appObjects);
                case CDGMagOutput output: return new CDGMagOutputPropControl(output, appObjects);
                case CDGOutput output: return new CDGOutputPropControl(output, appObjects);
                case CDGZone zone: return new CDGZonePropControl(zone, appObjects);
                case CDGBaseElement element: return new CDGDetectorPropControl(element, appObjects);
                case DSCNEO central: return new NewDSCNeoPropControl(central, appObjects);
                case DSC central: return new DSCPropControl(central, appObjects);
                case IntegraEthn central: return new IntegraPropControl(central, appObjects);
                case Galaxy central: return new GalaxyPropControl(central, appObjects);
                case GalaxyDCMModule module: return new GalaxyDCMModulePropControl(module, appObjects, false);
                case GalaxyDCMReader reader: return new GalaxyDCMReaderPropControl(reader, appObjects);
                case GalaxyDetector detector: return new GalaxyDetectorPropControl(detector, appObjects, false);
                case GalaxyKeypad keypad: return new GalaxyKeypadPropControl(keypad, appObjects, false);
                case GalaxyOutput output: return new GalaxyOutputPropControl(output, appObjects);
                case GalaxyGroup group: return new GalaxyPartitionPropControl(group, appObjects);
                case GalaxyRioModule rio: return new GalaxyRIOModulePropControl(rio, appObjects, false);
                case Siemens central: return new SiemensPropControl(central, appObjects);
                case SiemensDetector detector: return new SiemensDetectorPropControl(detector, appObjects);
                case Texecom central: return new TexecomPropControl(central, appObjects);
                case ListecCentral central: return new ListecCentralPropControl(central, appObjects);
                case ListecLine line: return new ListecLinePropControl(line, appObjects);
                case ListecSensor sensor: return new ListecSensorPropControl(sensor, appObjects);
                case ListecZone zone: return new ListecZonePropControl(zone, appObjects);
                case ObvariaCentralUnit central: return new ObvariaCentralUnitPropControl(central, appObjects);
                case ObvariaArea area: return new ObvariaAreaPropControl(area, appObjects);
                case ObvariaDetector detector: return new ObvariaDetectorPropControl(detector, appObjects);
                case ObvariaExpander expander: return new ObvariaExpanderPropControl(expander, appObjects);
                case ObvariaInput input: return new ObvariaInputOutputRelayPropControl(input, appObjects);
                case ObvariaOutput output: return new ObvariaInputOutputRelayPropControl(output, appObjects);
                case ObvariaRelay relay: return new ObvariaInputOutputRelayPropControl(relay, appObjects);
                case ObvariaMonitoringUnit unit: return new ObvariaMonitoringUnitPropControl(unit, appObjects);
                case ObvariaSector sector: return new ObvariaSectorPropControl(sector, appObjects);
                case VaryaCentralUnit central: return new VaryaCentralUnitPropControl(central, appObjects);
                case VaryaArea area: return new VaryaAreaPropControl(area, appObjects);
                case VaryaDetector detector: return new VaryaDetectorPropControl(detector, appObjects);
                case VaryaExpander expander: return new VaryaExpanderPropControl(expander, appObjects);
                case VaryaInput input: return new VaryaInputOutputRelayPropControl(input, appObjects);
                case VaryaOutput output: return new VaryaInputOutputRelayPropControl(output, appObjects);
                case VaryaRelay relay: return new VaryaInputOutputRelayPropControl(relay, appObjects);
                case VaryaMonitoringUnit unit: return new VaryaMonitoringUnitPropControl(unit, appObjects);
                case VaryaSector sector: return new VaryaSectorPropControl(sector, appObjects);
                case KaDeDetectorBase detector: return new KaDeDetectorPropControl(detector, appObjects);
                case KaDeSystem system: return new KaDeSystemPropControl(system, appObjects, IsNewDevice.Existed);
                case KaDe server: return new KaDePropControl(server, appObjects);
                case KantechServer server: return new KantechPropControl(server, appObjects);
                case KantechRestServer server: return new KantechRestPropControl(server, appObjects);
                case HartmannDataBase database: return new HartmannDataBasePropControl(database, appObjects);
                // A Hartmann cabinet gets its parent HartmannDataBase, looked up by ParentId. If
                // the parent is missing, the editor receives null.
                case Common.Hartmann cabinet: return new HartmannPropControl(cabinet, appObjects.FirstOrDefault(x => x.Id == cabinet.ParentId) as HartmannDataBase);
                case HartmannKey key: return new HartmannKeyPropControl(key, appObjects);
                case SaikServer server: return new SaikServerPropControl(server, appObjects);
                case SaikDevice device: return new SaikDevicePropControl(device, appObjects);
                case SaikDeviceChild key: return new SaikKeyPropControl(key, appObjects);
                case SaikRelay relay: return new SaikRelayPropControl(relay, appObjects);
                case AssaServer server: return new AssaPropertiesControl(server, appObjects);
                case Common.Calteto server: return new CaltetoPropControl(server, appObjects);
                case CaltetoHotelRoom room: return new CaltetoHotelRoomPropControl(room, appObjects);
                case CaltetoHotelSuite suite: return new CaltetoHotelSuitePropControl(suite, appObjects);
                case CaltetoLocker locker: return new CaltetoLockerPropControl(locker, appObjects);
                case CaltetoDoor door: return new CaltetoDoorPropControl(door, appObjects);
                case CaltetoDoors doors: return new CaltetoDoorsPropControl(doors, appObjects);
                case CaltetoFunction function: return new CaltetoFunctionPropControl(function, appObjects);
                case CaltetoFunctions functions: return new CaltetoFunctionsPropControl(functions, appObjects);
                case CaltetoHotelRooms rooms: return new CaltetoHotelRoomsPropControl(rooms, appObjects);
                case CaltetoHotelSuits suites: return new CaltetoHotelSuitsPropControl(suites, appObjects);
                case CaltetoLocation location: return new CaltetoLocationPropControl(location, appObjects);
                case CaltetoLocations locations: return new CaltetoLocationsPropControl(locations, appObjects);
                case CaltetoLockers lockers: return new CaltetoLockersPropControl(lockers, appObjects);
                case CaltetoZone zone: return new CaltetoZonePropControl(zone, appObjects);
                case CaltetoZones zones: return new CaltetoZonesPropControl(zones, appObjects);
                case AccessSystem system: return new AccessSystemPropControl(system, appObjects);
                case AscomNismServer server: return new AscomNISMPropControl(server, appObjects);
                case AscomNismLocation location: return new AscomNISMLocationPropControl(location, appObjects);
                case UniteServer server: return new AscomUnitePropControl(server, appObjects);
                case UnitePhone phone: return new AscomUnitePhonePropControl(phone, appObjects);
                case UnitePhoneGroup group: return new AscomUnitePhoneGroupPropControl(group, appObjects);
                case BellarelCentral central: return new BellarelPropControl(central, appObjects);
                case BellarelDevice device: return new BellarelDevicePropControl(device, appObjects);
                case BellarelSensor sensor: return new BellarelSensorPropControl(sensor, appObjects);
                case Common.Stentofon central: return new StentofonPropControl(central, appObjects);
                case StentofonStation station: return new StentofonStationPropControl(station);
                case QUASAREN server: return new QUASARENPropControl(server, appObjects);
                case QUASARENInput input: return new QUASARENInputPropControl(input);
                case QUASARENOutput output: return new QUASARENOutputPropControl(output);
                case Stream stream: return new QUASARENStreamPropControl(stream);
                case AmbientServer central: return new NorroTorPropControl(central, appObjects);
                case JunsonServer server: return new JunsonPropControl(server, appObjects);
                case SimulatorServer central: return new SimulatorPropControl(central);
                case Moxa central: return new MoxaPropControl(central, appObjects);
                case LANController central: return new LANControllerPropControl(central, appObjects);
                case IPPowerSocket central: return new IPPowerSocketPropControl(central, appObjects);
                case Socket socket: return new SocketPropControl(socket, appObjects);
                case LANControllerAnalogInput input: return new LANAnalogInputPropControl(input, appObjects);
                case TemperatureSensor sensor: return new TemperatureSensorPropControl(sensor, appObjects);
                case LanControllerV4 central: return new LanControllerV4PropControl(central, appObjects);
                case LanControllerV4AnalogInput input: return new LanControllerV4AnalogInputPropControl(input, appObjects);
                case LanControllerV4DsSensor sensor: return new LanControllerV4DsSensorPropControl(sensor, appObjects);
                case LanControllerV4I2CSensor sensor: return new LanControllerV4I2CSensorPropControl(sensor, appObjects);
                case LanControllerV4Output output: return new LanControllerV4OutputPropControl(output, appObjects);
                case MPDUSocket central: return new MPDUSocketPropControl(central, appObjects);
                case SocketMpdu socket: return new SocketPropControlMpdu(socket, appObjects);
                case TemperatureSensorMpdu sensor: return new TemperatureSensorPropControlMpdu(sensor, appObjects);
                case TemperatureI2CMpdu sensor: return new TemperatureI2CPropControlMpdu(sensor, appObjects);
                case VAlert central: return new VAlertPropControl(central, appObjects);
                case VAlertLine line: return new VAlertLinePropControl(line, appObjects);
                case VAlertSensor sensor: return new VAlertSensorPropControl(sensor, appObjects);
                // Fully qualified because System.IO, which is imported here, also declares a
                // TextReader type.
                case Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader.TextReader reader: return new TextReaderPropControl(reader, appObjects);
                case ElementGroup group: return new ElementGroupControl(group, appObjects);
                case Door door: return new DoorPropControl(door, appObjects);
                case FireDetector detector: return new FireDetectorPropControl(detector, appObjects);
                case DetectorMulti detector: return new DetectorMultiPropControl(detector, appObjects);
                case Detector detector: return new DetectorPropControl(detector, appObjects);
                case Partition partition: return new PartitionPropControl(partition, appObjects);
                case ICommandOutput output: return new CommandOutputPropControl(output, appObjects);
                case SimpleElemWithNb element: return new SimpleElemWithNbPropControl(element, appObjects);
                // Objects with no matching case fall back to BaseDevicePropControl.
                default: return new BaseDevicePropControl(appObject);
            }
        }

        /// <summary>
        /// True when the editor is one of the two Ascom NISM editors.
        /// </summary>
        bool IsAscomNismConfigWindow(UserControl selectedDeviceControl)
        {
            bool result = false;
            if (selectedDeviceControl is AscomNISMPropControl)
            {
                result = true;
            }
            else if (selectedDeviceControl is AscomNISMLocationPropControl)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// True when the editor is one of the three Ascom Unite editors.
        /// </summary>
        bool IsAscomUniteConfigWindow(UserControl selectedDeviceControl)
        {
            bool result = false;
            if (selectedDeviceControl is AscomUnitePropControl)
            {
                result = true;
            }
            else if (selectedDeviceControl is AscomUnitePhonePropControl)
            {
                result = true;
            }
            else if (selectedDeviceControl is AscomUnitePhoneGroupPropControl)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// True when the editor is one of the three Bellarel editors.
        /// </summary>
        bool IsBellarelConfigWindow(UserControl ob)
        {
            bool result = false;
            if (ob is BellarelPropControl)
            {
                result = true;
            }
            else if (ob is BellarelDevicePropControl)
            {
                result = true;
            }
            else if (ob is BellarelSensorPropControl)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// True when the editor is one of the seven Varya editors.
        /// </summary>
        bool IsVaryaConfigWindow(UserControl ob)
        {
            bool result = false;

            if (ob is VaryaSectorPropControl)
            {
                result = true;
            }
            else if (ob is VaryaAreaPropControl)
            {
                result = true;
            }
            else if (ob is VaryaCentralUnitPropControl)
            {
                result = true;
            }
            else if (ob is VaryaDetectorPropControl)
            {
                result = true;
            }
            else if (ob is VaryaExpanderPropControl)
            {
                result = true;
            }
            else if (ob is VaryaInputOutputRelayPropControl)
            {
                result = true;
            }
            else if (ob is VaryaMonitoringUnitPropControl)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Passed to PolonPropControl as its callback. It shows the permanent-disconnection
        /// checkbox when the editor's Polon allows permanent disconnection, and collapses it
        /// otherwise. The sender is expected to be that PolonPropControl.
        /// </summary>
        void PolonPropControl_HideShowPermanentConnection(object sender, EventArgs e)
        {
            var temp = sender as PolonPropControl;
            this.permanentDisconnectionCB.Visibility = temp._Polon.PermamentDisconnectionAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Only QUASAREN entries and streams, not stream shots, are listed, and QUASAREN nodes get no
        /// checkbox. When nothing is listed, the first tab is selected before the stream tab is
        /// hidden, so a hidden tab is not left selected.
        /// </summary>
        private void InitializeStreamTree()
        {
            if (appObjects != null)
            {
                this.quasarenObjects = appObjects.Where(o => o is QUASAREN || o is Stream && !(o is StreamShot)).ToList();
            }
            else
            {
                this.quasarenObjects = new List<AppObject>();
            }

            this.streamTree.Init(this.quasarenObjects, true, true);
            this.streamTree.HideCheckBoxes(typeof(QUASAREN));
            this.streamTree.SetHasCheckUncheckAll(true);

            if (this.quasarenObjects.Count > 0)
            {
                this.streamTab.Visibility = Visibility.Visible;
            }
            else
            {
                this.tabControl.SelectedIndex = 0;
                this.streamTab.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hit-tests the tree at the sender's top-left corner and walks up the visual tree until it
        /// reaches a TreeViewItem. Meeting a ScrollBar on the way means the press was on a scroll
        /// bar. Only parents are tested, not the element that was hit.
        /// </summary>
        private bool checkIfScrollBar(FrameworkElement sender, TreeView treeView)
        {
            Point location = sender.TranslatePoint(new Point(0, 0), treeView);

            DependencyObject dependencyObject = treeView.InputHitTest(location) as DependencyObject;
            while (dependencyObject != null && !(dependencyObject is TreeViewItem))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                if (dependencyObject is ScrollBar) return true;
            }

            return false;
        }

        /// <summary>
        /// If the selection is not an QUASAREN, the cast gives null and the resulting exception is only
        /// traced.
        /// </summary>
        private void ButtonNMSRDP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var quasarenRemoteConfig = new QUASARENRemoteConfig(
                    (selectedObject as QUASAREN).IP,
                    (selectedObject as QUASAREN).Login,
                    (selectedObject as QUASAREN).DecryptedPassword,
                    (selectedObject as QUASAREN).Name);

                quasarenRemoteConfig.Show();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.ToString());
            }
        }

        /// <summary>
        /// Empties the state text. The argument only travels with the dispatcher call and is not
        /// otherwise used.
        /// </summary>
        void ClrState(AppObject appObject)
        {
            if (this.LabelState.Dispatcher.CheckAccess())
            {
                this.LabelState.Text = "";
            }
            else
            {
                this.LabelState.Dispatcher.Invoke(new DelClrState(ClrState), appObject);
            }
        }

        /// <summary>
        /// A single object gives its Name. Longer lists format each item with its ToString,
        /// separated by commas, so the text can differ from the names. For example, three objects
        /// give "A, B, C". removeDevice returns before calling this with an empty selection.
        /// </summary>
        private static string ConcatObjectNames(List<AppObject> appObjectList)
        {
            if (appObjectList == null)
            {
                return String.Empty;
            }
            else if (appObjectList.Count == 1)
            {
                return appObjectList[0].Name;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < appObjectList.Count - 1; i++)
                {
                    sb.AppendFormat("{0}, ", appObjectList[i]);
                }
                sb.Append(appObjectList[appObjectList.Count - 1]);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Collects the given objects and everything under them, using one rule per family and, in
        /// most branches, skipping Ids already in the result. Polon linear elements and Polon6000
        /// central modules go three levels down through lines, and Polon6000 nodes go four levels
        /// down. Zones, Varya and Obvaria groups, Ascom, Ambient and generic SystemElem objects
        /// have their own rules below. Each input object is itself added at the end of its pass.
        /// </summary>
        private List<AppObject> FindAllDescendants(List<AppObject> appObjectList)
        {
            List<AppObject> result = new List<AppObject>();

            // Keep finding all childs from all inputed Parents
            foreach (var ob in appObjectList)
            {
                // A Polon6000Line child is followed two levels further: its elements, and then the
                // children of those elements.
                if (ob is PolonLinearElement || ob is Polon6000CentralModule)
                {
                    foreach (var childLinear in this.appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == ob.Id))
                    {
                        if (!result.Any(x => x.Id == childLinear.Id))
                        {
                            result.Add(childLinear);
                        }
                        if (childLinear is Polon6000Line)
                        {
                            foreach (var childLineElement in this.appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == childLinear.Id))
                            {
                                if (!result.Any(x => x.Id == childLineElement.Id))
                                {
                                    result.Add(childLineElement);
                                }
                                foreach (var item in this.appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == childLineElement.Id))
                                {
                                    if (!result.Any(x => x.Id == item.Id))
                                    {
                                        result.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ob is Polon6000Node)
                {
                    // A Polon6000 node is followed through its modules, their lines, the line
                    // elements and their children, which is four levels below the node.
                    foreach (var Module in appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == ob.Id))
                    {
                        if (!result.Any(x => x.Id == Module.Id))
                        {
                            result.Add(Module);
                        }
                        foreach (var childLinear in appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == Module.Id))
                        {
                            if (!result.Any(x => x.Id == childLinear.Id))
                            {
                                result.Add(childLinear);
                            }
                            if (childLinear is Polon6000Line)
                            {
                                foreach (var childLineElement in appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == childLinear.Id))
                                {
                                    if (!result.Any(x => x.Id == childLineElement.Id))
                                    {
                                        result.Add(childLineElement);
                                    }
                                    foreach (var item in appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == childLineElement.Id))
                                    {
                                        if (!result.Any(x => x.Id == item.Id))
                                        {
                                            result.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ob is PolonZone)
                {
                    // For a PolonZone the children of a linear element are added before the linear
                    // element itself, and deeper levels are not followed.
                    foreach (var childZone in appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == ob.Id))
                    {
                        if (childZone is PolonLinearElement)
                        {
                            foreach (var childZoneLinear in appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == childZone.Id))
                            {
                                if (!result.Any(x => x.Id == childZoneLinear.Id))
                                {
                                    result.Add(childZoneLinear);
                                }
                            }
                        }
                        if (!result.Any(x => x.Id == childZone.Id))
                        {
                            result.Add(childZone);
                        }
                    }
                }
                else if (ob is AssaController)
                {
                    foreach (var child in appObjects.Where(child => child is SystemElem && (child as SystemElem).ParentId == ob.Id))
                    {
                        if (!result.Any(x => x.Id == child.Id))
                        {
                            result.Add(child);
                        }
                    }
                }
                else if (ob is IValbeBexElement || ob is ElementGroup)
                {
                    // Varya children are followed two levels further with Id checks. Obvaria
                    // children and their two levels are added without the Id check. Any other
                    // child starts a recursion over the whole child list.
                    List<AppObject> child_s = appObjects.Where(child => child is SystemElem && (child as SystemElem).ParentId == ob.Id).ToList();
                    foreach (var child in child_s)
                    {
                        if (child is IVaryaElement)
                        {
                            if (!result.Any(x => x.Id == child.Id))
                            {
                                result.Add(child);
                            }

                            //Find all childrens from Seqence
                            foreach (var IORGroup in appObjects.Where(x => x is SystemElem && (x as SystemElem).ParentId == child.Id))
                            {
                                if (!result.Any(x => x.Id == IORGroup.Id))
                                {
                                    result.Add(IORGroup);
                                }

                                foreach (var t in appObjects.Where(x => x is SystemElem && (x as SystemElem).ParentId == IORGroup.Id))
                                {
                                    if (!result.Any(x => x.Id == t.Id))
                                    {
                                        result.Add(t);
                                    }
                                }
                            }
                        }
                        else if (child is IObvariaElement)
                        {
                            result.Add(child);

                            //Find all childrens from Sequence
                            foreach (var IORGroup in appObjects.Where(x => x is SystemElem && (x as SystemElem).ParentId == child.Id))
                            {
                                result.Add(IORGroup);

                                //Find all childrens from this Automation
                                foreach (AppObject t in appObjects.Where(x => x is SystemElem && (x as SystemElem).ParentId == IORGroup.Id))
                                {
                                    result.Add(t);
                                }
                            }
                        }
                        else
                        {
                            if (!result.Any(x => x.Id == child.Id))
                            {
                                result.Add(child);
                            }

                            // The recursion covers all of child_s, not just this child, and runs
                            // once for each such child. The Id checks keep the result free of
                            // repeats from it.
                            foreach (var n in FindAllDescendants(child_s))
                            {
                                if (!result.Any(x => x.Id == n.Id))
                                {
                                    result.Add(n);
                                }
                            }
                        }
                    }
                }
                else if (ob is IAscomElement)
                {
                    // Ascom elements collect their whole subtree at once through GetAscomElements.
                    foreach (var it in GetAscomElements(ob.Id))
                    {
                        if (!result.Any(x => x.Id == it.Id))
                        {
                            result.Add(it);
                        }
                    }

                }
                else if (ob is IAmbientElem)
                {
                    // An Ambient element adds itself, and when it has children it also adds
                    // everything below them through recursion.
                    var objs = appObjects.Where(child => child is SystemElem && (child as SystemElem).ParentId == ob.Id).ToList();
                    if (objs.Count > 0)
                    {
                        if (!result.Any(x => x.Id == ob.Id))
                        {
                            result.Add(ob);
                        }
                        foreach (var obj in FindAllDescendants(objs))
                        {
                            if (!result.Any(x => x.Id == obj.Id))
                            {
                                result.Add(obj);
                            }
                        }
                    }
                    else
                    {
                        if (!result.Any(x => x.Id == ob.Id))
                        {
                            result.Add(ob);
                        }
                    }
                }
                else if (ob is SystemElem)
                {

                    // Generic elements add their direct children first, then all of their
                    // descendants recursively.
                    var child_s = appObjects.Where(child => child is SystemElem && (child as SystemElem).ParentId == ob.Id).ToList();
                    foreach (var child in child_s)
                    {
                        if (!result.Any(x => x.Id == child.Id))
                        {
                            result.Add(child);
                        }
                    }
                    foreach (var obj in FindAllDescendants(child_s))
                    {
                        if (!result.Any(x => x.Id == obj.Id))
                        {
                            result.Add(obj);
                        }
                    }

                    // Simulator elements that are also logical children follow LogicalParentID
                    // links as well, so objects tied only through the logical parent are included
                    // too.
                    if ((ob is ISimulator) && (ob is ILogicalChild))
                    {
                        child_s = appObjects.Where(child => child is ILogicalChild && child is ISimulator && (child as ILogicalChild).LogicalParentID == ob.Id).ToList();
                        foreach (var child in child_s)
                        {
                            if (!result.Any(x => x.Id == child.Id))
                            {
                                result.Add(child);
                            }
                        }
                        foreach (var obj in FindAllDescendants(child_s))
                        {
                            if (!result.Any(x => x.Id == obj.Id))
                            {
                                result.Add(obj);
                            }
                        }
                    }

                }

                // Each input object ends up in the result, whatever branch handled it.
                if (!result.Any(x => x.Id == ob.Id))
                {
                    result.Add(ob);
                }

            }
            return result;
        }

        /// <summary>
        /// Depth-first list of every SystemElem under the given id, with each parent before its own
        /// children. The object with that id is not included.
        /// </summary>
        private List<AppObject> GetAscomElements(long id)
        {
            List<AppObject> result = new List<AppObject>();
            var child_s = appObjects.Where(child => child is SystemElem && (child as SystemElem).ParentId == id).ToList();
            if (child_s != null)
            {
                foreach (var child in child_s)
                {
                    result.Add(child);
                    result.AddRange(GetAscomElements(child.Id));
                }
            }

            return result;
        }

        /// <summary>
        /// Finds direct children by family. Hartmann keys match on HartmannNb, and Galaxy DCM
        /// readers match on the module number and on having the same parent panel. Everything else
        /// matches on ParentId.
        /// </summary>
        private List<AppObject> FindChildren(AppObject parent)
        {
            List<AppObject> children;

            if (parent is Hartmann)
            {
                children = this.appObjects.Where(appOb => appOb is HartmannKey && (appOb as HartmannKey).HartmannSystemNb == (parent as Hartmann).HartmannNb).ToList();
            }
            else if (parent is GalaxyDCMModule)
            {
                children =
                    this.appObjects
                        .Where(appOb => appOb is GalaxyDCMReader
                            && (appOb as GalaxyDCMReader).DcmModuleNb == (parent as GalaxyDCMModule).ModuleNb
                            && (parent as GalaxyDCMModule).ParentId == (appOb as GalaxyDCMReader).ParentId)
                        .ToList();
            }
            else
            {
                children = this.appObjects.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == parent.Id).ToList();
            }

            return children;
        }

        /// <summary>
        /// Returns only direct children, concatenated parent by parent with no check for
        /// duplicates.
        /// </summary>
        private List<AppObject> FindAllChildren(List<AppObject> parents)
        {
            List<AppObject> result = new List<AppObject>();

            foreach (AppObject ob in parents)
            {
                var children = FindChildren(ob);
                result.AddRange(children);
            }

            return result;
        }

        /// <summary>
        /// Asks for confirmation once, and a second time when the selected objects have direct
        /// children. With children, the deletion covers every descendant; without them, only the
        /// selection is removed. Declining either question leaves everything unchanged. Whenever
        /// selectedObject is null at the end, the action buttons are hidden and the tree is enabled
        /// again.
        /// </summary>
        private void removeDevice()
        {
            if (this.SelectedAppObjects != null)
            {
                if (SelectedAppObjects.Count == 0)
                {
                    return;
                }

                if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element"] + ": " + ConcatObjectNames(SelectedAppObjects), "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    List<AppObject> children = FindAllChildren(SelectedAppObjects);

                    if (children.Count() > 0)
                    {
                        if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element and all subelements?"] + "\n" + Translation.dictionary.Instance["All equivalent elements will be deleted from panels"], "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // The children go through FindAllDescendants, and any child it did not
                            // return is added afterwards. This way every direct child is deleted
                            // along with the deeper levels.
                            List<AppObject> descendants = FindAllDescendants(children);
                            foreach (var ch in children)
                            {
                                if (!descendants.Any(x => x.Id == ch.Id))
                                {
                                    descendants.Add(ch);
                                }
                            }

                            RemoveSelectedAppObjects(descendants);
                            ClrState(selectedObject);
                            this.InitializeStreamTree();
                        }
                    }
                    else
                    {
                        // The editor belongs to an object about to be removed. Setting it to null
                        // also makes the validation properties pass, since they only test its
                        // type.
                        selectedDeviceControl = null;
                        StackPanelDet.Children.Clear();
                        RemoveSelectedAppObjects();
                        ClrState(selectedObject);
                        this.InitializeStreamTree();
                    }
                }
            }

            if (selectedObject == null)
            {
                this.button_Add.Visibility =
                    this.button_Actualise.Visibility =
                    this.button_XML.Visibility =
                    this.btnFileActualise.Visibility =
                    this.button_Del.Visibility =
                    this.streamShotButton.Visibility =
                    this.editStreamShotButton.Visibility =
                    this.stackDeviceElementInfo.Visibility =
                    this.nComboBoxViewType.Visibility = Visibility.Hidden;
                nAppObjectsTree.IsEnabled = true;
            }
        }

        private void button_Del_Click(object sender, RoutedEventArgs e)
        {
            this.removeDevice();
        }

        /// <summary>
        /// Removes the selection, plus any given descendants, from appObjects, copyOfAppObjects and
        /// the tree. Polon6000 elements are looked up by Id and the list's own instance is removed.
        /// Other objects are removed by reference, so only that exact instance goes.
        /// </summary>
        private void RemoveSelectedAppObjects(List<AppObject> descendants = null)
        {
            var appObjectsToRemove = new List<AppObject>(SelectedAppObjects);

            if (descendants != null)
            {
                appObjectsToRemove.AddRange(descendants);
                appObjectsToRemove.Distinct();
            }

            foreach (AppObject appObject in appObjectsToRemove)
            {
                if (GlobalMethods.IsPolon6000Element(appObject))
                {
                    var appObjectToRemove = this.appObjects.Where(x => x.Id == appObject.Id).FirstOrDefault();
                    if (appObjectToRemove != null)
                    {
                        this.appObjects.Remove(appObjectToRemove);
                        this.copyOfAppObjects.Remove(appObjectToRemove);
                    }
                }
                else
                {
                    this.appObjects.Remove(appObject);
                    this.copyOfAppObjects.Remove(appObject);
                }
            }

            // Read before SelectedAppObjects is cleared. For a single deleted element, its parent
            // id is passed to SelectLastForParent. Panels and multiple selections give 0, which
            // clears the editor area instead.
            long parentId = SelectedAppObjects.Count == 1 && SelectedAppObjects[0] is SystemElem ? (SelectedAppObjects[0] as SystemElem).ParentId : 0;

            SelectedAppObjects = null;
            selectedObject = null;

            CheckDevicesNumber(appObjects);

            // View names are cleared here. AddViewType adds them again on the next Polon6000
            // selection.
            if (nComboBoxViewType.Items.Count > 0)
            {
                nComboBoxViewType.Items.Clear();
            }

            this.nAppObjectsTree.Remove(appObjectsToRemove);
            DisplayLicenseDevices(appObjects, false);

            if (parentId > 0)
            {
                this.nAppObjectsTree.SelectLastForParent(parentId);
            }
            else
            {
                StackPanelDet.Children.Clear();
            }
        }

        /// <summary>
        /// The parent is the selected CommonSystem, or the parent panel when an element is
        /// selected. Some families are tested on the parent and others on the selected object
        /// itself, so AccessSystem, ElementGroup, StentofonStation, DSCNEO and CaltetoDoors count
        /// only when they are the selection.
        /// </summary>
        private void button_Add_Click(object sender, RoutedEventArgs e)
        {
            CommonSystem parent = null;
            if (selectedObject is CommonSystem)
            {
                parent = selectedObject as CommonSystem;
            }
            else if (selectedObject is SystemElem)
            {
                parent = appObjects.Where(obj => obj.Id == (selectedObject as SystemElem).ParentId).FirstOrDefault() as CommonSystem;
            }

            // An ElementGroup goes on even with a null parent, and NewSubdevice then receives null
            // as its parent.
            if (parent != null || selectedObject is ElementGroup)
            {
                if (parent is DSC
                    || parent is VAlert
                    || parent is KaDe
                    || parent is AscomNismServer
                    || parent is UniteServer
                    || parent is Siemens
                    || parent is ListecCentral
                    || parent is LANController
                    || parent is IPPowerSocket
                    || parent is MPDUSocket
                    || parent is LanControllerV4
                    || parent is HartmannDataBase
                    || parent is KaDeSystem
                    || selectedObject is AccessSystem
                    || selectedObject is ElementGroup
                    || parent is Galaxy
                    || selectedObject is StentofonStation
                    || selectedObject is DSCNEO
                    || selectedObject is CaltetoDoors)
                {
                    // Connected Ascom NISM, Unite, Listec, LanControllerV4 and MPDUSocket parents
                    // must be disconnected before anything is added below them.
                    if ((parent is AscomNismServer || parent is UniteServer || parent is ListecCentral || parent is LanControllerV4 || parent is MPDUSocket)
                            && parent.IsConnected)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Disconnect the device before adding an item"]);
                        return;
                    }

                    NewSubdevice newSubdeviceWindow = new NewSubdevice((CommonSystem)parent, selectedObject, appObjects);
                    newSubdeviceWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (newSubdeviceWindow.ShowDialog().Value)
                    {
                        if (newSubdeviceWindow.NewDevicesList != null)
                        {
                            this.appObjects.AddRange(newSubdeviceWindow.NewDevicesList);
                            CheckDevicesNumber(appObjects);
                            this.nAppObjectsTree.Add(newSubdeviceWindow.NewDevicesList);
                            // The tree receives only the new nodes through Add, so updateTree is
                            // false.
                            DisplayLicenseDevices(appObjects, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// License values of 65535 or more are shown as unlimited. Lower values show the limit and
        /// devicesCounter, so CheckDevicesNumber has to run first. For example, a limit of 100 with
        /// 120 counted objects shows "License: 100 Used: 120" along with the surplus message.
        /// </summary>
        private void DisplayLicenseDevices(List<AppObject> listAppObjects, bool updateTree = true)
        {
            if (Common.ClientSide.CurrentLicenseSetting.DevicesNumber < 65535)
            {
                labelLicense.Text = Translation.dictionary.Instance["License:"]
                    + " " + Common.ClientSide.CurrentLicenseSetting.DevicesNumber.ToString() + "    "
                    + Translation.dictionary.Instance["Used:"] + " " + devicesCounter.ToString();
            }
            else
            {
                labelLicense.Text = Translation.dictionary.Instance["License:"] + " " + Translation.dictionary.Instance["Unlimited"];
            }

            if (updateTree)
            {
                if (GlobalMethods.IsPolon6000Element(selectedObject))
                {
                    // Opens the gate for nComboBoxViewType_SelectionChanged, so the index changes
                    // below may also rebuild the tree before the explicit Update that follows.
                    CanSetPolonViewType = true;
                    if (appObjects.Any(x => x is Polon6000Line))
                    {
                        // Index 1 is chosen when lines exist and 0 otherwise. The text of the
                        // selected item, not the index, then decides which provider is used below.
                        nComboBoxViewType.SelectedIndex = 1;
                    }
                    else
                    {
                        nComboBoxViewType.SelectedIndex = 0;
                    }

                    string selectedItem = (string)nComboBoxViewType.SelectedItem;

                    if (selectedItem == Translation.dictionary.Instance["Zone view"])
                    {

                        // Zone view groups the nodes by their logical parents. Line view uses the
                        // tree's default structure.
                        nAppObjectsTree.Update(listAppObjects, new AppObjectByLogicalParentsProvider());
                    }
                    else if (selectedItem == Translation.dictionary.Instance["Line view"])
                    {
                        nAppObjectsTree.Update(listAppObjects);
                    }
                }
                else
                {
                    nAppObjectsTree.Update(listAppObjects);
                }
            }

            if (devicesLicenseExceeded)
            {
                labelLicenseMessage.Text = Translation.dictionary.Instance["Number of added elements is higher than allowed by the license. Surplus elements were not connected."];
            }
            else
            {
                labelLicenseMessage.Text = "";
            }
        }

        /// <summary>
        /// Writes the stream and information fields back into the selection, refreshes
        /// copyOfAppObjects, disables the page and sends the data to the server. On success the
        /// page stays disabled with the progress bar visible; it is re-enabled here only when
        /// something throws. An import window with results is sent together with the list as a
        /// single Polon6000 packet, and the window is then dropped.
        /// </summary>
        private void Save()
        {
            try
            {

                // Set false before sending and set back to true only in the catch block.
                this.NoValidationError = false;
                if (selectedObject != null)
                {
                    StoreStreams(selectedObject, streamTree);
                    StoreDeviceElementInfo(selectedObject);
                }
                else if (SelectedAppObjects != null)
                {
                    StoreStreams(SelectedAppObjects, streamTree);
                    StoreDeviceElementInfo(SelectedAppObjects);
                }

                this.copyOfAppObjects = Cloner.CloneDevices(this.appObjects);
                nComboBoxViewType.IsEnabled = false;
                if (this.IfPolon6000ElementsExists)
                {
                    // Each import result is copied into a Polon6000PreparedElement, keeping its
                    // action, both device elements and the modified flag.
                    var preparedElements = this.polonConfWindow.AppObjectsResult.Select(x => new Polon6000PreparedElement()
                    {
                        ActionForElement = x.ActionForElement,
                        DeviceElement = x.DeviceElement,
                        SecondDeviceElement = x.SecondDeviceElement,
                        ElementModified = x.ElementModified,
                    }).ToList();

                    var packet = new AppObjectsPolon6000Packet();
                    packet.AppObjects = this.appObjects;
                    packet.CentralId = this.polonConfWindow.CurrentCentral.Id;
                    packet.PreparedElements = preparedElements;
                    packet.Logs = new List<String>();

                    this.SetStateControls(false);
                    progresBar.Visibility = Visibility.Visible;
                    Common.ClientSide.MessagesSender.Instance.SaveAppObjectsWithPolonElement(packet);

                    this.polonConfWindow = null;
                    preparedElements = null;
                    packet = null;
                }
                else
                {
                    this.SetStateControls(false);
                    progresBar.Visibility = Visibility.Visible;
                    Common.ClientSide.MessagesSender.Instance.SaveAppObjects(appObjects);
                }
            }
            catch (Exception ex)
            {
                nComboBoxViewType.IsEnabled = true;
                progresBar.Visibility = Visibility.Hidden;
                NoValidationError = true;
                this.SetStateControls(true);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Save Appobjects error ConfigDevices: ", ex);
            }
        }

        public override string WindowName
        {
            get
            {
                return Translation.dictionary.Instance["Devices"];
            }
        }

        public override Size WindowSize
        {
            get
            {
                // Size requested from the hosting window: 1150 by 750.
                return new Size(1150, 750);
            }
        }

        public override Calsavex.NIS.Client.Controls.EnumButtons WindowButtons
        {
            get
            {
                return Client.Controls.EnumButtons.Cancel | Client.Controls.EnumButtons.Ok | Client.Controls.EnumButtons.Save | Client.Controls.EnumButtons.Refresh;
            }
        }

        /// <summary>
        /// Subscribed only between Loaded and Unloaded. A null argument is ignored.
        /// </summary>
        private void ProcessSetState(object s, Common.ClientSide.GenericEventArgs<StateChangePacket> e)
        {
            if (e != null)
            {
                this.SetState(e.EventData);
            }
        }

        /// <summary>
        /// Writes the new value into the States entry of every object with the packet's Id. For
        /// state index 0 it also toggles the hint label of the selected object: value 1 shows it
        /// and value 0 hides it. When the packet concerns the selection, the state text is
        /// refreshed. Any exception is swallowed. For example, state 0 with value 1 for the
        /// selected DSC makes l visible.
        /// </summary>
        internal void SetState(StateChangePacket stateChangePacket)
        {
            try
            {
                if (appObjects != null)
                {
                    foreach (AppObject ob in appObjects)
                    {
                        if (ob.Id == stateChangePacket.AppObId)
                        {
                            // States is indexed by the state number carried in the packet.
                            ob.States[stateChangePacket.NewState] = stateChangePacket.Value;

                            if (stateChangePacket.NewState == 0 && stateChangePacket.Value == 0 && (ob is DSC || ob is Common.Polon || ob is Polon6000 || ob is TinyControlDevice || ob is MPDUSocket || ob is LanControllerV4))
                            {
                                if (selectedObject != null && selectedObject.Id == ob.Id)
                                {
                                    setCollapsed(l);
                                }
                            }

                            if (stateChangePacket.NewState == 0 && stateChangePacket.Value == 1 && (ob is DSC || ob is Common.Polon || ob is Polon6000 || ob is TinyControlDevice || ob is MPDUSocket || ob is LanControllerV4))
                            {
                                if (selectedObject != null && selectedObject.Id == ob.Id)
                                {
                                    setVisible(l);
                                }
                            }
                            else
                            {
                                // These Kantech checks run only when the branch above does not
                                // match, that is for any value other than 1 or any other family.
                                if (stateChangePacket.NewState == 0 && stateChangePacket.Value == 0 && ob is KantechServer)
                                {
                                    if (selectedObject != null && selectedObject.Id == ob.Id)
                                    {
                                        setCollapsed(labelKantechVersion);
                                    }
                                }
                                else if (stateChangePacket.NewState == 0 && stateChangePacket.Value == 1 && ob is KantechServer)
                                {
                                    if (selectedObject != null && selectedObject.Id == ob.Id)
                                    {
                                        setVisible(labelKantechVersion);
                                    }
                                }
                                else if (stateChangePacket.NewState == 0 && stateChangePacket.Value == 0 && ob is KantechRestServer)
                                {
                                    if (selectedObject != null && selectedObject.Id == ob.Id)
                                    {
                                        setCollapsed(labelKantechVersion);
                                    }
                                }
                                else if (stateChangePacket.NewState == 0 && stateChangePacket.Value == 1 && ob is KantechRestServer)
                                {
                                    if (selectedObject != null && selectedObject.Id == ob.Id)
                                    {
                                        setVisible(labelKantechVersion);
                                    }
                                }

                            }
                        }
                    }
                }

                if (selectedObject != null && selectedObject.Id == stateChangePacket.AppObId)
                {
                    this.SetState(selectedObject);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the direct SystemElem children of the given parent, or null when no list is
        /// loaded.
        /// </summary>
        private List<AppObject> GetAppObjectsForParentId(long parentId)
        {
            List<AppObject> appObjectsForParentId = null;

            if (appObjects != null)
            {
                appObjectsForParentId = appObjects.Where(appObject => appObject is SystemElem && (appObject as SystemElem).ParentId == parentId).ToList();
            }
            return appObjectsForParentId;
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it queues itself with BeginInvoke and
        /// returns at once. The object goes into both lists, so the next deletion finds it in the
        /// copy as well.
        /// </summary>
        internal void AddDev(AppObject ob)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<AppObject>(AddDev), ob);
            }
            else
            {
                appObjects.Add(ob);
                CheckDevicesNumber(appObjects);
                copyOfAppObjects.Add(ob);
                this.nAppObjectsTree.AddAsync(ob);
                DisplayLicenseDevices(appObjects, false);
                InitializeStreamTree();
            }
        }

        /// <summary>
        /// Replaces the working list with one pushed from the server, and ignores null.
        /// copyOfAppObjects is not changed. The tree is updated asynchronously without selecting
        /// anything.
        /// </summary>
        internal void ActualiseDevices(List<AppObject> listOb)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<List<AppObject>>(ActualiseDevices), listOb);
            }
            else if (listOb != null)
            {
                CheckDevicesNumber(listOb);
                this.appObjects = listOb;
                this.nAppObjectsTree.UpdateAsync(this.appObjects);
                DisplayLicenseDevices(this.appObjects, false);
            }
        }

        /// <summary>
        /// Matches by Id in both lists, so an instance with the same Id but a different reference
        /// still removes the one held here. If nothing matches, RemoveAsync receives null.
        /// </summary>
        internal void DelDev(AppObject ob)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<AppObject>(DelDev), ob);
            }
            else
            {
                AppObject foundElem = appObjects.Where(appOb => appOb.Id == ob.Id).FirstOrDefault();
                if (foundElem != null)
                {
                    appObjects.Remove(foundElem);
                }

                AppObject foundElem2 = copyOfAppObjects.Where(appOb => appOb.Id == ob.Id).FirstOrDefault();
                if (foundElem2 != null)
                {
                    copyOfAppObjects.Remove(foundElem2);
                }
                CheckDevicesNumber(appObjects);
                DisplayLicenseDevices(appObjects, false);
                nAppObjectsTree.RemoveAsync(foundElem);
            }
        }

        /// <summary>
        /// Returns false as soon as any MLD61 or MLD62 module under any Polon6000Node child of the
        /// central has no Polon6000Line child. Otherwise, including when there are no nodes at all,
        /// it returns true. The break leaves only the inner loop.
        /// </summary>
        bool HasPolonLines(AppObject c)
        {
            var result = true;
            foreach (var Module in FindChildren(c).OfType<Polon6000Node>().ToList())
            {
                foreach (var o in FindChildren(Module).Where(x => x is PolonMLD61_6000 || x is PolonMLD62_6000).ToList())
                {
                    if (!FindChildren(o).Any(x => x is Polon6000Line))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// For a Polon, it picks an XML file, clones the central and lets the 4000 factory read the
        /// file; controls stay disabled until the factory calls back. For a Polon6000, it refuses
        /// when the central has children but a line module lacks lines, and otherwise builds an
        /// import window over a cloned list.
        /// </summary>
        private void button_XML_Click(object sender, RoutedEventArgs e)
        {
            if (selectedObject is Common.Polon)
            {
                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                openFileDialog1.DefaultExt = ".xml";
                openFileDialog1.Filter = Translation.dictionary.Instance["Configuration"] + " (.xml)|*.xml";
                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.copySelectedObject = Cloner.CloneObject<AppObject>(selectedObject);
                    if (copySelectedObject == null)
                    {
                        // If cloning gives null, a new Polon with the same Id is used, so later
                        // reselection by Id still works.
                        this.copySelectedObject = new Common.Polon();
                        this.copySelectedObject.Id = selectedObject.Id;
                    }
                    // appObjects is passed by ref, so the factory can replace the list itself.
                    this.Polon4000_Factory.SetRefer(this, openFileDialog1.FileName, ref copySelectedObject, ref appObjects);
                    this.SetStateControls(false);
                    this.Polon4000_Factory.StartReadingConfigurationXML();
                }
            }
            else if (selectedObject is Polon6000)
            {
                try
                {
                    List<AppObject> children = FindAllChildren(SelectedAppObjects);

                    // Checks the direct children of the selection and HasPolonLines before any
                    // file dialog is opened.
                    if (children != null && children.Count > 0 && !HasPolonLines(selectedObject))
                    {

                        var s = Translation.dictionary.Instance["Polon6000UpdateError"];
                        var s1 = Translation.dictionary.Instance["Polon6000Update"];
                        var header = Translation.dictionary.Instance["Polon6000 - Update configuration"];
                        Calsavex.NIS.Client.MessageWindow.Show(s + Environment.NewLine + s1, header, MessageBoxButton.OK);
                        return;
                    }

                    System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                    openFileDialog1.DefaultExt = ".xml";
                    openFileDialog1.Filter = Translation.dictionary.Instance["Configuration"] + " (.xml)|*.xml";
                    if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {

                        this.copySelectedObject = Cloner.CloneObject<AppObject>(selectedObject);
                        if (copySelectedObject == null)
                        {
                            copySelectedObject = new Polon6000();
                            copySelectedObject.Id = selectedObject.Id;
                        }


                        // The factory works on a cloned list, so appObjects stays unchanged until
                        // OnElementsCreated merges the results.
                        List<AppObject> appObjectsClone = Cloner.CloneDevices(this.appObjects);
                        this.Polon6000_Factory.SetRefer((copySelectedObject as Polon6000), appObjectsClone, openFileDialog1.FileName, this);
                        this.SetStateControls(false);
                        this.polonConfWindow = new Polon6000DeviceConfigurationWindow(this.Polon6000_Factory);
                        // The window stores constructor errors in ExceptionResult instead of
                        // throwing them. Throwing it here sends the error to the catch block
                        // below.
                        if (this.polonConfWindow.ExceptionResult != null)
                        {
                            throw this.polonConfWindow.ExceptionResult;
                        }
                        this.polonConfWindow.cfg = this;
                        this.polonConfWindow.Initialize();

                        // Subscribed before the window is shown. OnElementsCreated unsubscribes
                        // when it runs, so each import triggers it once.
                        this.polonConfWindow.ElementsCreated += this.OnElementsCreated;

                        // The window is shown only when GetOldConfiguration finds elements of the
                        // current central in the cloned list.
                        if (this.polonConfWindow.GetOldConfiguration(appObjectsClone, this.polonConfWindow.CurrentCentral).Count > 0)
                        {
                            Show.ControlInWindow(polonConfWindow);
                        }

                        appObjectsClone = null;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are handed to the window through ExceptionResult and its
                    // WindowException callback, then logged with the stack trace.
                    if (this.polonConfWindow != null)
                    {
                        this.polonConfWindow.ExceptionResult = ex;
                        if (this.polonConfWindow.WindowException != null)
                        {
                            this.polonConfWindow.WindowException(null, new EventArgs());
                        }
                    }
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 AutomaticConfiguration: " + ex.Message + (ex.StackTrace != null ? ex.StackTrace : ""), ex);
                }
            }
        }

        /// <summary>
        /// Unsubscribes first, then queues the merge on the dispatcher. The merge takes the
        /// window's results, dropping UnknownDelete entries when old configuration existed, removes
        /// the factory's old elements from appObjects by Id, adds the results, and refreshes the
        /// tree and the view combo. The directory is deleted on this thread right after the merge
        /// is queued, not after the merge has run.
        /// </summary>
        private void OnElementsCreated(object sender, EventArgs e)
        {
            if (selectedObject is Polon6000)
            {
                this.polonConfWindow.ElementsCreated -= this.OnElementsCreated;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    {
                        if (polonConfWindow.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            var result = new List<AppObject>();

                            if (polonConfWindow.ContainsOldConfiguration)
                            {
                                result = polonConfWindow.AppObjectsResult.Where(x => x.ActionForElement != Polon6000DeviceAction.UnknownDelete).Select(w => w.DeviceElement).ToList();
                            }
                            else
                            {
                                polonConfWindow.GetNewConfigurationObjects();
                                result = polonConfWindow.AppObjectsResult.Select(w => w.DeviceElement).ToList();
                            }

                            // Old elements of the central are removed by Id before the results are
                            // added. For example, an old line with Id 7 and its updated result end
                            // up as only the result.
                            this.appObjects.RemoveAll(x => polonConfWindow.factory.PolonOldElements.Select(a => a.Id).Contains(x.Id));
                            this.appObjects.AddRange(result);

                            // Queued work that recounts, updates the tree, enables the page and
                            // reselects copySelectedObject by Id.
                            this.DisplayXMLConfiguration(this.appObjects);

                            if (this.appObjects.Any(x => x is Polon6000Line))
                            {
                                if (!this.nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Line view"]))
                                {
                                    this.nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Line view"]);
                                }
                            }
                            if (this.appObjects.Any(x => x is Polon6000Zone))
                            {
                                if (!this.nComboBoxViewType.Items.Contains(Translation.dictionary.Instance["Zone view"]))
                                {
                                    this.nComboBoxViewType.Items.Add(Translation.dictionary.Instance["Zone view"]);
                                }
                            }
                            // Index 0 is the first name present: Line view when lines were found
                            // here first, otherwise whichever name the combo already held first.
                            this.nComboBoxViewType.SelectedIndex = 0;
                            SetVievType(selectedObject);

                            if (this.nComboBoxViewType.Visibility == Visibility.Visible)
                            {
                                this.nComboBoxViewType.IsEnabled = true;
                            }

                            if ((this.polonConfWindow != null) && (this.polonConfWindow.CloseWindow != null))
                            {
                                this.polonConfWindow.CloseWindow();
                            }

                            // An import with no results hides the view combo.
                            if (!result.Any())
                            {
                                this.nComboBoxViewType.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }), null);
                if (this.polonConfWindow != null)
                {
                    var path = this.polonConfWindow.RootDirectory;
                    if (!string.IsNullOrEmpty(path))
                    {
                        TryDeleteDirectory(path);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels an import: it stops listening for ElementsCreated, deletes the download
        /// directory when one was set, drops the window and enables the page again.
        /// </summary>
        public void CancelPolon6000Conf()
        {
            this.polonConfWindow.ElementsCreated -= this.OnElementsCreated;
            if (this.polonConfWindow != null)
            {
                var path = this.polonConfWindow.RootDirectory;
                if (!string.IsNullOrEmpty(path))
                {
                    TryDeleteDirectory(path);
                }
            }
            this.polonConfWindow = null;
            this.SetStateControls(true);
        }

        /// <summary>
        /// Updates the selected object from its device, which must be connected. KantechServer and
        /// KaDe ask the server directly. IUpdateConfiguration objects run DeviceConfiguration on a
        /// worker thread behind a modal progress window. Polon6000 downloads and unzips the panel
        /// configuration, then opens the import window. GalaxyGroup reloads the tree from the
        /// server's sorted list. Errors are logged and handed to an open import window.
        /// </summary>
        private void button_Actualise_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!selectedObject.IsConnected)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["In order to update, the device must be first connected"], MessageBoxButton.OK);
                }
                else if ((selectedObject is KaDe) && string.IsNullOrEmpty((selectedObject as KaDe).DatabasePath))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Select the database"], MessageBoxButton.OK);
                }
                else if (selectedObject is KantechServer || selectedObject is KaDe)
                {
                    // In read-only mode only a message is shown, and no command reaches the
                    // server.
                    if (Common.ClientSide.ClientMethods.CheckServerReadOnlyMode())
                    {
                        MessageWindow.Show(Translation.Texts.ReadOnlyMode);
                    }
                    else
                    {
                        Common.ClientSide.MessagesSender.Instance.ActualiseAppObject(this.selectedObject);
                    }
                }
                else if (selectedObject is IUpdateConfiguration)
                {
                    if (Common.ClientSide.ClientMethods.CheckServerReadOnlyMode())
                    {
                        MessageWindow.Show(Translation.Texts.ReadOnlyMode);
                    }
                    else
                    {
                        var dc = new DeviceConfiguration();
                        // Element names are updated by default. For an AssaServer with children,
                        // answering No keeps the current names.
                        dc.ActualiseNames = true;
                        if (Calsavex.NIS.Common.ClientSide.CurrentLicenseSetting.AssaAbloyEnabled && selectedObject is AssaServer)
                        {
                            var children = FindChildren(selectedObject);

                            if (children != null && children.Count > 0 && MessageWindow.Show(Translation.dictionary.Instance["WantActualiseAllDeviceElementNames"], selectedObject.DisplayName, MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                dc.ActualiseNames = false;
                            }
                        }

                        ProgressWindow PW = new ProgressWindow();

                        SetStateControls(false);
                        // The worker reports progress through PW.reporterStatus. ShowDialog blocks
                        // this handler until the progress window closes.
                        new Thread(() => dc.updateConfiguration(this.appObjects, this.selectedObject, PW.reporterStatus))
                        {
                            IsBackground = true
                        }.Start();

                        PW.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        PW.ShowDialog();

                        // Only a completed run replaces appObjects with dc.AppObjects. Otherwise
                        // the worker's stop flag is set and the server command is cancelled by its
                        // Id.
                        if (PW.isCompelete)
                        {
                            Utilities.LogsTools.AddLogToFile("Elements count before add new elements: " + appObjects.Count.ToString());
                            this.appObjects = dc.AppObjects;
                            Utilities.LogsTools.AddLogToFile("Elements count after add elements: " + appObjects.Count.ToString());

                            CheckDevicesNumber(appObjects);
                            DisplayLicenseDevices(this.appObjects, false);

                            DateTime date3 = DateTime.Now;
                            Utilities.LogsTools.AddLogToFile("Start update tree after configuration");
                            this.nAppObjectsTree.UpdateAsync(this.appObjects);
                            DateTime date4 = DateTime.Now;
                            // Logs the Seconds and Milliseconds parts of the elapsed time
                            // separately, so 1.25 seconds is logged as "1 , 250".
                            Utilities.LogsTools.AddLogToFile("End update tree after configuration s,ms" + (date4 - date3).Seconds.ToString() + " , " + (date4 - date3).Milliseconds.ToString());
                        }
                        else
                        {
                            dc.stop = true;
                            Common.ClientSide.MessagesSender.Instance.StopCommand(dc.CommandId);
                        }

                        this.SetStateControls(true);
                    }
                }
                else if (selectedObject is Polon6000)
                {
                    ProgressWindow PW = new ProgressWindow();
                    FTPDownloadFilePolon6000ConfigurationPacket packet = null;
                    string file = "";
                    string fileWithoutExtension = "";
                    string localFileName = "";
                    string localDirectory = "";
                    string rootDirectory = "";

                    // The worker also shows the confirmation MessageWindow, which is why the
                    // thread is started in the STA apartment.
                    new Thread(() =>
                    {
                        PW.reporterStatus(Translation.dictionary.Instance["Working"], 0);
                        // The selection may have changed to nothing before the worker starts, in
                        // which case the progress window reports an error.
                        if (selectedObject == null)
                        {
                            PW.reporterStatus(Translation.dictionary.Instance["Error"], 100);
                            return;
                        }
                        var canDownload = Common.ClientSide.MessagesSender.Instance.AskForDownloadPolon6000Configuration(selectedObject.Id);
                        if (canDownload != null)
                        {
                            if (canDownload.HasError == false)
                            {

                                if (MessageWindow.Show(canDownload.Text, Translation.dictionary.Instance["Polon6000 - Update configuration"], MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    packet = Common.ClientSide.MessagesSender.Instance.DownloadPolon6000Configuration(selectedObject.Id);
                                    if (packet != null)
                                    {
                                        if (packet.HasError == false)
                                        {
                                            file = Path.GetFileName(packet.DownloadFilePath);
                                            fileWithoutExtension = Path.GetFileNameWithoutExtension(packet.DownloadFilePath);
                                            DateTime currentDate = DateTime.Now;
                                            // A timestamp made of hours, minutes and seconds, then
                                            // day, month and year, gives each download its own
                                            // folder.
                                            string dateFormat = string.Format("{0:HHmmss_ddMMyyyy}", currentDate);
                                            rootDirectory = AppDomain.CurrentDomain.BaseDirectory + "Polon600Configuration\\" + selectedObject.Name + " - " + dateFormat;
                                            // The downloaded file lands in the timestamped folder
                                            // under the application base directory, and
                                            // rootDirectory is that folder.
                                            localFileName = AppDomain.CurrentDomain.BaseDirectory + "Polon600Configuration\\" + selectedObject.Name + " - " + dateFormat + "\\" + file;
                                            DateTime fileTimeStamp;
                                            if (!NIS.Common.ClientSide.ClientSide.Instance.DownloadFile(localFileName, packet.DownloadFilePath, out fileTimeStamp))
                                            {
                                                PW.reporterStatus(Translation.dictionary.Instance["Error"], 100);
                                                string errMessage = Translation.dictionary.Instance["Please check internet connection or folder permission"];
                                                Utilities.LogsTools.AddLogToFile(Translation.dictionary.Instance["DownloadError"] + " " + errMessage);
                                            }
                                            else
                                            {
                                                localDirectory = AppDomain.CurrentDomain.BaseDirectory + "Polon600Configuration\\" + selectedObject.Name + " - " + dateFormat + "\\" + fileWithoutExtension;
                                                // UnZipFile empties the target first. On failure the
                                                // partially extracted folder is removed.
                                                if (UnZipFile(localFileName, localDirectory))
                                                {
                                                    PW.reporterStatus(Translation.dictionary.Instance["Complete"], 100);
                                                }
                                                else
                                                {
                                                    TryDeleteDirectory(localDirectory);
                                                    PW.reporterStatus(Translation.dictionary.Instance["Error"], 100);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            PW.reporterStatus(Translation.dictionary.Instance["Error"], 100);
                                            Utilities.LogsTools.AddLogToFile(Translation.dictionary.Instance["Error"] + " " + packet.ErrorMessage);
                                        }
                                    }
                                    else
                                    {
                                        PW.reporterStatus(Translation.dictionary.Instance["Error"], 100);
                                    }
                                }
                                else
                                {
                                    PW.reporterStatus(Translation.dictionary.Instance["Canceled"], 100);
                                }
                            }
                            else
                            {
                                PW.reporterStatus(Translation.dictionary.Instance["Error"], 100);
                                Utilities.LogsTools.AddLogToFile(Translation.dictionary.Instance["Error"] + " " + canDownload.ErrorMessage);
                            }
                        }
                        else
                        {
                            PW.reporterStatus(Translation.dictionary.Instance["Error"], 100);
                        }
                    })
                    { IsBackground = true, ApartmentState = ApartmentState.STA }.Start();

                    SetStateControls(false);
                    PW.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    PW.ShowDialog();

                    // localDirectory is set only after a successful download. The strings captured
                    // by the worker are read here once the dialog has closed.
                    if (PW.isCompelete)
                    {
                        List<AppObject> children = FindAllChildren(SelectedAppObjects);
                        if (children != null && children.Count > 0 && !HasPolonLines(selectedObject))
                        {

                            var s = Translation.dictionary.Instance["Polon6000UpdateError"];
                            var s1 = Translation.dictionary.Instance["Polon6000Update"];
                            var header = Translation.dictionary.Instance["Polon6000 - Update configuration"];
                            Calsavex.NIS.Client.MessageWindow.Show(s + Environment.NewLine + s1, header, MessageBoxButton.OK);
                            SetStateControls(true);
                            // When the update is refused, the whole timestamped folder, including
                            // the zip file, is deleted.
                            if (!string.IsNullOrEmpty(rootDirectory))
                            {
                                TryDeleteDirectory(rootDirectory);
                            }
                            return;
                        }
                        this.copySelectedObject = Cloner.CloneObject<AppObject>(selectedObject);
                        if (copySelectedObject == null)
                        {
                            copySelectedObject = new Polon6000();
                            copySelectedObject.Id = selectedObject.Id;
                        }

                        List<AppObject> appObjectsClone = Cloner.CloneDevices(this.appObjects);
                        // Expects config.xml directly inside the unzipped folder.
                        this.Polon6000_Factory.SetRefer((copySelectedObject as Polon6000), appObjectsClone, $@"{localDirectory}\config.xml", this);
                        this.SetStateControls(false);
                        this.polonConfWindow = new Polon6000DeviceConfigurationWindow(this.Polon6000_Factory);
                        if (this.polonConfWindow.ExceptionResult != null)
                        {
                            throw this.polonConfWindow.ExceptionResult;
                        }

                        this.polonConfWindow.cfg = this;
                        // Stored so that OnElementsCreated or CancelPolon6000Conf can delete the
                        // folder once the import ends.
                        this.polonConfWindow.RootDirectory = rootDirectory;
                        this.polonConfWindow.Initialize();

                        this.polonConfWindow.ElementsCreated += this.OnElementsCreated;

                        if (this.polonConfWindow.GetOldConfiguration(appObjectsClone, this.polonConfWindow.CurrentCentral).Count > 0)
                        {
                            Show.ControlInWindow(polonConfWindow);
                        }

                        appObjectsClone = null;
                    }
                    this.SetStateControls(true);

                }
                else if (selectedObject is GalaxyGroup)
                {
                    // Same sorting as SortOtherThanDefault, but only the tree is initialised
                    // again; appObjects is not replaced.
                    var galaxyObjects = Common.ClientSide.MessagesSender.Instance.GetAppObjectsSortedByTree();

                    List<AppObject> newSortedElement = new List<AppObject>();
                    galaxyObjects.ForEach(x =>
                    {
                        if ((x is Galaxy galaxy) && galaxy.sortByName)
                        {
                            newSortedElement = (x as Galaxy).SortListByNumberOfElements(galaxyObjects);
                        }
                    });
                    if (newSortedElement.Count > 0)
                    {
                        this.nAppObjectsTree.Init(newSortedElement, false, true);
                    }
                    else
                    {
                        this.nAppObjectsTree.Init(galaxyObjects, false, true);
                    }

                }
            }
            catch (Exception ex)
            {
                if (this.polonConfWindow != null)
                {
                    this.polonConfWindow.ExceptionResult = ex;
                    if (this.polonConfWindow.WindowException != null)
                    {
                        this.polonConfWindow.WindowException(null, new EventArgs());
                    }
                }
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Error in Actualise Device ", ex);
            }
        }

        /// <summary>
        /// Deletes the folder recursively. It returns false when the folder is missing or the
        /// delete throws, and it does not throw itself.
        /// </summary>
        bool TryDeleteDirectory(string source)
        {
            bool result = false;
            try
            {
                if (Directory.Exists(source))
                {
                    Directory.Delete(source, true);
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Clears the target first because ExtractToDirectory throws when a file it would extract
        /// already exists. Any failure returns false.
        /// </summary>
        bool UnZipFile(string filePath, string source)
        {
            bool result = false;
            try
            {
                TryDeleteDirectory(source);
                ZipFile.ExtractToDirectory(filePath, source);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Enables or disables the tree, the action buttons and the editor panel together. The view
        /// combo changes only while it is visible, so a hidden combo keeps its IsEnabled value.
        /// button_Actualise, btnFileActualise and LED are not touched.
        /// </summary>
        public void SetStateControls(bool state)
        {
            this.nAppObjectsTree.IsEnabled = state;
            this.button_New.IsEnabled = state;
            this.button_Add.IsEnabled = state;
            this.button_Del.IsEnabled = state;
            this.button_XML.IsEnabled = state;
            this.StackPanelDet.IsEnabled = state;
            this.streamShotButton.IsEnabled = state;
            this.editStreamShotButton.IsEnabled = state;
            this.galaxyConfiguration.IsEnabled = state;
            this.button_subElementAdd.IsEnabled = state;
            if (this.nComboBoxViewType.Visibility == Visibility.Visible)
            {
                this.nComboBoxViewType.IsEnabled = state;
            }
        }

        /// <summary>
        /// Four reusable labels: the first carries the heading and the other three carry the
        /// details written by DisplayStatus.
        /// </summary>
        public class LabelStatus
        {
            public Label temp1 = new Label();
            public Label temp2 = new Label();
            public Label temp3 = new Label();
            public Label temp4 = new Label();
        }

        /// <summary>
        /// Queued through Tools.DispatcherBeginInvoke, so a reader running on a worker thread can
        /// call it.
        /// </summary>
        internal void ShowStatusWindow()
        {
            Tools.DispatcherBeginInvoke(new Action(() =>
            {
                lStatus.temp1.Content = Translation.dictionary.Instance["Reading configuration in progress ..."];
                StackPanelDet.Children.Add(lStatus.temp1);
                StackPanelDet.Children.Add(lStatus.temp2);
                StackPanelDet.Children.Add(lStatus.temp3);
                StackPanelDet.Children.Add(lStatus.temp4);
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Type 0 shows a line and an element number, type 1 an input, type 2 an output, and type 3
        /// a zone name, line and element number. loop is the number shown after Line, Input or
        /// Output. Any other type changes nothing. For example, type 3 with "Z1", 2 and 15 shows
        /// Zone: Z1, Line: 2 and Element number: 15.
        /// </summary>
        internal void DisplayStatus(string sZoneName, int loop, int nb, int type)
        {
            Tools.DispatcherBeginInvoke(new Action(() =>
            {
                switch (type)
                {
                    case 0:
                        {
                            lStatus.temp2.Content = Translation.dictionary.Instance["Line"] + ":   " + loop.ToString();
                            lStatus.temp3.Content = Translation.dictionary.Instance["Element number"] + ":   " + nb.ToString();
                            lStatus.temp4.Content = "";
                            break;
                        }
                    case 1:
                        {
                            lStatus.temp2.Content = Translation.dictionary.Instance["Input"] + ":   " + loop.ToString();
                            lStatus.temp3.Content = "";
                            lStatus.temp4.Content = "";
                            break;
                        }
                    case 2:
                        {
                            lStatus.temp2.Content = Translation.dictionary.Instance["Output"] + ":   " + loop.ToString();
                            lStatus.temp3.Content = "";
                            lStatus.temp4.Content = "";
                            break;
                        }
                    case 3:
                        {
                            lStatus.temp2.Content = Translation.dictionary.Instance["Zone"] + ": " + sZoneName;
                            lStatus.temp3.Content = Translation.dictionary.Instance["Line"] + ":   " + loop.ToString();
                            lStatus.temp4.Content = Translation.dictionary.Instance["Element number"] + ":   " + nb.ToString();
                            break;
                        }
                }
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Removes the four status labels, queued on the dispatcher like ShowStatusWindow.
        /// </summary>
        internal void HideStatusWindow()
        {
            Tools.DispatcherBeginInvoke(new Action(() =>
            {
                StackPanelDet.Children.Remove(lStatus.temp1);
                StackPanelDet.Children.Remove(lStatus.temp2);
                StackPanelDet.Children.Remove(lStatus.temp3);
                StackPanelDet.Children.Remove(lStatus.temp4);
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Queued on the dispatcher. It recounts, updates the tree (updateTree is true by default),
        /// enables the page and reselects the imported central. copySelectedObject must already be
        /// set, since its Id is read here.
        /// </summary>
        public void DisplayXMLConfiguration(List<AppObject> listAppObjects)
        {
            Tools.DispatcherBeginInvoke(new Action(() =>
            {
                CheckDevicesNumber(listAppObjects);
                DisplayLicenseDevices(listAppObjects);
                this.SetStateControls(true);
                nAppObjectsTree.SelectWithDelay(copySelectedObject.Id);
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Queued on the dispatcher. It shows the view combo for Polon6000 elements and hides it
        /// for everything else; null changes nothing.
        /// </summary>
        public void SetVievType(AppObject obj)
        {
            Tools.DispatcherBeginInvoke(new Action(() =>
            {
                if (obj != null)
                {
                    if (GlobalMethods.IsPolon6000Element(obj))
                    {
                        nComboBoxViewType.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        nComboBoxViewType.Visibility = Visibility.Hidden;
                    }
                }
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// mes is a key into the translation dictionary, not the text itself. Null shows the XML
        /// read error. Both paths enable the page again.
        /// </summary>
        public void ShowMessageWindow(string mes = null)
        {
            if (mes == null)
            {
                Tools.DispatcherBeginInvoke(new Action(() =>
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Can't read configuration from XML file"]);
                    SetStateControls(true);
                }), DispatcherPriority.Normal);
            }
            else
            {
                Tools.DispatcherBeginInvoke(new Action(() =>
                {
                    MessageWindow.Show(Translation.dictionary.Instance[mes]);
                    SetStateControls(true);
                }), DispatcherPriority.Normal);
            }
        }
        bool ResizeInProcess = false;
        /// <summary>
        /// Capturing the mouse keeps move events coming to the rectangle even when the pointer
        /// leaves it during a drag.
        /// </summary>
        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = true;
                senderRect.CaptureMouse();
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Sets width, height or both from the pointer position relative to this control plus 5
        /// pixels, chosen by the rectangle's name. Values that are not positive are ignored. For
        /// example, a pointer at X 800 on ResizeWidth sets Width to 805.
        /// </summary>
        private void Resizeing_Form(object sender, MouseEventArgs e)
        {
            if (ResizeInProcess)
            {
                System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
                if (senderRect != null)
                {
                    double mouseXPos = e.GetPosition(this).X;
                    double mouseYPos = e.GetPosition(this).Y;
                    senderRect.CaptureMouse();
                    if (senderRect.Name == "ResizeWidth")
                    {
                        mouseXPos += 5.0;
                        if (mouseXPos > 0.0)
                        {
                            this.Width = mouseXPos;
                        }
                    }
                    else if (senderRect.Name == "ResizeHeigth")
                    {
                        mouseYPos += 5.0;
                        if (mouseYPos > 0.0)
                        {
                            this.Height = mouseYPos;
                        }
                    }
                    else if (senderRect.Name == "ResizeHeigthAndWidth")
                    {
                        mouseXPos += 5.0;
                        if (mouseXPos > 0.0)
                        {
                            this.Width = mouseXPos;
                        }
                        mouseYPos += 5.0;
                        if (mouseYPos > 0.0)
                        {
                            this.Height = mouseYPos;
                        }
                    }
                }
            }
        }

        #region [Event Handlers]
        /// <summary>
        /// On OK, the window's parameters and name are applied to the existing shot. The tree is
        /// then initialised again so it shows the new name.
        /// </summary>
        private void editStreamShotButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectedObject is StreamShot)
            {
                VideoWindow videoWindow = new VideoWindow(selectedObject as StreamShot);
                videoWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (videoWindow.ShowDialog().Value)
                {
                    StreamShot streamShot = (selectedObject as StreamShot);

                    videoWindow.setParametersForStreamShot(streamShot);
                    streamShot.Name = videoWindow.txtUserEntry2.Text;

                    this.nAppObjectsTree.Init(appObjects, false, true);
                }
            }
        }

        /// <summary>
        /// The shot takes the stream's QUASAREN owner and path. It is added to appObjects only, and
        /// stream trees never list shots.
        /// </summary>
        private void streamShotButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectedObject is Stream)
            {
                VideoWindow videoWindow = new VideoWindow(selectedObject as Stream);
                videoWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (videoWindow.ShowDialog().Value)
                {
                    StreamShot streamShot = new StreamShot(selectedObject as Stream);

                    videoWindow.setParametersForStreamShot(streamShot);
                    streamShot.QUASARENId = (selectedObject as Stream).QUASARENId;
                    streamShot.OwnerQUASARENId = (selectedObject as Stream).OwnerQUASARENId;
                    streamShot.Path = (selectedObject as Stream).Path;
                    streamShot.PathDivision = (selectedObject as Stream).PathDivision;
                    streamShot.Name = videoWindow.txtUserEntry2.Text;

                    appObjects.Add(streamShot);

                    // The main tree is initialised again so the new shot appears in it.
                    this.nAppObjectsTree.Init(appObjects, false, true);
                }
            }
        }

        /// <summary>
        /// Runs GalaxyConfiguration on a worker thread over the chosen folder, behind a modal
        /// progress window. Only a completed run replaces appObjects with the result and
        /// initialises the tree again.
        /// </summary>
        private void galaxyConfiguration_Click(object sender, RoutedEventArgs e)
        {
            GalaxyConfiguration GC = new GalaxyConfiguration();

            ProgressWindow gcProgressWindow = new ProgressWindow();

            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                new Thread(() => GC.updateConfiguration(this.appObjects, this.selectedObject, fbd.SelectedPath, gcProgressWindow.reporterStatus)).Start();

                gcProgressWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                gcProgressWindow.ShowDialog();
                if (gcProgressWindow.isCompelete)
                {
                    this.appObjects = GC.appObjects;
                    CheckDevicesNumber(appObjects);
                    this.nAppObjectsTree.Init(appObjects, false, true);
                }
            }
        }

        /// <summary>
        /// Handler for a tree property-changed event. After a Polon 4000 XML read, it merges the
        /// factory's results into appObjects by ref and recounts.
        /// </summary>
        private void nAppObjectsTree_XXX(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (Polon4000_Factory.WasReadingXML)
            {
                Polon4000_Factory.ActualizePolonConfiguration(ref this.appObjects);
                CheckDevicesNumber(appObjects);
            }
        }

        /// <summary>
        /// Saves the stream checks and the information text into the previous selection before
        /// taking the new one. The order matters because both Store calls read streamTree and the
        /// text box, which are then filled for the new selection. One object goes through
        /// SelectAppObject, several objects clear the editor and use the group logic, and no
        /// selection clears everything.
        /// </summary>
        private void nAppObjectsTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            var appObjectsTree = sender as NAppObjectsTree;
            if (appObjectsTree != null)
            {

                this.stackDeviceElementInfo.Visibility = Visibility.Visible;

                if (selectedObject != null)
                {
                    StoreStreams(selectedObject, streamTree);
                    StoreDeviceElementInfo(selectedObject);
                }
                else if (SelectedAppObjects != null)
                {
                    StoreStreams(SelectedAppObjects, streamTree);
                    StoreDeviceElementInfo(SelectedAppObjects);
                }

                SelectedAppObjects = appObjectsTree.SelectedAppObjects;

                if (SelectedAppObjects != null)
                {
                    SetDisconnection(SelectedAppObjects);
                    if (SelectedAppObjects.Count == 1)
                    {
                        SelectAppObject(SelectedAppObjects[0]);
                    }
                    else
                    {
                        StackPanelDet.Children.Clear();
                        SelectAppObject(null);
                        SelectAppObjects(SelectedAppObjects);
                        // Several objects can be deleted only when every one of them can be
                        // deleted on its own.
                        button_Del.Visibility = CanDeleteAll(SelectedAppObjects) ? Visibility.Visible : Visibility.Collapsed;

                        ClrState(selectedObject);
                    }
                }
                else
                {
                    StackPanelDet.Children.Clear();
                    SelectAppObject(null);
                    ClrState(selectedObject);
                }
            }
        }


        #endregion [Event Handlers]

        #region [Stream and Checkbox]
        /// <summary>
        /// Applies only checkboxes that have a definite state. A checked stream is added to each
        /// object's StreamIds if missing, and an unchecked one is removed. An indeterminate box
        /// leaves each object's own setting, so if only one of three objects had stream 5, it keeps
        /// it.
        /// </summary>
        static void StoreStreams(List<AppObject> appObjects, NAppObjectsTree tree)
        {
            var nodeList = tree.Source.Where(node => node.Value != null && node.Value.HasCheckBox).Select(node => node.Value).ToList();
            foreach (AppObject ap in appObjects)
            {
                foreach (AppObjectNode node in nodeList)
                {
                    if (node.IsChecked.HasValue)
                    {
                        int index = ap.StreamIds.IndexOf(node.AppObject.Id);
                        if (node.IsChecked.Value)
                        {
                            if (index < 0) ap.StreamIds.Add(node.AppObject.Id);
                        }
                        else if (index >= 0)
                        {
                            ap.StreamIds.RemoveAt(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces StreamIds with every checked item in the tree, so streams that are not checked
        /// are dropped from the object.
        /// </summary>
        static void StoreStreams(AppObject appObject, NAppObjectsTree tree)
        {
            List<AppObject> checkedAppObjects = tree.CheckedAppObjectsRecurency;
            appObject.StreamIds = checkedAppObjects.Select(o => o.Id).ToList<long>();
        }

        /// <summary>
        /// Counts how many selected objects reference each stream. All of them gives checked, some
        /// gives indeterminate, and none gives unchecked. For example, with three objects, stream 5
        /// used by two is shown indeterminate, and used by all three is shown checked.
        /// </summary>
        static void CheckStreams(List<AppObject> appObjects, NAppObjectsTree tree)
        {
            Dictionary<long, int> counter = new Dictionary<long, int>();
            foreach (AppObject appObject in appObjects)
            {
                if (appObject.StreamIds.Count > 0)
                {
                    foreach (long id in appObject.StreamIds)
                    {
                        int n;
                        if (!counter.TryGetValue(id, out n))
                        {
                            counter.Add(id, 1);
                        }
                        else
                        {
                            counter[id] = n + 1;
                        }
                    }
                }
            }

            foreach (TreeNode<AppObjectNode> node in tree.Source)
            {
                if (node.Value != null && node.Value.HasCheckBox)
                {
                    int n;
                    if (counter.TryGetValue(node.Value.AppObject.Id, out n))
                    {
                        if (n < appObjects.Count)
                        {
                            node.Value.IsThreeState = true;
                            node.Value.IsChecked = null;
                        }
                        else
                        {
                            node.Value.IsThreeState = false;
                            node.Value.IsChecked = true;
                        }
                    }
                    else
                    {
                        node.Value.IsThreeState = false;
                        node.Value.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// With a single object every box is two-state and checked exactly when its stream is in
        /// StreamIds.
        /// </summary>
        static void CheckStreams(AppObject appObject, NAppObjectsTree tree)
        {
            foreach (TreeNode<AppObjectNode> node in tree.Source)
            {
                if (node.Value != null && node.Value.HasCheckBox)
                {
                    node.Value.IsThreeState = false;
                    node.Value.IsChecked = appObject.StreamIds.Contains(node.Value.AppObject.Id);
                }
            }
        }

        #endregion [Stream and Checkbox]

        private void StoreDeviceElementInfo(AppObject appObject)
        {
            if (appObject != null)
            {
                appObject.DeviceElementInformation = txtBoxDeviceElementInfo.Text.ToString();
            }
        }

        /// <summary>
        /// Every selected object gets the same text, replacing any different text it held.
        /// </summary>
        private void StoreDeviceElementInfo(List<AppObject> appObjects)
        {
            foreach (AppObject appObject in appObjects)
            {
                appObject.DeviceElementInformation = txtBoxDeviceElementInfo.Text;
            }
        }

        /// <summary>
        /// Each assignment overwrites the previous one, so the box ends up showing the last
        /// object's information.
        /// </summary>
        private void CheckDeviceElementsInfo(List<AppObject> appObjects)
        {
            foreach (AppObject appObject in appObjects)
            {
                txtBoxDeviceElementInfo.Text = appObject.DeviceElementInformation;
            }
        }

        private void CheckDeviceElementsInfo(AppObject appObject)
        {
            txtBoxDeviceElementInfo.Text = appObject.DeviceElementInformation;
        }

        #region [Delete Logic]
        /// <summary>
        /// A ListecZone can always be deleted. Other elements cannot be deleted when they or their
        /// parent are IUndeletableElement. Objects that are not SystemElem can always be deleted.
        /// </summary>
        private bool CanDelete(AppObject appObject)
        {
            if (appObject is SystemElem)
            {
                if (appObject is ListecZone)
                {
                    return true;
                }
                var parent = appObjects.Where(x => x.Id == (appObject as SystemElem).ParentId).FirstOrDefault();
                if (parent is IUndeletableElement || appObject is IUndeletableElement)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first object that cannot be deleted. An empty list gives true.
        /// </summary>
        private bool CanDeleteAll(List<AppObject> appObjectList)
        {
            foreach (var appObj in appObjectList)
            {
                if (!CanDelete(appObj))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region [Permanent Disconnection Logic]
        /// <summary>
        /// Returns null for an empty list or when the flags differ, and otherwise the shared flag.
        /// For example, flags true, true, false give null.
        /// </summary>
        private static bool? GetConnectionState(List<CommonSystem> commonSystems)
        {
            if (commonSystems.Count < 1)
            {
                return null;
            }
            var result = commonSystems[0].ifPermanentConnection;
            for (int i = 1; i < commonSystems.Count; i++)
            {
                if (commonSystems[i].ifPermanentConnection != result)
                {
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// While the open editor is invalid, a press outside a scroll bar is marked handled in the
        /// preview phase, so the selection cannot move away. Scroll bars stay usable. The checks
        /// can show their own message.
        /// </summary>
        private void DockPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!checkIfScrollBar((FrameworkElement)e.OriginalSource, this.nAppObjectsTree.treeView))
            {
                if (!checkIfDscConfigurationIsOk || !checkIfAnalogInputConfigurationIsOk)
                {
                    e.Handled = true;
                }
            }
        }
        #endregion [Permanent Disconnection Logic]

        #region [Add Children Elements]
        /// <summary>
        /// Handles the sub-element button. Any other selected type leaves childWin null, and
        /// nothing happens. Unlike the other add paths, DisplayLicenseDevices runs here with
        /// updateTree true, so the tree is updated from the whole list.
        /// </summary>
        private void button_subElementAdd_Click(object sender, RoutedEventArgs e)
        {
            if (selectedObject != null)
            {
                NewChildrenSubDevice childWin = null;
                if (selectedObject is GalaxyDCMModule)
                {
                    childWin = new NewChildrenSubDevice((selectedObject as GalaxyDCMModule), appObjects);
                }
                else if (selectedObject is AscomNismLocation)
                {
                    if (selectedObject.IsConnected)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Disconnect the device before adding an item"]);
                        return;
                    }

                    childWin = new NewChildrenSubDevice((selectedObject as AscomNismLocation), appObjects);
                }
                else if (selectedObject is ListecLine || selectedObject is ListecGroup)
                {
                    if (selectedObject.IsConnected)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Disconnect the device before adding an item"]);
                        return;
                    }

                    childWin = new NewChildrenSubDevice((selectedObject as SystemElem), appObjects);
                }

                if (childWin != null)
                {
                    childWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (childWin.ShowDialog().Value)
                    {
                        if (childWin.NewDevicesList != null)
                        {
                            this.appObjects.AddRange(childWin.NewDevicesList);
                            CheckDevicesNumber(appObjects);
                            DisplayLicenseDevices(appObjects);
                        }
                    }
                }
            }
        }
        #endregion

        #region [Delete command]
        /// <summary>
        /// Ties the delete command's availability to the delete button's visibility, which
        /// SelectAppObject and the multi-selection path set.
        /// </summary>
        private void CommandBinding_CanDeleteDevice(object sender, CanExecuteRoutedEventArgs e)
        {
            if (button_Del.Visibility == Visibility.Visible)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void CommandBinding_DeleteDevice(object sender, ExecutedRoutedEventArgs e)
        {
            this.removeDevice();
        }

        /// <summary>
        /// Cycles through three states. IsChecked already holds the new value when Click runs:
        /// indeterminate restores the stored flags, checked asks to disconnect, and unchecked
        /// clears every flag.
        /// </summary>
        private void permanentDisconnectionCB_Click(object sender, RoutedEventArgs e)
        {
            if (!permanentDisconnectionCB.IsChecked.HasValue)
            {
                RestoreConnection();
            }
            else if (permanentDisconnectionCB.IsChecked.Value)
            {
                Disconnect();
            }
            else
            {
                Connect();
            }
        }

        /// <summary>
        /// Lists the names of systems whose stored flag was false. If there are any, confirming
        /// sets ifPermanentConnection and CurrentUser on every stored system, including ones
        /// already set. Declining unchecks the box and leaves the flags as they were.
        /// </summary>
        private void Disconnect()
        {
            StringBuilder msg = new StringBuilder();
            msg.Append(Translation.dictionary.Instance["Are you sure to permanently disconnect"]);
            msg.Append(": ");
            int i = 0;
            foreach (KeyValuePair<CommonSystem, bool> kvp in _systems)
            {
                if (!kvp.Value)
                {
                    msg.AppendFormat("{0}, ", kvp.Key.Name);
                    i++;
                }
            }
            // Trims the text after the last name and turns the final comma into a question mark,
            // so "...: A, B, " becomes "...: A, B?".
            msg.Remove(msg.Length - 1, 1);
            msg[msg.Length - 1] = '?';

            // When every system was already flagged, nothing is asked and nothing changes.
            if (i > 0)
            {
                if (MessageWindow.Show(msg.ToString(), Translation.dictionary.Instance["Confirmation"], MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    foreach (KeyValuePair<CommonSystem, bool> kvp in _systems)
                    {
                        kvp.Key.ifPermanentConnection = true;
                        kvp.Key.CurrentUser = Common.ClientSide.LoggedUser.Instance.Name;
                    }
                }
                else
                {
                    this.permanentDisconnectionCB.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Clears the flag on every stored system without asking.
        /// </summary>
        private void Connect()
        {
            foreach (KeyValuePair<CommonSystem, bool> kvp in _systems)
            {
                kvp.Key.ifPermanentConnection = false;
            }
        }

        /// <summary>
        /// Takes a new snapshot each time the checkbox is shown, replacing the previous one.
        /// </summary>
        private void StoreConnection(IEnumerable<CommonSystem> selectedDevices)
        {
            _systems = new List<KeyValuePair<CommonSystem, bool>>();
            foreach (CommonSystem cs in selectedDevices)
            {
                _systems.Add(new KeyValuePair<CommonSystem, bool>(cs, cs.ifPermanentConnection));
            }
        }

        /// <summary>
        /// Puts back the flags recorded when the checkbox was shown.
        /// </summary>
        private void RestoreConnection()
        {
            foreach (KeyValuePair<CommonSystem, bool> kvp in _systems)
            {
                kvp.Key.ifPermanentConnection = kvp.Value;
            }
        }

        /// <summary>
        /// Replaces the snapshot with the current flags, so after a save the indeterminate state
        /// restores the saved values.
        /// </summary>
        private void SaveConnection()
        {
            if (_systems != null)
            {
                for (int i = 0; i < _systems.Count; i++)
                {
                    _systems[i] = new KeyValuePair<CommonSystem, bool>(_systems[i].Key, _systems[i].Key.ifPermanentConnection);
                }
            }
        }

        /// <summary>
        /// Stops any Polon 4000 XML reading thread before the lists are released.
        /// </summary>
        internal override void OnCancel()
        {
            this.Polon4000_Factory.StopXMLThread();
            CleanLists();
        }
        /// <summary>
        /// The lists are set to null only if the tree's RemoveAsync task has already completed when
        /// it is checked.
        /// </summary>
        public void CleanLists()
        {
            if (appObjects != null)
            {
                if (this.nAppObjectsTree.RemoveAsync(this.appObjects).IsCompleted)
                {
                    this.copyOfAppObjects = null;
                    appObjects = null;
                }
            }
            if (quasarenObjects != null)
            {
                this.streamTree.RemoveAsync(this.quasarenObjects);
            }
        }
        #endregion

        /// <summary>
        /// Reloads everything from the server, discarding unsaved edits.
        /// </summary>
        internal override void OnRefresh()
        {
            this.InitControl();
        }

        /// <summary>
        /// The order matters: validate first (this can show a message), then write editor values
        /// back, merge a pending Polon 4000 read, fix the disconnection snapshot, and finally save.
        /// </summary>
        internal override void OnSave()
        {
            if (!checkIfDscConfigurationIsOk || !checkIfAnalogInputConfigurationIsOk)
            {
                return;
            }

            if (selectedDeviceControl != null && selectedObject != null)
            {
                if (selectedDeviceControl is ISetProp)
                {
                    (selectedDeviceControl as ISetProp).SetProp();
                }
            }

            if (copySelectedObject is Common.Polon && Polon4000_Factory.WasReadingXML)
            {
                Polon4000_Factory.ActualizePolonConfiguration(ref this.appObjects);
                CheckDevicesNumber(appObjects);
            }

            SaveConnection();

            Save();
        }

        private void CfgControl_Loaded(object sender, RoutedEventArgs e)
        {
            // State events are received only while the page is loaded.
            Common.ClientSide.ClientSide.Instance.AppObjectsStateChanged += ProcessSetState;
        }

        private void CfgControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Common.ClientSide.ClientSide.Instance.AppObjectsStateChanged -= ProcessSetState;
        }
        /// <summary>
        /// With a limited license (below 65535) it counts the objects that are not INotLicensed;
        /// otherwise the count stays 0. For example, a limit of 50 and 60 objects of which 5 are
        /// INotLicensed gives 55, which is above 50 and marks the license as exceeded.
        /// </summary>
        private void CheckDevicesNumber(List<AppObject> listAppObjects)
        {
            devicesCounter = 0;
            devicesLicenseExceeded = false;
            if (listAppObjects != null && Calsavex.NIS.Common.ClientSide.CurrentLicenseSetting.DevicesNumber < 65535)
            {
                devicesCounter = (ushort)listAppObjects.Count(appObj => !(appObj is INotLicensed));

                if (devicesCounter > Calsavex.NIS.Common.ClientSide.CurrentLicenseSetting.DevicesNumber)
                {
                    devicesLicenseExceeded = true;
                }
            }
        }

        /// <summary>
        /// Toggles whether the tree shows states, and updates the caption to match.
        /// </summary>
        private void LED_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                this.nAppObjectsTree.IsConnectionStatus = !this.nAppObjectsTree.IsConnectionStatus;

                LED.Content = this.nAppObjectsTree.IsConnectionStatus ? Translation.dictionary.Instance["Hide state"] : Translation.dictionary.Instance["Show state"];
            }
        }

        private void buttonChangeView_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the tree in the chosen view once CanSetPolonViewType is set. Zone view uses the
        /// logical-parent provider. Exceptions are swallowed, including the one thrown when
        /// appObjects is null.
        /// </summary>
        private void nComboBoxViewType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (CanSetPolonViewType && appObjects.Any())
                {
                    var combo = sender as ComboBox;
                    object selectedItem = combo.SelectedItem;

                    if (selectedItem != null)
                    {
                        if ((string)selectedItem == Translation.dictionary.Instance["Zone view"])
                        {
                            nAppObjectsTree.Update(appObjects, new AppObjectByLogicalParentsProvider());
                        }
                        else if ((string)selectedItem == Translation.dictionary.Instance["Line view"])
                        {
                            nAppObjectsTree.Update(appObjects);
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// File updates require a disconnected device. Varya and Obvaria need a JSON file and then a
        /// MIB file; cancelling the MIB dialog throws and the error is only logged. appObjects is
        /// replaced only when the progress completes.
        /// </summary>
        private void btnFileActualise_Click(object sender, RoutedEventArgs e)
        {
            List<string> result = new List<string>();
            try
            {
                if (selectedObject.IsConnected)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["BeforeActualiseDevice"]);
                    return;
                }
                DeviceFileConfiguration fileConfiguration = null;

                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                ProgressWindow PW = new ProgressWindow();

                // Varya elements other than VaryaCentralUnit get no dialog, so fileConfiguration
                // stays null and nothing is updated.
                if (selectedObject is IVaryaElement)
                {
                    if (selectedObject is VaryaCentralUnit)
                    {
                        openFileDialog1.DefaultExt = ".json";
                        openFileDialog1.Filter = Translation.dictionary.Instance["Configuration"] + " (.json)|*.json";
                        if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            result.Add(openFileDialog1.FileName);

                            System.Windows.Forms.OpenFileDialog openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
                            openFileDialog2.DefaultExt = ".mib";
                            openFileDialog2.Filter = Translation.dictionary.Instance["Configuration"] + " (.mib)|*.mib";

                            if (openFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                result.Add(openFileDialog2.FileName);
                                fileConfiguration = new VaryaConfigurationUpdater();
                            }
                            else
                            {
                                result.Clear(); result = null;
                                throw new Exception(Translation.dictionary.Instance["Can't read configuration from MIB file"]);
                            }
                        }
                    }
                    SetStateControls(true);
                }
                else if (selectedObject is IObvariaElement)
                {
                    if (selectedObject is ObvariaCentralUnit)
                    {
                        openFileDialog1.DefaultExt = ".json";
                        openFileDialog1.Filter = Translation.dictionary.Instance["Configuration"] + " (.json)|*.json";

                        System.Windows.Forms.OpenFileDialog openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
                        openFileDialog2.DefaultExt = ".mib";
                        openFileDialog2.Filter = Translation.dictionary.Instance["Configuration"] + " (.mib)|*.mib";

                        if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            result.Add(openFileDialog1.FileName);
                            if (openFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                result.Add(openFileDialog2.FileName);
                                fileConfiguration = new ObvariaConfigurationUpdater();
                            }
                            else
                            {
                                result.Clear(); result = null;
                                throw new Exception(Translation.dictionary.Instance["Can't read configuration from MIB file"]);
                            }
                        }
                    }
                    SetStateControls(true);
                }
                else if (selectedObject is AscomNismServer)
                {
                    openFileDialog1.DefaultExt = ".xml";
                    openFileDialog1.Filter = Translation.dictionary.Instance["Configuration"] + " (.xml)|*.xml";

                    if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        result.Add(openFileDialog1.FileName);
                        fileConfiguration = new AscomNismConfiguration();
                    }
                }

                else if (selectedObject is CDGCentral)
                {
                    openFileDialog1.DefaultExt = ".cfg";
                    openFileDialog1.Filter = Translation.dictionary.Instance["Configuration"] + " (.cfg)|*.cfg";

                    if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        result.Add(openFileDialog1.FileName);

                        // The detector count comes from the open CDG editor's view model. Any
                        // other editor leaves it at 0.
                        int deviceCount = 0;
                        if (selectedDeviceControl is CDG6000PropControl cdg6000)
                        {
                            deviceCount = cdg6000.viewModel.DetectorsCount;
                        }
                        else if (selectedDeviceControl is MCDG6000PropControl)
                        {
                            MCDG6000PropControl mcdg6000PropControl = selectedDeviceControl as MCDG6000PropControl;
                            deviceCount = mcdg6000PropControl.viewModel.DetectorsCount;
                        }
                        fileConfiguration = new Common.CDG.CDGDeviceConfiguration(deviceCount);

                    }
                }
                else if (selectedObject is ListecCentral)
                {
                    openFileDialog1.DefaultExt = ".csv";
                    openFileDialog1.Filter = $"{Translation.dictionary.Instance["CSV files"]} (.csv)|*.csv";

                    if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        result.Add(openFileDialog1.FileName);
                        fileConfiguration = new ListecDeviceFileConfiguration();
                    }
                }


                // If no dialog was accepted, nothing else happens.
                if (fileConfiguration != null)
                {
                    // A failed load skips the update but still goes through the error checks
                    // below.
                    if (fileConfiguration.LoadConfigurationFromFile(result.ToArray()))
                    {
                        new Thread(() => fileConfiguration.updateConfiguration(this.appObjects, this.selectedObject, PW.reporterStatus)).Start();

                        PW.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        PW.ShowDialog();

                        if (PW.isCompelete)
                        {
                            this.appObjects = fileConfiguration.AppObjects;
                            CheckDevicesNumber(appObjects);
                            this.nAppObjectsTree.UpdateAsync(this.appObjects);
                            // The editor is rebuilt so it shows the updated object.
                            this.ShowPropControl(selectedObject);
                        }
                    }
                    // A stored Error shows a message on the dispatcher, then is rethrown so the
                    // catch block logs it.
                    if (fileConfiguration.Error != null)
                    {
                        Tools.DispatcherBeginInvoke(new Action(() =>
                        {
                            MessageWindow.Show(Translation.dictionary.Instance["Can't read configuration from any file"]);
                            SetStateControls(true);
                        }), DispatcherPriority.Normal);
                        throw fileConfiguration.Error;
                    }
                    else if (!String.IsNullOrEmpty(fileConfiguration.ErrorMessage))
                    {
                        // ErrorMessage is used as a translation key by ShowMessageWindow.
                        ShowMessageWindow(fileConfiguration.ErrorMessage);
                    }

                }

            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("File Configuration error: ", ex);
            }
        }
    }
}
