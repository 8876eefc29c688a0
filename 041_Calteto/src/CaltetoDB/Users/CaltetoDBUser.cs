using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Calteto.Messages;
using Calteto.CaltetoDB.AccessPermissions;
using Calteto.CaltetoDB.Membership;

namespace Calteto.CaltetoDB.Users
{
	/// <summary>
	/// Reads one page of users from the server, with their door, zone, group, location and function
	/// permissions; repeat with StartingFromExtUserID until EOF is true.
	/// </summary>
	public class CaltetoDBUserList: Msg
	{
		// The wsdl request name
		private const string requestName = "CaltetoDBUserList.Read";
				
		// Partial request body constant
		private static string requestCall = "<RequestCall><RequestName>CaltetoDBUserList.Read</RequestName><Params>";
		/// <summary>
		/// Every flag is sent as 1, so each user in the reply carries all five permission lists
		/// that SetXML reads without checking for null.
		/// </summary>
		private static string requestCallRest =	"<ReturnAccessPermissions_User_Door>1</ReturnAccessPermissions_User_Door>"				
												   + "<ReturnAccessPermissions_User_Zone>1</ReturnAccessPermissions_User_Zone>"
												   + "<ReturnAccessPermissions_User_Location>1</ReturnAccessPermissions_User_Location>"
												   + "<ReturnAccessPermissions_User_Function>1</ReturnAccessPermissions_User_Function>"
												   + "<ReturnMembership_User_Group>1</ReturnMembership_User_Group>"
												   + "</Params></RequestCall>";
		
		// Result of the operation
		List<CaltetoDBUser> caltetoDBUserList;
				
		// Maximum number of elements to retrieve
		public int MaxCount{ get; set; }		
		// External UserID from which to start (returned on the usersTerminated)
		public string StartingFromExtUserID{ get; set; }
		// End of file flag. True if we have all the data
		public bool EOF { get; private set; }

		// Constructor which instantiates the class and the list
		public CaltetoDBUserList() 
		{		
			caltetoDBUserList = new List<CaltetoDBUser>();
		}
		
