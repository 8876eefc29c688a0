/*
 * Edits one UnitePhone through an AscomUnitePhonePropViewModel, which the two-argument constructor
 * creates and sets as DataContext. Phone reads and writes the view model's MainObject. SetProp
 * replaces it with the object the view model builds, and NewDevices hands it out as a one-item
 * list. The hasError flag is recomputed on Loaded and on each ErrorsChanged event.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Client.Core;

namespace Calsavex.NIS.Client
{
    public partial class AscomUnitePhonePropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        AscomUnitePhonePropViewModel viewModel;
        public UnitePhone Phone
        {
            get
            {
                return (UnitePhone)viewModel.MainObject;
            }
            set
            {
                viewModel.MainObject = value;
            }
        }

        public AscomUnitePhonePropControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the parameterless constructor first so the named controls exist before their titles
        /// are set, and creates the view model before Phone is assigned, since Phone writes through
        /// it.
        /// </summary>
        public AscomUnitePhonePropControl(UnitePhone ph, List<AppObject> appObjects) : this()
        {
            this.Loaded += AscomNISMLocationPropControl_Loaded;
            if (viewModel == null)
            {
                viewModel = new AscomUnitePhonePropViewModel(new Navigator(), new TorlarenClient(), appObjects, ph);
            }
            Phone = ph;

            textBoxPhone_Value.Title = viewModel.LabelPhoneNumber;
            hasError = true;
            this.DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
			viewModel.AppObjects = appObjects;
        }

        private void AscomNISMLocationPropControl_Loaded(object sender, RoutedEventArgs e)
        {
            hasError = false;
            if(viewModel!=null)
            {
                hasError = !(viewModel.HasErrors);
            }
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // hasError is set to the negation of HasErrors. OnValidationPropertyChanged is raised
            // only when the view model reports no errors and a handler is attached.
            hasError = !viewModel.HasErrors;
            if(hasError)
            {
                if (OnValidationPropertyChanged != null)
                {
                    OnValidationPropertyChanged();
                }
            }
        }
        public void SetProp()
        {
            Phone = viewModel.GetNewAppObject<UnitePhone>();
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> temp = new List<AppObject>();
                if (Phone != null)
                {
                    temp.Add(Phone);
                }
                else
                {
                    // When Phone is null, a translated message is shown and null is returned
                    // rather than an empty list, so callers must check for null.
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
                    return null;
                }
                return temp;
            }
        }
    }
}
