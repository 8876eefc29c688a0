using Calteto.Messages;
using Calteto.Enums;

namespace Calteto.Peripheral
{
	/// <summary>
	/// Online status of one door, with codes cast to enums.
	/// </summary>
	public class OnlineDoor
	{
		//constructor
		public OnlineDoor(){
			
		}
		
		// DoorID
		public string DoorID {get;set;}
		
		// DoorType
		public DoorType DoorType {get;set;}
		
		// Communication status
		public CommunicationStatus CommStatus {get;set;}
		
		// Door status
		public DoorStatus DoorStatus {get;set;}
		
		// Battery status
		public BatteryStatus BatteryStatus {get;set;}
		
		// Tamper status
		public TamperStatus TamperStatus {get;set;}
	}
}
