/*
 * Main window of a device simulator. At startup it optionally unlocks an advanced mode from the
 * command line, loads the simulated devices held by the DeviceSims singleton into a tree with
 * default states, applies the saved language, starts connecting to centrals and binds the shared
 * log list. Selecting a tree node stores it in ActualDevice, which every detail panel, state
 * button and edit handler then reads. Adding or removing devices goes through DeviceSims and then
 * rebuilds the tree from its full list. Closing disconnects everything, saves the chosen language
 * and unhooks the log handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CustomControls;
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Translation;
using Utilities.Multilanguage;

namespace Calsavex.NIS.Simulator
{
    public partial class MainWindow : ToolWindowBase
    {
        /// <summary>
        /// The object selected in the tree, or null after a deletion. Panels, state buttons and
        /// edit handlers all act on it, so it must be set before any of them is refreshed.
        /// </summary>
        private AppObject ActualDevice;
        /// <summary>
        /// Set only by ChangeVersion at startup. It reveals the automatic-state controls and is
        /// passed into every StateValueDouble built for the state list.
        /// </summary>
        private bool isAdvanceVersion = false;

        public MainWindow()
        {

            InitializeComponent();
            ChangeVersion();
            // Selecting the first device here raises the tree's SelectionChanged event, which is
            // what fills ActualDevice and the panels.
            InitDevice(DeviceSims.Instance.LDeviceSims);
            var languageName = DeviceSims.Instance.ApplicationLang;
            FillComoboxLanguage(languageName);
            // Must run before SetText, because every label is read from the dictionary this loads.
            LoadLanguage(languageName);
            SetText();
            DeviceSims.Instance.StartConnectCentrals();
            InitLogs();
            // Attached only after FillComoboxLanguage has already selected the saved language, so
            // that setting the initial selection does not run the reload-and-relabel handler.
            nComboBoxSelectLanguage.SelectionChanged += nComboBoxSelectLanguage_SelectionChanged;
            // Stays hidden until a selection reports a device that accepts sub-elements.
            button_subElementAdd.Visibility = Visibility.Collapsed;
            nUpDownTemperature.ClickMinusAndPlusChanged += nUpDownTemperature_ClickMinusAndPlusChanged;
        }



        private void ChangeVersion()
        {
            // Index 0 is the program path, so args[1] is the first user argument. Only an exact,
            // case-sensitive "pass" enables advanced mode: "app.exe pass" turns it on, while
            // "app.exe Pass" or no argument leaves the normal layout.
            var args = Environment.GetCommandLineArgs();
            if (args != null && args.Length > 1 && args[1] == "pass")
            {
                isAdvanceVersion = true;
                navigateButtons.Visibility = Visibility.Visible;
                // Enlarges the second and third grid rows to make room for the navigation buttons
                // shown above.
                secondRow.Height = new GridLength(440, GridUnitType.Pixel);
                thirdRow.Height = new GridLength(115, GridUnitType.Pixel);
            }
        }

        private void SetText()
        {
            nComboBoxSelectLanguage.Title = dictionary.Instance["Language"];
            // The window title is the translated title, a space, then Kernel.Version.
            Title = dictionary.Instance["TORLAREN integration simulator"] + " " + Kernel.Version;
            buttonClose.Content = dictionary.Instance["Close"];
            button_apply.Content = dictionary.Instance["Apply"];
            button_New.Content = dictionary.Instance["New device"];
            button_subElementAdd.Content = dictionary.Instance["New element"];
            button_Del.Content = dictionary.Instance["Remove"];
            lblPort.Title = dictionary.Instance["Port"];
            lblStan.Title = dictionary.Instance["State"];
            buttonSend.Content = dictionary.Instance["Set"];
            lblName.Title = dictionary.Instance["Name"];
            // The child and stream panels reuse the translated name label rather than looking it
            // up again.
            lblNameChild.Title = lblName.Title;
            lblNameStream.Title = lblName.Title;
            nUpDownTemperature.Title = dictionary.Instance["Temperature"];
            chAutomaticState.Content = dictionary.Instance["Automatic change of states"];
            lblAutomaticChamge.Title = dictionary.Instance["Automatic change of states"];
            lblAderesRtsp.Title = dictionary.Instance["RTSP address"];
            lblLogin.Title = dictionary.Instance["Login"];
            lblPassword.Title = dictionary.Instance["Password"];
            btSetStream.Content = dictionary.Instance["Set"];
        }

        private void InitDevice(List<AppObject> listDevice)
        {
            // For a null or empty list nothing is loaded or selected, so ActualDevice stays null
            // until the user adds a device.
            if (listDevice != null && listDevice.Count > 0)
            {
                nAppObjectsTreeSim.Init(listDevice, false, true, null);
                foreach (var device in listDevice)
                {
                    // Every device gets its default states before the tree is expanded and a node
                    // is selected.
                    SetDefaultState(device);
                }
                nAppObjectsTreeSim.ExpandAllTree();
                nAppObjectsTreeSim.SelectWithDelay(listDevice[0].Id);
            }
        }

        private void InitLogs()
        {
            // Binds the shared log collection. If it is observable, each added entry refreshes the
            // state buttons and selects the new entry.
            listLogSim.ItemsSource = LogsEngingeSim.Instance.LogSims;
            if (listLogSim.ItemsSource is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += ListLogCollectionChanged;
            }
        }

        public void ListLogCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                UpdateButtons();
                // Only the first added item is selected, which is the new entry when a single log
                // line is added.
                listLogSim.SelectedItem = e.NewItems[0];
            }
        }

        private void NewElement_Click(object sender, RoutedEventArgs e)
        {
            var newDeviceForm = new NewElement();
            // ShowDialog returns a nullable bool, and anything other than true skips adding.
            if (newDeviceForm.ShowDialog().Value)
            {
                AddNewElements(newDeviceForm.NewDevices);
            }
        }

        private void button_subElementAdd_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the current device as the intended parent, together with the
            // whole device list.
            var newSubDevice = new NewSubDeviceSim(ActualDevice, DeviceSims.Instance.LDeviceSims);
            if (newSubDevice.ShowDialog() == true)
            {
                AddNewElements(newSubDevice.NewDevicesList);
            }
        }

        /// <summary>
        /// Each element is registered in DeviceSims and given default states. The tree is then
        /// rebuilt once from the full list after the loop. A null or empty list changes nothing.
        /// </summary>
        private void AddNewElements(List<AppObject> newElements)
        {
            if (newElements != null && newElements.Count > 0)
            {
                foreach (var newElement in newElements)
                {
                    DeviceSims.Instance.AddDeviceSim(newElement);
                    SetDefaultState(newElement);
                }
                nAppObjectsTreeSim.Init(DeviceSims.Instance.LDeviceSims, false, true, null);
            }
        }

        private void nAppObjectsTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tree = sender as NAppObjectsTree;
            if (tree != null && tree.SelectedAppObjects != null && tree.SelectedAppObjects.Count > 0)
            {
                // When several objects are selected, only the first one becomes the current
                // device.
                ActualDevice = tree.SelectedAppObjects[0];
                GenerateButtonsState();
                SetInfoDevice();
                SetButtonSubDeviceVisiblity();
            }
        }

        private void SetButtonSubDeviceVisiblity()
        {
            if (TMPCheckLogicalsParents(ActualDevice))
            {
                button_subElementAdd.Visibility = Visibility.Visible;
            }
            else
            {
                button_subElementAdd.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Analog-input LAN controllers show the temperature panel instead of the state list. Their
        /// list source is cleared and the current up-down value is written into the device, so
        /// merely selecting one sets its Value. Every other device shows the state list.
        /// </summary>
        private void GenerateButtonsState()
        {
            if (ActualDevice != null)
            {
                if (ActualDevice is LANControllerAnalogInputSim)
                {
                    statesListView.Visibility = Visibility.Collapsed;
                    stackLanController.DataContext = ActualDevice as LANControllerAnalogInputSim;
                    stackLanController.Visibility = Visibility.Visible;
                    statesListView.ItemsSource = null;
                    SetValueLanController();
                }
                else
                {
                    stackLanController.Visibility = Visibility.Collapsed;
                    statesListView.Visibility = Visibility.Visible;
                    UpdateButtons();
                }
            }
        }

        /// <summary>
        /// All panels are hidden and their data contexts cleared first, so at most one panel is
        /// visible afterwards. DeviceSim is tested before CCTVCameraSim. Anything else, including
        /// null after a deletion, goes to the child panel.
        /// </summary>
        private void SetInfoDevice()
        {
            SetVisibleForInfoPanels(Visibility.Collapsed);
            ClearDataContexForInfoPanels();

            if (ActualDevice is DeviceSim)
            {
                stackPanelForDeviceSim.DataContext = ActualDevice as DeviceSim;
                if (isAdvanceVersion)
                {
                    chAutomaticState.Visibility = Visibility.Visible;
                }
                stackPanelForDeviceSim.Visibility = Visibility.Visible;
            }
            else if (ActualDevice is CCTVCameraSim)
            {
                var actualStream = ActualDevice as CCTVCameraSim;
                stackPanelForStream.DataContext = actualStream;
                SetPropertyForStream(actualStream);
                stackPanelForStream.Visibility = Visibility.Visible;
            }
            else
            {
                stackPanelForChild.DataContext = ActualDevice;
                if (isAdvanceVersion)
                {
                    lblAutomaticChamge.Visibility = Visibility.Visible;
                }
                stackPanelForChild.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The fields are filled by copying, not by binding, so edits reach the camera only through
        /// btSetStream_Click.
        /// </summary>
        private void SetPropertyForStream(CCTVCameraSim actualStream)
        {
            lblAderesRtsp.Value = actualStream.AdresRtsp;
            lblLogin.Value = actualStream.Login;
            lblPassword.Value = actualStream.Password;
        }

        /// <summary>
        /// Also hides both automatic-state controls. SetInfoDevice shows one of them again only in
        /// advanced mode.
        /// </summary>
        private void SetVisibleForInfoPanels(Visibility visilbility)
        {
            stackPanelForDeviceSim.Visibility = visilbility;
            stackPanelForChild.Visibility = visilbility;
            stackPanelForStream.Visibility = visilbility;
            lblAutomaticChamge.Visibility = visilbility;
            chAutomaticState.Visibility = visilbility;
        }

        private void ClearDataContexForInfoPanels()
        {
            stackPanelForDeviceSim.DataContext = null;
            stackPanelForChild.DataContext = null;
            stackPanelForStream.DataContext = null;
        }

        /// <summary>
        /// Copies the three edited fields back into the camera. It does nothing when the current
        /// device is not a camera.
        /// </summary>
        private void btSetStream_Click(object sender, RoutedEventArgs e)
        {
            if (ActualDevice is CCTVCameraSim)
            {
                var actualStream = ActualDevice as CCTVCameraSim;
                actualStream.AdresRtsp = lblAderesRtsp.Value;
                actualStream.Login = lblLogin.Value;
                actualStream.Password = lblPassword.Value;
            }
        }

        private void btSetState_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed cast, like any other exception in this block, ends in the fixed message
                // box below.
                var button = (StateButton)sender;
                var stateType = button.StateVal.Key;
                // Toggles the state: a current value of 1 sends 0, and any other value sends 1.
                // For example, 0 gives 1 and 2 also gives 1.
                int stateValue = button.StateVal.Value == 1 ? 0 : 1;
                if (ActualDevice != null)
                {
                    ActualDevice.SetStateInSim(stateType, stateValue);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Operacja zmiany stanu nie powiodła się");
            }
        }

        private void btSetTemperature(object sender, RoutedEventArgs e)
        {
            SetValueLanController();
        }

        private void nUpDownTemperature_ClickMinusAndPlusChanged(object sender, RoutedEventArgs e)
        {
            SetValueLanController();
        }


        /// <summary>
        /// Pushes the up-down value into the device's Value. It is called from the set button, from
        /// the plus/minus clicks and when a controller is selected. Other device types are ignored.
        /// </summary>
        private void SetValueLanController()
        {
            if (ActualDevice is LANControllerAnalogInputSim)
            {
                var actualLanController = ActualDevice as LANControllerAnalogInputSim;
                if (actualLanController != null)
                {
                    actualLanController.Value = nUpDownTemperature.Value;
                }
            }
        }

        /// <summary>
        /// Each possible state gets a flag that is true only for ActiveOpen and unsetInt and false
        /// for all others. The flag is converted with Tools.BoolToInt before it is set.
        /// </summary>
        private void SetDefaultState(AppObject appObject)
        {
            foreach (State state in appObject.PossibleStates)
            {
                bool defaultState = false;
                if (state == State.ActiveOpen || state == State.unsetInt)
                {
                    defaultState = true;
                }
                appObject.SetState(state, Tools.BoolToInt(defaultState));
            }
        }


        /// <summary>
        /// With no current device, the state list is emptied.
        /// </summary>
        private void UpdateButtons()
        {
            if (ActualDevice != null)
            {
                UpdateButtonsWithDouble();
            }
            else
            {
                statesListView.ItemsSource = null;
            }
        }

        private void UpdateButtonsWithDouble()
        {
            if (ActualDevice is ISimulator)
            {
                (ActualDevice as ISimulator).ListStateValueDouble = FillListStateValueDouble();
                statesListView.ItemsSource = null;
                statesListView.ItemsSource = (ActualDevice as ISimulator).ListStateValueDouble;
            }
        }

        /// <summary>
        /// Builds one entry per state of the current device. Each entry reuses the ValueDouble of
        /// any existing entry with the same key, otherwise 0. For example, states {A:1, B:0} with
        /// an old entry A=2.5 give A(2.5) and B(0). PPOZZoneSim devices and non-ISimulator objects
        /// produce an empty list.
        /// </summary>
        private List<StateValueDouble> FillListStateValueDouble()
        {
            List<StateValueDouble> listResult = new List<StateValueDouble>();
            if (ActualDevice is ISimulator && !(ActualDevice is PPOZZoneSim))
            {
                var actualDevice = ActualDevice as ISimulator;
                if (actualDevice != null)
                {
                    foreach (var pair in ActualDevice.States)
                    {
                        var stateDouble = actualDevice.ListStateValueDouble.FirstOrDefault(x => x.Key == pair.Key);
                        if (stateDouble != null)
                        {
                            listResult.Add(new StateValueDouble(pair, stateDouble.ValueDouble, isAdvanceVersion));
                        }
                        else
                        {
                            listResult.Add(new StateValueDouble(pair, 0, isAdvanceVersion));
                        }
                    }
                }
            }

            return listResult;
        }


        private void button_apply_Click(object sender, RoutedEventArgs e)
        {
            // Only stores and saves the language; the dictionary was already reloaded when the
            // selection changed.
            DeviceSims.Instance.ApplicationLang = Languages.GetEnum((string)nComboBoxSelectLanguage.SelectedValue);
            DeviceSims.Instance.Save();
        }

        /// <summary>
        /// Removes the device and rebuilds the tree, then clears the selection. SetInfoDevice and
        /// UpdateButtons then run with null, which resets the panels and empties the state list.
        /// </summary>
        private void button_Del_Click(object sender, RoutedEventArgs e)
        {
            if (ActualDevice != null)
            {
                DeviceSims.Instance.RemoveDeviceSim(ActualDevice);
                nAppObjectsTreeSim.Init(DeviceSims.Instance.LDeviceSims, false, true, null);
                ActualDevice = null;
                SetInfoDevice();
                UpdateButtons();
            }
        }


        /// <summary>
        /// True for the listed types, which decide whether the new-element button is shown for the
        /// selection.
        /// </summary>
        private bool TMPCheckLogicalsParents(AppObject appOb)
        {
            if ((appOb is Partition) || (appOb is GalaxyDCMModule) || (appOb is GalaxyKeypad) || (appOb is Hartmann) || (appOb is KaDeControlerBase) || (appOb is KaDeInuptGroupD) || (appOb is KaDeOutputGroupD) || (appOb is KantechServer) || (appOb is KantechRestServer) || (appOb is KaDeCentral) || (appOb is KaDeControlerSim) || (appOb is PPOZZoneSim) || (appOb is StentofonNode) || (appOb is DeviceSim))
            {
                return true;
            }

            return false;
        }

        private void LoadLanguage(LanguageName languageName)
        {
            Tools.LoadLang(languageName);
        }

        /// <summary>
        /// Adds every translation string, then selects the one matching the saved language. This
        /// runs before the change handler is attached.
        /// </summary>
        private void FillComoboxLanguage(LanguageName languageName)
        {
            foreach (string translation in Languages.Translations)
            {
                nComboBoxSelectLanguage.Items.Add(translation);
            }
            NComboBox.SelectItem(nComboBoxSelectLanguage, Languages.GetTranslation(languageName));
        }

        /// <summary>
        /// Reloads the dictionary for the first newly selected item, then relabels the controls and
        /// rebuilds the state list and info panel so their texts appear translated. An empty
        /// selection string skips the reload but still refreshes everything.
        /// </summary>
        private void nComboBoxSelectLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string translation = e.AddedItems[0] as string;
            if (!String.IsNullOrEmpty(translation))
            {
                LoadLanguage(Languages.GetEnum(translation));
            }

            SetText();
            UpdateButtons();
            SetInfoDevice();
            UpdateLayout();
        }


        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer disconnects, saves and closes the window.
            if (MessageWindow.Show(dictionary.Instance["Are you sure you want to exit the application?"], "", MessageBoxButton.YesNo, 0) ==
                MessageBoxResult.Yes)
            {
                DisconnectAndSave();
                DoClose();
            }
        }

        /// <summary>
        /// Disconnects all devices first, then saves the language picked in the combo box, then
        /// unhooks the log list.
        /// </summary>
        private void DisconnectAndSave()
        {
            DeviceSims.Instance.DisconnectAll();
            DeviceSims.Instance.ApplicationLang = Languages.GetEnum((string)nComboBoxSelectLanguage.SelectedValue);
            DeviceSims.Instance.Save();
            Detach();
        }

        private void Detach()
        {
            // Unsubscribes before clearing ItemsSource, because once it is cleared the collection
            // can no longer be reached through it to detach.
            if (listLogSim.ItemsSource is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged -= ListLogCollectionChanged;
            }
            listLogSim.ItemsSource = null;
        }

        private void cbRefreshInterface_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the box stops the log list from showing and reacting to new entries.
            if (cbRefreshInterface.IsChecked == true)
            {
                Detach();
            }
        }

        private void cbRefreshInterface_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking rebinds the log list and hooks up its change handler again through
            // InitLogs.
            if (cbRefreshInterface.IsChecked == false)
            {
                InitLogs();
            }
        }

    }
}
