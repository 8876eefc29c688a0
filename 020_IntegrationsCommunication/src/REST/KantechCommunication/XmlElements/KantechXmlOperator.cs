/*
 * Maps an XML document whose root element is Operator onto one flat object for XmlSerializer. Each
 * public read/write property carries an XmlElement attribute naming the child element it is read
 * from and written to. Every mapped value is kept as the raw element text, so no number, date or
 * flag is parsed or checked here, and any conversion is left to the caller. Several groups repeat
 * under numbered names instead of arrays. The one piece of logic, HasGoPassPermission, derives a
 * yes/no answer from the GoPassRight text each time it is read, and it is itself not part of the
 * XML.
 */
using System;
using System.Xml.Serialization;

namespace IntegrationsCommunication.REST.KantechCommunication.XmlElements
{
	/// <summary>
	/// [Serializable] concerns runtime formatters that copy fields; XmlSerializer does not use it
	/// and works from the public properties and the XmlRoot and XmlElement attributes. XmlRoot
	/// fixes the expected root element name as Operator, so deserializing a document whose root has
	/// any other name throws InvalidOperationException, whatever the class itself is called.
	/// </summary>
	[Serializable]
	[XmlRoot("Operator")]
	public class KantechXmlOperator
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances, so adding a
		/// constructor with parameters without keeping this one would make building a serializer
		/// for the type fail. It sets nothing, so every property starts null and stays null for any
		/// element the input leaves out.
		/// </summary>
		public KantechXmlOperator()
		{ }
		/// <summary>
		/// The string in the attribute, not the property name, decides which element is matched,
		/// and the match is case-sensitive. Renaming the property leaves the XML unchanged, while
		/// editing the string stops existing documents from filling it. An absent element leaves
		/// null, while an element that is present but empty gives an empty string.
		/// </summary>
		[XmlElement("SessionKey")]
		public String SessionKey
		{
			get; set;
		}

		/// <summary>
		/// On serialization a null value here, as in every other mapped property, omits its element
		/// entirely instead of writing an empty one, because IsNullable is left false. So null and
		/// an empty string round-trip differently: only the empty string comes back as an element.
		/// </summary>
		[XmlElement("ConnectionName")]
		public String ConnectionName
		{
			get; set;
		}

		[XmlElement("Hattrix")]
		public String Hattrix
		{
			get; set;
		}

		/// <summary>
		/// Stored as the raw element text even where the content is numeric. Any parsing is the
		/// caller's job, so a blank or non-numeric value fails at that parse, never during
		/// deserialization.
		/// </summary>
		[XmlElement("MaxNameChar")]
		public String MaxNameChar
		{
			get; set;
		}

		/// <summary>
		/// ServerVersion and the two version values that follow are plain strings. A caller
		/// comparing them must parse them first, since ordinal comparison puts "10.0" before "9.0"
		/// because '1' sorts below '9'.
		/// </summary>
		[XmlElement("ServerVersion")]
		public String ServerVersion
		{
			get; set;
		}

		[XmlElement("SmartlinkVersion")]
		public String SmartlinkVersion
		{
			get; set;
		}

		/// <summary>
		/// Like the other version values, nothing here splits or validates the text, so a value in
		/// an unexpected format reaches the caller unchanged.
		/// </summary>
		[XmlElement("SmartServiceVersion")]
		public String SmartServiceVersion
		{
			get; set;
		}

		/// <summary>
		/// SystemID and SystemName are two independent strings; nothing here keeps them consistent
		/// if one is replaced through its public setter.
		/// </summary>
		[XmlElement("SystemID")]
		public String SystemID
		{
			get; set;
		}

		[XmlElement("SystemName")]
		public String SystemName
		{
			get; set;
		}

		/// <summary>
		/// Kept as text with no DateTime conversion, so format and offset are whatever the XML
		/// carries. Any code that parses it decides how it is read, and an empty element gives an
		/// empty string rather than a default date.
		/// </summary>
		[XmlElement("UTCDateTime")]
		public String UTCDateTime
		{
			get; set;
		}

		/// <summary>
		/// Identifiers such as AccountID, MasterAccountID and OperatorID are text, so leading zeros
		/// are kept exactly as they arrive: "007" and "7" compare unequal even though they parse to
		/// the same number.
		/// </summary>
		[XmlElement("AccountID")]
		public String AccountID
		{
			get; set;
		}

		/// <summary>
		/// Stored verbatim; nothing here restricts it to a fixed set of values, so any text the XML
		/// holds is accepted.
		/// </summary>
		[XmlElement("BillingType")]
		public String BillingType
		{
			get; set;
		}

		[XmlElement("MasterAccountID")]
		public String MasterAccountID
		{
			get; set;
		}

		[XmlElement("OperatorID")]
		public String OperatorID
		{
			get; set;
		}

		/// <summary>
		/// Same handling as UTCDateTime: raw text, no parsing, and no check that it is a date at
		/// all.
		/// </summary>
		[XmlElement("LastLogin")]
		public String LastLogin
		{
			get; set;
		}

		/// <summary>
		/// UserName, OperatorName and OperatorEmail are taken exactly as they appear in the XML.
		/// Nothing here trims, validates or normalises them, so an address without an at sign is
		/// accepted as is.
		/// </summary>
		[XmlElement("UserName")]
		public String UserName
		{
			get; set;
		}

		[XmlElement("OperatorName")]
		public String OperatorName
		{
			get; set;
		}

		[XmlElement("OperatorEmail")]
		public String OperatorEmail
		{
			get; set;
		}

		/// <summary>
		/// FirstLanguageLabel and LanguageCode arrive separately; no code here derives one from the
		/// other or checks that they agree.
		/// </summary>
		[XmlElement("FirstLanguageLabel")]
		public String FirstLanguageLabel
		{
			get; set;
		}

		[XmlElement("LanguageCode")]
		public String LanguageCode
		{
			get; set;
		}

		/// <summary>
		/// The security level arrives as an ID string and a name string that are independent. Code
		/// that decides access should pick one of them consistently, since nothing here ties them
		/// together.
		/// </summary>
		[XmlElement("SecurityLevelID")]
		public String SecurityLevelID
		{
			get; set;
		}

