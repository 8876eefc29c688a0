/*
 * Interfaces that model an alarm panel as a tree of wrappers. A system holds a list of centrals,
 * each central holds zone and partition collections, and outputs sit in their own collection.
 * Every level carries its own settable ISourceAlarmSystem, and nothing in these interfaces passes
 * it from parent to child, so an implementation has to assign it on each object.
 * ISourceAlarmSystem addresses partitions, zones and outputs by integer index and returns nothing
 * from its commands. The wrapper methods such as Arm, Bypass, Set and ResetAlarms return bool
 * instead.
 */
using System.Collections.Generic;
using Quasaren.Common.Structs.Devices.Alarm;

namespace Quasaren.Common.Interfaces.Devices.Alarm
{
    public interface IDeviceCentral
    {
        IDeviceZoneCollection DeviceZoneCollection { get; }
        IDevicePartitionCollection DevicePartitionCollection { get; }
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
        StructCentralAll Data { get; set; }
        StructCentralCheck Check { get; set; }
        bool IsChangedCheckCentral { get; }
        bool IsChangedDVSCheckStatusLinii { get; }
        bool IsChangedDVSCheckStatusPodsystemow { get; }
        bool IsChangedDVSCheckStatusAlarmow { get; }
        bool IsChangedDVSCheckStatusUsterek { get; }
        bool IsChangedDVSCheckOpisyObiektu { get; }
        bool ResetAlarms();
        /// <summary>
        /// The output is identified by both a partition index and an output index, the same pair of
        /// arguments that ISourceAlarmSystem.ChangeOutputState takes.
        /// </summary>
        bool SetCommandOutput(int partitionIdx, int outputIdx);
        IDevice Owner { get; }
    }

    public interface IDeviceOutput
    {
        bool Hidden { get; set; }
        bool Connected { get; set; }
        bool IsOn { get; set; }
        bool Set(bool state);
        int Num { get; set; }
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
    }

    public interface IDeviceOutputCollection
    {
        List<IDeviceOutput> DeviceOutputList { get; }
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
    }

    public interface IDevicePartition
    {
        bool Hidden { get; set; }
        StructPartition PartitionData { get; set; }
        bool Arm();
        bool DisArm();
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
    }

    public interface IDevicePartitionCollection
    {
        List<IDevicePartition> DevicePartitionList { get; }
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
    }

    public interface IDeviceSystem
    {
        List<IDeviceCentral> CentralList { get; }
        bool AddCentral(StructCentralAll dataCentral);
        bool DeleteCentral(StructCentralAll dataCentral);
        string Check { get; set; }
        bool IsCheckChanged { get; }
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
    }

    public interface IDeviceZone
    {
        bool Hidden { get; set; }
        /// <summary>
        /// StructZone is a struct, so the getter returns a copy. To change one field, read the
        /// value, edit the copy and assign it back.
        /// </summary>
        StructZone ZoneData { get; set; }
        bool Bypass();
        bool UnBypass();
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
    }

    public interface IDeviceZoneCollection
    {
        List<IDeviceZone> DeviceZoneList { get; }
        ISourceAlarmSystem SourceAlarmSystem { get; set; }
    }

    public interface ISourceAlarmSystem
    {
        void GetSystemState();
        void ArmPartition(int idx);
        void DisarmPartition(int idx);
        void BypassZone(int idx);
        void UnBypassZone(int idx);
        void ChangeOutputState(int partitionIdx, int outputIdx);
        bool Connect();
        bool Disconect();
    }
}
