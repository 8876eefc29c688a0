/*
 * Hosts the editor for adding a new Kantech REST server: it prefills the child editor's fields,
 * builds a view model over the given app objects and binds both controls to it. The view model's
 * error notifications update the inherited hasError flag and raise OnValidationPropertyChanged.
 * NewDevices turns the current input into a server object once the view model reports no errors.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Translation;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
  /// <summary>
  /// Логика взаимодействия для NewKantechRestPropControl.xaml
  /// </summary>
  public partial class NewKantechRestPropControl : UserControlWithValidationInfo, INewDevice
  {
    private List<AppObject> _appObjects;

    /// <summary>
    /// Chains to the parameterless constructor so that InitializeComponent creates the child
    /// controls before they are filled in.
    /// </summary>
    public NewKantechRestPropControl(List<AppObject> appObjects)
      : this()
    {
      _appObjects = appObjects;
      hasError = true;
      labelDesc.Text = "";
      kantechRestPropControl.textBoxName_Value.Text = "Kantech";
      kantechRestPropControl.textBoxLogin_Value.Text = "Login";
      kantechRestPropControl.textBoxPass_Value.Password = "Password";

      kantechRestPropControl.textBoxIP_Value.Text = "127.0.0.1";
      kantechRestPropControl.textBoxPort_Value.Text = "8801";

      ViewModel = new KantechRestPropViewModel(new Helpers.Navigator(), new global::Client.Core.TorlarenClient(), appObjects);
      ViewModel.IsNew = true;
      // Subscribed before LoadData runs, so errors raised while loading reach Errors.
      ViewModel.ErrorsChanged += Errors;

      kantechRestPropControl.ViewModel = ViewModel;
      kantechRestPropControl.objects = appObjects;

      kantechRestPropControl.btnLoginSettings.Content = Texts.Choose;
      kantechRestPropControl.btnLoginSettings_Title.Content = Texts.LoginParameters;

      kantechRestPropControl.DataContext = ViewModel;
      kantechRestPropControl.ViewModel.LoadData();
      DataContext = ViewModel;

      Loaded += NewKantechRestPropControl_Loaded;
    }

    /// <summary>
    /// Runs after the constructor, so its values win: login and password end up empty, while name,
    /// IP and port keep the same defaults.
    /// </summary>
    private void NewKantechRestPropControl_Loaded(object sender, RoutedEventArgs e)
    {
      hasError = true;

      kantechRestPropControl.textBoxName_Value.Text = "Kantech";
      kantechRestPropControl.textBoxLogin_Value.Text = "";
      kantechRestPropControl.textBoxPass_Value.Password = "";

      kantechRestPropControl.textBoxIP_Value.Text = "127.0.0.1";
      kantechRestPropControl.textBoxPort_Value.Text = "8801";
      kantechRestPropControl.ViewModel.LoadData();

      ViewModel.LoadData();
      hasError = !ViewModel.HasErrors;
    }

    public NewKantechRestPropControl()
    {
      InitializeComponent();
    }

    private void Errors(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
    {
      // hasError ends up true when ViewModel.HasErrors is false, and OnValidationPropertyChanged
      // is raised only in that case.
      hasError = !ViewModel.HasErrors;

      if (hasError && OnValidationPropertyChanged != null)
      {
        OnValidationPropertyChanged();
      }
    }

    internal KantechRestPropViewModel ViewModel { get; set; }

    public List<AppObject> NewDevices
    {
      get
      {
        List<AppObject> list = new List<AppObject>();
        // Returns an empty list while the view model has errors. Otherwise CreateCentral runs
        // first, then exactly one KantechRestServer object is added.
        if (!ViewModel.HasErrors)
        {
          ViewModel.CreateCentral();
          list.Add(ViewModel.GetNewAppObject<KantechRestServer>());
        }
        return list;
      }
    }
  }
}