		[XmlElement("SecurityLevelName")]
		public String SecurityLevelName
		{
			get; set;
		}

		/// <summary>
		/// FilterID is text like the other identifiers, so any comparison with it is an exact
		/// string match.
		/// </summary>
		[XmlElement("FilterID")]
		public String FilterID
		{
			get; set;
		}

		/// <summary>
		/// This element name keeps its underscore, unlike its neighbours, and must match the XML
		/// exactly. Changing the attribute string to FilterName would leave this property null on
		/// every read of existing documents.
		/// </summary>
		[XmlElement("Filter_Name")]
		public String Filter_Name
		{
			get; set;
		}

		/// <summary>
		/// Flag-like values are kept as the literal text the XML holds. Nothing here maps them to
		/// bool, so a caller must decide which strings count as set, as HasGoPassPermission does
		/// for GoPassRight.
		/// </summary>
		[XmlElement("ResetPassword")]
		public String ResetPassword
		{
			get; set;
		}

		/// <summary>
		/// The Mandatory and Default card type and card filter values are four separate strings.
		/// Nothing here checks that a default agrees with its mandatory counterpart.
		/// </summary>
		[XmlElement("MandatoryCardType")]
		public String MandatoryCardType
		{
			get; set;
		}

		[XmlElement("DefaultCardType")]
		public String DefaultCardType
		{
			get; set;
		}

		[XmlElement("MandatoryCardFilter")]
		public String MandatoryCardFilter
		{
			get; set;
		}

		[XmlElement("DefaultCardFilter")]
		public String DefaultCardFilter
		{
			get; set;
		}

		/// <summary>
		/// Message view and message filter values are mapped one element each, with no dependency
		/// between them in this class.
		/// </summary>
		[XmlElement("AllowChangeMessageView")]
		public String AllowChangeMessageView
		{
			get; set;
		}

		[XmlElement("DefaultMessageFilter")]
		public String DefaultMessageFilter
		{
			get; set;
		}

		/// <summary>
		/// Raw text like MaxNameChar. The code states no unit for it, so a caller converting it to
		/// a time span must take the unit from elsewhere.
		/// </summary>
		[XmlElement("TimeoutDelay")]
		public String TimeoutDelay
		{
			get; set;
		}

		/// <summary>
		/// ActivateBadge, DefaultBadging and RequestBadge are read independently; no combination of
		/// them is evaluated here.
		/// </summary>
		[XmlElement("ActivateBadge")]
		public String ActivateBadge
		{
			get; set;
		}

		[XmlElement("DefaultBadging")]
		public String DefaultBadging
		{
			get; set;
		}

		[XmlElement("RequestBadge")]
		public String RequestBadge
		{
			get; set;
		}

		/// <summary>
		/// Numeric-looking but held as a string; a caller adding to or comparing this count has to
		/// parse it first, and a blank value fails that parse.
		/// </summary>
		[XmlElement("EnrollmentCount")]
		public String EnrollmentCount
		{
			get; set;
		}

		[XmlElement("EnrollmentRight")]
		public String EnrollmentRight
		{
			get; set;
		}

		/// <summary>
		/// Each value ending in Right from here on is raw text. Only GoPassRight has a helper that
		/// turns its text into a bool, so testing any other right means comparing its string
		/// directly, with the same exact, case-sensitive matching that HasGoPassPermission uses.
		/// </summary>
		[XmlElement("AccessLevelRight")]
		public String AccessLevelRight
		{
			get; set;
		}

		[XmlElement("CardRight")]
		public String CardRight
		{
			get; set;
		}

		/// <summary>
		/// The Change*Label values are plain strings in the same flat layout; they are written back
		/// only when non-null.
		/// </summary>
		[XmlElement("ChangeAccountLabel")]
		public String ChangeAccountLabel
		{
			get; set;
		}

		[XmlElement("ChangeCardLabel")]
		public String ChangeCardLabel
		{
			get; set;
		}

		[XmlElement("ChangeClusterLabel")]
		public String ChangeClusterLabel
		{
			get; set;
		}

		[XmlElement("ChangeMasterAccountLabel")]
		public String ChangeMasterAccountLabel
		{
			get; set;
		}

		[XmlElement("ChangeSiteLabel")]
		public String ChangeSiteLabel
		{
			get; set;
		}

		[XmlElement("ClusterRight")]
		public String ClusterRight
		{
			get; set;
		}

		[XmlElement("DeviceControllerRight")]
		public String DeviceControllerRight
		{
			get; set;
		}

		[XmlElement("CSVImportRight")]
		public String CSVImportRight
		{
			get; set;
		}

		[XmlElement("CustomizationRight")]
		public String CustomizationRight
		{
			get; set;
		}

		[XmlElement("DoorExceptionRight")]
		public String DoorExceptionRight
		{
			get; set;
		}

		[XmlElement("DoorOperationRight")]
		public String DoorOperationRight
		{
			get; set;
		}

		[XmlElement("DeviceDoorRight")]
		public String DeviceDoorRight
		{
			get; set;
		}

		/// <summary>
		/// Read like the other right values, as one string per element, with no schedule parsing
		/// here.
		/// </summary>
		[XmlElement("DoorRightUnlockSchedule")]
		public String DoorRightUnlockSchedule
		{
			get; set;
		}

		[XmlElement("ElevatorOperationRight")]
		public String ElevatorOperationRight
		{
			get; set;
		}

		[XmlElement("HolidayRight")]
		public String HolidayRight
		{
			get; set;
		}

		[XmlElement("InputOperationRight")]
		public String InputOperationRight
		{
			get; set;
		}

		[XmlElement("DeviceInputRight")]
		public String DeviceInputRight
		{
			get; set;
		}

		[XmlElement("DeviceOutputRight")]
		public String DeviceOutputRight
		{
			get; set;
		}

		[XmlElement("DeviceRelayRight")]
		public String DeviceRelayRight
		{
			get; set;
		}

