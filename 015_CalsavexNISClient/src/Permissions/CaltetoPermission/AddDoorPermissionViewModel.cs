/*
 * Builds the list of access points a person can still be given in one Calteto unit and turns the
 * picked ones into door permissions. The constructor finds the four group containers under
 * caltetoId and gathers every CaltetoDoor whose parent is any of them. It skips doors the person
 * already holds as a CaltetoPersonDoor and wraps the rest for the shared Save flow. GetPermissions
 * then runs after Save has filled ChoosedItems.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	/// <summary>
	/// Doors, hotel rooms, hotel suites and lockers all appear as CaltetoDoor items, so one list
	/// covers all four groups.
	/// </summary>
	class AddDoorPermissionViewModel : AddPermissionViewModel
	{
		public AddDoorPermissionViewModel(INavigator navigator, long caltetoId, List<AppObject> appObjects, ObservableCollection<Calsavex.NIS.Common.CaltetoPermission> currentItems)
			: base(navigator)
		{
			WindowName = Translation.Texts.AccessPoints;
			var sd = appObjects.OfType<CaltetoDoors>().Where(x => x.ParentId == caltetoId).FirstOrDefault();
			var shr = appObjects.OfType<CaltetoHotelRooms>().Where(x => x.ParentId == caltetoId).FirstOrDefault();
			var shs = appObjects.OfType<CaltetoHotelSuits>().Where(x => x.ParentId == caltetoId).FirstOrDefault();
			var sls = appObjects.OfType<CaltetoLockers>().Where(x => x.ParentId == caltetoId).FirstOrDefault();
			foreach (var item in appObjects.OfType<CaltetoDoor>().Where(x => x.ParentId == sd.Id || x.ParentId == shr.Id || x.ParentId == shs.Id || x.ParentId == sls.Id).ToList())
			{
				// A door is left out when any current CaltetoPersonDoor already points at its Id
				// through AppObjectId.
				if (currentItems.OfType<CaltetoPersonDoor>().Where(x => x.AppObjectId == item.Id).Count() == 0)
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
				// The cast holds because Save copies only wrapped Items, and every one of those is
				// a CaltetoDoor.
				retval.Add(new CaltetoPersonDoor((Common.CaltetoDoor)item, extUserId));
			}
			return retval;
		}
	}
}
