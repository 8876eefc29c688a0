/*
 * Serializable timezone table with an ID, a name and an optional description, holding an ordered
 * list of timezone entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calteto.CaltetoDB.TimezoneTables
{
	[Serializable()]
	public class CaltetoDBTimezoneTable 
	{
		public CaltetoDBTimezoneTable() 
		{			
			// The list is created here so that parsers can call Add without a null check.
			CaltetoDBTimezoneList = new List<CaltetoDBTimezone>();
		}
			
		public int TimezoneTableID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Each entry is serialized as a CaltetoDBTimezone element.
		/// </summary>
		[XmlArrayItem("CaltetoDBTimezone")]
		public List<CaltetoDBTimezone> CaltetoDBTimezoneList { get; set; }		

	}
}