		[XmlElement("DeviceSiteRight")]
		public String DeviceSiteRight
		{
			get; set;
		}

		/// <summary>
		/// Not a right despite sitting among them: it maps its own element and is kept as text.
		/// </summary>
		[XmlElement("EmailNotification")]
		public String EmailNotification
		{
			get; set;
		}

		[XmlElement("GatewayRight")]
		public String GatewayRight
		{
			get; set;
		}

		[XmlElement("GraphicRight")]
		public String GraphicRight
		{
			get; set;
		}

		[XmlElement("LastTransactionRight")]
		public String LastTransactionRight
		{
			get; set;
		}

		[XmlElement("OperatorRight")]
		public String OperatorRight
		{
			get; set;
		}

		[XmlElement("PanelComponentRight")]
		public String PanelComponentRight
		{
			get; set;
		}

		[XmlElement("PanelRight")]
		public String PanelRight
		{
			get; set;
		}

		[XmlElement("PrintBadgeRight")]
		public String PrintBadgeRight
		{
			get; set;
		}

		[XmlElement("RelayOperationRight")]
		public String RelayOperationRight
		{
			get; set;
		}

		[XmlElement("ReportRight")]
		public String ReportRight
		{
			get; set;
		}

		[XmlElement("ScheduleRight")]
		public String ScheduleRight
		{
			get; set;
		}

		[XmlElement("SwitchAccountRight")]
		public String SwitchAccountRight
		{
			get; set;
		}

		[XmlElement("TenantListRight")]
		public String TenantListRight
		{
			get; set;
		}

		[XmlElement("URLRight")]
		public String URLRight
		{
			get; set;
		}

		/// <summary>
		/// Menu values from here through ToolMenu are each mapped to one element and are
		/// independent. No property in this class combines them into an overall menu state.
		/// </summary>
		[XmlElement("OperationIntegratedPanelMenu")]
		public String OperationIntegratedPanelMenu
		{
			get; set;
		}

		[XmlElement("ViewDoorAccessList")]
		public String ViewDoorAccessList
		{
			get; set;
		}

		[XmlElement("VideoViewRight")]
		public String VideoViewRight
		{
			get; set;
		}

		/// <summary>
		/// The WEB-prefixed rights keep the capitalisation of their element names exactly, since
		/// the match is case-sensitive. An element spelled WebTools in the XML would not fill
		/// WEBTools.
		/// </summary>
		[XmlElement("WEBExportVideo")]
		public String WEBExportVideo
		{
			get; set;
		}

		[XmlElement("WEBGraphic")]
		public String WEBGraphic
		{
			get; set;
		}

		[XmlElement("WEBLiveVideo")]
		public String WEBLiveVideo
		{
			get; set;
		}

		[XmlElement("WEBPlaybackVideo")]
		public String WEBPlaybackVideo
		{
			get; set;
		}

		[XmlElement("WEBTools")]
		public String WEBTools
		{
			get; set;
		}

		[XmlElement("ConfigurationAccessLevelMenu")]
		public String ConfigurationAccessLevelMenu
		{
			get; set;
		}

		[XmlElement("ConfigurationHolidayMenu")]
		public String ConfigurationHolidayMenu
		{
			get; set;
		}

		[XmlElement("ConfigurationMenu")]
		public String ConfigurationMenu
		{
			get; set;
		}

		[XmlElement("ConfigurationScheduleMenu")]
		public String ConfigurationScheduleMenu
		{
			get; set;
		}

		[XmlElement("ConfigurationUserMenu")]
		public String ConfigurationUserMenu
		{
			get; set;
		}

		[XmlElement("DockviewMenu")]
		public String DockviewMenu
		{
			get; set;
		}

		[XmlElement("HardwareSetupMenu")]
		public String HardwareSetupMenu
		{
			get; set;
		}

		[XmlElement("OperationMenu")]
		public String OperationMenu
		{
			get; set;
		}

		[XmlElement("OperationDoorElevatorMenu")]
		public String OperationDoorElevatorMenu
		{
			get; set;
		}

		[XmlElement("OperationDoorMenu")]
		public String OperationDoorMenu
		{
			get; set;
		}

		[XmlElement("OperationEventMenu")]
		public String OperationEventMenu
		{
			get; set;
		}

		[XmlElement("OperationInputMenu")]
		public String OperationInputMenu
		{
			get; set;
		}

		[XmlElement("OperationRelayMenu")]
		public String OperationRelayMenu
		{
			get; set;
		}

		[XmlElement("OperationMapMenu")]
		public String OperationMapMenu
		{
			get; set;
		}

		[XmlElement("OperationReportMenu")]
		public String OperationReportMenu
		{
			get; set;
		}

		[XmlElement("OperationUserMenu")]
		public String OperationUserMenu
		{
			get; set;
		}

		[XmlElement("OperationVideoMenu")]
		public String OperationVideoMenu
		{
			get; set;
		}

		[XmlElement("ToolMenu")]
		public String ToolMenu
		{
			get; set;
		}

		/// <summary>
		/// The HardwareSetup values for cluster, door, input, relay and site are separate strings
		/// from HardwareSetupMenu above; nothing here makes one depend on another.
		/// </summary>
		[XmlElement("HardwareSetupCluster")]
		public String HardwareSetupCluster
		{
			get; set;
		}

		[XmlElement("HardwareSetupDoor")]
		public String HardwareSetupDoor
		{
			get; set;
		}

		[XmlElement("HardwareSetupInput")]
		public String HardwareSetupInput
		{
			get; set;
		}

		[XmlElement("HardwareSetupRelay")]
		public String HardwareSetupRelay
		{
			get; set;
		}

		[XmlElement("HardwareSetupSite")]
		public String HardwareSetupSite
		{
			get; set;
		}

		/// <summary>
		/// The Hide values, like the HideCardInfo series further down, are strings, so any test
		/// against them compares text exactly. Nothing here normalises case or whitespace.
		/// </summary>
		[XmlElement("HideBadging")]
		public String HideBadging
		{
			get; set;
		}

