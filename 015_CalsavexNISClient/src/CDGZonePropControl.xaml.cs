/*
 * Hosts the property editor for a CDGZone. The two-argument constructor wraps the zone and object
 * list in a CDGZonePropControlViewModel, makes it the DataContext and hides the search box's
 * toggle button. Error changes update hasError and notify subscribers only when it becomes true.
 * SetProp replaces CDGzone with the view model's GetNewAppObject result.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Translation;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Client.Core;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for CDGZonePropControl.xaml
    /// </summary>
    public partial class CDGZonePropControl : UserControlWithValidationInfo, ISetProp
    {
        private CDGZonePropControlViewModel viewModel;

        public CDGZone CDGzone;

        private List<AppObject> objects;


        public CDGZonePropControl()
        {
            InitializeComponent();

        }

        public CDGZonePropControl(CDGZone sen, List<AppObject> objs) : this()
        {
            CDGzone = sen;
            if (viewModel == null)
            {
                viewModel = new CDGZonePropControlViewModel(new Helpers.Navigator(), new TorlarenClient(), objs, CDGzone);
            }


            textBlockName_Title.Content = viewModel.LabelName;

            // hasError stays true until the first ErrorsChanged from the view model.
            hasError = true;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;

            DataContext = viewModel;

            // Collapsing the toggle button removes it from layout entirely rather than just hiding
            // it.
            tbSearch.toogleButton.Visibility = Visibility.Collapsed;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            // A change to false is stored but not passed on to subscribers.
            if (hasError == true && OnValidationPropertyChanged != null) { OnValidationPropertyChanged(); }
        }

        public void SetProp()
        {
            CDGzone = viewModel.GetNewAppObject<CDGZone>();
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
