/*
 * Carries a message text and the name of its source; handlers can change both after construction,
 * and the type does not derive from EventArgs.
 */
#region USING

#endregion USING

namespace Quasaren.Common.Base.Events
{
	public class MessagesEventArgs
	{
		#region properties

		private string msg;

		private string source;

		public string Msg
		{
			get
			{
				return msg;
			}
			set
			{
				msg = value;
			}
		}

		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		#endregion properties

		#region constructor/destructor

		public MessagesEventArgs(string msg, string source)
		{
			this.msg = msg;
			this.source = source;
		}

		#endregion constructor/destructor
	}
}
