/*
 * Serializable pairing of an external user ID with a numeric location ID.
 */
using System;

namespace Calteto.CaltetoDB.AccessPermissions
{
	[Serializable()]
	public class UserLocation
	{
		public UserLocation() 
		{			
		}			
		
		public string ExtUserID { get; set; }
		public int LocationID { get; set; }
	}
}
