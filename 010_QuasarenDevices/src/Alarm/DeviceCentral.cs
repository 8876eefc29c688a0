/*
 * Models an alarm control panel as a device that holds a central data record, plus one partition
 * and one zone object for each configured slot, all built in the constructors and numbered from 1.
 * IsAlarm, the visibility filters, the object lookup and ResetAlarms all walk these two
 * collections. Each status snapshot assigned through Check pushes the previous one aside, so the
 * IsChanged properties compare the last two assignments. For input listing the panel exposes two
 * lazily cached nested wrappers, partitions under key 0 and zones under key 1. Output commands are
 * forwarded to the attached alarm source and logged.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.Alarm;
using Quasaren.Common.Interfaces.InputOutput;
using static Quasaren.Common.Root;
using Quasaren.Common.Static;
using Quasaren.Common.Structs.Devices.Alarm;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Quasaren.Devices.Alarm
{
    [Serializable]
    public class DeviceCentral : Device, IDeviceCentral, IInputElementList
    {
        /// <summary>
        /// Устройство
        /// </summary>
        private Device owner = null;
        /// <summary>
        /// Marked NonSerialized, and its property is XmlIgnore, so neither serializer persists the
        /// source and it must be assigned again after loading. The setter only stores this field,
        /// so partitions and zones keep the source they were given at construction.
        /// </summary>
        [NonSerialized]
        private ISourceAlarmSystem sourceAlarmSystem;
        /// <summary>
        /// Created by the constructors and replaceable through DeviceZoneCollection. ResetAlarms
        /// and the Zones wrapper cast every element to DeviceZone, so the list must hold that type.
        /// </summary>
        private IDeviceZoneCollection deviceZoneCollection;
        private IDevicePartitionCollection devicePartitionCollection;
        /// <summary>
        /// Central-wide record, also reachable through Data. The Data setter refreshes ConfigStamp,
        /// but writing to this field directly does not.
        /// </summary>
        public StructCentralAll data;

        [XmlIgnore]
        public ISourceAlarmSystem SourceAlarmSystem
        {
            get { return sourceAlarmSystem; }
            set { sourceAlarmSystem = value; }
        }


        #region Процедуры
        /// <summary>
        /// Hides every partition whose number is above num and shows the rest. For example, with
        /// num 4 a partition numbered 5 becomes hidden and one numbered 4 becomes visible. A num of
        /// 0 or less hides all partitions numbered from 1.
        /// </summary>
        public void SetVisiblePartitions(int num)
        {
            foreach (IDevicePartition partition in devicePartitionCollection.DevicePartitionList)
            {
                if (partition.PartitionData.num > num)
                    partition.Hidden = true;
                else
                    partition.Hidden = false;
            }
        }

        /// <summary>
        /// Same rule for zones: those numbered above num are hidden and the others shown.
        /// </summary>
        public void SetVisibleZones(int num)
        {
            foreach (IDeviceZone partition in deviceZoneCollection.DeviceZoneList)
            {
                if (partition.ZoneData.num > num)
                    partition.Hidden = true;
                else
                    partition.Hidden = false;
            }
        }

        /// <summary>
        /// Checks every partition without stopping at the first hit, then combines the result with
        /// the central's own check. The non-short-circuit | means data.IsAlarm is evaluated even
        /// when a partition is already in alarm. Each list element must be a DevicePartition for
        /// the foreach cast to succeed.
        /// </summary>
        public bool IsAlarm()
        {
            bool ret = false;
            foreach (DevicePartition dp in this.DevicePartitionCollection.DevicePartitionList)
                if (dp.PartitionData.IsInAlarm())
                    ret = true;

            return data.IsAlarm() | ret;
        }
        #endregion

        #region конструктор/деструктор
        /// <summary>
        /// Parameterless form for serializers. It has no owner or alarm source, and the partition
        /// and zone counts come from a freshly created StructCentralAll.
        /// </summary>
        public DeviceCentral() : this(null, null, new StructCentralAll()) { }
        public bool isCheckChanged = false;
        /// <summary>
        /// Keeps the given data but replaces its DuressAlarm, WirelessLowBattery and
        /// HKeypadLowBattery arrays with new all-false arrays, so any contents passed in are lost.
        /// It then creates PARTITION_MAX partitions and ZONE_MAX zones, passing numbers from 1
        /// upward; with PARTITION_MAX 3 the partitions receive 1, 2 and 3.
        /// </summary>
        public DeviceCentral(DeviceSystemSerial owner, ISourceAlarmSystem sourceAlarmSystem, StructCentralAll data)
        {
            this.owner = owner;
            this.SourceAlarmSystem = sourceAlarmSystem;
            this.data = data;
            this.data.DuressAlarm = new bool[1500];
            this.data.WirelessLowBattery = new bool[16];
            this.data.HKeypadLowBattery = new bool[4];
            isCheckChanged = false;
            Name = this.data.CENTRALA_TYP;
            Description = this.data.CENTRALA_TYP;
            devicePartitionCollection = new DevicePartitionCollection(sourceAlarmSystem);
            for (int i = 0; i < data.PARTITION_MAX; i++)
            {
                devicePartitionCollection.DevicePartitionList.Add(new DevicePartition(sourceAlarmSystem, this, i + 1));
            }
            deviceZoneCollection = new DeviceZoneCollection(sourceAlarmSystem);
            for (int i = 0; i < data.ZONE_MAX; i++)
            {
                deviceZoneCollection.DeviceZoneList.Add(new DeviceZone(sourceAlarmSystem, this, i + 1));
            }
            ConfigStamp = DateTime.Now;
        }
        /// <summary>
        /// Builds the data record from the given labels and counts; numPartitions and numZones
        /// become PARTITION_MAX and ZONE_MAX. Each partition and zone gets a default name from its
        /// number, such as Partition 1 or Zone 2.
        /// </summary>
        public DeviceCentral(DeviceSystemSerial owner, ISourceAlarmSystem sourceAlarmSystem, string type, string version,
            string name, int numZones, int numPartitions, int numRelay, int numUsers)
        {
            this.owner = owner;
            this.SourceAlarmSystem = sourceAlarmSystem;
            Name = name;
            data = new StructCentralAll();
            data.DuressAlarm = new bool[1500];
            data.WirelessLowBattery = new bool[16];
            data.HKeypadLowBattery = new bool[4];
            data.CENTRALA_TYP = type;
            data.CENTRALA_VERSION = version;
            data.PARTITION_MAX = numPartitions;
            data.ZONE_MAX = numZones;
            data.USERS_MAX = numUsers;
            data.NAZWA_OBIEKTU = "";
            isCheckChanged = false;
            Name = name;
            Description = data.CENTRALA_TYP;

            devicePartitionCollection = new DevicePartitionCollection(sourceAlarmSystem);
            for (int i = 0; i < numPartitions; i++)
            {
                devicePartitionCollection.DevicePartitionList.Add(new DevicePartition(sourceAlarmSystem, this, i + 1,
                                                            "Partition " + (i + 1).ToString()));
            }
            deviceZoneCollection = new DeviceZoneCollection(sourceAlarmSystem);
            for (int i = 0; i < numZones; i++)
            {
                deviceZoneCollection.DeviceZoneList.Add(new DeviceZone(sourceAlarmSystem, this, i + 1, "Zone " + (i + 1).ToString()));
            }
            ConfigStamp = DateTime.Now;
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns a fixed label rather than Name, so every panel reads as Central wherever
            // ToString is used.
            return "Central";
        }
        #endregion

        #region интерфейс IDeviceCentral

        #region данные
        /// <summary>
        /// Видимость устройства
        /// </summary>
        public override bool Visible
        {
            // Always reports visible, whatever was assigned; the setter still passes the value on
            // to the base class.
            get
            {
                return true;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Коллекция зон
        /// </summary>
        [XmlIgnore]
        public IDeviceZoneCollection DeviceZoneCollection
        {
            get
            {
                return deviceZoneCollection;
            }
            set
            {
                deviceZoneCollection = value;
            }
        }

        /// <summary>
        /// Коллекция подсистем
        /// </summary>
        [XmlIgnore]
        public IDevicePartitionCollection DevicePartitionCollection
        {
            get
            {
                return devicePartitionCollection;
            }
            set
            {
                devicePartitionCollection = value;
            }
        }

        /// <summary>
        /// Структура данных по подсистеме
        /// </summary>
        public StructCentralAll Data
        {
            get
            {
                return data;
            }
            // Replacing the whole record counts as a configuration change, so ConfigStamp is
            // refreshed.
            set
            {
                data = value;
                ConfigStamp = DateTime.Now;
            }
        }

        /// <summary>
        /// Previous snapshot, kept so that the change flags compare the last two assignments of
        /// Check. Until Check has been set twice, it holds the default value.
        /// </summary>
        private StructCentralCheck checkOld;
        private StructCentralCheck check;
        public StructCentralCheck Check
        {
            get
            {
                return check;
            }
            // Moves the current snapshot into checkOld before storing the new one. Assigning an
            // equal value twice in a row makes every IsChanged flag false, because both snapshots
            // then match.
            set
            {
                checkOld = check;
                check = value;
                ConfigStamp = DateTime.Now;
            }
        }
        /// <summary>
        /// Compares the whole snapshots with Equals, while the properties below each compare a
        /// single field with ==.
        /// </summary>
        bool IDeviceCentral.IsChangedCheckCentral
        {
            get
            {
                return !check.Equals(checkOld);
            }
        }
        #endregion
        #endregion

        #region интерфейс IDevice
        /// <summary>
        /// Список каналов устройства
        /// </summary>
        [XmlIgnore]
        public override List<IChannel> Channels
        {
            // The panel has no channels, so callers get null rather than an empty list.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Инициализация устройства
        /// </summary>
        /// <returns></returns>
        public override ReturnCode InitDevice()
        {
            return ReturnCode.OK;
        }
        #endregion

        /// <summary>
        /// True when this field differs between the last two Check assignments. The next four
        /// properties repeat the same pattern for other fields.
        /// </summary>
        public bool IsChangedDVSCheckStatusLinii
        {
            get
            {
                if (check.DVSCheckStatusLinii == checkOld.DVSCheckStatusLinii)
                    return false;
                return true;
            }
        }
        public bool IsChangedDVSCheckStatusPodsystemow
        {
            get
            {
                if (check.DVSCheckStatusPodsystemow == checkOld.DVSCheckStatusPodsystemow)
                    return false;
                return true;
            }
        }
        public bool IsChangedDVSCheckStatusAlarmow
        {
            get
            {
                if (check.DVSCheckStatusAlarmow == checkOld.DVSCheckStatusAlarmow)
                    return false;
                return true;
            }
        }
        public bool IsChangedDVSCheckStatusUsterek
        {
            get
            {
                if (check.DVSCheckStatusUsterek == checkOld.DVSCheckStatusUsterek)
                    return false;
                return true;
            }
        }
        public bool IsChangedDVSCheckOpisyObiektu
        {
            get
            {
                if (check.DVSCheckOpisyObiektu == checkOld.DVSCheckOpisyObiektu)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Searches partitions only, in list order, and returns the first one whose QuasarenId
        /// matches, or null when none does. Zones are not searched.
        /// </summary>
        public override IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            foreach (IDevicePartition partition in devicePartitionCollection.DevicePartitionList)
            {
                if ((partition as DevicePartition).QuasarenId == _quasarenId)
                    return partition as IQuasarenObject;
            }
            return null;
        }


        #region Реализация IInputOutput

        /// <summary>
        /// Returns the owner given to the constructor, which is null for the parameterless form.
        /// </summary>
        public IDevice Owner
        {
            get { return owner; }
        }

		/// <summary>
		/// NonSerialized, so after binary deserialization this cache is null and is rebuilt on the
		/// next call.
		/// </summary>
		[NonSerialized]
		protected Dictionary<int, IInputBaseElement> keyList = null;

		/// <summary>
		/// Built once, on the first call. Each key is the count before its add, so key 0 holds the
		/// partitions wrapper and key 1 the zones wrapper. The wrappers keep the collection
		/// references current at that moment, so collections assigned later through the properties
		/// are not seen.
		/// </summary>
		Dictionary<int, IInputBaseElement> IInputElementList.GetInputsCollection()
		{
			if (keyList == null)
			{
				keyList = new Dictionary<int, IInputBaseElement>();
				keyList.Add(keyList.Count, new Partitions(devicePartitionCollection));
				keyList.Add(keyList.Count, new Zones(deviceZoneCollection));
			}
			return keyList;
		}

        string IInputOutputBaseElement.NameElement
		{
			get { return Name; }
		}

        string IInputOutputBaseElement.DescriptionElement
		{
			get { return null; }
		}
		#endregion  

		/// <summary>
		/// Presents the zone collection as one input group named by StaticTexts.text_zones.
		/// </summary>
		[Serializable]
        private class Zones : IInputElementList
        {
            [XmlIgnore]
			public IDeviceZoneCollection DeviceZoneCollection { get; set; }
            [NonSerialized]
            protected Dictionary<int, IInputBaseElement> keyList = null;

            public Zones() { }
            public Zones(IDeviceZoneCollection _deviceZoneCollection){this.DeviceZoneCollection = _deviceZoneCollection;}
            /// <summary>
            /// On the first call, numbers zones 0, 1, 2 and so on in list order and caches the
            /// result. A list of three zones gives keys 0 to 2, and zones added after that first
            /// call are not included.
            /// </summary>
            public Dictionary<int, IInputBaseElement> GetInputsCollection()
            {
                if (keyList == null)
                {
                    keyList = new Dictionary<int, IInputBaseElement>();
                    foreach (DeviceZone item in this.DeviceZoneCollection.DeviceZoneList)
                    {
                        keyList.Add(keyList.Count, item);
                    }
                }
                return keyList;
            }

			public string NameElement
			{
				get { return StaticTexts.text_zones; }
			}

			public string DescriptionElement
			{
				get { return null; }
			}
        }

        /// <summary>
        /// Same pattern as Zones, applied to partitions and named by StaticTexts.text_partition.
        /// </summary>
        [Serializable]
        private class Partitions : IInputElementList
        {
            [XmlIgnore]
			public IDevicePartitionCollection DevicePartitionCollection { get; set; }
            [NonSerialized]
            protected Dictionary<int, IInputBaseElement> keyList = null;

            public Partitions() { }
            public Partitions(IDevicePartitionCollection _devicePartitionCollection){this.DevicePartitionCollection = _devicePartitionCollection;}
            public Dictionary<int, IInputBaseElement> GetInputsCollection()
            {
                if (keyList == null)
                {
                    keyList = new Dictionary<int, IInputBaseElement>();
                    foreach (DevicePartition item in this.DevicePartitionCollection.DevicePartitionList)
                    {
                        keyList.Add(keyList.Count, item);
                    }
                }
                return keyList;
            }

			public string NameElement
			{
				get { return StaticTexts.text_partition; }
			}

			public string DescriptionElement
			{
				get { return null; }
			}
        }

		/// <summary>
		/// Clears five central-level alarm flags, then the alarm and key-alarm flags of each
		/// partition and the alarm and door flags of each zone; each flag is written only when it
		/// is set. Other fields, such as the DuressAlarm array, are left unchanged.
		/// </summary>
		public bool ResetAlarms()
        {
			data.Wire2SmokeAlarm = false;
			data.WaterflowAlarm = false;
			data.PKeyAlarm = false;
			data.FKeyAlarm = false;
			data.AKeyAlarm = false;
			foreach (DevicePartition p in devicePartitionCollection.DevicePartitionList)
			{
				if (p.partitionData.alarm)
					p.partitionData.alarm = false;
				if (p.partitionData.AKeyAlarm) 
					p.partitionData.AKeyAlarm = false;
				if (p.partitionData.FKeyAlarm) 
					p.partitionData.FKeyAlarm = false;
				if (p.partitionData.PKeyAlarm) 
					p.partitionData.PKeyAlarm = false;
			}
			foreach (DeviceZone z in deviceZoneCollection.DeviceZoneList)
			{
				if (z.zoneData.alarm) 
					z.zoneData.alarm = false;
				if (z.zoneData.DoorForcedAlarm) 
					z.zoneData.DoorForcedAlarm = false;
				if (z.zoneData.DoorOpenToLongAlarm) 
					z.zoneData.DoorOpenToLongAlarm = false;
			}
            // Records the reset under the current login, with a message made of the reset text, a
            // colon and the panel name; the method then returns true in every case.
            LogSystemObject.AddLogDevice(LogType.SECVIO_ALARM_RESET, Priority.MAINTENANCE, DevTypes.CENTRAL, Confirm.DO_NOT_REQUIRED, BaseQuasarenRoot.CurrentLogin, owner, null, 
                StaticTexts.text_alarmReset + ": " + Name);

            return true;
        }

		/// <summary>
		/// Forwards the command only when an alarm source is attached, then logs it under the panel
		/// name. Without a source nothing is sent or logged, yet true is still returned.
		/// </summary>
		public bool SetCommandOutput(int partitionIdx, int outputIdx)
		{
			if (sourceAlarmSystem != null)
			{
				sourceAlarmSystem.ChangeOutputState(partitionIdx, outputIdx);
				LogSystemObject.AddLogDevice(LogType.SECVIO_COMMAND, Priority.MAINTENANCE, DevTypes.CENTRAL, Confirm.DO_NOT_REQUIRED, BaseQuasarenRoot.CurrentLogin, owner, null,
					Name);
			}
			return true;
		}
    }
}
