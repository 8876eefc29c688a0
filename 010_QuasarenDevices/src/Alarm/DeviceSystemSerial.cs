/*
 * Models a serially connected alarm system that owns a list of control panels, a change-tracked
 * check string and visibility rules for the first panel's partitions and zones. Panels are built
 * either from a data struct or from type, version, name and counts, with this device as owner and
 * the current source, and are then appended. Adding or removing a panel refreshes ConfigStamp. The
 * visibility helpers act on CentralList[0], so at least one panel must exist before they are
 * called.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.Alarm;
using System.Xml.Serialization;
using Quasaren.Common.Structs.Devices.Alarm;

namespace Quasaren.Devices.Alarm
{
    [Serializable]
    public class DeviceSystemSerial : DeviceIP, IDeviceSystemSerial, IDeviceSystem
    {
        #region OLD
        [NonSerialized]
        private ISourceAlarmSystem sourceAlarmSystem;
        [XmlIgnore]
        public ISourceAlarmSystem SourceAlarmSystem
        {
            get
            {
                return sourceAlarmSystem;
            }
            set
            {
                sourceAlarmSystem = value;
            }
        }

        #endregion

        /// <summary>
        /// CentralList returns this same list object.
        /// </summary>
        [XmlIgnore]
        public List<IDeviceCentral> centralList = new List<IDeviceCentral>();

        string check = "";
        string checkOld = "";

        public string Check
        {
            get
            {
                return check;
            }

            // The previous value is kept in checkOld, so IsCheckChanged compares only the last two
            // assignments. Setting "x" then "y" counts as a change, but "y" then "y" does not.
            set
            {
                checkOld = check;
                check = value;
            }
        }

        /// <summary>
        /// After clearing, both values match, so IsCheckChanged stays false until a different value
        /// is assigned.
        /// </summary>
        public void ClearCheck()
        {
            check = "";
            checkOld = "";
        }
        public bool IsCheckChanged
        {
            get { return check != checkOld; }
        }



        public DeviceSystemSerial()
        {
            Name = "DSC";
        }

        public override ReturnCode InitDevice()
        {
            return ReturnCode.Ok;
        }

        /// <summary>
        /// The panel is constructed before the list is touched. If its constructor throws, the
        /// method returns false and both the list and ConfigStamp stay unchanged.
        /// </summary>
        public bool AddCentral(StructCentralAll daneCentralki)
        {
            try
            {
                var central = new DeviceCentral(this, SourceAlarmSystem, daneCentralki);

                CentralList.Add(central);
                ConfigStamp = DateTime.Now;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same flow as the struct overload, with the panel built from the given type,
        /// version, name and counts.
        /// </summary>
        public bool AddCentral(string type, string version, string name, int numZones, int numPartitions, int numOutput, int numUsers)
        {
            try
            {
                var central = new DeviceCentral(this, SourceAlarmSystem, type, version, name, numZones, numPartitions, numOutput, numUsers);

                CentralList.Add(central);
                ConfigStamp = DateTime.Now;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Usuwa centralki sterujące daną centralką
        /// </summary>
        /// <param name="index">Index usuwanego obiektu</param>
        /// <returns></returns>
        public bool DeleteCentral(int index)
        {
            // If several panels share the index, the last match is the one removed; this overload
            // then updates ConfigStamp.
            DeviceCentral objRemove = null;
            foreach (DeviceCentral central in CentralList)
            {
                if (central.Data.INDEX_OBIEKTU == index)
                {
                    objRemove = central;
                }
            }
            if (objRemove != null)
            {
                CentralList.Remove(objRemove);
                ConfigStamp = DateTime.Now;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Usuwa centralki sterujące daną centralką
        /// </summary>
        /// <param name="daneCentralki"></param>
        /// <returns></returns>
        public bool DeleteCentral(StructCentralAll daneCentralki)
        {
            DeviceCentral objRemove = null;
            // The last panel whose Data equals the argument is kept and removed after the loop,
            // because removing during the foreach would make the list enumerator throw.
            foreach (DeviceCentral central in CentralList)
            {
                if (central.Data.Equals(daneCentralki))
                {
                    objRemove = central;
                }
            }
            if (objRemove != null)
            {
                CentralList.Remove(objRemove);
                ConfigStamp = DateTime.Now;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Ukrywa wszystkie partycje oprócz pierwszych ilu wskazanych
        /// </summary>
        /// <param name="maxPartitions"></param>
        public void SetVisiblePartitions(int maxPartitions)
        {
            // Partitions numbered above maxPartitions are hidden and the rest are shown. With
            // maxPartitions 2 and partitions 1 to 4, partitions 1 and 2 stay visible and 3 and 4
            // are hidden.
            foreach (var part in CentralList[0].DevicePartitionCollection.DevicePartitionList)
                if (part.PartitionData.num > maxPartitions)
                    part.Hidden = true;
                else
                    part.Hidden = false;
        }
        
        /// <summary>
        /// Ukrywa wszystkie strefy oprócz pierwszych ilu wskazanych
        /// </summary>
        /// <param name="maxZones"></param>
        public void SetVisibleZones(int maxZones)
        {
            // Zones on the first panel follow the same rule. With maxZones 8, zones numbered 9 and
            // up are hidden, and a value of 0 hides every zone with a positive number.
            foreach (var zone in CentralList[0].DeviceZoneCollection.DeviceZoneList)
                if (zone.ZoneData.num > maxZones)
                    zone.Hidden = true;
                else
                    zone.Hidden = false;
        }



        [XmlIgnore]
        public List<IDeviceCentral> CentralList { get { return centralList; } }
        /// <summary>
        /// Returns null instead of an empty list, so callers must test for null before iterating.
        /// </summary>
        [XmlIgnore]
        public override List<IChannel> Channels
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Looks only at the panels and returns the first whose QuasarenId matches, or null if none
        /// does.
        /// </summary>
        public override IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            foreach (DeviceCentral central in centralList)
                if (central.QuasarenId == _quasarenId) return central;
            return null;
        }
    }
}