		public List<CaltetoDBUser> ListCaltetoDBUser{
			get{ return caltetoDBUserList; }
			set{ caltetoDBUserList = value; }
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
			// Nodes for each user
			XmlNodeList result = xn.FirstChild.ChildNodes;
					
			// Each child of the first node is one user, and every element read below is required:
			// a missing one throws a NullReferenceException and a bad number or date throws
			// FormatException.
			foreach (XmlNode childNode in result) 
			{
				CaltetoDBUser sdbu = new CaltetoDBUser();
				
				sdbu.ExtUserID = childNode["ExtUserID"].InnerText;
				sdbu.FirstName = childNode["FirstName"].InnerText;
				sdbu.LastName = childNode["LastName"].InnerText;
				sdbu.Title = childNode["Title"].InnerText;
				sdbu.Office = StringToBool(childNode["Office"].InnerText);
				sdbu.AuditOpenings = StringToBool(childNode["AuditOpenings"].InnerText);
				sdbu.UseADA = StringToBool(childNode["UseADA"].InnerText);
				sdbu.UseAntipassback = StringToBool(childNode["UseAntipassback"].InnerText);
				sdbu.LockdownEnabled = StringToBool(childNode["LockdownEnabled"].InnerText);
				sdbu.OverrideLockdown = StringToBool(childNode["OverrideLockdown"].InnerText);
				sdbu.OverridePrivacy = StringToBool(childNode["OverridePrivacy"].InnerText);
				sdbu.UseLockCalendar = StringToBool(childNode["UseLockCalendar"].InnerText);
				sdbu.CalendarID = Int32.Parse(childNode["CalendarID"].InnerText);
				sdbu.GPF1 = childNode["GPF1"].InnerText; 
				sdbu.GPF2 = childNode["GPF2"].InnerText; 
				sdbu.GPF3 = childNode["GPF3"].InnerText; 
				sdbu.GPF4 = childNode["GPF4"].InnerText; 
				sdbu.GPF5 = childNode["GPF5"].InnerText;
				sdbu.AutoKeyEditROMCode = childNode["AutoKeyEdit.ROMCode"].InnerText;
				sdbu.UserActivation = DateTime.Parse(childNode["UserActivation"].InnerText);
				sdbu.UserExpirationEnabled = StringToBool(childNode["UserExpiration.Enabled"].InnerText);
				// When expiration is disabled the reply's UserExpiration is not parsed, and the
				// value becomes one month after activation, e.g. activation 2020-01-31 gives
				// 2020-02-29 because AddMonths clamps to the last day of the month.
				sdbu.UserExpiration = sdbu.UserExpirationEnabled ? DateTime.Parse(childNode["UserExpiration"].InnerText) : sdbu.UserActivation.AddMonths(1);
				sdbu.KeyExpirationDifferentFromUserExpiration = StringToBool(childNode["KeyExpirationDifferentFromUserExpiration"].InnerText);
				sdbu.KeyRevalidationUpdatePeriod = Int32.Parse(childNode["KeyRevalidation.UpdatePeriod"].InnerText);
				sdbu.KeyRevalidationUnitOfUpdatePeriod = Int32.Parse(childNode["KeyRevalidation.UnitOfUpdatePeriod"].InnerText);
				sdbu.CurrentKeyExists = StringToBool(childNode["CurrentKeyExists"].InnerText);
				
				// The user always gets a Period object; its dates stay DateTime.MinValue when
				// there is no current key or the CurrentKeyPeriod node is empty.
				Period period = new Period();
				if (sdbu.CurrentKeyExists)
				{					
					// CurrentROMCode is only read when a key exists, so it stays null otherwise
					// and GetCurrentROMCode would throw.
					sdbu.CurrentROMCode = childNode["CurrentROMCode"].InnerText;
					
					XmlNode auxTN = childNode["CurrentKeyPeriod"];
					if (auxTN.HasChildNodes)
					{
						period.SetStartDate(auxTN["StartDate"].InnerText);
						period.SetEndDate(auxTN["EndDate"].InnerText);
					}
				}
				sdbu.CurrentKeyPeriod = period;
				
				sdbu.CurrentKeyStatus = Int32.Parse(childNode["CurrentKeyStatus"].InnerText);
				sdbu.PINEnabled = StringToBool(childNode["PINEnabled"].InnerText);
				sdbu.PINCode = childNode["PINCode"].InnerText;
				sdbu.WiegandCode = childNode["WiegandCode"].InnerText;
				sdbu.IsBanned = StringToBool(childNode["IsBanned"].InnerText);
				sdbu.KeyIsCancellableThroughBlacklist = StringToBool(childNode["KeyIsCancellableThroughBlacklist"].InnerText);
				sdbu.LocationFunctionTimezoneTableID = Int32.Parse(childNode["LocationFunctionTimezoneTableID"].InnerText);
				sdbu.MobileAppType = Int32.Parse(childNode["MobileAppType"].InnerText);
				sdbu.PhoneNumber = childNode["PhoneNumber"].InnerText;
				sdbu.AuthorizationCodeList = new List<string>();
				// Each child's text becomes one code, in reply order; an empty list node gives an
				// empty list, not null.
				foreach (XmlNode authCode in childNode["AuthorizationCodeList"].ChildNodes)
				{
					sdbu.AuthorizationCodeList.Add(authCode.InnerText);
				}
				
				
				// Getting the UserDoor list
				foreach (XmlNode userChildNode in childNode["CaltetoDB.AccessPermissionList.User_Door"].ChildNodes) 
				{					
					UserDoor ud = new UserDoor();
					
					ud.ExtUserID = userChildNode["ExtUserID"].InnerText;
					ud.ExtDoorID = userChildNode["ExtDoorID"].InnerText;
					ud.TimezoneTableID = Int32.Parse(userChildNode["TimezoneTableID"].InnerText);
					ud.UsePeriod = StringToBool(userChildNode["UsePeriod"].InnerText);
			
					Period udPeriod = new Period();
					// Without UsePeriod the door keeps an empty Period rather than null, so
					// callers can read its dates without a null check.
					if (ud.UsePeriod) udPeriod = XnToPeriod(userChildNode);
					ud.Period = udPeriod;					
					
					sdbu.CaltetoDBAccPermListUserDoor.Add(ud);
					
				}
				
				// Getting the UserZone list
				foreach (XmlNode userChildNode in childNode["CaltetoDB.AccessPermissionList.User_Zone"].ChildNodes) 
				{					
					UserZone uz = new UserZone();
					
					uz.ExtUserID = userChildNode["ExtUserID"].InnerText;
					uz.ExtZoneID = userChildNode["ExtZoneID"].InnerText;
					uz.TimezoneTableID = Int32.Parse(userChildNode["TimezoneTableID"].InnerText);
					uz.UsePeriod = StringToBool(userChildNode["UsePeriod"].InnerText);
			
					Period uzPeriod = new Period();
					if (uz.UsePeriod) uzPeriod = XnToPeriod(userChildNode);
					uz.Period = uzPeriod;					
					
					sdbu.CaltetoDBAccPermListUserZone.Add(uz);					
				}
				
				// Getting the UserGroup list
				foreach (XmlNode userChildNode in childNode["CaltetoDB.MembershipList.User_Group"].ChildNodes) 
				{					
					// The variable is named uz but holds a group membership; groups have no
					// TimezoneTableID.
					UserGroup uz = new UserGroup();
					uz.ExtUserID = userChildNode["ExtUserID"].InnerText;
					uz.ExtGroupID = userChildNode["ExtGroupID"].InnerText;
					uz.UsePeriod = StringToBool(userChildNode["UsePeriod"].InnerText);
					
					Period uzPeriod = new Period();
					if (uz.UsePeriod) uzPeriod = XnToPeriod(userChildNode);
					uz.Period = uzPeriod;
					
					sdbu.CaltetoDBMembershipListUserGroup.Add(uz);					
				}
				
				// Getting the UserLocaton list
				foreach (XmlNode userChildNode in childNode["CaltetoDB.AccessPermissionList.User_Location"].ChildNodes) 
				{					
					// Locations and functions carry only an ID and have no period.
					UserLocation ul = new UserLocation();
					
					ul.ExtUserID = userChildNode["ExtUserID"].InnerText;
					ul.LocationID = Int32.Parse(userChildNode["LocationID"].InnerText);
				
					sdbu.CaltetoDBAccPermListUserLocation.Add(ul);					
				}
				
				// Getting the UserFunction list
				foreach (XmlNode userChildNode in childNode["CaltetoDB.AccessPermissionList.User_Function"].ChildNodes) 
				{					
					UserFunction uf = new UserFunction();

					uf.ExtUserID = userChildNode["ExtUserID"].InnerText;
					uf.FunctionID = Int32.Parse(userChildNode["FunctionID"].InnerText);
				
					sdbu.CaltetoDBAccPermListUserFunction.Add(uf);					
				}
				
				// Add the user to the list
				this.ListCaltetoDBUser.Add(sdbu);				
			}
			
			// If the EOF Flag is true 1 or we are retrieving 1 user only, then we have the complete list
			if (xn.LastChild.InnerText == "1" || MaxCount == 1) EOF = true;
		}
		
