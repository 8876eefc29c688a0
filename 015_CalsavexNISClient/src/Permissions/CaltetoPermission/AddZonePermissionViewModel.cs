using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;


namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	/// <summary>
	/// Lists Calteto zones not yet granted and builds CaltetoPersonZone permissions from the chosen
	/// ones.
	/// </summary>
	class AddZonePermissionViewModel : AddPermissionViewModel
	{
		public AddZonePermissionViewModel(INavigator navigator, long caltetoId, List<AppObject> appObjects, ObservableCollection<Calsavex.NIS.Common.CaltetoPermission> currentItems)
			: base(navigator)
		{
			WindowName = Translation.Texts.Zones;
			// Expects a CaltetoZones entry under caltetoId, because its Id is read in the next line.
			var szs = appObjects.OfType<CaltetoZones>().Where(x => x.ParentId == caltetoId).FirstOrDefault();
			foreach (var item in appObjects.OfType<CaltetoZone>().Where(x => x.ParentId == szs.Id).ToList())
			{
				// Zones already held, matched on AppObjectId, are left out so none is offered
				// twice.
				if (currentItems.OfType<CaltetoPersonZone>().Where(x => x.AppObjectId == item.Id).Count() == 0)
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
				retval.Add(new CaltetoPersonZone((Common.CaltetoZone)item, extUserId));
			}
			return retval;
		}
	}
}
