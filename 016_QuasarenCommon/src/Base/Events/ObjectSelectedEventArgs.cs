/*
 * Passes an arbitrary selected object to handlers, read-only after construction, with no check on
 * its type.
 */
#region USING

#endregion USING

namespace Quasaren.Common.Base.Events
{
	public class ObjectSelectedEventArgs
	{
		#region properties

		private object selected;

		#endregion properties

		#region constructor/destructor

		public ObjectSelectedEventArgs(object selected)
		{
			this.selected = selected;
		}

		#endregion constructor/destructor

		public object Selected
		{
			get { return selected; }
		}
	}
}
