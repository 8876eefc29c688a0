using System;
using System.Collections.Generic;
using System.Xml;
using Calteto.Messages;

namespace Calteto.CaltetoDB.TimezoneTables
{
	/// <summary>
	/// Reads one page of timezone tables; repeat with StartingFromTimezoneTableID until EOF is
	/// true.
	/// </summary>
	public class CaltetoDBTimezoneTableList: Msg
	{
		
		// The wsdl request name
		private const string requestName = "CaltetoDBTimezoneTableList.Read";
		
		// Partial request body constant
		private static readonly string requestCall = "<RequestCall><RequestName>CaltetoDBTimezoneTableList.Read</RequestName><Params>";
		private static readonly string requestCallRest = "</Params></RequestCall>";
		
		// Result of the operation
		List<CaltetoDBTimezoneTable> caltetoDBTimezoneTableList;
		
		// Maximum number of elements to retrieve		
		public int MaxCount{ get; set; }		
		// TimezoneTableID from which to start (returned on the timezoneTablesTerminated)
		public string StartingFromTimezoneTableID{ get; set; }
		// End of file flag. True if we have all the data
		public bool EOF { get; private set; }
		
		// Constructor which instantiates the class and the list
		public CaltetoDBTimezoneTableList() 
		{		
			caltetoDBTimezoneTableList = new List<CaltetoDBTimezoneTable>();
		}

		//Get for the timezonelist		
		public List<CaltetoDBTimezoneTable> ListCaltetoDBTimezoneTable{
			get{ return caltetoDBTimezoneTableList; }
			set{ caltetoDBTimezoneTableList = value; }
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
			
			// Nodes for each timeZone
			XmlNodeList result = xn.FirstChild.ChildNodes;
			
			foreach (XmlNode childNode in result) 
			{				
				CaltetoDBTimezoneTable sdbtt = new CaltetoDBTimezoneTable();
				// Description may be absent and then stays null; every other element is required
				// and throws if missing.
				sdbtt.TimezoneTableID = Int32.Parse(childNode["TimezoneTableID"].InnerText);;
				sdbtt.Name = childNode["Name"].InnerText;
				if (childNode["Description"] != null) sdbtt.Description = childNode["Description"].InnerText;
				
				foreach (XmlNode subChildNode in childNode["CaltetoDBTimezoneList"].ChildNodes) 
				{					
					CaltetoDBTimezone sdbt = new CaltetoDBTimezone();
					
					sdbt.TimezoneTableID = Int32.Parse(subChildNode["TimezoneTableID"].InnerText);
					sdbt.TimezoneID = Int32.Parse(subChildNode["TimezoneID"].InnerText);
					sdbt.StartTime = DateTime.Parse(subChildNode["StartTime"].InnerText);;
					sdbt.EndTime = DateTime.Parse(subChildNode["EndTime"].InnerText);;
					// Boolean.Parse accepts only "true" or "false" (any case), not "1" or "0" as
					// used by the user flags, so a numeric day flag throws FormatException.
					sdbt.Monday = Boolean.Parse(subChildNode["Monday"].InnerText);
					sdbt.Tuesday = Boolean.Parse(subChildNode["Tuesday"].InnerText);
					sdbt.Wednesday = Boolean.Parse(subChildNode["Wednesday"].InnerText);
					sdbt.Thursday = Boolean.Parse(subChildNode["Thursday"].InnerText);
					sdbt.Friday = Boolean.Parse(subChildNode["Friday"].InnerText);
					sdbt.Saturday = Boolean.Parse(subChildNode["Saturday"].InnerText);
					sdbt.Sunday = Boolean.Parse(subChildNode["Sunday"].InnerText);
					sdbt.Special1 = Boolean.Parse(subChildNode["Special1"].InnerText);
					sdbt.Special2 = Boolean.Parse(subChildNode["Special2"].InnerText);

					sdbtt.CaltetoDBTimezoneList.Add(sdbt);
				}
				
				// Results are appended, so reusing the same object keeps earlier pages in the
				// list.
				ListCaltetoDBTimezoneTable.Add(sdbtt);							
			}
						
			// If end of file, all the data is in the list
			if (xn.LastChild.InnerText == "1" ) EOF = true;			 	
		}
		
		// Gets the data request XML
		public override string GetRequestXML()
		{		
			string requestParams = requestCall;
			
			// MaxCount is always sent, 0 when unset.
			requestParams += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>";
			if (StartingFromTimezoneTableID != null && StartingFromTimezoneTableID != ""){
				requestParams += "<StartingFromTimezoneTableID>" + System.Security.SecurityElement.Escape(StartingFromTimezoneTableID) + "</StartingFromTimezoneTableID>";
			}	
			requestParams += requestCallRest;
			
			return CreateMessage(requestParams);
		}				
		
	}
}
