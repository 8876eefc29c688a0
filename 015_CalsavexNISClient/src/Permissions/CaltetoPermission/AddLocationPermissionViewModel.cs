using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;


namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	/// <summary>
	/// Lists Calteto locations not yet granted and builds CaltetoPersonLocation permissions from the
	/// chosen ones.
	/// </summary>
	class AddLocationPermissionViewModel : AddPermissionViewModel
	{
		public AddLocationPermissionViewModel(INavigator navigator, long caltetoId, List<AppObject> appObjects, ObservableCollection<Calsavex.NIS.Common.CaltetoPermission> currentItems)
			: base(navigator)
		{
			WindowName = Translation.Texts.Locations;
			// Expects a CaltetoLocations entry under caltetoId, because its Id is read in the next
			// line.
			var sls = appObjects.OfType<CaltetoLocations>().Where(x => x.ParentId == caltetoId).FirstOrDefault();
			foreach (var item in appObjects.OfType<CaltetoLocation>().Where(x => x.ParentId == sls.Id).ToList())
			{
				// Locations already held, matched on AppObjectId, are left out so none is offered
				// twice.
				if (currentItems.OfType<CaltetoPersonLocation>().Where(x => x.AppObjectId == item.Id).Count() == 0)
				{
					Items.Add(new AddObjectPermission(item));
				}
			}
		}

		public override List<Calsavex.NIS.Common.CaltetoPermission> GetPermissions(string extUserId)
		{
			var retval = new List<Calsavex.NIS.Common.CaltetoPermission>();
			foreach (var item in ChoosedItems)
			{
				retval.Add(new CaltetoPersonLocation((Common.CaltetoLocation)item, extUserId));
			}
			return retval;
		}
	}
}
