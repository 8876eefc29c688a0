/*
 * Code-behind for the Listec zone editor: it creates a ListecZonePropViewModel, makes it the
 * DataContext and mirrors its validation state into hasError. One constructor sets up a view model
 * for a new zone, another for an existing ListecZone; each subscribes to ErrorsChanged, and the
 * Loaded handler calls InitData to run the rules. The Zone property, NewDevices and SetProp all go
 * through the view model's GetNewAppObject. A button opens a temperature dialog and, when it is
 * accepted, copies its measure settings onto the zone.
 */
namespace Calsavex.NIS.Client;

using Helpers;
using Calsavex.NIS.Client.Devices.Listec;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

/// <summary>
/// Interaction logic for ListecZonePropControl.xaml
/// </summary>
public partial class ListecZonePropControl : UserControlWithValidationInfo, ISetProp, INewDevice
{
    public List<AppObject> objects;
    internal ListecZonePropViewModel viewModel { get; set; }
    public ListecZone Zone
    {
        // Each read calls GetNewAppObject on the view model rather than returning a stored field.
        get
        {
            return viewModel.GetNewAppObject<ListecZone>();
        }
        set
        {
            viewModel.MainObject = value;
        }
    }

    public ListecZonePropControl()
    {
        InitializeComponent();
        Loaded += new RoutedEventHandler(OnLoaded);
    }

    public ListecZonePropControl(List<AppObject> appObjs)
        : this()
    {
        objects = appObjs;
        if (viewModel == null)
        {
            viewModel = new ListecZonePropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objects);
            viewModel.ErrorsChanged += new System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs>(Errors);
            viewModel.AppObjects = objects;
            hasError = true;

            viewModel.AppObjects = appObjs;
            DataContext = viewModel;
        }
    }

    public ListecZonePropControl(ListecZone sen, List<AppObject> objs)
           : this()
    {
        objects = objs;

        Loaded += new RoutedEventHandler(OnLoaded);

        if (DataContext == null)
        {
            if (viewModel == null)
            {
                viewModel = new ListecZonePropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objects, sen);
            }

            Zone = sen;
            hasError = true;
            this.DataContext = viewModel;
            viewModel.ErrorsChanged += new System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs>(Errors);

            viewModel.AppObjects = objs;
            this.objects = objs;
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        hasError = false;
        if (viewModel != null)
        {
            viewModel.InitData();

            // hasError holds the negation of HasErrors, so it is true when the view model reports
            // no errors.
            hasError = !viewModel.HasErrors;
        }
    }

    private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
    {
        hasError = !viewModel.HasErrors;

        // Raised after hasError is updated, so listeners see the new state; it may have no
        // subscriber.
        if (OnValidationPropertyChanged != null)
            OnValidationPropertyChanged();
    }

    public List<AppObject> NewDevices
    {
        get
        {
            var list = new List<AppObject>();
            // Empty while any rule fails, otherwise the single edited zone.
            if (!viewModel.HasErrors)
            {
                list.Add(viewModel.GetNewAppObject<ListecZone>());
            }

            return list;
        }
    }

    public void SetProp()
    {
        Zone = viewModel.GetNewAppObject<ListecZone>();
    }

    private void btnTempSettings_Click(object sender, RoutedEventArgs e)
    {
        ListecTemperatureConfiguration temperatureConfiguration = new ListecTemperatureConfiguration(Zone);

        var result = temperatureConfiguration.ShowDialog();
        // Only an accepted dialog copies its settings back; its DataContext must implement
        // IListecMeasurent or the cast throws, and Zone is read again through GetNewAppObject
        // before the assignment.
        if (result == true)
        {
            Zone.MeasureSettings = ((IListecMeasurent)temperatureConfiguration.DataContext).MeasureSettings;
        }
    }
}
