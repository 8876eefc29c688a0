using System;
using System.Collections.Generic;
using Calteto.Messages;

namespace Calteto.Peripheral
{
	class OnlineDoorActionResult
	{
		public OnlineDoorActionResult()
		{
		}
		
		public string DoorID {get;set;}
		public int ErrorCode {get;set;}
		public string ErrorMessage {get;set;}
	}

	/// <summary>
	/// Sends one door command, chosen by index, to a set of doors.
	/// </summary>
	class Orders: Msg
	{
		// This service may use lists of extDoorIDs or DoorNames
				
		// Possible order requests
		private static string[] requestName = { "Open", "EmergencyOpen", "EmergencyClose", "EndOfEmergency", "StartOfficeMode", "EndOfficeMode" };
		
		// Params for the request XML
		// First half
		private static string requestCall1 = "<RequestCall><RequestName>";
		// Second half
		private static string requestCall2 = "</RequestName><Params>";	
		// End
		private static string requestCallRest = "</Params></RequestCall>";
		
		
		// Results of the order
		List<OnlineDoorActionResult> onlineDoorActionResult;
		
		// Index of the possible requests
		public int Order {get;set;}
		
		// DoorName list (this pararm is the minimum requied by the service, and is also what's displayed in the ShipController, it could be used as an alternative way)
		public List<string> DoorNameList {get;set;}
		
		// ExtDoorID list (the best way to proceed)
		public List<string> ExtDoorIDList {get;set;}
				
		public Orders(int order)
		{
			// Order indexes requestName, 0 Open to 5 EndOfficeMode; other values throw
			// IndexOutOfRangeException in GetRequestXML.
			Order = order;
			onlineDoorActionResult = new List<OnlineDoorActionResult>();
		}
		
		//Get for the onlineDoorsList
		public List<OnlineDoorActionResult> OnlineDoorActionResult{
			get{ return onlineDoorActionResult; }
			set{ onlineDoorActionResult = value; }
		}
		
		// We override the name because this request is family dependant (OnlineDoor.X, being X open, Offline, EmergencyOpen...)
		public override string RequestName {
			get{ 
				// The prefix is joined with the order name, e.g. "OnlineDoor.Open".
				return "OnlineDoor.";
			}
		}
		
		// Interprets the XML and stores it in the classs structures
		public override void SetXML(System.Xml.XmlNode xn)
		{		
			// Nodes for each door
			System.Xml.XmlNodeList result = xn.FirstChild.ChildNodes;			
			
			foreach (System.Xml.XmlNode childNode in result) 
			{				
				OnlineDoorActionResult o = new OnlineDoorActionResult(); 
				o.DoorID = childNode["DoorID"].InnerText;
				o.ErrorCode = Int32.Parse(childNode["ErrorCode"].InnerText);
				
				//ErrorMessage is optional, for debug purposes 
				if (o.ErrorCode != 0) o.ErrorMessage = childNode["ErrorMessage"].InnerText;
				
				onlineDoorActionResult.Add(o);
			}
		}
		
		// Gets the data request XML
		public override string GetRequestXML()
		{		
			//Partial request building (first half - 2nd half)
			string requestParams = requestCall1 + RequestName + requestName[Order] + requestCall2;
				
			// Using extDoorIDs
			if (ExtDoorIDList != null){
				
				requestParams += "<ExtDoorIDList>";
				foreach (string doorID in ExtDoorIDList){
					requestParams += "<ExtDoorID>" + System.Security.SecurityElement.Escape(doorID) + "</ExtDoorID>";
				}	
				requestParams += "</ExtDoorIDList>";
			}
			
			// Using DoorNames
			else if (DoorNameList != null){
				
				requestParams += "<DoorNameList>";
				foreach (string doorName in DoorNameList){
					requestParams += "<DoorID>" + System.Security.SecurityElement.Escape(doorName) + "</DoorID>";
				}	
				requestParams += "</DoorNameList>";
			}
			
			// Request call end
			requestParams += requestCallRest;
			
			return CreateMessage(requestParams);
		}				
		
	}
}