		[XmlElement("HideCardFilter")]
		public String HideCardFilter
		{
			get; set;
		}

		[XmlElement("HideCardValidation")]
		public String HideCardValidation
		{
			get; set;
		}

		[XmlElement("HideCardType")]
		public String HideCardType
		{
			get; set;
		}

		[XmlElement("HideComment")]
		public String HideComment
		{
			get; set;
		}

		[XmlElement("HideMiscellaneous")]
		public String HideMiscellaneous
		{
			get; set;
		}

		[XmlElement("HidePicture")]
		public String HidePicture
		{
			get; set;
		}

		[XmlElement("HidePin")]
		public String HidePin
		{
			get; set;
		}

		[XmlElement("HidePinContent")]
		public String HidePinContent
		{
			get; set;
		}

		[XmlElement("HideSignature")]
		public String HideSignature
		{
			get; set;
		}

		[XmlElement("HideSupervisor")]
		public String HideSupervisor
		{
			get; set;
		}

		[XmlElement("HideThumbnail")]
		public String HideThumbnail
		{
			get; set;
		}

		[XmlElement("HideUsage")]
		public String HideUsage
		{
			get; set;
		}

		[XmlElement("HideViewAccess")]
		public String HideViewAccess
		{
			get; set;
		}

		[XmlElement("HideViewLast")]
		public String HideViewLast
		{
			get; set;
		}

		/// <summary>
		/// Raw text. A caller using it as a length must parse it and handle a blank or non-numeric
		/// value itself.
		/// </summary>
		[XmlElement("PINLength")]
		public String PINLength
		{
			get; set;
		}

		/// <summary>
		/// If a caller parses this as a fractional number, the culture used for parsing decides how
		/// a decimal separator in the text is read.
		/// </summary>
		[XmlElement("SignaturePenWidth")]
		public String SignaturePenWidth
		{
			get; set;
		}

		/// <summary>
		/// The Exist and Enable values here and below are text flags like the others, read one
		/// element each.
		/// </summary>
		[XmlElement("ExistCredential")]
		public String ExistCredential
		{
			get; set;
		}

		[XmlElement("EnableDoorException")]
		public String EnableDoorException
		{
			get; set;
		}

		[XmlElement("EnhanceSchedule")]
		public String EnhanceSchedule
		{
			get; set;
		}

		[XmlElement("ExtendedSchedule")]
		public String ExtendedSchedule
		{
			get; set;
		}

		/// <summary>
		/// Another numeric-looking value kept as text; a blank or non-numeric value fails only at
		/// the caller's parse.
		/// </summary>
		[XmlElement("MaxWEBMessages")]
		public String MaxWEBMessages
		{
			get; set;
		}

		/// <summary>
		/// Kept as the raw text, not converted to any colour type, so its format is whatever the
		/// XML sends.
		/// </summary>
		[XmlElement("WEBDefaultColor")]
		public String WEBDefaultColor
		{
			get; set;
		}

		[XmlElement("WEBLogoVersion")]
		public String WEBLogoVersion
		{
			get; set;
		}

		[XmlElement("EnableIntrusionUserLink")]
		public String EnableIntrusionUserLink
		{
			get; set;
		}

		[XmlElement("ExistElevator")]
		public String ExistElevator
		{
			get; set;
		}

		[XmlElement("ExistIntegratedPanel")]
		public String ExistIntegratedPanel
		{
			get; set;
		}

		[XmlElement("ShowIntegrationPackage")]
		public String ShowIntegrationPackage
		{
			get; set;
		}

		[XmlElement("ShowVideoPackage")]
		public String ShowVideoPackage
		{
			get; set;
		}

		/// <summary>
		/// Stored verbatim; nothing here interprets it.
		/// </summary>
		[XmlElement("SiteAssignationProperty")]
		public String SiteAssignationProperty
		{
			get; set;
		}

		/// <summary>
		/// CardNumber1 to CardNumber5 are separate properties rather than an array because each
		/// needs its own element name. Code wanting the Nth value must pick the property by name or
		/// by reflection. A sixth numbered element in the XML would be skipped by XmlSerializer
		/// without an error until a property is added for it.
		/// </summary>
		[XmlElement("CardNumber1")]
		public String CardNumber1
		{
			get; set;
		}

		[XmlElement("CardNumber2")]
		public String CardNumber2
		{
			get; set;
		}

		[XmlElement("CardNumber3")]
		public String CardNumber3
		{
			get; set;
		}

		[XmlElement("CardNumber4")]
		public String CardNumber4
		{
			get; set;
		}

		[XmlElement("CardNumber5")]
		public String CardNumber5
		{
			get; set;
		}

		/// <summary>
		/// LabelCardInfo runs from 1 to 40, as do CardInfoType, MandatoryCardInfo and HideCardInfo
		/// below. An element numbered 41 or higher matches no property and is skipped without an
		/// error, so a larger set in the input is cut off at 40 here.
		/// </summary>
		[XmlElement("LabelCardInfo1")]
		public String LabelCardInfo1
		{
			get; set;
		}

		[XmlElement("LabelCardInfo2")]
		public String LabelCardInfo2
		{
			get; set;
		}

		[XmlElement("LabelCardInfo3")]
		public String LabelCardInfo3
		{
			get; set;
		}

		[XmlElement("LabelCardInfo4")]
		public String LabelCardInfo4
		{
			get; set;
		}

		[XmlElement("LabelCardInfo5")]
		public String LabelCardInfo5
		{
			get; set;
		}

		[XmlElement("LabelCardInfo6")]
		public String LabelCardInfo6
		{
			get; set;
		}

		[XmlElement("LabelCardInfo7")]
		public String LabelCardInfo7
		{
			get; set;
		}

		[XmlElement("LabelCardInfo8")]
		public String LabelCardInfo8
		{
			get; set;
		}

		[XmlElement("LabelCardInfo9")]
		public String LabelCardInfo9
		{
			get; set;
		}

		[XmlElement("LabelCardInfo10")]
		public String LabelCardInfo10
		{
			get; set;
		}

