/*
 * Holds the shared flow of the add-permission dialogs. A subclass constructor fills Items, the
 * user ticks IsSelected, and Save copies the ticked objects into ChoosedItems. It then returns
 * through the navigator with true, after which the caller reads GetPermissions. Cancel returns
 * false and leaves ChoosedItems empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;
using System;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	abstract class AddPermissionViewModel : ViewModelBase
	{
		INavigator _navigator;
		public abstract List<Calsavex.NIS.Common.CaltetoPermission> GetPermissions(string extUserId);
		public AddPermissionViewModel(INavigator navigator)
			:base()
		{
			_navigator = navigator;
			Items = new ObservableCollection<AddObjectPermission>();
			ChoosedItems = new List<object>();
			CancelCommand = new RelayCommand(new Action<object>(Cancel));
			SaveCommand = new RelayCommand(new Action<object>(Save));
		}

		public string WindowName { get; set; }

		public ObservableCollection<AddObjectPermission> Items { get; private set; }
		public List<object> ChoosedItems { get; private set; }

		
		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		/// <summary>
		/// ChoosedItems is appended to and never cleared, so each Save adds the current selection
		/// again.
		/// </summary>
		private void Save(object parameter)
		{
			foreach (var item in Items)
			{
				if (item.IsSelected)
				{
					ChoosedItems.Add(item.Item);
				}
			}
			_navigator.GoBack(true);
		}

		private void Cancel(object parameter)
		{
			_navigator.GoBack(false);
		}
	}
}
