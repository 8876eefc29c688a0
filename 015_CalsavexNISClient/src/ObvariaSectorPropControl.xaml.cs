/*
 * Edits an existing ObvariaSector through an ObvariaSectorViewModel bound as the DataContext. The
 * list constructor first runs the parameterless one, which loads the XAML and lets the number
 * field reach Int32.MaxValue. It then builds the view model, sets the labels and hooks
 * ErrorsChanged to Errors. SetProp writes the edited values back into the sector.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ObvariaSectorPropControl.xaml
    /// </summary>
    public partial class ObvariaSectorPropControl : UserControlWithValidationInfo, ISetProp
    {
        private ObvariaSectorViewModel viewModel;
        public ObvariaSector Sector;
        private List<AppObject> objects;

        public ObvariaSectorPropControl(ObvariaSector obvaria, List<AppObject> objs) : this()
        {
            this.Sector = obvaria;
            if (this.viewModel is null) this.viewModel = new ObvariaSectorViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objs, this.Sector);
            this.nUpDownSectorId.Title = viewModel.LabelSectorId;
            this.textBlockName_Title.Content = viewModel.LabelName;
            // hasError starts true. Errors sets it to the negation of HasErrors, so true stands
            // for no reported error.
            base.hasError = true;
            this.DataContext = this.viewModel;
            this.viewModel.ErrorsChanged += this.Errors;
            this.viewModel.AppObjects = objs;
            this.objects = objs;
        }

        public ObvariaSectorPropControl()
        {
            this.InitializeComponent();
            this.nUpDownSectorId.Max = Int32.MaxValue;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            base.hasError = !this.viewModel.HasErrors;
            // The shared validation callback fires only when the view model is free of errors,
            // unlike NewObvariaCentralUnitPropControl, which raises it on every change.
            if (base.hasError && UserControlWithValidationInfo.OnValidationPropertyChanged != null) { UserControlWithValidationInfo.OnValidationPropertyChanged(); }
        }

        public void SetProp()
        {
            // GetNewAppObject edits and returns the same ObvariaSector this control was given, so
            // Sector keeps pointing to that instance.
            this.Sector = this.viewModel.GetNewAppObject<ObvariaSector>();
        }
    }
}
