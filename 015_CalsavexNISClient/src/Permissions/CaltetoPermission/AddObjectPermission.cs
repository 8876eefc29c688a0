/*
 * Wraps one candidate object with a selection flag for the add dialogs. Name shows the second
 * string for a string pair, otherwise the object's ToString.
 */
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
	class AddObjectPermission : BindableBase
	{
		public AddObjectPermission(object obj)
		{
			Item = obj;
		}

		public bool IsSelected { get; set; }

		public object Item { get; set; }

		public string Name { get { 
				var retval = Item.ToString();
				if (Item is System.Tuple<string, string>)
				{
					retval = ((System.Tuple<string, string>)Item).Item2;
				}
				return retval;
			} }
	}
}
