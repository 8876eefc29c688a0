using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	/// <summary>
	/// Lists the Calteto functions the person does not hold yet and turns the chosen ones into
	/// CaltetoPersonFunction permissions.
	/// </summary>
	class AddFunctionPermissionViewModel : AddPermissionViewModel
	{
		public AddFunctionPermissionViewModel(INavigator navigator, long caltetoId, List<AppObject> appObjects, ObservableCollection<Calsavex.NIS.Common.CaltetoPermission> currentItems)
			: base(navigator)
		{
			WindowName = Translation.Texts.Functions;
			// Expects a CaltetoFunctions entry whose ParentId is caltetoId, because its Id is read in
			// the next line.
			var sfs = appObjects.OfType<CaltetoFunctions>().Where(x => x.ParentId == caltetoId).FirstOrDefault();
			foreach (var item in appObjects.OfType<CaltetoFunction>().Where(x => x.ParentId == sfs.Id).ToList())
			{
				// Functions already granted, matched on AppObjectId, are left out so none is
				// offered twice.
				if (currentItems.OfType<CaltetoPersonFunction>().Where(x => x.AppObjectId == item.Id).Count() == 0)
				{
					Items.Add(new AddObjectPermission(item));
				}
			}
		}

		public override List<Calsavex.NIS.Common.CaltetoPermission> GetPermissions(string extUserId)
		{
			var retval = new List<Calsavex.NIS.Common.CaltetoPermission>();
			foreach(var item in ChoosedItems)
			{
				retval.Add(new CaltetoPersonFunction((Common.CaltetoFunction) item, extUserId));
			}
			return retval;
		}
	}
}
