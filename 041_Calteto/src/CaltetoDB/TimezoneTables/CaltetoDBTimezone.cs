/*
 * Serializable timezone entry with a start and end time, one flag per weekday and two special-day
 * flags, filled field by field by CaltetoDBTimezoneTableList.SetXML.
 */
using System;

namespace Calteto.CaltetoDB.TimezoneTables
{	
	[Serializable()]
	public class CaltetoDBTimezone 
	{
		public CaltetoDBTimezone() 
		{			
		}			
		
		public int TimezoneTableID { get; set; }		
		public int TimezoneID { get; set; }		
		public DateTime StartTime { get; set; }		
		public DateTime EndTime { get; set; }		
		/// <summary>
		/// These are set with Boolean.Parse, so the response text must be true or false.
		/// </summary>
		public bool Monday { get; set; }		
		public bool Tuesday { get; set; }		
		public bool Wednesday { get; set; }		
		public bool Thursday { get; set; }		
		public bool Friday { get; set; }		
		public bool Saturday { get; set; }		
		public bool Sunday { get; set; }		
		public bool Special1 { get; set; }		
		public bool Special2 { get; set; }		
	}
}
