/*
 * Serializable membership of an external user in an external group, with a UsePeriod flag and a
 * Period.
 */
using System;

using Calteto.CaltetoDB.AccessPermissions;

namespace Calteto.CaltetoDB.Membership
{
	[Serializable()]
	public class UserGroup 
	{
		public UserGroup() 
		{			
		}			

		public string ExtUserID { get; set; }
		public string ExtGroupID { get; set; }
		public bool UsePeriod { get; set; }
		public Period Period { get; set; }
		
	}
}
