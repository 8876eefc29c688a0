/*
 * Edits an AscomNismLocation, or a building, corridor, floor, room, bed or toilet, in a property
 * page backed by an AscomNISMLocationPropViewModel. The two-argument constructor builds the view
 * model around the given location and wires validation: the view model's ErrorsChanged events
 * update the inherited hasError flag and may raise OnValidationPropertyChanged. SetProp asks the
 * view model for a fresh object of the location's concrete type and stores it in Location, which
 * NewDevices returns as a one-item list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Client.Core;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for AscomNISMLocationPropControl.xaml
	/// </summary>
	public partial class AscomNISMLocationPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
	{
		#region Properties

		public AscomNismLocation Location { get { return location; } set { location = value; } }

		#endregion

		#region private

		private AscomNismLocation location;

		/// <summary>
		/// Stays null when only the parameterless constructor runs; the Loaded handler checks for
		/// that before reading it.
		/// </summary>
		private AscomNISMLocationPropViewModel viewModel;

		#endregion

		#region Constructors

		public AscomNISMLocationPropControl()
		{
			InitializeComponent();
		}

		public AscomNISMLocationPropControl(AscomNismLocation loc, List<AppObject> appObjects)
			: this()
		{
			Loaded += AscomNISMLocationPropControl_Loaded;

			Location = loc;
			if (viewModel == null)
			{
				// The view model gets the same appObjects list and location that this control
				// keeps, plus its own Navigator and TorlarenClient instances.
				viewModel = new AscomNISMLocationPropViewModel(new Navigator(), new TorlarenClient(), appObjects, Location);
			}
			// Starts true before the control is shown; the Loaded handler later recomputes it from
			// the view model.
			hasError = true;
			DataContext = viewModel;
			viewModel.ErrorsChanged += Errors;
			viewModel.AppObjects = appObjects;
		}


		private void AscomNISMLocationPropControl_Loaded(object sender, RoutedEventArgs e)
		{
			// With no view model the flag ends false; otherwise it becomes the negation of
			// HasErrors, so it is true only when the view model reports no errors.
			hasError = false;

			if (viewModel != null)
				hasError = !viewModel.HasErrors;
		}

		private void Errors(object sender, DataErrorsChangedEventArgs e)
		{
			// Recomputed on every ErrorsChanged event; OnValidationPropertyChanged fires only when
			// the view model then reports no errors and a handler is attached.
			hasError = !viewModel.HasErrors;
			if (hasError && OnValidationPropertyChanged != null)
				OnValidationPropertyChanged();
		}

		public List<AppObject> NewDevices
		{
			get
			{
				var list = new List<AppObject>();
				if (Location != null)
				{
					list.Add(Location);
				}
				else
				{
					// A null Location gives null rather than an empty list, after the translated
					// error message is shown.
					MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK, MessageBoxImage.Error);
					return null;
				}
				return list;
			}
		}

		#endregion

		#region set new device

		public void SetProp()
		{
			// Each as-cast is tried in turn and the first match decides which type GetNewAppObject
			// builds; a null Location, or one matching none of the six types, is rebuilt as a
			// plain AscomNismLocation.
			var building = Location as AscomNismBuilding;
			if (building != null)
			{
				Location = viewModel.GetNewAppObject<AscomNismBuilding>();
				return;
			}
			var corridor = Location as AscomNismCorridor;
			if (corridor != null)
			{
				Location = viewModel.GetNewAppObject<AscomNismCorridor>();
				return;
			}
			var floor = Location as AscomNismFloor;
			if (floor != null)
			{
				Location = viewModel.GetNewAppObject<AscomNismFloor>();
				return;
			}
			var room = Location as AscomNismRoom;
			if (room != null)
			{
				Location = viewModel.GetNewAppObject<AscomNismRoom>();
				return;
			}
			var bed = Location as AscomNismBed;
			if (bed != null)
			{
				Location = viewModel.GetNewAppObject<AscomNismBed>();
				return;
			}
 			var toilet = Location as AscomNismToilet;
			if (toilet != null)
			{
				Location = viewModel.GetNewAppObject<AscomNismToilet>();
				return;
			}
			Location = viewModel.GetNewAppObject<AscomNismLocation>();
		}

		private void PossibleLocationChildren_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		#endregion
	}
}
