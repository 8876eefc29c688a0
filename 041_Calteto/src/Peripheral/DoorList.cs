/*
 * Holds a list of door ID strings with an overridable parameter name.
 */
using System.Collections.Generic;

namespace Calteto.Peripheral
{
	public class DoorList
	{		
		public List<string> DoorIDList {get;set;}		
		
		public virtual string ParamName {get;set;}

	}
}
