using System;
using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB.Calendars
{
	/// <summary>
	/// One calendar row; Description may be null when the reply omits it.
	/// </summary>
	public class CaltetoDBCalendar 
	{
		public CaltetoDBCalendar() 
		{			
		}			
				
		
		public int CalendarID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}
		
	/// <summary>
	/// Reads one page of calendars; repeat with StartingFromCalendarID until EOF is true.
	/// </summary>
	public class CaltetoDBCalendarList: Msg
	{
		
		// The wsdl request name
		private const string requestName = "CaltetoDBCalendarList.Read";
		
		// Partial request body constant
		private static string requestCall = "<RequestCall><RequestName>CaltetoDBCalendarList.Read</RequestName><Params>";
		private static string requestCallRest = "</Params></RequestCall>";
		
		// Result of the operation
		List<CaltetoDBCalendar> caltetoDBCalendarList;
		
		// Maximum number of elements to retrieve		
		public int MaxCount{ get; set; }		
		// CalendarID from which to start (returned on the calendarTablesTerminated)
		public string StartingFromCalendarID{ get; set; }
		// End of file flag. True if we have all the data
		public bool EOF { get; private set; }
		
		// Constructor which instantiates the class and the list
		public CaltetoDBCalendarList() 
		{		
			caltetoDBCalendarList = new List<CaltetoDBCalendar>();
		}
		
		public List<CaltetoDBCalendar> ListCaltetoDBCalendar{
			get{ return caltetoDBCalendarList; }
			set{ caltetoDBCalendarList = value; }
		}
						
		// Used by the call routines to get back the name of the method
		public override string RequestName {
			get{ 
				return requestName;
			}
		}
		
		// Interprets the XML and stores it in the classs structures
		public override void SetXML(XmlNode xn)
		{		
			
			// Nodes for each calendar
			XmlNodeList result = xn.FirstChild.ChildNodes;
			
			foreach (XmlNode childNode in result) 
			{				
				CaltetoDBCalendar sdbc = new CaltetoDBCalendar();
				// CalendarID and Name are required and throw if missing or non-numeric.
				sdbc.CalendarID = Int32.Parse(childNode["CalendarID"].InnerText);;
				sdbc.Name = childNode["Name"].InnerText;
				if (childNode["Description"] != null) sdbc.Description = childNode["Description"].InnerText;				
				
				// Appended, so reusing the object accumulates pages.
				ListCaltetoDBCalendar.Add(sdbc);							
			}
			
			// If end of file, all the data is in the list
			if (xn.LastChild.InnerText == "1" ) EOF = true;				 	
		}
		
		// Gets the data request XML
		public override string GetRequestXML()
		{		
			string requestParams = requestCall;
			
			requestParams += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>";
			// With no starting ID the server begins from the first calendar.
			if (StartingFromCalendarID != null && StartingFromCalendarID != ""){
				requestParams += "<StartingFromCalendarID>" + System.Security.SecurityElement.Escape(StartingFromCalendarID) + "</StartingFromCalendarID>";
			}	
			requestParams += requestCallRest;
			
			return CreateMessage(requestParams);
		}				
		
	}
}
