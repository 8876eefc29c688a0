/*
 * A dialog that builds a new simulated device from a typed name, a port and a simulator type, and
 * can also create a preset set of child elements for it. The type list is filled from the names of
 * the SimulatorType enum. Picking a type proposes a translated default name, and only SSWIN shows
 * the factor spinner. On add, a port already in use is rejected. Otherwise NewDevices receives the
 * device followed by its children, and DialogResult is set to true so the caller can read that
 * list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client;
using System.Collections.Generic;
using static Calsavex.NIS.Common.SimulatorServer;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using Translation;

namespace Calsavex.NIS.Simulator
{
    public partial class NewElement : ToolWindowBase
    {
        /// <summary>
        /// Returns the live list rather than a copy. The device comes first and its children follow
        /// in creation order. The list stays empty until an add succeeds.
        /// </summary>
        public List<AppObject> NewDevices { get => newDevices; }
        private List<AppObject> newDevices;
        public NewElement()
        {
            InitializeComponent();
            FillcbTypeSystem();
            // The handler is subscribed before SetText sets SelectedIndex to 0, so that first
            // selection goes through the handler and fills in a proposed name.
            nComboBoxCentType.SelectionChanged += comboBoxCentType_SelectionChanged;
            newDevices = new List<AppObject>();
            SetText();
        }

        private void SetText()
        {
            Title = dictionary.Instance["New device"];
            nComboBoxCentType.Title = dictionary.Instance["New device type:"];
            checkBoxAddDefault.Content = dictionary.Instance["Add default inputs and outputs"];

            nComboBoxCentType.SelectedIndex = 0;
        }

        private void FillcbTypeSystem()
        {
            nComboBoxCentType.Items.Clear();
            // Items are plain enum-name strings, and both switch statements match on them. A name
            // with no case gets an empty proposed name and no default children.
            foreach (string name in Enum.GetNames(typeof(SimulatorType)))
                nComboBoxCentType.Items.Add(name);
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            string newName = nTextBoxName.Value;
            string id = "";
            int port = (int)nUpDownPort.Value;

            // The check runs before anything is created, so a taken port leaves NewDevices
            // untouched and the dialog open.
            if (DeviceSims.Instance.CheckIfPortIsUsed(port))
            {
                MessageWindow.Show("Podany port jest zajęty");
                return;
            }

            string type = (string)nComboBoxCentType.SelectedValue;

            // The device is added before any child, and every child links to it through
            // newDevice.Id.
            DeviceSim newDevice = DeviceFactory.CreateDevice(newName, id, port, type);
            newDevices.Add(newDevice);
            if (checkBoxAddDefault.IsChecked == true)
            {
                // The factor is read only when defaults are requested. Only the SSWIN case uses
                // it.
                var num = (int)nUpDownNewDeviceFactor.Value;
                switch (type)
                {
                    case "KD":
                        KaDeControlerSim konSim = new KaDeControlerSim(dictionary.Instance["Controler"] + " KD", newDevice.Id);
                        newDevices.Add(konSim);
                        KaDeDoorSim drzwiSim = new KaDeDoorSim(dictionary.Instance["Door"] + " 1", konSim.Id, newDevice.Id, 1);
                        newDevices.Add(drzwiSim);
                        KaDeDoorSim drzwiSim1 = new KaDeDoorSim(dictionary.Instance["Door"] + " 2", konSim.Id, newDevice.Id, 2);
                        newDevices.Add(drzwiSim1);
                        break;
                    case "CCTV":
                        CCTVCameraSim kamSim = new CCTVCameraSim(dictionary.Instance["Camera"] + " 1", newDevice.Id);
                        newDevices.Add(kamSim);
                        CCTVCameraSim kamSim1 = new CCTVCameraSim(dictionary.Instance["Camera"] + " 2", newDevice.Id);
                        newDevices.Add(kamSim1);
                        CCTVInputSim wejSim = new CCTVInputSim(dictionary.Instance["Input"], 1, newDevice.Id);
                        newDevices.Add(wejSim);
                        CCTVOutputSim wyjSim = new CCTVOutputSim(dictionary.Instance["Output"], 1, newDevice.Id);
                        newDevices.Add(wyjSim);
                        break;
                    case "SSWIN":
                        // Partition names join the label and the number without a space.
                        // Enumerable.Range with a zero count yields no partitions and so no
                        // detectors, and a negative count throws.
                        var parts = Enumerable.Range(1, num).Select(x => new SSWINPartitionSim(dictionary.Instance["Partition"] + x, newDevice.Id, x));
                        newDevices.AddRange(parts);

                        // k runs on across partitions instead of restarting. With num = 2 there
                        // are partitions 1 and 2 with num*2 = 4 detectors each: detectors 1–4
                        // belong to partition 1 and 5–8 to partition 2.
                        var k = 1;
                        foreach (var part in parts)
                        {
                            for (int i = 0; i < num * 2; i++)
                            {
                                SSWINDetector wejDet = new SSWINDetector(dictionary.Instance["Detector"] + k, newDevice.Id, k, part.PartitionNb);
                                newDevices.Add(wejDet);
                                k++;
                            }
                        }
                        break;
                    case "PPOZ":
                        PPOZZoneSim strefaSim = new PPOZZoneSim(dictionary.Instance["Zone"] + " 1", 1, newDevice.Id);
                        newDevices.Add(strefaSim);
                        // Each detector is tied to the zone by both its Id and its number, not to
                        // the device directly.
                        PPOZDetectorSim wykSim = new PPOZDetectorSim(dictionary.Instance["Fire detector"] + " 1", 1, strefaSim.Id, strefaSim.Nb);
                        newDevices.Add(wykSim);
                        PPOZDetectorSim wykSim1 = new PPOZDetectorSim(dictionary.Instance["Fire detector"] + " 2", 2, strefaSim.Id, strefaSim.Nb);
                        newDevices.Add(wykSim1);
                        break;
                    case "V1000":
                        LANControllerInputSim wejeSim = new LANControllerInputSim(dictionary.Instance["Input"] + " 1", 1, newDevice.Id);
                        newDevices.Add(wejeSim);
                        LANControllerOutputSim wysSim = new LANControllerOutputSim(dictionary.Instance["Output"] + " 1", 2, newDevice.Id);
                        newDevices.Add(wysSim);
                        // Unlike the other children, this one is built with an object initializer.
                        // Its Id comes from Kernel.GetNewId, and its range, thresholds, current
                        // value and unit are preset literals.
                        var analogSim = new LANControllerAnalogInputSim(1.0d)
                        {
                            ParentId = newDevice.Id,
                            Nb = 1,
                            Name = dictionary.Instance["Temperature"] + " 1",
                            Id = Kernel.GetNewId(),
                            Min = 0.0d,
                            Low = 20.0d,
                            High = 40.0d,
                            Max = 60.0d,
                            Value = 25.0d,
                            AnglePercent = 46.66d,
                            Unit = "°C"
                        };
                        newDevices.Add(analogSim);
                        LANControllerPWMOutputSim output = new LANControllerPWMOutputSim(dictionary.Instance["PWMOutput"] + " 1", 1, newDevice.Id);
                        newDevices.Add(output);
                        break;
                }
            }
            // Reached only after the port check passes, so a caller that sees true can rely on
            // NewDevices holding at least the main device.
            DialogResult = true;
        }

        private void comboBoxCentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The spinner is hidden on every change, so it shows only while SSWIN is selected.
            nUpDownNewDeviceFactor.Visibility = Visibility.Hidden;
            var newName = "";
            var type = e.AddedItems[0] as string;

            if (!string.IsNullOrWhiteSpace(type))
            {
                switch (type)
                {
                    case "KD":
                        newName = dictionary.Instance["Server"] + " KD";
                        break;
                    case "CCTV":
                        newName = dictionary.Instance["Server"] + " CCTV";
                        break;
                    case "SSWIN":
                        newName = dictionary.Instance["Central"] + " SSWIN";
                        nUpDownNewDeviceFactor.Visibility = Visibility.Visible;
                        break;
                    case "PPOZ":
                        newName = dictionary.Instance["Central"] + " PPOZ";
                        break;
                    case "V1000":
                        newName = dictionary.Instance["Module"] + " V1000";
                        break;
                }
                // Overwrites whatever name the user typed whenever the type changes. For a type
                // with no case, the field is cleared.
                nTextBoxName.Value = newName;
            }
        }
    }
}