		/// <summary>
		/// Reads the child Period node; an empty node gives a Period whose dates are
		/// DateTime.MinValue, but a missing node throws.
		/// </summary>
		private Period XnToPeriod(XmlNode child)
		{
			Period userPeriod = new Period();
			
			XmlNode auxTN = child["Period"];
			if (auxTN.HasChildNodes)
			{
				userPeriod.SetStartDate(auxTN["StartDate"].InnerText);
				userPeriod.SetEndDate(auxTN["EndDate"].InnerText);								
			}
			
			return userPeriod;
		}
		
		// Gets the data request XML
		public override string GetRequestXML()
		{		
			string requestParams = requestCall;
			
			// Without a starting ID the server begins from the first user.
			if (StartingFromExtUserID != null && StartingFromExtUserID != ""){
				requestParams += "<StartingFromExtUserID>" + System.Security.SecurityElement.Escape(StartingFromExtUserID) + "</StartingFromExtUserID>";
			}			
			// MaxCount is always sent, including 0 when it was never set.
			requestParams += "<MaxCount>" + MaxCount.ToString() + "</MaxCount>";
			requestParams += requestCallRest;
			
			return CreateMessage(requestParams);
		}				
	}
	
	[Serializable()]
	public class CaltetoDBUser 
	{

		// Constructor
		public CaltetoDBUser() 
		{
			CaltetoDBAccPermListUserDoor = new List<UserDoor>();
			CaltetoDBAccPermListUserZone = new List<UserZone>();
			CaltetoDBMembershipListUserGroup = new List<UserGroup>();
			CaltetoDBAccPermListUserLocation = new List<UserLocation>();
			CaltetoDBAccPermListUserFunction = new List<UserFunction>();
		}

