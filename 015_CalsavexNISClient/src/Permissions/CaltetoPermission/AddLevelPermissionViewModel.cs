/*
 * Offers access levels given as (id, name) string pairs instead of app objects, leaving out any
 * pair whose id matches a current permission. The chosen pairs become CaltetoPersonLevel
 * permissions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;


namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	class AddLevelPermissionViewModel : AddPermissionViewModel
	{
		public AddLevelPermissionViewModel(INavigator navigator, List<System.Tuple<string,string>> personLevelList, ObservableCollection<Calsavex.NIS.Common.CaltetoPermission> currentItems)
			: base(navigator)
		{
			WindowName = Translation.Texts.UserAccessLevels;
			foreach (var item in personLevelList)
			{
				// Checks ExtPermID on every current permission, not just level ones, against the
				// pair's first string.
				if (currentItems.Where(x => x.ExtPermID == item.Item1).Count() == 0)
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
				System.Tuple<string, string> sitem = item as System.Tuple<string, string>;
				// Item1 is passed as the level id and Item2 as its display name.
				retval.Add(new CaltetoPersonLevel(extUserId, sitem.Item1, sitem.Item2));
			}
			return retval;
		}
	}
}
