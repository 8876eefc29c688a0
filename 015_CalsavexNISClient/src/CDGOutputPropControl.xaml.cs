/*
 * Hosts the property editor for a CDGOutput. The two-argument constructor wraps the output and
 * object list in a CDGOutputPropControlVievModel, fills the mode and usage combo boxes once from
 * it as read-only displays, and makes it the DataContext. Error changes update hasError and raise
 * OnValidationPropertyChanged only when it becomes true. SetProp replaces CDGOut with the view
 * model's GetNewAppObject result.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Translation;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Client.Core;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CDGOutputPropControl.xaml
    /// </summary>
    public partial class CDGOutputPropControl : UserControlWithValidationInfo, ISetProp
    {
        private CDGOutputPropControlVievModel viewModel;

        public CDGOutput CDGOut;

        private List<AppObject> objects;


        public CDGOutputPropControl()
        {
            InitializeComponent();
        }

        public CDGOutputPropControl(CDGOutput sen, List<AppObject> objs) : this()
        {
            CDGOut = sen;
            if (viewModel == null)
            {
                viewModel = new CDGOutputPropControlVievModel(new Helpers.Navigator(), new TorlarenClient(), objs, CDGOut);
            }

            // The titles stay enabled while the combo boxes are disabled, so mode and usage are
            // shown but cannot be changed here.
            cbModes.textBlock_Title.IsEnabled = true;
            cbModes.comboBox.IsEnabled = false;
            cbUsages.textBlock_Title.IsEnabled = true;
            cbUsages.comboBox.IsEnabled = false;
            // NComboBox takes no binding, so the shown mode and usage are filled here.
            cbModes.ItemsSource = viewModel.Modes;
            // Values are copied once at construction; nothing in this code pushes later view-model
            // changes of Mode or LKUssage into the combos.
            cbModes.SelectedItem = viewModel.Mode;
            cbUsages.ItemsSource = viewModel.LKUsages;
            cbUsages.SelectedItem = viewModel.LKUssage;

            textBlockName_Title.Content = viewModel.LabelName;

            // hasError stays true until the first ErrorsChanged from the view model.
            hasError = true;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;

            DataContext = viewModel;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            // A change to false is stored but not passed on to subscribers.
            if(hasError == true && OnValidationPropertyChanged != null) { OnValidationPropertyChanged(); }
        }

        public void SetProp()
        {
            CDGOut = viewModel.GetNewAppObject<CDGOutput>();
        }

        /// <summary>
        /// Calls InitData only if a view model exists, which the parameterless constructor alone
        /// does not create.
        /// </summary>
        private void UserControlWithValidationInfo_Loaded(object sender, RoutedEventArgs e)
        {
            if(viewModel != null)
            {
                viewModel.InitData();
            }
        }
    }
}