		// External user id
		public string ExtUserID  { get; set; }
		// First name
		public string FirstName  { get; set; }
		// Lastname
		public string LastName { get; set; }
		// Title
		public string Title { get; set; }
		// Office flag
		public bool Office { get; set; }
		// AuditOpenings flag
		public bool AuditOpenings { get; set; }
		// ADA flag
		public bool UseADA { get; set; }
		// AntiPassback flag
		public bool UseAntipassback { get; set; }
		// Lockdown flag
		public bool LockdownEnabled { get; set; }
		// OverrideLockdown flag
		public bool OverrideLockdown { get; set; }
		// OverridePrivacy flag
		public bool OverridePrivacy { get; set; }
		// UseLockCalendar flag
		public bool UseLockCalendar { get; set; }
		// Calendar id
		public int CalendarID { get; set; }
		// User custom data as in the desktop software
		public string GPF1 { get; set; }
		// User custom data as in the desktop software
		public string GPF2 { get; set; }
		// User custom data as in the desktop software
		public string GPF3 { get; set; }
		// User custom data as in the desktop software
		public string GPF4 { get; set; }
		// User custom data as in the desktop software
		public string GPF5 { get; set; }		
		// ROM Code of the key as defined by Calteto via WIPlus (always the same), as opposed to CurrentKeyROMCode, which depends on the key being delivered or not
		[XmlElement("AutoKeyEdit.ROMCode")]
		public string AutoKeyEditROMCode { get; set; }
		// This is the ROM Code of the delivered key
		public string CurrentROMCode { get; set; }
		// Date on which the user will be activated
		public DateTime UserActivation { get; set; }
		// Indicates if there's an expiration date
		[XmlElement("UserExpiration.Enabled")]		
		public bool UserExpirationEnabled { get; set; }
		// Date of expiration. One month after the activation if UserExpirationEnabled is false
		public DateTime UserExpiration { get; set; }
		// KeyExpirationDifferfromUserExpiration 
		public bool KeyExpirationDifferentFromUserExpiration { get; set; }
		// KeyRevalidation.UpdatePeriod
		[XmlElement("KeyRevalidation.UpdatePeriod")]
		public int KeyRevalidationUpdatePeriod { get; set; }
		// KeyRevalidation.UnitOfUpdatePeriod
		[XmlElement("KeyRevalidation.UnitOfUpdatePeriod")]
		public int KeyRevalidationUnitOfUpdatePeriod { get; set; }
		// CurrentKeyExists
		public bool CurrentKeyExists { get; set; }
		// CurrentKeyPeriod delivered to the user, from StartDate to EndDate
		public Period CurrentKeyPeriod { get; set; }
		// The status of the delivered key
		public int CurrentKeyStatus { get; set; }
		// Is PIN enabled
		public bool PINEnabled { get; set; }
		// PIN code
		public string PINCode { get; set; }
		// Wiegand code, used for UHF formats without external database
		public string WiegandCode { get; set; }
		// Allow access or not
		public bool IsBanned { get; set; }
		// KeyIsCancellableThroughBlacklist
		public bool KeyIsCancellableThroughBlacklist { get; set; }
		// Location timezone criteria, working together with the user timezone criteria (defined in AccessPermissions.User_Door or Zone)
		public int LocationFunctionTimezoneTableID { get; set; }
    	// AppRFNET=2, ShVirtual=1, nothing = no virtual key
		public int MobileAppType { get; set; }
    	// Phone number for ShVirtual
		public string PhoneNumber { get; set; }
		
