/*
 * Edits one detector element in a property panel. The constructor copies the element's register
 * address, sensor type and zone into bindable properties. GetNewAppObject writes the edited values
 * back into that same element held in MainObject. ValidateDeviceName checks the name against the
 * other application objects, so edits reach the element only when GetNewAppObject runs.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Linq;

namespace Calsavex.NIS.Client
{
    internal class CDGDetectorPropViewModel : BasePropControlViewModel
    {
        private int deviceAddress;

        private int deviceType;

        private int zone;
        /// <summary>
        /// Display text for the sensor type. It is filled once in the constructor and never written
        /// back to the element.
        /// </summary>
        private string typeText = "";

        public int DeviceAddress
        {
            get
            {
                return deviceAddress;
            }
            set
            {
                SetProperty(ref deviceAddress, value);
            }
        }
        public int DeviceType
        {
            get
            {
                return deviceType;
            }
            set
            {
                SetProperty(ref deviceType, value);
            }
        }
        public int ZoneNb
        {
            get
            {
                return zone;
            }
            set
            {
                SetProperty(ref zone, value);
            }
        }
        public string Type
        {
            get
            {
                return typeText;
            }
            set
            {
                SetProperty(ref typeText, value);
            }
        }

        public CDGDetectorPropViewModel(INavigator navigator, ITorlaren torlaren,
            System.Collections.Generic.List<AppObject> objs, CDGBaseElement sen) : base(navigator, torlaren, objs)
        {
            // Subscribing before the assignments below means any change notifications they raise
            // already reach OnPropChanged.
            PropertyChanged += OnPropChanged;
            MainObject = sen;
            Name = sen.Name;

            DeviceAddress = sen.RegisterAddress;
            DeviceType = sen.SensorType;
            ZoneNb = sen.Zone;
            // This text is derived from DeviceType only here, so a later change to DeviceType does
            // not refresh it.
            Type = CDGTools.getDetectorType(DeviceType);
        }
        public override T GetNewAppObject<T>()
        {
            var inp = (CDGBaseElement)MainObject;

            inp.Name = Name;
            inp.RegisterAddress = DeviceAddress;
            inp.Zone = ZoneNb;
            inp.SensorType = DeviceType;
            // Returns the edited element itself rather than a new one. If T is not a type the
            // element can be cast to, the result is null.
            return MainObject as T;
        }
        public override void InitData()
        {
            base.InitData();
            Validate("Name");
        }
        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyNameChanged(sender, e);
        }
        public override RuleResult ValidateDeviceName()
        {
            if (string.IsNullOrEmpty(_name) || string.IsNullOrWhiteSpace(_name))
            {
                return new RuleResult(Translation.dictionary.Instance["Name can not be empty"]);
            }
            else
            {
                if (MainObject == null)
                {
                    if (AppObjects.Where(x => x.Name == Name).FirstOrDefault() != null)
                        return new RuleResult(Translation.dictionary.Instance["Name is reapeted"]);
                }
                else
                {
                    // A same-named object counts as a duplicate only if it is also a
                    // CDGBaseElement with a different register address. One with the same address
                    // is taken to be the edited element itself, and same-named objects of other
                    // types are ignored. For example, naming a detector at address 5 like a
                    // detector at address 7 fails.
                    if (AppObjects.Where(x => {
                        if (x.Name == Name)
                        {
                            if (x is CDGBaseElement det)
                                return det.RegisterAddress != ((CDGBaseElement)MainObject).RegisterAddress;
                        }
                        return false;
                    }).FirstOrDefault() != null)
                        return new RuleResult(Translation.dictionary.Instance["Name is reapeted"]);
                }
            }
            return RuleResult.Valid;
        }
    }

}
