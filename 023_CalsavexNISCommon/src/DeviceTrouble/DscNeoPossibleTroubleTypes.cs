/*
 * Keeps a fixed, private list of TroubleType values and gives callers their names as a string
 * array.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using System.Linq;
namespace Calsavex.NIS.Common.DeviceTrouble
{
	public static class DscNeoPossibleTroubleTypes
	{
		/// <summary>
		/// Order here is the order of the returned strings; a value listed twice would appear
		/// twice.
		/// </summary>
		private static TroubleType[] possible = new TroubleType[]
		{
			TroubleType.TLMTelephoneLineMonitoringTrouble,
			TroubleType.DeviceACTrouble,
			TroubleType.BellTrouble,
			TroubleType.RFJamTrouble,
			TroubleType.ModuleAUXTrouble,
			TroubleType.Time_DateTrouble,
			TroubleType.ModuleLowBatteryTrouble,
			TroubleType.ModuleBatteryMissingTrouble,
			TroubleType.ModuleBatteryChargerTrouble,
			TroubleType.SmokeTrouble,
			TroubleType.DeviceTamper,
			TroubleType.DeviceFault,
			TroubleType.DeviceLowBattery,
			TroubleType.DeviceDelinquency,
			TroubleType.RFDeviceNotNetworked,
			TroubleType.ModuleBusLowVoltageTrouble,
			TroubleType.ModuleSupervisoryTrouble,
			TroubleType.ModuleTamper,
			TroubleType.SIMLockTrouble,
			TroubleType.GSMTrouble,
			TroubleType.EthernetTrouble,
			TroubleType.ConfigurationTrouble,
			TroubleType.RadioSIMFailure,
			TroubleType.AllReceiverNotAvailableStatus,
			TroubleType.AllReceiverSupervisionTrouble
		};

		public static string[] generateTroubleTypes()
		{
			// Each enum value's ToString gives its member name, such as "BellTrouble"; ToArray
			// builds a new array per call, so callers cannot change this list.
			return possible.Select(x => x.ToString()).ToArray();
		}
	}
}
