/*
 * Edits one magnetic output in a property panel. The constructor copies the output's register
 * address, number, active flag, delay and pulse count into bindable properties and derives a
 * translated enabled or disabled label from the flag. GetNewAppObject writes the numbers back into
 * the same output held in MainObject. ValidateDeviceName checks the name against the other
 * application objects.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Linq;

namespace Calsavex.NIS.Client
{
    internal class CDGMAGOutputPropControlViewModel : BasePropControlViewModel
    {
        private int number;
        private int active;
        private int delay;
        private int pulses;
        private int address;

        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                SetProperty(ref number, value);
            }
        }
        public int Active
        {
            get
            {
                return active;
            }
            set
            {
                SetProperty(ref active, value);
            }
        }
        /// <summary>
        /// Label for Active. It is set once in the constructor, is not refreshed when Active
        /// changes later, and is not written back.
        /// </summary>
        private string activeText = "";
        public string ActiveText
        {
            get
            {
                return activeText;
            }
            set
            {
                SetProperty(ref activeText, value);
            }
        }
        public int Delay
        {
            get
            {
                return delay;
            }
            set
            {
                SetProperty(ref delay, value);
            }
        }
        public int Pulses
        {
            get
            {
                return pulses;
            }
            set
            {
                SetProperty(ref pulses, value);
            }
        }
        public int Address
        {
            get
            {
                return address;
            }
            set
            {
                SetProperty(ref address, value);
            }
        }

        public CDGMAGOutputPropControlViewModel(INavigator navigator, ITorlaren torlaren,
            System.Collections.Generic.List<AppObject> objs, CDGMagOutput sen) : base(navigator, torlaren, objs)
        {
            // Subscribing before the assignments below means any change notifications they raise
            // already reach OnPropChanged.
            PropertyChanged += OnPropChanged;
            MainObject = sen;
            Name = sen.Name;

            Address = sen.RegisterAddress;
            Number = sen.Nb;
            Active = sen.Active;
            // Only Active equal to 1 gives the enabled text. A value of 0, 2 or any other number
            // gives the disabled text.
            ActiveText = Active == 1 ? Translation.dictionary.Instance["enabled"] : Translation.dictionary.Instance["disabled"];
            Delay = sen.Delay;
            Pulses = sen.Pulses;
        }
        public override T GetNewAppObject<T>()
        {
            var inp = (CDGMagOutput)MainObject;

            inp.Name = Name;
            inp.RegisterAddress = Address;
            inp.Nb = Number;
            inp.Delay = Delay;
            inp.Active = Active;
            inp.Pulses = Pulses;
            // Returns the edited output itself. If T is not a type the output can be cast to, the
            // result is null.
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
                    // A same-named object is a duplicate only if it is also a CDGMagOutput with a
                    // different register address. One with the same address is taken to be the
                    // edited output, and same-named objects of other types are ignored. For
                    // example, naming an output at address 2 like an output at address 9 fails.
                    if (AppObjects.Where(x =>
                    {
                        if (x.Name == Name)
                        {
                            if (x is CDGMagOutput det)
                                return det.RegisterAddress != ((CDGMagOutput)MainObject).RegisterAddress;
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
