/*
 * A WPF property editor for an ObvariaExpander that binds its XAML to an
 * ObvariaExpanderPropViewModel. The two-argument constructor loads the XAML, builds the view
 * model, sets the titles and DataContext, and subscribes to ErrorsChanged. Unlike the detector
 * editor, it has no Loaded handler, so the fields keep the values copied at construction. SetProp
 * writes them back into the expander.
 */
using Client.Core;
using Common;
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ObvariaExpanderPropControl.xaml
    /// </summary>
    public partial class ObvariaExpanderPropControl : UserControlWithValidationInfo, ISetProp
    {
        private ObvariaExpanderPropViewModel viewModel;
        public ObvariaExpander Expander;

        private List<AppObject> objects;

        public ObvariaExpanderPropControl(ObvariaExpander obvaria, List<AppObject> objs)
            : this()
        {
            // The field is set before the view model is built from it. SetProp later assigns the
            // same instance again.
            Expander = obvaria;
            if(viewModel == null)
            {
                viewModel = new ObvariaExpanderPropViewModel(new Navigator(), new TorlarenClient(), objs, Expander);
            }
            nUpDownExpanderNb.Title = viewModel.LabelExpanderNb;
            textBlockName_Title.Content = viewModel.LabelName;

            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;

            objects = objs;
        }

        public ObvariaExpanderPropControl() 
        {
            InitializeComponent();

            nUpDownExpanderNb.Max = System.Int32.MaxValue;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // hasError becomes true when the view model has no errors, and only then is
            // OnValidationPropertyChanged raised.
            hasError = !viewModel.HasErrors;
            if (hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }

        public void SetProp()
        {
            Expander = viewModel.GetNewAppObject<ObvariaExpander>();
        }
    }
}
