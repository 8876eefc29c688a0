/*
 * Holds a bindable list of timezone view models, which starts empty and raises a change
 * notification when it is replaced; the constructor passes the navigator, server id and name to
 * the base.
 */
using Calsavex.NIS.Client.Helpers;
using System.Collections.ObjectModel;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
	internal class SaikManageTimezonesViewModelBase : SaikBaseViewModel
	{
		public ObservableCollection<SaikTimezoneViewModel> Timezones 
		{ 
			get { return timezones; } 
			set { SetProperty(ref timezones, value); }
		}
		private ObservableCollection<SaikTimezoneViewModel> timezones = new ObservableCollection<SaikTimezoneViewModel>();
		public SaikManageTimezonesViewModelBase(INavigator n, long id, string name)
			: base(n, id, name)
		{ }
	}
}
