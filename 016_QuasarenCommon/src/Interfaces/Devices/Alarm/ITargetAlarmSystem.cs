/*
 * Write-side contract for mirroring alarm panel state, where each setter pushes one flag and
 * returns a bool. Partition setters take a partition index and zone setters a zone index.
 * Panel-wide trouble setters take only the new state, and a few of them also take a number.
 * PartitionInAlarm is the only member that reads state back, and BadUserPassword is the only one
 * that takes no arguments and returns nothing.
 */
using Quasaren.Common.Enums.Devices.Alarm;

namespace Quasaren.Common.Interfaces.Devices.Alarm
{
    public interface ITargetAlarmSystem
    {
        bool PartitionInAlarm(int partIdx);
        bool SetPartitionAlarm(int partIdx, bool alarm);
        bool SetPartitionArmed(int partIdx, bool armed);
        bool SetPartitionReady(int partIdx, bool ready);
        bool SetPartitionFault(int partIdx, bool fault);
        bool SetPartitionTamper(int partIdx, bool trouble);
        bool SetPartitionPKeyAlarm(int partIdx, bool pKeyAlarm);
        bool SetPartitionFKeyAlarm(int partIdx, bool fKeyAlarm);
        bool SetPartitionAKeyAlarm(int partIdx, bool aKeyAlarm);
        bool SetPartitionExitDelay(int partIdx, bool exitDelay);
        bool SetPartitionEntryDelay(int partIdx, bool entryDelay);
        bool SetPartitionName(int partIdx, string name);

        bool SetZoneOpen(int zoneIdx, bool open);
        bool SetZoneBypassed(int zoneIdx, bool bypassed);
        bool SetZoneTamper(int zoneIdx, bool tamper);
        bool SetZoneFault(int zoneIdx, bool fault);
        bool SetZoneAlarm(int zoneIdx, bool alarm);
        bool SetZoneLowBattery(int zoneIdx, bool lowBattery);
        bool SetZoneDoorOpenTooLongAlarm(int zoneIdx, bool doorOpenToLongAlarm);
        bool SetZoneDoorForcedAlarm(int zoneIdx, bool doorForcedAlarm);
        bool SetZoneName(int partIdx, string name);

        bool SetCentralState(StatusCentral status);
        /// <summary>
        /// SetWirelessLowBattery, SetHKeypadLowBattery and SetDuressAlarm put the state first and
        /// the number second. This is the reverse of the index-first order used by the partition
        /// and zone setters.
        /// </summary>
        bool SetWirelessLowBattery(bool state, int num);
        bool SetHKeypadLowBattery(bool state, int num);
        bool SetWaterFlowTrouble(bool state);
        bool SetTLMTroubleLine2(bool state);
        bool SetTLMTroubleLine1(bool state);
        bool SetAUX(bool state);
        bool SetHomeAutomotionTrouble(bool state);
        bool SetGroundFault(bool state);
        bool SetGeneralSystemTrouble(bool state);
        bool SetGeneralSystemTamper(bool state);
        bool SetGeneralModuleComFault(bool state);
        bool SetFTCTrouble(bool state);
        bool SetCombusTrouble(bool state);
        bool SetBatteryTrouble(bool state);
        bool SetACTrouble(bool state);
        bool SetWire2SmokeTrouble(bool state);
        bool SetBELLTrouble(bool state);
        bool SetFireTrouble(bool state);
        bool SetCurrDateTime(bool state);
        bool SetBrakKomunikacjiSerialport(bool state);
        /// <summary>
        /// SetPort takes a string rather than a bool, unlike the trouble setters around it.
        /// </summary>
        bool SetPort(string port);
        bool SetUsterkaKomunikacji(bool state);
        void BadUserPassword();
        bool SetWire2SmokeAlarm(bool state);
        bool SetWaterflowAlarm(bool state);
        bool SetPKeyAlarm(bool state);
        bool SetFKeyAlarm(bool state);
        bool SetAKeyAlarm(bool state);
        bool SetDuressAlarm(bool state, int num);
    }
}
