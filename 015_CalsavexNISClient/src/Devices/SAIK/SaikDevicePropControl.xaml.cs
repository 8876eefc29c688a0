/*
 * Edits a SaikDevice in a property panel. The device-taking constructor loads the device into five
 * titled text boxes through the SaikDeviceElem setter. SetProp later copies the name, serial
 * number, IP and external id back onto that same instance. The parameterless constructor only sets
 * the box titles, so SaikDeviceElem must be assigned before SetProp or NewDevices are used,
 * because both dereference the stored device.
 */
using System.Collections.Generic;
using System.Windows;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;

namespace Calsavex.NIS.Client.Devices.SAIK
{
    /// <summary>
    /// Interaction logic for SaikDevicePropControl.xaml
    /// </summary>
    public partial class SaikDevicePropControl : UserControlWithValidationInfo, INewDevice, ISetProp
    {
        private SaikDevice saikDevice;
        public SaikDevicePropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxType.Title = Translation.dictionary.Instance["Type"];
            nTextBoxSN.Title = Translation.dictionary.Instance["Serial number"];
            nTextBoxExt.Title = Translation.Texts.ExternallId;
            nTextBoxIp.Title = Translation.Texts.IPAddress;
            setBinding(nTextBoxName);
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the boxes exist and have titles before
        /// the device values are attached. The name validator is then built from the device id and
        /// the given app objects.
        /// </summary>
        public SaikDevicePropControl(SaikDevice device, List<AppObject> appObjects)
            : this()
        {
            SaikDeviceElem = device;
            nTextBoxName.validation = new AppObjectNameValidation(device.Id, appObjects);
        }

        public SaikDevice SaikDeviceElem
        {
            get
            {
                // Reading the property with a blank name shows the prompt but still returns the
                // device, so callers get the object either way.
                if (!AllSet)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"]);
                }
                return saikDevice;
            }
            set
            {
                // The device becomes the DataContext as well as the stored field, so bindings and
                // SetProp act on the same instance.
                DataContext = value;
                saikDevice = value;

                nTextBoxName.Value = saikDevice.Name;
                nTextBoxSN.Value = saikDevice.SerialNumber;
                nTextBoxType.Value = saikDevice.DeviceTypeDescription;
                nTextBoxExt.Value = saikDevice.ExternalDeviceId;
                nTextBoxIp.Value = saikDevice.IP;
            }
        }

        public bool AllSet
        {
            get
            {
                // Only the name is required, and a whitespace-only name counts as empty. The other
                // fields may stay blank.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public void SetProp()
        {
            saikDevice.Name = nTextBoxName.Value;
            saikDevice.SerialNumber = nTextBoxSN.Value;
            saikDevice.IP = nTextBoxIp.Value;
            saikDevice.ExternalDeviceId = nTextBoxExt.Value;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Reads through SaikDeviceElem, so the missing-name prompt can also appear here,
                // and the list always holds exactly one item.
                return new List<AppObject>()
                {
                    SaikDeviceElem
                };
            }
        }
    }
}
