/*
 * Lets a user view and edit one SAIK relay object. Assigning SaikRelayElem loads the relay's name,
 * code and slot into the text boxes and resolves its numeric key type to a translated description.
 * SetProp copies the edited values back onto the relay, and NewDevices wraps it in a one-item
 * list. AllSet passes as soon as the name is not blank.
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
    /// Логика взаимодействия для SaikRelayPropControl.xaml
    /// </summary>
    public partial class SaikRelayPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        private SaikRelay relay;

        public SaikRelayPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxType.Title = Translation.dictionary.Instance["Type"];
            nTextBoxSlot.Title = Translation.dictionary.Instance["Assigned slot"];
            nTextBoxPin.Title = Translation.dictionary.Instance["Code"];
            setBinding(nTextBoxName);
        }

        public SaikRelayPropControl(SaikRelay r, System.Collections.Generic.List<AppObject> appObjects)
            : this()
        {
            // The relay is loaded before the name validator, which takes the relay's Id and the
            // other app objects, is assigned.
            SaikRelayElem = r;
            nTextBoxName.validation = new AppObjectNameValidation(r.Id, appObjects);
        }

        public SaikRelay SaikRelayElem
        {
            get
            {
                // The warning does not block the getter; the relay is returned even when the name
                // is blank.
                if (!AllSet)
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK);
                return relay;
            }
            set
            {
                relay = value;
                // DataContext and the manually filled boxes both refer to this one relay instance.
                DataContext = relay;
                nTextBoxName.Value = relay.Name;
                nTextBoxPin.Value = relay.Pin;
                nTextBoxSlot.Value = relay.AssignedSlot;
                SetTypeDesc();
            }
        }

        private void SetTypeDesc()
        {
            foreach (IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType item in Enum.GetValues(typeof(IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType)).OfType<IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType>())
            {
                // A key type with no matching enum value leaves the type box unchanged.
                if ((long)item == relay.KeyType)
                {
                    nTextBoxType.Value = Translation.dictionary.Instance[EnumHelper.Description(item)];
                    return;
                }
            }
        }

        public bool AllSet => !string.IsNullOrWhiteSpace(nTextBoxName.Value);

        public void SetProp()
        {
            relay.Name = nTextBoxName.Value;
            relay.Pin = nTextBoxPin.Value;
            // The slot text is converted with Convert.ToInt32; the other fields are copied
            // unchanged.
            relay.AssignedSlot = Convert.ToInt32(nTextBoxSlot.Value);
        }

        /// <summary>
        /// Goes through the getter, so the blank-name warning can appear when the list is built.
        /// </summary>
        public System.Collections.Generic.List<AppObject> NewDevices => new System.Collections.Generic.List<AppObject> { SaikRelayElem };
    }
}
