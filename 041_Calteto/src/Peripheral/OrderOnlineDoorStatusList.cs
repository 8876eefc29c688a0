using System;
using System.Collections.Generic;
using Calteto.Messages;
using Calteto.Enums;

namespace Calteto.Peripheral
{
	/// <summary>
	/// Reads the online status of the given doors, or of all doors.
	/// </summary>
	public class OrderOnlineDoorStatusList: Msg
	{
		// The wsdl request name
		private const string requestName = "OnlineDoor.GetOnlineStatusList";
		
		// Partial request body constant
		private static string requestCall = "<RequestCall><RequestName>OnlineDoor.GetOnlineStatusList</RequestName><Params>";
		private static string requestCallRest = "</Params></RequestCall>";
		
		// Result of the operation
		List<OnlineDoor> onlineDoorsStatusList;

		// External DoorID list, if the list is empty we order all
		public List<string> ExtDoorIDList {get;set;}
		
		//Constructor
		public OrderOnlineDoorStatusList()
		{
			onlineDoorsStatusList = new List<OnlineDoor>();
		}

		//Get for the onlineDoorsList
		public List<OnlineDoor> OnlineDoorsStatusList{
			get{ return onlineDoorsStatusList; }
			set{ onlineDoorsStatusList = value; }
		}
		
		// Used by the call routines to get back the name of the method
		public override string RequestName {
			get{ 
				return requestName;
			}
		}
		
		// Interprets the XML and stores it in the classs structures
		public override void SetXML(System.Xml.XmlNode xn)
		{		
			
			// Nodes for each door
			System.Xml.XmlNodeList result = xn.FirstChild.ChildNodes;
			
			
			foreach (System.Xml.XmlNode childNode in result) 
			{				
				OnlineDoor o = new OnlineDoor(); 
				o.DoorID = childNode["DoorID"].InnerText;
				// Integers are cast to enums without checking, so codes outside the enum are kept
				// as raw values.
				o.DoorType =  (DoorType)Int32.Parse(childNode["DoorType"].InnerText);
				o.CommStatus =  (CommunicationStatus)Int32.Parse(childNode["CommStatus"].InnerText);
				o.DoorStatus =  (DoorStatus)Int32.Parse(childNode["DoorStatus"].InnerText);
				o.BatteryStatus =  (BatteryStatus)Int32.Parse(childNode["BatteryStatus"].InnerText);
				o.TamperStatus =  (TamperStatus)Int32.Parse(childNode["TamperStatus"].InnerText);
			
				onlineDoorsStatusList.Add(o);
			}
		}
		
		// Gets the data request XML
		public override string GetRequestXML()
		{		
			string requestParams = requestCall;
			
			// A null list sends an empty ExtDoorIDList element, which asks for every door.
			if (ExtDoorIDList != null){
				
				requestParams += "<ExtDoorIDList>";
				foreach (string doorID in ExtDoorIDList){
					requestParams += "<ExtDoorID>" + System.Security.SecurityElement.Escape(doorID) + "</ExtDoorID>";
				}	
				requestParams += "</ExtDoorIDList>";
			}
			else{
				requestParams += "<ExtDoorIDList/>";
			}
			
			requestParams += requestCallRest;			
			return CreateMessage(requestParams);
		}				
		
	}
}