		[XmlElement("LabelCardInfo11")]
		public String LabelCardInfo11
		{
			get; set;
		}

		[XmlElement("LabelCardInfo12")]
		public String LabelCardInfo12
		{
			get; set;
		}

		[XmlElement("LabelCardInfo13")]
		public String LabelCardInfo13
		{
			get; set;
		}

		[XmlElement("LabelCardInfo14")]
		public String LabelCardInfo14
		{
			get; set;
		}

		[XmlElement("LabelCardInfo15")]
		public String LabelCardInfo15
		{
			get; set;
		}

		[XmlElement("LabelCardInfo16")]
		public String LabelCardInfo16
		{
			get; set;
		}

		[XmlElement("LabelCardInfo17")]
		public String LabelCardInfo17
		{
			get; set;
		}

		[XmlElement("LabelCardInfo18")]
		public String LabelCardInfo18
		{
			get; set;
		}

		[XmlElement("LabelCardInfo19")]
		public String LabelCardInfo19
		{
			get; set;
		}

		[XmlElement("LabelCardInfo20")]
		public String LabelCardInfo20
		{
			get; set;
		}

		[XmlElement("LabelCardInfo21")]
		public String LabelCardInfo21
		{
			get; set;
		}

		[XmlElement("LabelCardInfo22")]
		public String LabelCardInfo22
		{
			get; set;
		}

		[XmlElement("LabelCardInfo23")]
		public String LabelCardInfo23
		{
			get; set;
		}

		[XmlElement("LabelCardInfo24")]
		public String LabelCardInfo24
		{
			get; set;
		}

		[XmlElement("LabelCardInfo25")]
		public String LabelCardInfo25
		{
			get; set;
		}

		[XmlElement("LabelCardInfo26")]
		public String LabelCardInfo26
		{
			get; set;
		}

		[XmlElement("LabelCardInfo27")]
		public String LabelCardInfo27
		{
			get; set;
		}

		[XmlElement("LabelCardInfo28")]
		public String LabelCardInfo28
		{
			get; set;
		}

		[XmlElement("LabelCardInfo29")]
		public String LabelCardInfo29
		{
			get; set;
		}

		[XmlElement("LabelCardInfo30")]
		public String LabelCardInfo30
		{
			get; set;
		}

		[XmlElement("LabelCardInfo31")]
		public String LabelCardInfo31
		{
			get; set;
		}

		[XmlElement("LabelCardInfo32")]
		public String LabelCardInfo32
		{
			get; set;
		}

		[XmlElement("LabelCardInfo33")]
		public String LabelCardInfo33
		{
			get; set;
		}

		[XmlElement("LabelCardInfo34")]
		public String LabelCardInfo34
		{
			get; set;
		}

		[XmlElement("LabelCardInfo35")]
		public String LabelCardInfo35
		{
			get; set;
		}

		[XmlElement("LabelCardInfo36")]
		public String LabelCardInfo36
		{
			get; set;
		}

		[XmlElement("LabelCardInfo37")]
		public String LabelCardInfo37
		{
			get; set;
		}

		[XmlElement("LabelCardInfo38")]
		public String LabelCardInfo38
		{
			get; set;
		}

		[XmlElement("LabelCardInfo39")]
		public String LabelCardInfo39
		{
			get; set;
		}

		[XmlElement("LabelCardInfo40")]
		public String LabelCardInfo40
		{
			get; set;
		}

		/// <summary>
		/// Numbered 1 to 40 like LabelCardInfo. Nothing in this class links index N of one series
		/// to index N of another, so any pairing is up to the caller.
		/// </summary>
		[XmlElement("CardInfoType1")]
		public String CardInfoType1
		{
			get; set;
		}

		[XmlElement("CardInfoType2")]
		public String CardInfoType2
		{
			get; set;
		}

		[XmlElement("CardInfoType3")]
		public String CardInfoType3
		{
			get; set;
		}

		[XmlElement("CardInfoType4")]
		public String CardInfoType4
		{
			get; set;
		}

		[XmlElement("CardInfoType5")]
		public String CardInfoType5
		{
			get; set;
		}

		[XmlElement("CardInfoType6")]
		public String CardInfoType6
		{
			get; set;
		}

		[XmlElement("CardInfoType7")]
		public String CardInfoType7
		{
			get; set;
		}

		[XmlElement("CardInfoType8")]
		public String CardInfoType8
		{
			get; set;
		}

		[XmlElement("CardInfoType9")]
		public String CardInfoType9
		{
			get; set;
		}

		[XmlElement("CardInfoType10")]
		public String CardInfoType10
		{
			get; set;
		}

		[XmlElement("CardInfoType11")]
		public String CardInfoType11
		{
			get; set;
		}

		[XmlElement("CardInfoType12")]
		public String CardInfoType12
		{
			get; set;
		}

		[XmlElement("CardInfoType13")]
		public String CardInfoType13
		{
			get; set;
		}

		[XmlElement("CardInfoType14")]
		public String CardInfoType14
		{
			get; set;
		}

		[XmlElement("CardInfoType15")]
		public String CardInfoType15
		{
			get; set;
		}

		[XmlElement("CardInfoType16")]
		public String CardInfoType16
		{
			get; set;
		}

		[XmlElement("CardInfoType17")]
		public String CardInfoType17
		{
			get; set;
		}

		[XmlElement("CardInfoType18")]
		public String CardInfoType18
		{
			get; set;
		}

		[XmlElement("CardInfoType19")]
		public String CardInfoType19
		{
			get; set;
		}

		[XmlElement("CardInfoType20")]
		public String CardInfoType20
		{
			get; set;
		}

		[XmlElement("CardInfoType21")]
		public String CardInfoType21
		{
			get; set;
		}

		[XmlElement("CardInfoType22")]
		public String CardInfoType22
		{
			get; set;
		}

		[XmlElement("CardInfoType23")]
		public String CardInfoType23
		{
			get; set;
		}

		[XmlElement("CardInfoType24")]
		public String CardInfoType24
		{
			get; set;
		}

		[XmlElement("CardInfoType25")]
		public String CardInfoType25
		{
			get; set;
		}

