/*
 * Models an alarm system device reached over IP that keeps a list of control panels and a check
 * string whose changes can be detected. Panels are looked up by QuasarenId and removed by index or
 * by matching data, and each successful removal refreshes ConfigStamp. The check string keeps its
 * previous value so callers can ask whether the last assignment changed it.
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
    public class DeviceSystem : DeviceIP, IDeviceSystem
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
        /// This public field and the read-only CentralList property expose the same list object, so
        /// a change made through either is seen by both.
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

            // Each assignment shifts the old value into checkOld. Setting "a" then "b" makes
            // IsCheckChanged true, while setting "b" again makes it false.
            set
            {
                checkOld = check;
                check = value;
            }
        }

        /// <summary>
        /// Resets both values, so IsCheckChanged reads false until the next assignment that
        /// differs.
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



        public DeviceSystem()
        {
            Name = "DSC";
        }

        public override ReturnCode InitDevice()
        {
            return ReturnCode.Ok;
        }

        public bool AddCentral(StructCentralAll daneCentralki)
        {
            return false;
        }

        public bool AddCentral(string type, string version, string name, int numZones, int numPartitions, int numOutput, int numUsers)
        {
            try
            {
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
            // The last panel with a matching index is removed, and ConfigStamp is then updated.
            DeviceCentral objRemove = null;
            // The match is only recorded inside the loop and removed afterwards, because removing
            // from a List while enumerating it makes the enumerator throw.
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
            foreach (DeviceCentral central in CentralList)
            {
                // As in the index overload, the last panel whose Data equals the argument is the
                // one removed, and ConfigStamp is refreshed. False means nothing matched.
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


        [XmlIgnore]
        public List<IDeviceCentral> CentralList { get { return centralList; } }
        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null before iterating.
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
        /// Searches only the panels, returning the first with the given QuasarenId or null.
        /// </summary>
        public override IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            foreach (DeviceCentral central in centralList)
                if (central.QuasarenId == _quasarenId) return central;
            return null;
        }


    }
}
