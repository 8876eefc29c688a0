/*
 * Edits one input, output or relay object through bindable properties. Each constructor hooks
 * change forwarding, stores the object as MainObject, copies its event number, area, number, name
 * and negation into the properties, and builds an event description through ObvariaHelper.
 * GetNewAppObject later writes the edited values back into that same MainObject and returns it.
 * Changes raised by SetProperty reach OnPropertyNameChanged through the handler subscribed in each
 * constructor.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    internal class ObvariaInputOutputRelayViewModel : BasePropControlViewModel
    {
        private int _eventNumber;

        private int _areaNumber;

        private int _number;

        private int _negation;

        private string numberLabel = "";

        private string _event = "";

        private string negationText = "";

        public int EventNumber
        {
            get
            {
                return _eventNumber;
            }
            set
            {
                SetProperty(ref _eventNumber, value, "EventNumber");
            }
        }

        /// <summary>
        /// Fixed upper bound of int.MaxValue; it does not depend on whether MainObject is an input,
        /// output or relay.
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
                return _areaNumber;
            }
            set
            {
                SetProperty(ref _areaNumber, value, "AreaNumber");
            }
        }

        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                SetProperty(ref _number, value, "Number");
            }
        }

        public int Negation
        {
            get
            {
                return _negation;
            }
            set
            {
                SetProperty(ref _negation, value, "Negation");
            }
        }

        public string Event
        {
            get
            {
                return _event;
            }
            set
            {
                SetProperty(ref _event, value, "Event");
            }
        }

        public string LabelEvent
        {
            get
            {
                return Translation.dictionary.Instance["Event"];
            }
        }

        /// <summary>
        /// The translation key comes from numberLabel, which every constructor sets to "Number".
        /// </summary>
        public string LabelNumber
        {
            get
            {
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
        /// Only a Negation of exactly 1 gives "Yes"; any other value, such as 0, 2 or -1, gives
        /// "No".
        /// </summary>
        public string NegationText
        {
            get
            {
                if (Negation == 1)
                {
                    return Translation.dictionary.Instance["Yes"];
                }
                return Translation.dictionary.Instance["No"];
            }
        }

        public ObvariaInputOutputRelayViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ObvariaInput inp)
: base(navigator, torlaren, objs)
        {
            // Subscribing before the assignments below means each of them already goes through
            // OnIORPropertyChanged.
            base.PropertyChanged += OnIORPropertyChanged;
            base.MainObject = inp;
            EventNumber = inp.EventNumber;
            AreaNumber = inp.AreaNumber;
            // The description is computed once from the stored event number, with the fixed
            // arguments 1 and "".
            Event = ObvariaHelper.GetEventDescription(inp.EventNumber, 1, "");
            Number = inp.Nb;
            Name = inp.Name;
            Negation = inp.Negation;
            numberLabel = "Number";
        }

        /// <summary>
        /// Does not create an object: it copies the edited values into the existing MainObject and
        /// returns it. The type checks run in order: input, then output, then relay. The result is
        /// cast with "as", so a T that does not match gives null, even after the fields were
        /// written. For example, asking for ObvariaOutput while MainObject is an ObvariaInput
        /// updates the input and returns null.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            if (base.MainObject is ObvariaInput)
            {
                ObvariaInput obvariaInput = (ObvariaInput)base.MainObject;
                obvariaInput.AreaNumber = AreaNumber;
                obvariaInput.EventNumber = EventNumber;
                obvariaInput.Nb = Number;
                obvariaInput.Negation = Negation;
                obvariaInput.Name = Name;
                return obvariaInput as T;
            }
            if (base.MainObject is ObvariaOutput)
            {
                ObvariaOutput obvariaOutput = (ObvariaOutput)base.MainObject;
                obvariaOutput.AreaNumber = AreaNumber;
                obvariaOutput.EventNumber = EventNumber;
                obvariaOutput.Nb = Number;
                obvariaOutput.Negation = Negation;
                obvariaOutput.Name = Name;
                return obvariaOutput as T;
            }
            if (base.MainObject is ObvariaRelay)
            {
                ObvariaRelay obvariaRelay = (ObvariaRelay)base.MainObject;
                obvariaRelay.AreaNumber = AreaNumber;
                obvariaRelay.EventNumber = EventNumber;
                obvariaRelay.Nb = Number;
                obvariaRelay.Negation = Negation;
                obvariaRelay.Name = Name;
                return obvariaRelay as T;
            }
            // When MainObject is none of the three types, it comes back unchanged, or null if it
            // is not a T.
            return base.MainObject as T;
        }

        /// <summary>
        /// Same steps as the input constructor; only the order of the plain assignments differs,
        /// and that does not change the result.
        /// </summary>
        public ObvariaInputOutputRelayViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ObvariaOutput outp)
: base(navigator, torlaren, objs)
        {
            base.PropertyChanged += OnIORPropertyChanged;
            base.MainObject = outp;
            EventNumber = outp.EventNumber;
            AreaNumber = outp.AreaNumber;
            Number = outp.Nb;
            Event = ObvariaHelper.GetEventDescription(outp.EventNumber, 1, "");
            Name = outp.Name;
            numberLabel = "Number";
            Negation = outp.Negation;
        }

        public ObvariaInputOutputRelayViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ObvariaRelay rel)
: base(navigator, torlaren, objs)
        {
            base.PropertyChanged += OnIORPropertyChanged;
            base.MainObject = rel;
            EventNumber = rel.EventNumber;
            AreaNumber = rel.AreaNumber;
            numberLabel = "Number";
            Event = ObvariaHelper.GetEventDescription(rel.EventNumber, 1, "");
            Number = rel.Nb;
            Name = rel.Name;
            Negation = rel.Negation;
        }

        /// <summary>
        /// Forwards every change, including those raised for base-class properties such as Name, to
        /// OnPropertyNameChanged.
        /// </summary>
        private void OnIORPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
        }
    }
}
