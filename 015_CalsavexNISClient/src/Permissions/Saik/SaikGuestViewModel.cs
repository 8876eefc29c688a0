/*
 * Builds a guest view model by passing every constructor argument unchanged to the shared person
 * view model.
 */
using System.Windows;

using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Permissions.Saik
{
	class SaikGuestViewModel : SaikPersonBaseViewModel
	{
		public SaikGuestViewModel(INavigator n, SaikPerson p, long server, string name) :
			base(n, p, server, name)
		{


		}
	}
}