		[XmlElement("CardInfoType26")]
		public String CardInfoType26
		{
			get; set;
		}

		[XmlElement("CardInfoType27")]
		public String CardInfoType27
		{
			get; set;
		}

		[XmlElement("CardInfoType28")]
		public String CardInfoType28
		{
			get; set;
		}

		[XmlElement("CardInfoType29")]
		public String CardInfoType29
		{
			get; set;
		}

		[XmlElement("CardInfoType30")]
		public String CardInfoType30
		{
			get; set;
		}

		[XmlElement("CardInfoType31")]
		public String CardInfoType31
		{
			get; set;
		}

		[XmlElement("CardInfoType32")]
		public String CardInfoType32
		{
			get; set;
		}

		[XmlElement("CardInfoType33")]
		public String CardInfoType33
		{
			get; set;
		}

		[XmlElement("CardInfoType34")]
		public String CardInfoType34
		{
			get; set;
		}

		[XmlElement("CardInfoType35")]
		public String CardInfoType35
		{
			get; set;
		}

		[XmlElement("CardInfoType36")]
		public String CardInfoType36
		{
			get; set;
		}

		[XmlElement("CardInfoType37")]
		public String CardInfoType37
		{
			get; set;
		}

		[XmlElement("CardInfoType38")]
		public String CardInfoType38
		{
			get; set;
		}

		[XmlElement("CardInfoType39")]
		public String CardInfoType39
		{
			get; set;
		}

		[XmlElement("CardInfoType40")]
		public String CardInfoType40
		{
			get; set;
		}

		/// <summary>
		/// MandatoryCardInfo1 to MandatoryCardInfo40 are text like every other value; nothing here
		/// checks them against the matching LabelCardInfo or HideCardInfo entries.
		/// </summary>
		[XmlElement("MandatoryCardInfo1")]
		public String MandatoryCardInfo1
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo2")]
		public String MandatoryCardInfo2
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo3")]
		public String MandatoryCardInfo3
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo4")]
		public String MandatoryCardInfo4
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo5")]
		public String MandatoryCardInfo5
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo6")]
		public String MandatoryCardInfo6
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo7")]
		public String MandatoryCardInfo7
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo8")]
		public String MandatoryCardInfo8
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo9")]
		public String MandatoryCardInfo9
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo10")]
		public String MandatoryCardInfo10
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo11")]
		public String MandatoryCardInfo11
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo12")]
		public String MandatoryCardInfo12
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo13")]
		public String MandatoryCardInfo13
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo14")]
		public String MandatoryCardInfo14
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo15")]
		public String MandatoryCardInfo15
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo16")]
		public String MandatoryCardInfo16
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo17")]
		public String MandatoryCardInfo17
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo18")]
		public String MandatoryCardInfo18
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo19")]
		public String MandatoryCardInfo19
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo20")]
		public String MandatoryCardInfo20
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo21")]
		public String MandatoryCardInfo21
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo22")]
		public String MandatoryCardInfo22
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo23")]
		public String MandatoryCardInfo23
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo24")]
		public String MandatoryCardInfo24
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo25")]
		public String MandatoryCardInfo25
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo26")]
		public String MandatoryCardInfo26
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo27")]
		public String MandatoryCardInfo27
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo28")]
		public String MandatoryCardInfo28
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo29")]
		public String MandatoryCardInfo29
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo30")]
		public String MandatoryCardInfo30
		{
			get; set;
		}
		[XmlElement("MandatoryCardInfo31")]
		public String MandatoryCardInfo31
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo32")]
		public String MandatoryCardInfo32
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo33")]
		public String MandatoryCardInfo33
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo34")]
		public String MandatoryCardInfo34
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo35")]
		public String MandatoryCardInfo35
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo36")]
		public String MandatoryCardInfo36
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo37")]
		public String MandatoryCardInfo37
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo38")]
		public String MandatoryCardInfo38
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo39")]
		public String MandatoryCardInfo39
		{
			get; set;
		}

		[XmlElement("MandatoryCardInfo40")]
		public String MandatoryCardInfo40
		{
			get; set;
		}

		/// <summary>
		/// MandatoryCardNumber runs from 1 to 5, the same count as the CardNumber series; extending
		/// one series does not extend the other.
		/// </summary>
		[XmlElement("MandatoryCardNumber1")]
		public String MandatoryCardNumber1
		{
			get; set;
		}

		[XmlElement("MandatoryCardNumber2")]
		public String MandatoryCardNumber2
		{
			get; set;
		}

		[XmlElement("MandatoryCardNumber3")]
		public String MandatoryCardNumber3
		{
			get; set;
		}

		[XmlElement("MandatoryCardNumber4")]
		public String MandatoryCardNumber4
		{
			get; set;
		}

		[XmlElement("MandatoryCardNumber5")]
		public String MandatoryCardNumber5
		{
			get; set;
		}

		/// <summary>
		/// HideCardInfo1 to HideCardInfo40 follow the same 40-entry limit as the other card info
		/// series.
		/// </summary>
		[XmlElement("HideCardInfo1")]
		public String HideCardInfo1
		{
			get; set;
		}

		[XmlElement("HideCardInfo2")]
		public String HideCardInfo2
		{
			get; set;
		}

		[XmlElement("HideCardInfo3")]
		public String HideCardInfo3
		{
			get; set;
		}

		[XmlElement("HideCardInfo4")]
		public String HideCardInfo4
		{
			get; set;
		}

		[XmlElement("HideCardInfo5")]
		public String HideCardInfo5
		{
			get; set;
		}

		[XmlElement("HideCardInfo6")]
		public String HideCardInfo6
		{
			get; set;
		}

		[XmlElement("HideCardInfo7")]
		public String HideCardInfo7
		{
			get; set;
		}

		[XmlElement("HideCardInfo8")]
		public String HideCardInfo8
		{
			get; set;
		}

		[XmlElement("HideCardInfo9")]
		public String HideCardInfo9
		{
			get; set;
		}

		[XmlElement("HideCardInfo10")]
		public String HideCardInfo10
		{
			get; set;
		}

