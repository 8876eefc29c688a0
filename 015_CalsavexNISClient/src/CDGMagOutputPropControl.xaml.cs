/*
 * Hosts the property editor for a CDGMagOutput. The two-argument constructor wraps the output and
 * object list in a CDGMAGOutputPropControlViewModel, titles the delay field with its unit, and
 * makes the view model the DataContext. Error changes update hasError, and subscribers are told
 * only when it becomes true. SetProp replaces CDGOut with the view model's GetNewAppObject result.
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
    /// Interaction logic for CDGMagOutputPropControl.xaml
    /// </summary>
    public partial class CDGMagOutputPropControl : UserControlWithValidationInfo, ISetProp
    {

        private CDGMAGOutputPropControlViewModel viewModel;

        public CDGMagOutput CDGOut;

        private List<AppObject> objects;


        public CDGMagOutputPropControl()
        {
            InitializeComponent();
        }

        public CDGMagOutputPropControl(CDGMagOutput sen, List<AppObject> objs) : this()
        {
            CDGOut = sen;
            if (viewModel == null)
            {
                viewModel = new CDGMAGOutputPropControlViewModel(new Helpers.Navigator(), new TorlarenClient(), objs, CDGOut);
            }

            // The unit is appended with no space, e.g. a translated "Delay" becomes "Delay[ms]".
            cbDelay.Title = Texts.Delay + "[ms]";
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
            if (hasError == true && OnValidationPropertyChanged != null) { OnValidationPropertyChanged(); }
        }

        public void SetProp()
        {
            CDGOut = viewModel.GetNewAppObject<CDGMagOutput>();
        }

        /// <summary>
        /// Calls InitData only if a view model exists, which the parameterless constructor alone
        /// does not create.
        /// </summary>
        private void UserControlWithValidationInfo_Loaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.InitData();
            }
        }
    }
}
