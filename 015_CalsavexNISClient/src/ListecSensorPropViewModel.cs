/*
 * Backs the property editor for a Listec sensor: zone, sensor number, address, a
 * temperature-enabled flag and a list of temperature settings. The constructor taking a
 * ListecSensor copies these in, gathers the ListecSensor children found under its root for the
 * uniqueness rules, and keeps only the ListecTemperatureSettings entries from its measure
 * settings, falling back to defaults when none remain. Changes to Zone, SensorNumber or Address
 * re-run validation through the PropertyChanged handler, and InitData validates all three once
 * more. GetNewAppObject writes everything back into MainObject, turning the temperature collection
 * into a MeasureSettings list.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.MeasureData;
using Calsavex.NIS.Common.Listec;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Utilities;

namespace Calsavex.NIS.Client;

internal class ListecSensorPropViewModel : BasePropControlViewModel
{
    private string address = "";
    /// <summary>
    /// Sensors found under the root of the edited sensor; empty when the view model is created
    /// without one, and both uniqueness rules skip their check while MainObject is null.
    /// </summary>
    private List<ListecSensor> Sensors = new List<ListecSensor>();
    private int zone;
    private int sensor;
    private ObservableCollection<ListecTemperatureSettings> temperatures = new ObservableCollection<ListecTemperatureSettings>();
    private bool temperatureEnabled;

    public int Zone
    {
        get => zone;
        set
        {
            _ = SetProperty(ref zone, value);
        }
    }

    public int SensorNumber
    {
        get => sensor;
        set
        {
            _ = SetProperty(ref sensor, value);
        }
    }

    public string Address
    {
        get => address;
        set
        {
            _ = SetProperty(ref address, value);
        }
    }

    public ObservableCollection<ListecTemperatureSettings> Temperatures
    {
        get => temperatures;
        set
        {
            SetProperty(ref temperatures, value);
        }
    }

    public ListecSensorPropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ListecSensor ob)
        : this(navigator, torlaren, objs)
    {
        MainObject = ob;
        Name = ob.Name;
        SensorNumber = ob.Nb;
        Address = ob.Address;
        Zone = ob.ZoneNb;
        var root = FindRoot(MainObject);
        TemperatureEnabled = ob.TemperatureSettingsEnabled;
        // Sensors is filled after SensorNumber and Address were assigned, so their uniqueness
        // rules see the full list only when InitData validates again.
        if (root != null)
            Sensors = GlobalMethods.FindAllChildren(root, AppObjects).Where(x => x is ListecSensor).OfType<ListecSensor>().ToList();

        // When MeasureSettings is null the four defaults added by the chained constructor stay in
        // place; otherwise the collection is rebuilt from the entries that are
        // ListecTemperatureSettings, and other entries are dropped.
        if (ob.MeasureSettings != null)
        {
            Temperatures = new ObservableCollection<ListecTemperatureSettings>();
            foreach (var t in ob.MeasureSettings)
            {
                var l = t as ListecTemperatureSettings;
                if (l != null)
                    Temperatures.Add(l);
            }
        }

        // If the stored settings held no temperature entries, for example only other measure
        // types, the defaults are restored.
        if (Temperatures.Count == 0)
            InitTemperatures();
    }

    /// <summary>
    /// Resets the collection to four entries, Celsius and Kelvin, each once with the flag false and
    /// once with it true; a null collection is replaced first.
    /// </summary>
    private void InitTemperatures()
    {
        if (Temperatures == null)
            Temperatures = new ObservableCollection<ListecTemperatureSettings>();

        Temperatures.Clear();
        Temperatures.Add(new ListecTemperatureSettings(ListecTemperatureType.Celsius, "°C", false));
        Temperatures.Add(new ListecTemperatureSettings(ListecTemperatureType.Celsius, "°C", true));
        Temperatures.Add(new ListecTemperatureSettings(ListecTemperatureType.Kelvin, "°K", false));
        Temperatures.Add(new ListecTemperatureSettings(ListecTemperatureType.Kelvin, "°K", true));
    }

    internal ListecSensorPropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs = null)
            : base(navigator, torlaren, objs)
    {
        PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ListecPropControl_PropertyChanged);
        AddRule(nameof(SensorNumber), () => ValidateSensor());
        AddRule(nameof(Address), () => ValidateAddress());
        Zone = 1;
        SensorNumber = 1;
        InitTemperatures();
    }

    public override void InitData()
    {
        base.InitData();
        Validate(nameof(Zone));
        Validate(nameof(SensorNumber));
        Validate(nameof(Address));
    }

    public bool TemperatureEnabled
    {
        get => temperatureEnabled;
        set
        {
            _ = SetProperty(ref temperatureEnabled, value);
        }
    }

    /// <summary>
    /// Writes the edited values into MainObject and returns it; MeasureSettings receives a new list
    /// holding the same settings objects as Temperatures, typed as MeasureSettings.
    /// </summary>
    public override T GetNewAppObject<T>()
    {
        (MainObject as ListecSensor).Name = Name;
        (MainObject as ListecSensor).ZoneNb = Zone;
        (MainObject as ListecSensor).Nb = SensorNumber;
        (MainObject as ListecSensor).Address = Address;
        (MainObject as ListecSensor).TemperatureSettingsEnabled = TemperatureEnabled;
        (MainObject as ListecSensor).MeasureSettings = Temperatures.ToList<MeasureSettings>();
        return MainObject as T;
    }

    private RuleResult ValidateSensor()
    {
        RuleResult ret = RuleResult.Valid;

        try
        {
            // Only the number is compared, not the zone, so two sensors in different zones clash
            // on the same number; the edited sensor is excluded by Id. An exception yields a
            // generic error result instead of passing.
            if (Sensors != null && MainObject != null)
            {
                var item = Sensors.Where(x => x.Id != MainObject.Id && x.Nb == SensorNumber).FirstOrDefault();
                if (item != null)
                {
                    ret = new RuleResult(Translation.dictionary.Instance["Element with that address already exists"]);
                }
            }
        }
        catch (Exception e)
        {
            LogsTools.AddErrorToFileWithInnerExceptions("ListecSensorProp validate zone error ", e);
            ret = new RuleResult(Translation.dictionary.Instance["Error"]);
        }

        return ret;
    }

    private RuleResult ValidateAddress()
    {
        RuleResult ret = RuleResult.Valid;

        try
        {
            // Only null or empty is rejected here; the check below compares addresses with
            // ordinal, case-sensitive equality, so "A1" and "a1" count as different.
            if (string.IsNullOrEmpty(Address))
            {
                return new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
            }

            if (Sensors != null && MainObject != null)
            {
                var item = Sensors.Where(x => x.Id != MainObject.Id && x.Address == Address).FirstOrDefault();
                if (item != null)
                {
                    ret = new RuleResult(Translation.dictionary.Instance["Element with that address already exists"]);
                }
            }
        }
        catch (Exception e)
        {
            LogsTools.AddErrorToFileWithInnerExceptions("ListecSensorProp validate zone error ", e);
            ret = new RuleResult(Translation.dictionary.Instance["Error"]);
        }

        return ret;
    }

    private void ListecPropControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        OnPropertyNameChanged(sender, e);

        if (e.PropertyName == nameof(Zone))
        {
            Validate(nameof(Zone));
        }

        if (e.PropertyName == nameof(SensorNumber))
        {
            Validate(nameof(SensorNumber));
        }

        if (e.PropertyName == nameof(Address))
        {
            Validate(nameof(Address));
        }
    }
}
