/*
 * Serializable pairing of an external user ID with a numeric function ID.
 */
using System;

namespace Calteto.CaltetoDB.AccessPermissions
{
	[Serializable()]
	public class UserFunction 
	{
		public UserFunction() 
		{
		}			

		public string ExtUserID { get; set; }
		public int FunctionID { get; set; }
	}
}
