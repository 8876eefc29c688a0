/*
 * Edits one CDG input in a property panel. The constructor copies the input's number, register
 * address, delays and control log number, builds a translated list of every mode and of the
 * input's control states, then picks the selected mode from that list. GetNewAppObject writes the
 * edited values back into the same input held in MainObject, and ValidateDeviceName checks the
 * name against the other application objects. Control states are only shown and are not written
 * back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.CDG;

namespace Calsavex.NIS.Client
{
    internal class CDGInputPropControlViewModel : BasePropControlViewModel
    {
        private int number;

        private int address;

        private int onDelay;

        private int offDelay;

        private int controlPKLogNr;

        /// <summary>
        /// Pairs each of the input's own control states with its translated description. It is
        /// built from the input's list, not from every enum value.
        /// </summary>
        private ObservableCollection<Tuple<LKState_TypeDef, string>> controlStates;

        /// <summary>
        /// Holds one entry per LKMode_TypeDef value, so the constructor's mode lookup can match any
        /// defined mode.
        /// </summary>
        private ObservableCollection<Tuple<LKMode_TypeDef, string>> modes;

        private Tuple<LKMode_TypeDef, string> mode;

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
        public int OnDelay
        {
            get
            {
                return onDelay;
            }
            set
            {
                SetProperty(ref onDelay, value);
            }
        }
        public int OffDelay
        {
            get
            {
                return offDelay;
            }
            set
            {
                SetProperty(ref offDelay, value);
            }
        }

        public int ControlPKLogNr
        {
            get { return controlPKLogNr; }
            set { SetProperty(ref controlPKLogNr, value); }
        }
        public ObservableCollection<Tuple<LKState_TypeDef, string>> ControlStates
        {
            get
            {
                return controlStates;
            }
            set
            {
                SetProperty(ref controlStates, value);
            }
        }

        public ObservableCollection<Tuple<LKMode_TypeDef, string>> Modes
        {
            get
            {
                return modes;
            }
            set
            {
                SetProperty(ref modes, value);
            }
        }
        public Tuple<LKMode_TypeDef, string> Mode
        {
            get
            {
                return mode;
            }
            set
            {
                SetProperty(ref mode, value);
            }
        }

        public CDGInputPropControlViewModel(INavigator navigator, ITorlaren torlaren,
            List<AppObject> objs, CDGInput sen) : base(navigator, torlaren, objs)
        {
            // Subscribing before the assignments below means any change notifications they raise
            // already reach OnPropChanged.
            PropertyChanged += OnPropChanged;
            MainObject = sen;
            Name = sen.Name;

            Number = sen.Nb;
            Address = sen.RegisterAddress;
            OnDelay = sen.OnDelay;
            OffDelay = sen.OffDelay;
            ControlPKLogNr = sen.ControlPKLogNr;

            // This must run before the mode lookup below, because that lookup searches Modes.
            FillModes();

            // A null ControlStates list on the input throws inside FillControlStates at
            // list.Count. An empty list leaves the collection empty.
            FillControlStates(sen.ControlStates);

            // If the stored mode matches no enum value, for example an out-of-range integer, the
            // input falls back to LK_INACTIVE.
            var md = Modes.Where(x => x.Item1 == sen.Mode).FirstOrDefault();
            if (md != null)
            {
                Mode = md;
            }
            else
            {
                // Tuple equality compares both items. This tuple equals the LK_INACTIVE entry
                // in Modes as long as the translation returns the same text.
                Mode = new Tuple<LKMode_TypeDef, string>(LKMode_TypeDef.LK_INACTIVE, Translation.dictionary.Instance[EnumHelper.Description(LKMode_TypeDef.LK_INACTIVE)]);
            }
        }

        /// <summary>
        /// Reuses the existing collection when there is one, so ControlStates keeps the same
        /// instance across calls. It clears the collection, then inserts the entries in the list's
        /// order, so index i always holds the i-th state of the input.
        /// </summary>
        private void FillControlStates(List<LKState_TypeDef> list)
        {
            if (ControlStates == null)
            {
                ControlStates = new ObservableCollection<Tuple<LKState_TypeDef, string>>();
            }
            ControlStates.Clear();

            for (int i = 0; i < list.Count; i++)
            {
                ControlStates.Insert(i, new Tuple<LKState_TypeDef, string>(list[i], Translation.dictionary.Instance[EnumHelper.Description(list[i])]));
            }
        }
        /// <summary>
        /// Replaces Modes with a new collection on each call and adds every enum value in
        /// Enum.GetValues order. Each value is paired with its translated description.
        /// </summary>
        public void FillModes()
        {
            Modes = new ObservableCollection<Tuple<LKMode_TypeDef, string>>();
            foreach (LKMode_TypeDef item in Enum.GetValues(typeof(LKMode_TypeDef)).OfType<LKMode_TypeDef>())
            {
                Modes.Add(new Tuple<LKMode_TypeDef, string>(item, Translation.dictionary.Instance[EnumHelper.Description(item)]));
            }
        }
        public override T GetNewAppObject<T>()
        {
            var inp = (CDGInput)MainObject;

            inp.Name = Name;
            inp.RegisterAddress = Address;
            inp.Nb = Number;
            // Both constructor branches set Mode, so Item1 is available here unless Mode was set
            // to null later.
            inp.Mode = Mode.Item1;
            inp.OffDelay = OffDelay;
            inp.OnDelay = OnDelay;
            inp.ControlPKLogNr = ControlPKLogNr;
            // Returns the edited input itself. If T is not a type the input can be cast to, the
            // result is null.
            return MainObject as T;
        }
        public override void InitData()
        {
            base.InitData();
            // Runs the name rule after base initialisation, using the name loaded in the
            // constructor.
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
                    // A same-named object is a duplicate only if it is also a CDGInput with a
                    // different register address. One with the same address is taken to be the
                    // edited input, and same-named objects of other types are ignored. For
                    // example, naming an input at address 3 like an input at address 4 fails.
                    if (AppObjects.Where(x =>
                    {
                        if (x.Name == Name)
                        {
                            if (x is CDGInput det)
                                return det.RegisterAddress != ((CDGInput)MainObject).RegisterAddress;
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
