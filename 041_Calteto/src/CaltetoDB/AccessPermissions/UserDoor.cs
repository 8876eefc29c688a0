/*
 * Serializable link between an external user ID, an external door ID and a timezone table ID, with
 * an optional Period.
 */
using System;

namespace Calteto.CaltetoDB.AccessPermissions
{
	[Serializable()]
	public class UserDoor
	{
		public UserDoor() 
		{			
		}			
		
		public string ExtUserID { get; set; }
		public string ExtDoorID { get; set; }
		public int TimezoneTableID { get; set; }
		public bool UsePeriod { get; set; }		
		public Period Period { get; set; }
	}
}