		[XmlElement("HideCardInfo11")]
		public String HideCardInfo11
		{
			get; set;
		}

		[XmlElement("HideCardInfo12")]
		public String HideCardInfo12
		{
			get; set;
		}

		[XmlElement("HideCardInfo13")]
		public String HideCardInfo13
		{
			get; set;
		}

		[XmlElement("HideCardInfo14")]
		public String HideCardInfo14
		{
			get; set;
		}

		[XmlElement("HideCardInfo15")]
		public String HideCardInfo15
		{
			get; set;
		}

		[XmlElement("HideCardInfo16")]
		public String HideCardInfo16
		{
			get; set;
		}

		[XmlElement("HideCardInfo17")]
		public String HideCardInfo17
		{
			get; set;
		}

		[XmlElement("HideCardInfo18")]
		public String HideCardInfo18
		{
			get; set;
		}

		[XmlElement("HideCardInfo19")]
		public String HideCardInfo19
		{
			get; set;
		}

		[XmlElement("HideCardInfo20")]
		public String HideCardInfo20
		{
			get; set;
		}
		[XmlElement("HideCardInfo21")]
		public String HideCardInfo21
		{
			get; set;
		}

		[XmlElement("HideCardInfo22")]
		public String HideCardInfo22
		{
			get; set;
		}

		[XmlElement("HideCardInfo23")]
		public String HideCardInfo23
		{
			get; set;
		}

		[XmlElement("HideCardInfo24")]
		public String HideCardInfo24
		{
			get; set;
		}

		[XmlElement("HideCardInfo25")]
		public String HideCardInfo25
		{
			get; set;
		}

		[XmlElement("HideCardInfo26")]
		public String HideCardInfo26
		{
			get; set;
		}

		[XmlElement("HideCardInfo27")]
		public String HideCardInfo27
		{
			get; set;
		}

		[XmlElement("HideCardInfo28")]
		public String HideCardInfo28
		{
			get; set;
		}

		[XmlElement("HideCardInfo29")]
		public String HideCardInfo29
		{
			get; set;
		}

		[XmlElement("HideCardInfo30")]
		public String HideCardInfo30
		{
			get; set;
		}

		[XmlElement("HideCardInfo31")]
		public String HideCardInfo31
		{
			get; set;
		}

		[XmlElement("HideCardInfo32")]
		public String HideCardInfo32
		{
			get; set;
		}

		[XmlElement("HideCardInfo33")]
		public String HideCardInfo33
		{
			get; set;
		}

		[XmlElement("HideCardInfo34")]
		public String HideCardInfo34
		{
			get; set;
		}

		[XmlElement("HideCardInfo35")]
		public String HideCardInfo35
		{
			get; set;
		}

		[XmlElement("HideCardInfo36")]
		public String HideCardInfo36
		{
			get; set;
		}

		[XmlElement("HideCardInfo37")]
		public String HideCardInfo37
		{
			get; set;
		}

		[XmlElement("HideCardInfo38")]
		public String HideCardInfo38
		{
			get; set;
		}

		[XmlElement("HideCardInfo39")]
		public String HideCardInfo39
		{
			get; set;
		}

		[XmlElement("HideCardInfo40")]
		public String HideCardInfo40
		{
			get; set;
		}

		/// <summary>
		/// AccountInfo, ClusterInfo and SiteInfo each run from 1 to 20, half the length of the card
		/// info series. An element numbered 21 or higher in any of these is skipped without an
		/// error.
		/// </summary>
		[XmlElement("AccountInfo1")]
		public String AccountInfo1
		{
			get; set;
		}

		[XmlElement("AccountInfo2")]
		public String AccountInfo2
		{
			get; set;
		}

		[XmlElement("AccountInfo3")]
		public String AccountInfo3
		{
			get; set;
		}

		[XmlElement("AccountInfo4")]
		public String AccountInfo4
		{
			get; set;
		}

		[XmlElement("AccountInfo5")]
		public String AccountInfo5
		{
			get; set;
		}

		[XmlElement("AccountInfo6")]
		public String AccountInfo6
		{
			get; set;
		}

		[XmlElement("AccountInfo7")]
		public String AccountInfo7
		{
			get; set;
		}

		[XmlElement("AccountInfo8")]
		public String AccountInfo8
		{
			get; set;
		}

		[XmlElement("AccountInfo9")]
		public String AccountInfo9
		{
			get; set;
		}

		[XmlElement("AccountInfo10")]
		public String AccountInfo10
		{
			get; set;
		}

		[XmlElement("AccountInfo11")]
		public String AccountInfo11
		{
			get; set;
		}

		[XmlElement("AccountInfo12")]
		public String AccountInfo12
		{
			get; set;
		}

		[XmlElement("AccountInfo13")]
		public String AccountInfo13
		{
			get; set;
		}

		[XmlElement("AccountInfo14")]
		public String AccountInfo14
		{
			get; set;
		}

		[XmlElement("AccountInfo15")]
		public String AccountInfo15
		{
			get; set;
		}

		[XmlElement("AccountInfo16")]
		public String AccountInfo16
		{
			get; set;
		}

		[XmlElement("AccountInfo17")]
		public String AccountInfo17
		{
			get; set;
		}

		[XmlElement("AccountInfo18")]
		public String AccountInfo18
		{
			get; set;
		}

		[XmlElement("AccountInfo19")]
		public String AccountInfo19
		{
			get; set;
		}

		[XmlElement("AccountInfo20")]
		public String AccountInfo20
		{
			get; set;
		}

		/// <summary>
		/// ClusterInfo1 to ClusterInfo20 map one element each, with the same rules as AccountInfo.
		/// </summary>
		[XmlElement("ClusterInfo1")]
		public String ClusterInfo1
		{
			get; set;
		}

		[XmlElement("ClusterInfo2")]
		public String ClusterInfo2
		{
			get; set;
		}

		[XmlElement("ClusterInfo3")]
		public String ClusterInfo3
		{
			get; set;
		}

