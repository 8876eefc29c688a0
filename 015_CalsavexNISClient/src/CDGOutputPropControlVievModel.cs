/*
 * Edits one CDG output in a property panel. The constructor copies the output's address, number,
 * timing values and pulse count. It then builds translated lists of every mode and every LK usage,
 * and picks the selected mode and usage from those lists. GetNewAppObject writes everything back
 * into the same output held in MainObject, taking the enum part of both selections.
 * ValidateDeviceName checks the name against the other application objects.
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
    internal class CDGOutputPropControlVievModel : BasePropControlViewModel
    {
        private int number;
        private int timetoon;
        private int address;
        private int timetooff;
        private int timeon;
        private int timeoff;
        private int pulses;

        /// <summary>
        /// Each entry pairs an enum value with its translated description. The selected Mode and
        /// LKUssage tuples are taken from these lists or rebuilt the same way.
        /// </summary>
        private ObservableCollection<Tuple<PKMode_Typedef, string>> modes;
        private ObservableCollection<Tuple<PK_LK_Usage_Typedef, string>> lkusages;

        /// <summary>
        /// The selection whose Item1 is written back as the output's mode. The string part is only
        /// for display.
        /// </summary>
        private Tuple<PKMode_Typedef, string> mode;
        /// <summary>
        /// The selection behind the LKUssage property, whose Item1 is written back as the output's
        /// LK usage.
        /// </summary>
        private Tuple<PK_LK_Usage_Typedef, string> lkUsage;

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
        public int TimeToOn
        {
            get
            {
                return timetoon;
            }
            set
            {
                SetProperty(ref timetoon, value);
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
        public int TimeToOff
        {
            get
            {
                return timetooff;
            }
            set
            {
                SetProperty(ref timetooff, value);
            }
        }
        public int TimeOn
        {
            get
            {
                return timeon;
            }
            set
            {
                SetProperty(ref timeon, value);
            }
        }
        public int TimeOff
        {
            get
            {
                return timeoff;
            }
            set
            {
                SetProperty(ref timeoff, value);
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

        public ObservableCollection<Tuple<PKMode_Typedef, string>> Modes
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
        public ObservableCollection<Tuple<PK_LK_Usage_Typedef, string>> LKUsages
        {
            get
            {
                return lkusages;
            }
            set
            {
                SetProperty(ref lkusages, value);
            }
        }
        public Tuple<PKMode_Typedef, string> Mode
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
        public Tuple<PK_LK_Usage_Typedef, string> LKUssage
        {
            get
            {
                return lkUsage;
            }
            set
            {
                SetProperty(ref lkUsage, value);
            }
        }

        /// <summary>
        /// Replaces Modes with a new collection on each call and adds every PKMode_Typedef value in
        /// Enum.GetValues order.
        /// </summary>
        public void FillModes()
        {
            Modes = new ObservableCollection<Tuple<PKMode_Typedef, string>>();
            foreach (PKMode_Typedef item in Enum.GetValues(typeof(PKMode_Typedef)).OfType<PKMode_Typedef>())
            {
                Modes.Add(new Tuple<PKMode_Typedef, string>(item, Translation.dictionary.Instance[EnumHelper.Description(item)]));
            }
        }
        /// <summary>
        /// Works the same way as FillModes, but for PK_LK_Usage_Typedef, and replaces LKUsages.
        /// </summary>
        public void FillUsages()
        {
            LKUsages = new ObservableCollection<Tuple<PK_LK_Usage_Typedef, string>>();
            foreach (PK_LK_Usage_Typedef item in Enum.GetValues(typeof(PK_LK_Usage_Typedef)).OfType<PK_LK_Usage_Typedef>())
            {
                LKUsages.Add(new Tuple<PK_LK_Usage_Typedef, string>(item, Translation.dictionary.Instance[EnumHelper.Description(item)]));
            }
        }

        public CDGOutputPropControlVievModel(INavigator navigator, ITorlaren torlaren,
            List<AppObject> objs, CDGOutput sen) : base(navigator, torlaren, objs)
        {
            // Subscribing before the assignments below means any change notifications they raise
            // already reach OnPropChanged.
            PropertyChanged += OnPropChanged;
            MainObject = sen;
            Name = sen.Name;

            Address = sen.RegisterAddress;
            Number = sen.Nb;

            // Both lists must be filled before the lookups further down, because those lookups
            // search Modes and LKUsages.
            FillModes();
            FillUsages();

            TimeToOn = sen.TimeToOn;
            TimeToOff = sen.TimeToOff;
            TimeOn = sen.TimeOn;
            TimeOff = sen.TimeOff;
            Pulses = sen.Pulses;

            // If the stored mode matches no enum value, for example an out-of-range integer, the
            // output falls back to PK_INACTIVE.
            var md = Modes.Where(x => x.Item1 == sen.Mode).FirstOrDefault();
            if (md != null)
            {
                Mode = md;
            }
            else
            {
                Mode = new Tuple<PKMode_Typedef, string>(PKMode_Typedef.PK_INACTIVE, Translation.dictionary.Instance[EnumHelper.Description(PKMode_Typedef.PK_INACTIVE)]);
            }

            // If the stored usage matches no enum value, the output falls back to NO_USE.
            // This is chosen on its own, separately from the mode.
            var us = LKUsages.Where(x => x.Item1 == sen.LKUsage).FirstOrDefault();
            if (us != null)
            {
                LKUssage = us;
            }
            else
            {
                LKUssage = new Tuple<PK_LK_Usage_Typedef, string>(PK_LK_Usage_Typedef.NO_USE, Translation.dictionary.Instance[EnumHelper.Description(PK_LK_Usage_Typedef.NO_USE)]);
            }
        }
        /// <summary>
        /// Both selections are set in every constructor path, so Item1 is read from each without a
        /// null check. That holds unless a selection was set to null later.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            var inp = (CDGOutput)MainObject;

            inp.Name = Name;
            inp.RegisterAddress = Address;
            inp.Nb = Number;
            inp.Mode = Mode.Item1;
            inp.TimeToOff = TimeToOff;
            inp.TimeOff = TimeOff;
            inp.TimeToOn = TimeToOn;
            inp.TimeOn = TimeOn;
            inp.Pulses = Pulses;
            inp.LKUsage = LKUssage.Item1;
            // Returns the edited output itself. If T is not a type the output can be cast to, the
            // result is null.
            return MainObject as T;
        }
        public override void InitData()
        {
            // Runs the name rule after base initialisation, using the name loaded in the
            // constructor.
            base.InitData();
            Validate("Name");
        }
        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards every property change of this view model to the base handler with the same
            // sender and arguments.
            base.OnPropertyNameChanged(sender, e);
        }
        public override RuleResult ValidateDeviceName()
        {
            // A name made only of spaces fails here, in the same way as a null or empty name.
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
                    // A same-named object is a duplicate only if it is also a CDGOutput with a
                    // different register address. One with the same address is taken to be the
                    // edited output, and same-named objects of other types are ignored. For
                    // example, naming an output at address 1 like an output at address 6 fails.
                    if (AppObjects.Where(x =>
                    {
                        if (x.Name == Name)
                        {
                            if (x is CDGOutput det)
                                return det.RegisterAddress != ((CDGOutput)MainObject).RegisterAddress;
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
