/*
 * Provides an editing panel for a single simulated device. The panel edits a PropertyDevice copy
 * of the device, bound to stackProp, rather than the device itself. Reading NewDevices writes the
 * form's name and number into the device. It then checks the device against the list passed in:
 * first for a name clash with any entry, then for a number clash among entries of exactly the same
 * runtime type. On a clash it shows a translated message and returns null; otherwise it returns a
 * one-element list holding the device.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Logika interakcji dla klasy DevicesSimPropControl.xaml
    /// </summary>
    public partial class DevicesSimPropControl : UserControl, INewDevice
    {
        /// <summary>
        /// Existing objects to check against, set only by the two-argument constructor;
        /// IsDeviceTheSame casts each entry to SystemElem to read its Name.
        /// </summary>
        private List<AppObject> devices;
        /// <summary>
        /// The device being edited; it receives the form values only when NewDevices is read.
        /// </summary>
        private SystemElem Device;
        /// <summary>
        /// Binding model for the form; starts with the device's name and Number 1.
        /// </summary>
        private PropertyDevice propertyDevice;

        public DevicesSimPropControl()
        {
            InitializeComponent();
            SetText();
            // The IP field starts hidden; SetVisibiltyProp is the only code here that shows it
            // again.
            nTextBoxIP.Visibility = Visibility.Collapsed;

        }

        private void SetText()
        {
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownNumber.Title = Translation.dictionary.Instance["Number"];
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent and sets the field titles before the data
        /// context is assigned.
        /// </summary>
        public DevicesSimPropControl(SystemElem device, List<AppObject> devices):this()
        {
            Device = device;
            this.devices = devices;
            propertyDevice = new PropertyDevice(device);
            // Binding stackProp to the copy leaves Device unchanged until SetDeviceProperty runs.
            stackProp.DataContext = propertyDevice;
        }

        /// <summary>
        /// Shows all three fields, then hides the number and IP again when the device is a
        /// KaDeControlerSim.
        /// </summary>
        private void SetVisibiltyProp()
        {
            nTextBoxName.Visibility = Visibility.Visible;
            nUpDownNumber.Visibility = Visibility.Visible;
            nTextBoxIP.Visibility = Visibility.Visible;
            if (Device is KaDeControlerSim)
            {
                nUpDownNumber.Visibility = Visibility.Collapsed;
                nTextBoxIP.Visibility = Visibility.Collapsed;
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Must run before the check, because IsDeviceTheSame reads Device's Name and
                // number property.
                SetDeviceProperty();
                string MessageValidate;
                if (IsDeviceTheSame(out MessageValidate))
                {
                    MessageWindow.Show(MessageValidate, MessageBoxButton.OK, MessageBoxImage.None);
                    return null;
                }
                return new List<AppObject>() { Device};
            }
        }

        /// <summary>
        /// Copies the form's name and number into Device; the number goes to the property that
        /// IsDeviceTheSame compares for the device's type (none for a controller or a camera).
        /// </summary>
        private void SetDeviceProperty()
        {
            Device.Name = propertyDevice.Name;
            // The first matching type picks the property name, and anything else falls back to
            // "Nb"; for example, an SSWINDetector gets "DetectorNb".
            string numberPropertyName = Device is KaDeDoorSim ? nameof(KaDeDoorSim.DoorNb)
                : Device is SSWINPartitionSim ? nameof(SSWINPartitionSim.PartitionNb)
                : Device is SSWINDetector ? nameof(SSWINDetector.DetectorNb)
                : nameof(Common.Input.Nb);
            // The property is looked up by name on the runtime type; the null-conditional skips
            // the write when that type has no such property.
            Device.GetType().GetProperty(numberPropertyName)?.SetValue(Device, propertyDevice.Number);
        }

        private bool IsDeviceTheSame(out string message)
        {
            bool isTheSameDevice = false;
            // The name check spans all devices of any type, using case-sensitive string equality.
            isTheSameDevice = (from x in devices.Cast<AppObject>()
                               where ((SystemElem)x).Name== Device.Name
                               select x).Any();
            if(isTheSameDevice)
            {
                message = Translation.dictionary.Instance["Name is reapeted"];
                return isTheSameDevice;
            }
            // The number message is set in advance, so any true result from the number checks
            // below reports "Number is already in use".
            message = Translation.dictionary.Instance["Number is already in use"];
            //index numer
            var typeNewDevice = Device.GetType();
            // Exact runtime-type equality, so a subclass instance is not grouped with its base
            // type here.
            var listTheSameType = (from x in devices
                                   where x.GetType() == typeNewDevice
                                   select x).ToList();
            if(listTheSameType!= null && listTheSameType.Count>0)
            {
                // The first matching branch decides which number property is compared;
                // Common.Input is tested last.
                if (Device is KaDeDoorSim)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType, nameof(KaDeDoorSim.DoorNb));
                }

                if (Device is CCTVInputSim)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType,  nameof(CCTVInputSim.Nb));
                }
                    
                if (Device is SSWINPartitionSim)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType,  nameof(SSWINPartitionSim.PartitionNb));
                }

                if (Device is SSWINDetector)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType,  nameof(SSWINDetector.DetectorNb));
                }
                    

                if (Device is PPOZZoneSim)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType, nameof(PPOZZoneSim.Nb));
                }
                    
                if (Device is PPOZDetectorSim)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType,nameof(PPOZDetectorSim.Nb));
                }
                    

                if (Device is AnalogInput)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType, nameof(AnalogInput.Nb));
                }
                    
                if (Device is Common.Input)
                {
                    return IsNumberTheSame(typeNewDevice, listTheSameType, nameof(Common.Input.Nb));
                }
                  
            }
            
            // Reached with false when no same-type device exists or no branch matched the type.
            return isTheSameDevice;
        }

        /// <summary>
        /// Reads Device's number through the given property and returns true on the first list
        /// entry with an equal value; for example, a door with DoorNb 3 against doors 1 and 3
        /// returns true at the second.
        /// </summary>
        private bool IsNumberTheSame(Type type, List<AppObject> listTheSameType, string numberPropertyName)
        {
            var property = type.GetProperty(numberPropertyName);
            var number = (int)property.GetValue(Device);
            foreach (var app in listTheSameType)
            {
                if((int)property.GetValue(app)==number)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Plain binding model; IP is neither filled by the device constructor nor read back into the
    /// device.
    /// </summary>
    public class PropertyDevice
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public int Number { get; set; }

        public PropertyDevice()
        {

        }

        public PropertyDevice(SystemElem device)
        {
            Name = device.Name;
            Number = 1;
        }

    }
}
