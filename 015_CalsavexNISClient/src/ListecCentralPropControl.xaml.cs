/*
 * A WPF user control for editing a Listec central through a ListecCentralPropViewModel, either
 * from a list of app objects alone or from an existing central. The parameterless constructor
 * binds the type, baud rate, stop bit and parity pickers to the view model and hides the spNew
 * panel. The other two constructors build the view model, make it the DataContext and subscribe to
 * its ErrorsChanged. On Loaded the view model loads its data and hasError is recomputed, and each
 * change in errors is passed on through OnValidationPropertyChanged. NewDevices and SetProp read
 * the result back from the view model.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Calsavex.NIS.Client
{
  public partial class ListecCentralPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
  {
    /// <summary>
    /// Only the two constructors that take parameters create this, so Central, NewDevices and
    /// SetProp all dereference a null view model on a control built with the parameterless
    /// constructor alone.
    /// </summary>
    internal ListecCentralPropViewModel viewModel { get; set; }

    public List<AppObject> objects;

    /// <summary>
    /// Reads and writes the view model's MainObject, with a cast to ListecCentral on read.
    /// </summary>
    public ListecCentral Central
    {
      get => (ListecCentral)viewModel.MainObject;
      set => viewModel.MainObject = value;
    }

    public ListecCentralPropControl()
    {
      InitializeComponent();
      // NComboBox takes no binding, so its inner combo box is bound to the view model's lists and choices.
      cbType.comboBox.SetBinding(System.Windows.Controls.ComboBox.ItemsSourceProperty, nameof(ListecCentralPropViewModel.CentralTypes));
      cbType.comboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty, nameof(ListecCentralPropViewModel.SelectedType));
      cbBaudRate.comboBox.SetBinding(System.Windows.Controls.ComboBox.ItemsSourceProperty, nameof(ListecCentralPropViewModel.BaudRates));
      cbBaudRate.comboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty, nameof(ListecCentralPropViewModel.SelectedBaudRate));
      cbStop.comboBox.SetBinding(System.Windows.Controls.ComboBox.ItemsSourceProperty, nameof(ListecCentralPropViewModel.StopBits));
      cbStop.comboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty, nameof(ListecCentralPropViewModel.SelectedStopBit));
      cbParity.comboBox.SetBinding(System.Windows.Controls.ComboBox.ItemsSourceProperty, nameof(ListecCentralPropViewModel.Parities));
      cbParity.comboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty, nameof(ListecCentralPropViewModel.SelectedParity));
      Loaded += OnLoaded;
      // The spNew panel stays collapsed unless the constructor taking only a list makes it
      // visible.
      spNew.Visibility = Visibility.Collapsed;
      // The title is the translated sensors-on-line text followed by the line letter, so this one
      // ends in " A".
      nUpDownSensorLineA.Title = Translation.Texts.SensorsOnLine + " A";
      nUpDownSensorLineB.Title = Translation.Texts.SensorsOnLine + " B";
    }

    public ListecCentralPropControl(List<AppObject> appObjs) : this()
    {
      objects = appObjs;

      if (viewModel == null)
      {
        viewModel = new ListecCentralPropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objects);

        viewModel.ErrorsChanged += Errors;
        viewModel.AppObjects = objects;
        hasError = true;

        viewModel.AppObjects = appObjs;
        DataContext = viewModel;
      }
      spNew.Visibility = Visibility.Visible;
    }

    public ListecCentralPropControl(ListecCentral sen, List<AppObject> objs) : this()
    {
      objects = objs;
      Loaded += OnLoaded;
      if (DataContext == null)
      {
        if (viewModel == null)
          viewModel = new ListecCentralPropViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objects, sen);
        // The central is passed to the view model's constructor and is also stored as its
        // MainObject.
        Central = sen;
        hasError = true;
        DataContext = viewModel;
        viewModel.ErrorsChanged += Errors;
        viewModel.AppObjects = objs;
        objects = objs;
      }
    }

    /// <summary>
    /// hasError ends true only when a view model exists and reports no errors after InitData has
    /// run.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      hasError = false;

      if (viewModel != null)
        viewModel.InitData();

      hasError = viewModel != null && !viewModel.HasErrors;
    }

    private void Errors(object sender, DataErrorsChangedEventArgs e)
    {
      hasError = !viewModel.HasErrors;
      OnValidationPropertyChanged?.Invoke();
    }

    public List<AppObject> NewDevices
    {
      get
      {
        List<AppObject> apps = new List<AppObject>();
        // With any error the result is an empty list. Otherwise the central is created, then the
        // list gets its lines and sensors, the central object, a "Zones" group of type Norm and
        // the IOR objects, in that order.
        if (!viewModel.HasErrors)
        {
          viewModel.CreateCentral();
          apps.AddRange(viewModel.AddLinesAndSensors());
          apps.Add(viewModel.GetNewAppObject<ListecCentral>());
          apps.Add(viewModel.AddGroup(Translation.dictionary.Instance["Zones"],
            ListecElementType.Norm));
          apps.AddRange(viewModel.GenerateIOR());
        }
        return apps;
      }
    }

    /// <summary>
    /// Replaces Central with a new ListecCentral app object that the view model builds.
    /// </summary>
    public void SetProp()
    {
      Central = viewModel.GetNewAppObject<ListecCentral>();
    }
  }
}