		// Authorization code list (list of strings)
		[XmlArrayItem("AuthorizationCode")]
		public List<string> AuthorizationCodeList { get; set; }
		
		// CaltetoDB.AccessPermissionList.User_Door, List of doors for the user
		[XmlArray("CaltetoDB.AccessPermissionList.User_Door")]
        [XmlArrayItem("CaltetoDB.AccessPermission.User_Door")]
        public List<UserDoor> CaltetoDBAccPermListUserDoor { get; set; }
        
        // CaltetoDB.AccessPermissionList.User_Zone, List of zones for the user
		[XmlArray("CaltetoDB.AccessPermissionList.User_Zone")]
        [XmlArrayItem("CaltetoDB.AccessPermission.User_Zone")]
        public List<UserZone> CaltetoDBAccPermListUserZone { get; set; }
        
        // CaltetoDB.MembershipList.User_Group, List of groups for the user
		[XmlArray("CaltetoDB.MembershipList.User_Group")]
        [XmlArrayItem("CaltetoDB.Membership.User_Group")]
        public List<UserGroup> CaltetoDBMembershipListUserGroup { get; set; }

        // CaltetoDB.AccessPermissionList.User_Location, List of locations for the user
		[XmlArray("CaltetoDB.AccessPermissionList.User_Location")]
        [XmlArrayItem("CaltetoDB.AccessPermission.User_Location")]
        public List<UserLocation> CaltetoDBAccPermListUserLocation { get; set; }
        
        // CaltetoDB.AccessPermissionList.User_Function, List of functions for the user
		[XmlArray("CaltetoDB.AccessPermissionList.User_Function")]
        [XmlArrayItem("CaltetoDB.AccessPermission.User_Function")]
        public List<UserFunction> CaltetoDBAccPermListUserFunction { get; set; }        
        
		/// <summary>
		/// Parses the 16 hex digits of CurrentROMCode as a 64-bit number; values of
		/// 8000000000000000 or above come out negative.
		/// </summary>
		public long GetCurrentROMCode()
		{
			//Current roms are in the like of BB1D5B0004000004
			return Int64.Parse(CurrentROMCode, System.Globalization.NumberStyles.HexNumber);
		}
		
		/// <summary>
		/// Only the first eight hex digits are used, taken in byte pairs from last to first:
		/// "BB1D5B00..." becomes "005B1DBB", i.e. 0x5B1DBB. A string shorter than eight characters
		/// throws.
		/// </summary>
		public static long GetCardKey(string romCode)
		{
			//This string should be reversed to get to the romCode from the card
			//romCode = the format internal Calteto format.
			var reverser = romCode[6].ToString() + romCode[7].ToString() + romCode[4].ToString() + romCode[5].ToString() + romCode[2].ToString() + romCode[3].ToString() + romCode[0].ToString() + romCode[1].ToString();
				
			//Current roms are in the form BB1D5B0004000004
			return Int64.Parse(reverser, System.Globalization.NumberStyles.HexNumber);
		}
	}
}
