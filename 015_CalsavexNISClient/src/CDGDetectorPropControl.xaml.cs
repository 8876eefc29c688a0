/*
 * Hosts the property editor for a CDGBaseElement. The two-argument constructor wraps the element
 * and object list in a CDGDetectorPropViewModel, shows or hides the zone panel from the view
 * model's ZoneNb, and makes the view model the DataContext. Error changes update hasError and may
 * raise OnValidationPropertyChanged. SetProp replaces CDGElem with the view model's
 * GetNewAppObject result.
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
    /// Interaction logic for CDGDetectorPropControl.xaml
    /// </summary>
    public partial class CDGDetectorPropControl : UserControlWithValidationInfo, ISetProp
    {
        private CDGDetectorPropViewModel viewModel;

        public CDGBaseElement CDGElem;

        private List<AppObject> objects;


        public CDGDetectorPropControl()
        {
            InitializeComponent();
        }

        public CDGDetectorPropControl(CDGBaseElement sen, List<AppObject> objs) : this()
        {
            CDGElem = sen;
            if (viewModel == null)
            {
                viewModel = new CDGDetectorPropViewModel(new Helpers.Navigator(), new TorlarenClient(), objs, CDGElem);
            }
            // A ZoneNb of 1 or more shows spZone; 0 or a negative value collapses it, so it takes
            // no layout space.
            if (viewModel.ZoneNb > 0)
            {
                spZone.Visibility = Visibility.Visible;
            }
            else
            {
                spZone.Visibility = Visibility.Collapsed;
            }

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
            // Subscribers are notified only when hasError comes out true; a change to false is
            // recorded without notification.
            if (hasError == true && OnValidationPropertyChanged != null) { OnValidationPropertyChanged(); }
        }

        public void SetProp()
        {
            CDGElem = viewModel.GetNewAppObject<CDGBaseElement>();
        }

        /// <summary>
        /// Does nothing when only the parameterless constructor ran, because viewModel is then
        /// null.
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
