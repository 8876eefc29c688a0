/*
 * Edits a ListecZone in a property panel. Its name, zone number and temperature settings are
 * copied into bindable properties, checked, and written back onto the same object when
 * GetNewAppObject is called. The zone number must differ from those of the other ListecZone
 * objects found under the same root. Each change to it re-runs that check through the
 * PropertyChanged handler. Temperature settings fall back to a single Centigrade entry when the
 * object supplies none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Listec;
using Calsavex.NIS.Common.Essential.MeasureData;

namespace Calsavex.NIS.Client
{
    class ListecZonePropViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// Gives a typed view of the base MainObject; the cast throws if the base holds another
        /// AppObject type.
        /// </summary>
        private new ListecZone MainObject { get => (ListecZone)base.MainObject; set => base.MainObject = value; }

        private int zone;
        public int Zone
        {
            get { return zone; }
            set { SetProperty(ref zone, value); }
        }


        /// <summary>
        /// Chains to the internal constructor first, so the Zone rule and a default Centigrade
        /// entry exist before the object's own values overwrite them.
        /// </summary>
        public ListecZonePropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ListecZone ob) : this(navigator, torlaren, objs)
        {
            MainObject = ob;
            Name = ob.Name;
            Zone = ob.Nb;
            TemperatureEnabled = ob.TemperatureSettingsEnabled;

            // Zones gathers every ListecZone beneath this object's root. Without a root it stays
            // the empty list, and ValidateZone then finds no clashes.
            var root = FindRoot(MainObject);
            if (root != null)
                Zones = GlobalMethods.FindAllChildren(root, AppObjects).Where(x => x is ListecZone).OfType<ListecZone>().ToList();

            // When MeasureSettings is present, it replaces the default list and keeps only
            // ListecTemperatureSettings entries; entries of other types are dropped.
            if (ob.MeasureSettings != null)
            {
                Temperatures = new ObservableCollection<ListecTemperatureSettings>();
                foreach (var temp in ob.MeasureSettings)
                {
                    var setting = temp as ListecTemperatureSettings;
                    if (setting != null)
                        Temperatures.Add(setting);
                }
            }
            // Covers a MeasureSettings list that held no temperature entries by restoring the
            // single Centigrade default.
            if (Temperatures.Count == 0)
            {
                InitTemperatures();
            }

        }


        public ObservableCollection<ListecTemperatureSettings> Temperatures
        {
            get => temperatures;
            set => SetProperty(ref temperatures, value);
        }


        #region IPropControlViewModel implementation
        private List<ListecZone> Zones = new List<ListecZone>();
        private ObservableCollection<ListecTemperatureSettings> temperatures = new ObservableCollection<ListecTemperatureSettings>();

        /// <summary>
        /// Registers the change handler and the Zone rule before assigning Zone, so later
        /// assignments are validated.
        /// </summary>
        internal ListecZonePropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs = null) : base(navigator, torlaren, objs)
        {
            PropertyChanged += ListecPropControl_PropertyChanged;
            AddRule("Zone", () => ValidateZone());

            Zone = 0;
            InitTemperatures();
        }

        /// <summary>
        /// Recreates the collection if Temperatures was set to null, then resets it to exactly one
        /// Centigrade entry.
        /// </summary>
        private void InitTemperatures()
        {
            if (Temperatures == null)
            {
                Temperatures = new ObservableCollection<ListecTemperatureSettings>();
            }
            Temperatures.Clear();

            Temperatures.Add(new ListecTemperatureSettings(ListecTemperatureType.Centigrade, "°C", false));
        }

        public override void InitData()
        {
            base.InitData();

            Validate(nameof(Zone));
        }

        /// <summary>
        /// Copies the edited values onto the object passed to the constructor and returns it. If
        /// only the internal constructor ran, MainObject was never set.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            MainObject.Name = Name;
            MainObject.Nb = Zone;
            MainObject.TemperatureSettingsEnabled = TemperatureEnabled;

            // Rebuilds MeasureSettings as a new list from the edited Temperatures.
            MainObject.MeasureSettings = Temperatures.ToList<MeasureSettings>();

            return MainObject as T;
        }


        private bool temperatureEnabled;
        public bool TemperatureEnabled
        {
            get { return temperatureEnabled; }
            set { SetProperty(ref temperatureEnabled, value); }
        }


        #endregion

        /// <summary>
        /// Fails when a zone with a different Id already uses this number. For example, with zones
        /// numbered 1 and 2, setting this one to 2 gives the translated duplicate-address message.
        /// The check is skipped while MainObject is null, and exceptions are logged and reported as
        /// a generic error instead of being thrown.
        /// </summary>
        private RuleResult ValidateZone()
        {
            var retVal = RuleResult.Valid;
            try
            {
                if (Zones != null && MainObject != null &&
                    Zones.Where(x => x.Id != MainObject.Id && x.Nb == Zone).FirstOrDefault() != null)
                    retVal = new RuleResult(Translation.dictionary.Instance["Element with that address already exists"]);
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("ListecZoneProp validate zone error ", e);
                retVal = new RuleResult(Translation.dictionary.Instance["Error"]);
            }

            return retVal;
        }

        /// <summary>
        /// Forwards every change to the base handler first, then re-validates only when Zone
        /// changes.
        /// </summary>
        private void ListecPropControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyNameChanged(sender, e);
            if (e.PropertyName == "Zone")
            {
                Validate(nameof(Zone));
            }
        }
    }
}
