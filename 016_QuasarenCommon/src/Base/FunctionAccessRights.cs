/*
 * Pairs a function name with a short access value and an account list that starts empty; callers
 * add accounts through the AccountList reference, which has no setter.
 */
using Quasaren.Common.Base.Accounts;

namespace Quasaren.Common.Base
{
	/// <summary>
	/// Access rights of a function
	/// </summary>
	public class FunctionAccessRights
	{
		short value;
		string name;
		AccessAccountList accountList = new AccessAccountList();

		public FunctionAccessRights(string name, short funVal)
		{
			value = funVal;
			this.name = name;
		}
		public short Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public AccessAccountList AccountList
		{
			get { return accountList; }
		}

		public override string ToString()
		{
			// For example, name "Export" with value 3 gives "Export=3".
			return name + "=" + value.ToString();
		}
	}
}
