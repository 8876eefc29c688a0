/*
 * Serializable link between an external user, an external zone and a timezone table, with an
 * optional Period.
 */
using System;

namespace Calteto.CaltetoDB.AccessPermissions
{
	[Serializable()]
	public class UserZone
	{
		public UserZone() 
		{			
		}			
		
		public string ExtUserID { get; set; }
		public string ExtZoneID { get; set; }
		public int TimezoneTableID { get; set; }
		public bool UsePeriod { get; set; }		
		public Period Period { get; set; }
	}
}
