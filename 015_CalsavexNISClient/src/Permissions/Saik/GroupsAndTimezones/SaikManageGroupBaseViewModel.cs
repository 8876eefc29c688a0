using Calsavex.NIS.Client.Helpers;
using System.Collections.ObjectModel;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
	internal class SaikManageGroupBaseViewModel : SaikBaseViewModel
	{
		/// <summary>
		/// Starts as an empty collection; the dialog hands its list to every group row, which
		/// checks its name against it.
		/// </summary>
		public ObservableCollection<SaikEmployeeGroupViewModel> Groups
		{
			get { return groups; }
			set { SetProperty(ref groups, value); }
		}
		private ObservableCollection<SaikEmployeeGroupViewModel> groups = new ObservableCollection<SaikEmployeeGroupViewModel>();
		public SaikManageGroupBaseViewModel(INavigator n, long id, string name)
			: base(n, id, name)
		{ }
	}
}
