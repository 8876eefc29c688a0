/*
 * Backs an editor for one input, output or relay object. Each of the three constructors copies the
 * event number, area number, number, name and negation from the supplied object into
 * change-notifying properties and keeps that object as MainObject. Bindings edit those properties,
 * and GetNewAppObject later copies them back onto the same MainObject instance and returns it.
 * Label properties look up display text in the shared translation dictionary on every read. Every
 * property change is forwarded to the base class handler.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Holds one edit session. The three constructors differ only in their last parameter's type,
    /// so the later logic relies on MainObject and type tests.
    /// </summary>
    class VaryaInputOutputRelayViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// Backing fields for the editable properties. Each setter passes its property's name to
        /// SetProperty, so that string must match the property for bindings to update.
        /// </summary>
        private int _eventNumber;
        private int _areaNumber;
        private int _number;
        private int _negation;

        public int EventNumber
        {
            get
            {
                return this._eventNumber;
            }
            set
            {
                this.SetProperty(ref this._eventNumber, value, "EventNumber");
            }
        }

        /// <summary>
        /// Constant int.MaxValue, with no setter and no backing field.
        /// </summary>
        public int MaxNumber
        {
            get
            {
                return int.MaxValue;
            }
        }

        public int AreaNumber
        {
            get
            {
                return this._areaNumber;
            }
            set
            {
                this.SetProperty(ref this._areaNumber, value, "AreaNumber");
            }
        }

        public int Number
        {
            get
            {
                return this._number;
            }
            set
            {
                this.SetProperty(ref this._number, value, "Number");
            }
        }

        public int Negation
        {
            get
            {
                return this._negation;
            }
            set
            {
                this.SetProperty(ref this._negation, value, "Negation");
            }
        }

        /// <summary>
        /// Built once in the constructor from the event number. Changing EventNumber later does not
        /// refresh it, and GetNewAppObject does not copy it back.
        /// </summary>
        public string Event
        {
            get
            {
                return this._event;
            }
            set
            {
                this.SetProperty(ref this._event, value, "Event");
            }
        }


        public string LabelEvent
        {
            get
            {
                return Translation.dictionary.Instance["Event"];
            }
        }

        public string LabelNumber
        {
            get
            {
                // Uses whatever key numberLabel holds at read time. The field starts empty and
                // every constructor sets it to "Number".
                return Translation.dictionary.Instance[numberLabel];
            }
        }

        public string LabelAreaNumber
        {
            get
            {
                return Translation.dictionary.Instance["Area"];
            }
        }
        public string LabelNegation
        {
            get
            {
                return Translation.dictionary.Instance["Negation"];
            }
        }

        /// <summary>
        /// Key for LabelNumber, assigned in each constructor after the base constructor has run.
        /// </summary>
        string numberLabel = "";
        string _event = "";
        string negationText = "";

        public VaryaInputOutputRelayViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaInput inp) : base(navigator, torlaren, objs)
        {
            // Subscribed before the initial values are copied, so any change notifications raised
            // by the assignments below also pass through OnIORPropertyChanged.
            PropertyChanged += OnIORPropertyChanged;

            MainObject = inp;

            EventNumber = inp.EventNumber;
            AreaNumber = inp.AreaNumber;
            // The description comes from VaryaHelper using the object's event number; the other
            // two arguments are fixed.
            Event = VaryaHelper.GetEventDescription(inp.EventNumber, 1, "");
            Number = inp.Nb;
            Name = inp.Name;
            Negation = inp.Negation;

            numberLabel = "Number";
        }

        public string NegationText
        {
            get
            {
                // Only 1 maps to "Yes". 0 or any other value, such as 2 or -1, gives "No".
                if (Negation == 1)
                    return Translation.dictionary.Instance["Yes"];
                else
                    return Translation.dictionary.Instance["No"];
            }
        }


        /// <summary>
        /// Writes the edited values onto MainObject itself rather than onto a new object, then
        /// returns it cast with as, so a T that does not match the stored type yields null. The
        /// three branches make the same five assignments for the three supported types, and any
        /// other MainObject type is returned unchanged.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            if (MainObject is VaryaInput varyaInput)
            {
                varyaInput.AreaNumber = AreaNumber;
                varyaInput.EventNumber = EventNumber;
                varyaInput.Nb = Number;
                varyaInput.Negation = Negation;
                varyaInput.Name = Name;
                return varyaInput as T;
            }
            else
            if (MainObject is VaryaOutput varyaOutput)
            {
                varyaOutput.AreaNumber = AreaNumber;
                varyaOutput.EventNumber = EventNumber;
                varyaOutput.Nb = Number;
                varyaOutput.Negation = Negation;
                varyaOutput.Name = Name;
                return varyaOutput as T;
            }
            else
            if (MainObject is VaryaRelay varyaRelay)
            {
                varyaRelay.AreaNumber = AreaNumber;
                varyaRelay.EventNumber = EventNumber;
                varyaRelay.Nb = Number;
                varyaRelay.Negation = Negation;
                varyaRelay.Name = Name;
                return varyaRelay as T;
            }
            return MainObject as T;
        }

        /// <summary>
        /// Same steps as the input constructor, for an output. The assignments come in a different
        /// order but set each property from the same source field.
        /// </summary>
        public VaryaInputOutputRelayViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaOutput outp) : base(navigator, torlaren, objs)
        {
            PropertyChanged += OnIORPropertyChanged;

            MainObject = outp;

            EventNumber = outp.EventNumber;
            AreaNumber = outp.AreaNumber;
            Number = outp.Nb;
            Event = VaryaHelper.GetEventDescription(outp.EventNumber, 1, "");
            Name = outp.Name;
            numberLabel = "Number";
            Negation = outp.Negation;
        }

        /// <summary>
        /// Same steps again for a relay.
        /// </summary>
        public VaryaInputOutputRelayViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaRelay rel) : base(navigator, torlaren, objs)
        {
            PropertyChanged += OnIORPropertyChanged;

            MainObject = rel;

            EventNumber = rel.EventNumber;
            AreaNumber = rel.AreaNumber;
            numberLabel = "Number";
            Event = VaryaHelper.GetEventDescription(rel.EventNumber, 1, "");
            Number = rel.Nb;
            Name = rel.Name;
            Negation = rel.Negation;
        }

        /// <summary>
        /// Only forwards to the base handler; no validation is triggered here.
        /// </summary>
        private void OnIORPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
        }
    }
}
