/*
 * Property editor for a Listec sensor, built either empty from an object list or around an
 * existing ListecSensor. Each path creates a ListecSensorPropViewModel, binds it as DataContext
 * and routes its ErrorsChanged events into hasError and OnValidationPropertyChanged. On load, the
 * view model's InitData runs and hasError is recomputed from HasErrors. NewDevices and SetProp
 * take their sensor from GetNewAppObject, and the temperature button opens
 * ListecTemperatureConfiguration on the current Sensor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Devices.Listec;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client;

/// <summary>
//  Листек - חיישן
/// </summary>
public partial class ListecSensorPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
{
    /// <summary>
    /// Model
    /// </summary>
    internal ListecSensorPropViewModel viewModel { get; set; }

    /// <summary>     
    /// Колостояне конструктор за ListecSensorPropControl
    /// </summary>
    public ListecSensorPropControl()
    {
        InitializeComponent();
        Loaded += OnLoaded;
    }

    public List<AppObject> objects;

    /// <summary>
    /// Used for a new sensor: no existing object is passed to the view model, and hasError starts
    /// true until validation runs.
    /// </summary>
    public ListecSensorPropControl(List<AppObject> appObjs) : this()
    {
        objects = appObjs;
        if (viewModel is null)
        {
            viewModel = new ListecSensorPropViewModel(new Helpers.Navigator(), new global::Client.Core.TorlarenClient(), objects);
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objects;
            hasError = true;
            viewModel.AppObjects = appObjs;
            DataContext = viewModel;
        }
    }

    private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
    {
        hasError = !viewModel.HasErrors;
        OnValidationPropertyChanged?.Invoke();
    }

    /// <summary>
    /// Used for an existing sensor: the view model receives sen, and the same object is also set as
    /// MainObject through Sensor.
    /// </summary>
    public ListecSensorPropControl(ListecSensor sen, List<AppObject> objs) : this()
    {
        objects = objs;
        Loaded += OnLoaded;
        if (DataContext == null)

        {
            if (viewModel is null)
                viewModel = new ListecSensorPropViewModel(new Helpers.Navigator(), new global::Client.Core.TorlarenClient(), objects, sen);
            Sensor = sen;
            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        hasError = false;
        viewModel?.InitData();
        hasError = !viewModel.HasErrors;
    }

    /// <summary>
    /// Returns an empty list when the view model has errors, otherwise one sensor built by
    /// GetNewAppObject.
    /// </summary>
    public List<AppObject> NewDevices
    {
        get
        {
            List<AppObject> tri = new();
            if (!viewModel.HasErrors)
                tri.Add(viewModel.GetNewAppObject<ListecSensor>());

            return tri;
        }
    }

    /// <summary>
    /// Setting stores the object as MainObject, but reading returns GetNewAppObject's result rather
    /// than MainObject.
    /// </summary>
    public ListecSensor Sensor
    {
        set { viewModel.MainObject = value; }
        get { return viewModel.GetNewAppObject<ListecSensor>(); }
    }

    public void SetProp()
    {
        Sensor = viewModel.GetNewAppObject<ListecSensor>();
    }

    /// <summary>
    /// MeasureSettings is copied back only when the dialog returns true; the dialog's DataContext
    /// must implement IListecMeasurent, or the cast throws InvalidCastException.
    /// </summary>
    private void btnTempSettings_Click(object sender, RoutedEventArgs e)
    {
        ListecTemperatureConfiguration temperatureConfiguration = new ListecTemperatureConfiguration(Sensor);
        if (temperatureConfiguration.ShowDialog() == true)
        {
            Sensor.MeasureSettings =
                ((IListecMeasurent)temperatureConfiguration.DataContext).MeasureSettings;
        }
    }
}
