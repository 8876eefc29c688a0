/*
 * Property editor for a single Listec line. The constructor builds a ListecLinePropViewModel
 * around the given line and object list and binds it as DataContext. It also forwards the view
 * model's ErrorsChanged events to hasError and OnValidationPropertyChanged. When the control
 * loads, InitData runs on the view model and hasError is recomputed. Callers read NewDevices or
 * call SetProp to get a ListecLine built from the edited values; both go through the view model,
 * so they need the constructor that created it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client;

public partial class ListecLinePropControl : UserControlWithValidationInfo, ISetProp, INewDevice
{
    internal ListecLinePropViewModel viewModel { get; set; }
    private ListecCentral Central { get; set; }
    public List<AppObject> objects;
    private ListecLine line;
    private List<ListecLine> ListecLine { get; set; }

    public ListecLinePropControl() { InitializeComponent(); }
    public ListecLinePropControl(List<AppObject> appObjects, long id = -1):this()
    {
  
    }

    /// <summary>
    /// line must be non-null, because line.Id is read for the chained constructor before this body
    /// runs.
    /// </summary>
    public ListecLinePropControl(ListecLine line, List<AppObject> appObjects, ListecCentral central = null,
        bool newElement = false) : this(appObjects, line.Id)
        {
            objects = appObjects;
        Loaded += OnLoaded;
        if (DataContext==null)

    {
            if (viewModel is null)
                viewModel = new ListecLinePropViewModel(new Helpers.Navigator(), new global::Client.Core.TorlarenClient(),  objects, line);
            // Line writes into viewModel.MainObject, so it can only be set after the view model
            // above exists.
            Line = line;
            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = appObjects;
            objects = appObjects;
           }

        // newElement only makes the spCable and ListecLineNumber elements visible; otherwise they
        // keep the visibility set in XAML.
        if (newElement)
        {
            spCable.Visibility=  Visibility.Visible;
ListecLineNumber.Visibility=  Visibility.Visible;
        }
    }

    private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
    {
        hasError = !viewModel.HasErrors;
        OnValidationPropertyChanged?.Invoke();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        hasError = false;
        viewModel?.InitData();
        hasError = !viewModel.HasErrors;
    }

    /// <summary>
    /// Holds zero items while the view model reports errors, otherwise exactly one ListecLine from
    /// GetNewAppObject.
    /// </summary>
    public List<AppObject> NewDevices
    {
        get
        {
            List<AppObject> appObjects = new();
            if (!viewModel.HasErrors)
                appObjects.Add(viewModel.GetNewAppObject<ListecLine>());
            return appObjects;
        }
    }

    public ListecLine Line
    {
        set { viewModel.MainObject = value; }
        get { return (ListecLine)viewModel.MainObject; }
    }


    public void SetProp()
    {
            Line = viewModel.GetNewAppObject<ListecLine>(); 
    }
}
