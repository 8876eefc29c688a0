using System;
using System.Xml;
using System.Xml.Serialization;
using Calteto.Messages;
using Calteto.CaltetoDB.AccessPermissions;
using Calteto.CaltetoDB.Membership;

namespace Calteto.CaltetoDB.Users
{
	/// <summary>
	/// Sends a user update; the reply is either the user's ExtUserID element or an error with Code
	/// and Message.
	/// </summary>
	public class CaltetoDBUserUpdate: Msg
	{
		// The wsdl request name
		private const string requestName = "CaltetoDBUser.Update";
				
		// Partial request body constant
		private static string requestCall = "<RequestCall><RequestName>CaltetoDBUser.Update</RequestName><Params>";
		private static string requestCallRest =	"</Params></RequestCall>";
		
		public CaltetoDBUserUpdate() 
		{		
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
			// The nodes in SetUserParams should be retrieved right after the call
			if (xn.FirstChild.Name != "ExtUserID")
			{
				// The error is stored as text in CaltetoCode rather than thrown, so callers must
				// check it; it stays null on success.
				string caltetoCode = "Calteto Error Code: ";
				caltetoCode += xn["Code"].InnerText + ", \"";
				caltetoCode += xn["Message"].InnerText + "\"";
				CaltetoCode = caltetoCode;
				return;				
			}
		}
		
		// Gets the data request XML
		public override string GetRequestXML()
		{		
			string requestParams = requestCall;
			
			//We need the difference between the old user and the new to be included in the call, so we know which parameters are supposed to be empty or cleared.
			requestParams += ObjectToXmlString(User, OldUser);
			
			requestParams += requestCallRest;
			
			return CreateMessage(requestParams);
		}				
		
		public CaltetoDBUser User { get; set;	}
		public CaltetoDBUser OldUser { get; set;	}
		public String CaltetoCode { get; set;	}		
	}
}