		[XmlElement("ClusterInfo4")]
		public String ClusterInfo4
		{
			get; set;
		}

		[XmlElement("ClusterInfo5")]
		public String ClusterInfo5
		{
			get; set;
		}

		[XmlElement("ClusterInfo6")]
		public String ClusterInfo6
		{
			get; set;
		}

		[XmlElement("ClusterInfo7")]
		public String ClusterInfo7
		{
			get; set;
		}

		[XmlElement("ClusterInfo8")]
		public String ClusterInfo8
		{
			get; set;
		}

		[XmlElement("ClusterInfo9")]
		public String ClusterInfo9
		{
			get; set;
		}

		[XmlElement("ClusterInfo10")]
		public String ClusterInfo10
		{
			get; set;
		}

		[XmlElement("ClusterInfo11")]
		public String ClusterInfo11
		{
			get; set;
		}

		[XmlElement("ClusterInfo12")]
		public String ClusterInfo12
		{
			get; set;
		}

		[XmlElement("ClusterInfo13")]
		public String ClusterInfo13
		{
			get; set;
		}

		[XmlElement("ClusterInfo14")]
		public String ClusterInfo14
		{
			get; set;
		}

		[XmlElement("ClusterInfo15")]
		public String ClusterInfo15
		{
			get; set;
		}

		[XmlElement("ClusterInfo16")]
		public String ClusterInfo16
		{
			get; set;
		}

		[XmlElement("ClusterInfo17")]
		public String ClusterInfo17
		{
			get; set;
		}

		[XmlElement("ClusterInfo18")]
		public String ClusterInfo18
		{
			get; set;
		}

		[XmlElement("ClusterInfo19")]
		public String ClusterInfo19
		{
			get; set;
		}

		[XmlElement("ClusterInfo20")]
		public String ClusterInfo20
		{
			get; set;
		}

		/// <summary>
		/// SiteInfo1 to SiteInfo20 end the numbered series; every value after this point is a
		/// single named element again.
		/// </summary>
		[XmlElement("SiteInfo1")]
		public String SiteInfo1
		{
			get; set;
		}

		[XmlElement("SiteInfo2")]
		public String SiteInfo2
		{
			get; set;
		}

		[XmlElement("SiteInfo3")]
		public String SiteInfo3
		{
			get; set;
		}

		[XmlElement("SiteInfo4")]
		public String SiteInfo4
		{
			get; set;
		}

		[XmlElement("SiteInfo5")]
		public String SiteInfo5
		{
			get; set;
		}

		[XmlElement("SiteInfo6")]
		public String SiteInfo6
		{
			get; set;
		}

		[XmlElement("SiteInfo7")]
		public String SiteInfo7
		{
			get; set;
		}

		[XmlElement("SiteInfo8")]
		public String SiteInfo8
		{
			get; set;
		}

		[XmlElement("SiteInfo9")]
		public String SiteInfo9
		{
			get; set;
		}

		[XmlElement("SiteInfo10")]
		public String SiteInfo10
		{
			get; set;
		}

		[XmlElement("SiteInfo11")]
		public String SiteInfo11
		{
			get; set;
		}

		[XmlElement("SiteInfo12")]
		public String SiteInfo12
		{
			get; set;
		}

		[XmlElement("SiteInfo13")]
		public String SiteInfo13
		{
			get; set;
		}

		[XmlElement("SiteInfo14")]
		public String SiteInfo14
		{
			get; set;
		}

		[XmlElement("SiteInfo15")]
		public String SiteInfo15
		{
			get; set;
		}

		[XmlElement("SiteInfo16")]
		public String SiteInfo16
		{
			get; set;
		}

		[XmlElement("SiteInfo17")]
		public String SiteInfo17
		{
			get; set;
		}

		[XmlElement("SiteInfo18")]
		public String SiteInfo18
		{
			get; set;
		}

		[XmlElement("SiteInfo19")]
		public String SiteInfo19
		{
			get; set;
		}

		[XmlElement("SiteInfo20")]
		public String SiteInfo20
		{
			get; set;
		}

		/// <summary>
		/// Stored verbatim like the other flags; it is spelled exactly as its element name, and
		/// nothing here interprets it.
		/// </summary>
		[XmlElement("AllowKTLite")]
		public String AllowKTLite
		{
			get; set;
		}

		[XmlElement("BypassREXMessageScheduleActivated")]
		public String BypassREXMessageScheduleActivated
		{
			get; set;
		}

		[XmlElement("DeviceAssociationRight")]
		public String DeviceAssociationRight
		{
			get; set;
		}

		[XmlElement("ReportTemplateRight")]
		public String ReportTemplateRight
		{
			get; set;
		}

		[XmlElement("CommissioningRight")]
		public String CommissioningRight
		{
			get; set;
		}

		[XmlElement("ControllerOperationRight")]
		public String ControllerOperationRight
		{
			get; set;
		}

		[XmlElement("OutputOperationRight")]
		public String OutputOperationRight
		{
			get; set;
		}

		/// <summary>
		/// This is the only mapped value that code in this class reads. HasGoPassPermission tests
		/// it, so changing this element name or the strings the XML uses for it changes that
		/// result.
		/// </summary>
		[XmlElement("GoPassRight")]
		public String GoPassRight
		{
			get; set;
		}

		/// <summary>
		/// Has only a getter, so XmlSerializer neither writes nor reads it. It is recomputed from
		/// GoPassRight on every access and so follows any later change to that property. It returns
		/// true only for the exact strings "AccessPermitted" or "127".
		/// </summary>
		public bool HasGoPassPermission
		{
			get
			{
				// The null-or-empty test short-circuits first. The two equality checks are exact
				// ordinal matches with no trimming or case folding, and either literal alone is
				// enough: "127" gives true, while "accesspermitted" or " 127" gives false.
				if ((!string.IsNullOrEmpty(GoPassRight)) &&
					(GoPassRight == "AccessPermitted" || GoPassRight == "127"))
				{
					return true;
				}
				// Reached for null, empty and every other text, including other numbers such as
				// "128" or "0".
				return false;
			}
		}
	}
}
