/*
 * Edits the validity settings of one existing permission in place, binding the view straight to
 * the permission object. Save and Cancel only report the outcome through the navigator. Neither
 * copies nor restores values, so edits already made to Permission stay in place after Cancel.
 */
using System.Collections.Generic;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	class EditPermissionViewModel : ViewModelBase
	{
		INavigator _navigator;
		public EditPermissionViewModel(INavigator navigator, Calsavex.NIS.Common.CaltetoPermission permission, List<string> timezoneTableList = null)
		{
			_navigator = navigator;
			Permission = permission;
			TimezoneTableList = timezoneTableList;
			// With no period in use, the period defaults to today: a 14:30 start time yields 00:00
			// today through 23:59 today. These values are then written into the permission.
			if (!UsePeriod)
			{
				DateTime now = DateTime.Now;
				Permission.Period[0] = new DateTime(now.Year, now.Month, now.Day);
				Permission.Period[1] = Permission.Period[0].AddDays(1).AddMinutes(-1);
			}
			CancelCommand = new RelayCommand(new Action<object>(Cancel));
			SaveCommand = new RelayCommand(new Action<object>(Save));
		}

		public Calsavex.NIS.Common.CaltetoPermission Permission { get; private set; }

		public List<string> TimezoneTableList { get; private set; }
		/// <summary>
		/// The bound index is TimezoneTableID plus one, so index 1 maps to ID 0. The name is read
		/// from TimezoneTableList at the bound index itself, so the setter needs a non-null list.
		/// </summary>
		public int SelectedTimezoneTable {
			get { return Permission.TimezoneTableID + 1; }
			set
			{
				Permission.TimezoneTableID = value - 1;
				Permission.TimezoneTableName = TimezoneTableList[value];
				OnPropertyChanged(nameof(SelectedTimezoneTable));
			}
		}
		public bool UsePeriod
		{
			get { return Permission.UsePeriod; }
			// Also raises StartDate and EndDate so the view refreshes the date fields when the
			// period switch changes.
			set
			{
				Permission.UsePeriod = value;
				OnPropertyChanged(nameof(UsePeriod));
				OnPropertyChanged(nameof(StartDate));
				OnPropertyChanged(nameof(EndDate));
			}
		}
		public DateTime StartDate {
			get { return Permission.Period[0]; }
			set
			{
				Permission.Period[0] = value;
				OnPropertyChanged(nameof(StartDate));
			}
		}
		public DateTime EndDate
		{
			get { return Permission.Period[1]; }
			set
			{
				Permission.Period[1] = value;
				OnPropertyChanged(nameof(EndDate));
			}
		}

		/// <summary>
		/// True only when a timezone table list was passed in.
		/// </summary>
		public bool IsTimeZoneTabel { get { return TimezoneTableList != null; } }
		
		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		private void Save(object parameter)
		{
			_navigator.GoBack(true);
		}

		private void Cancel(object parameter)
		{
			_navigator.GoBack(false);
		}
	}
}
