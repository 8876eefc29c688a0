/*
 * Edits a UnitePhoneGroup through an AscomUnitePhoneGroupPropViewModel, which holds the group as
 * its MainObject. The two-argument constructor creates the view model, takes the phone-number
 * field's title from it and routes its ErrorsChanged events into the inherited hasError flag.
 * SetProp replaces the group with a new object from the view model, and NewDevices returns it as a
 * one-item list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Calsavex.NIS.Common;
using Client.Core;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for AscomUnitePhoneGroupPropControl.xaml
	/// </summary>
	public partial class AscomUnitePhoneGroupPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
	{
		#region Properties

		/// <summary>
		/// Reads and writes through viewModel, so it needs the two-argument constructor to have
		/// created the view model first.
		/// </summary>
		public UnitePhoneGroup PhoneGroup { get { return (UnitePhoneGroup)viewModel.MainObject; } set { viewModel.MainObject = value; } }

		#endregion

		#region private

		private AscomUnitePhoneGroupPropViewModel viewModel;

		#endregion

		#region Constructors

		public AscomUnitePhoneGroupPropControl()
		{
			InitializeComponent();
		}

		public AscomUnitePhoneGroupPropControl(UnitePhoneGroup ph, List<AppObject> appObjects)
			: this()
		{
			Loaded += AscomNISMLocationPropControl_Loaded;
			if (viewModel == null)
			{
				viewModel = new AscomUnitePhoneGroupPropViewModel(new Navigator(), new TorlarenClient(), appObjects, ph);
			}
			// Must follow the view model's creation, since the setter stores the group into
			// viewModel.MainObject.
			PhoneGroup = ph;
			hasError = true;
			textBoxPhone_Value.Title = viewModel.LabelPhoneNumber;
			DataContext = viewModel;
			viewModel.ErrorsChanged += Errors;
			viewModel.AppObjects = appObjects;
		}


		private void AscomNISMLocationPropControl_Loaded(object sender, RoutedEventArgs e)
		{
			hasError = false;

			if (viewModel != null)
				hasError = !viewModel.HasErrors;
		}

		private void Errors(object sender, DataErrorsChangedEventArgs e)
		{
			// As in the Loaded handler, the flag is true only when the view model reports no
			// errors, and only then is OnValidationPropertyChanged raised.
			hasError = !viewModel.HasErrors;
			if (hasError && OnValidationPropertyChanged != null)
				OnValidationPropertyChanged();
		}
		#endregion

		#region set new device

		public void SetProp()
		{
			PhoneGroup = viewModel.GetNewAppObject<UnitePhoneGroup>();
		}

		public List<AppObject> NewDevices
		{
			get
			{
				var list = new List<AppObject>();
				if (PhoneGroup != null)
				{
					list.Add(PhoneGroup);
				}
				else
				{
					// Returns null instead of an empty list when the view model holds no group.
					MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK, MessageBoxImage.Error);
					return null;
				}
				return list;
			}
		}

		#endregion
	}
}
