/*
 * Edits a CDGInput. The two-argument constructor builds a view model from the input and object
 * list, fills the disabled mode box by hand and binds the rest through DataContext. Loading runs
 * InitData, and SetProp writes the edited result back into CDGInp.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
  public partial class CDGInputPropControl : UserControlWithValidationInfo, ISetProp
  {
    #region Variables

    private CDGInputPropControlViewModel viewModel;

    public CDGInput CDGInp;
    List<AppObject> objects;

    #endregion Variables

    #region Constructors

    public CDGInputPropControl()
    {
      InitializeComponent();
    }

    public CDGInputPropControl(CDGInput sen, List<AppObject> objs) : this()
    {
      CDGInp = sen;
      // CDGInp must be assigned first, because InitViewModel passes it to the view model.
      InitViewModel(objs);
      cbModes.comboBox.IsEnabled = false;
      // The mode is shown only (the box is disabled); NComboBox takes no binding, so it is filled here.
      cbModes.ItemsSource = viewModel.Modes;
      cbModes.SelectedItem = viewModel.Mode;
      cbModes.textBlock_Title.IsEnabled = true;
      textBlockName_Title.Content = viewModel.LabelName;
      hasError = true;
      viewModel.ErrorsChanged += Errors;
      viewModel.AppObjects = objs;
      objects = objs;
      DataContext = viewModel;
    }

    void InitViewModel(List<AppObject> objs)
    {
      if (viewModel == null)
      {
        viewModel = new CDGInputPropControlViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objs, CDGInp);
      }
    }

    void Errors(object sender, DataErrorsChangedEventArgs e)
    {
      // hasError takes the inverse of HasErrors, and the callback runs only when that value is
      // true.
      hasError = !viewModel.HasErrors;
      if (hasError && OnValidationPropertyChanged != null)
        OnValidationPropertyChanged();
    }

    #endregion Constructors
    #region Methods

    public void SetProp()
    {
      // Replaces CDGInp with a new object built by the view model, so callers read the result from
      // CDGInp after this call.
      CDGInp = viewModel.GetNewAppObject<CDGInput>();
    }

    private void UserControlWithValidationInfo_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // viewModel stays null after the parameterless constructor, so nothing loads then.
      viewModel?.InitData();
    }


    #endregion Methods
  }

}
