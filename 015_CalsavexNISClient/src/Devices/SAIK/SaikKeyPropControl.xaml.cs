/*
 * Lets a user view and edit one SAIK key object. The setter copies its name, code and assigned
 * slot into titled text boxes and shows its key type as translated text. SetProp writes the edited
 * values back onto that same object, and NewDevices returns it as a one-item list. Nothing on the
 * object changes until SetProp runs, and AllSet only requires a non-blank name.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;
using System.Linq;
using System.Windows;

namespace Calsavex.NIS.Client.Devices.SAIK
{
    /// <summary>
    /// Логика взаимодействия для SaikKeyPropControl.xaml
    /// </summary>
    public partial class SaikKeyPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        private SaikDeviceChild saikDeviceChild;

        public SaikKeyPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxType.Title = Translation.dictionary.Instance["Type"];
            nTextBoxSlot.Title = Translation.dictionary.Instance["Assigned slot"];
            nTextBoxPin.Title = Translation.dictionary.Instance["Code"];
            setBinding(nTextBoxName);
        }

        public SaikKeyPropControl(SaikDeviceChild device, System.Collections.Generic.List<AppObject> appObjects)
            : this()
        {
            // The setter fills the boxes before the name validator is attached below.
            SaikDeviceChildElem = device;
            nTextBoxName.validation = new AppObjectNameValidation(device.Id, appObjects);
        }

        public SaikDeviceChild SaikDeviceChildElem
        {
            get
            {
                // A blank name only shows a warning. The object is still returned, so callers must
                // check AllSet themselves.
                if (!AllSet)
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK);
                return saikDeviceChild;
            }
            set
            {
                saikDeviceChild = value;
                // Points the XAML bindings at the same object the boxes were copied from.
                DataContext = saikDeviceChild;
                nTextBoxName.Value = saikDeviceChild.Name;
                nTextBoxPin.Value = saikDeviceChild.Pin;
                nTextBoxSlot.Value = saikDeviceChild.AssignedSlot;
                SetTypeDesc();
            }
        }

        private void SetTypeDesc()
        {
            // Compares the stored numeric KeyType with each enum value. If none matches, the type
            // box keeps its previous text.
            foreach (IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType item in Enum.GetValues(typeof(IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType)).OfType<IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType>())
            {
                if ((long)item == saikDeviceChild.KeyType)
                {
                    nTextBoxType.Value = Translation.dictionary.Instance[EnumHelper.Description(item)];
                    return;
                }
            }
        }

        public bool AllSet => !string.IsNullOrWhiteSpace(nTextBoxName.Value);

        public void SetProp()
        {
            saikDeviceChild.Name = nTextBoxName.Value;
            saikDeviceChild.Pin = nTextBoxPin.Value;
            // Only the slot is converted to an int; name and code are stored as entered.
            saikDeviceChild.AssignedSlot = Convert.ToInt32(nTextBoxSlot.Value);
        }

        /// <summary>
        /// Reads through the getter, so a blank name also raises the warning here.
        /// </summary>
        public System.Collections.Generic.List<AppObject> NewDevices => new System.Collections.Generic.List<AppObject> { SaikDeviceChildElem };
    }
}
