/*
 * Ties a log entry to a device object: the constructor copies the device's id, stream ids and
 * element information and names it by a hyphen-joined path through its ancestors in the global
 * AppObjects collection. A log type the device does not list as possible is still accepted and
 * only noted as a warning. Stream ids and element information are marked XmlIgnore, and Copy
 * assigns them onto the clone explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Logs.Enum;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DeviceLog : Log
    {
        public long DevId { get; set; }
        
        public string DevName { get; set; }
                
        public DeviceLog() { }

        public DeviceLog(LogType type, AppObject ob, string devName, string description, DateTime execusionDate, 
            bool recognizedDevice = true)
            : base(type, description, execusionDate)
        {
            if (ob != null)
            {
                if (recognizedDevice)
                {
                    // The warning never stops construction; a device whose PossibleLogTypes is
                    // null triggers it for every type.
                    if (ob.PossibleLogTypes == null || !ob.PossibleLogTypes.Contains(type))
                    {
                        LogsTools.AddLog("Event not in possible log list: " + type.ToString()+" - "+ob.GetType().ToString(), 
                            Utilities.Enums.LogSectionType.AlarmMonitoring, Utilities.Enums.LogsType.Warning);
                    }
                }

                DevId = ob.Id;
                StreamIds = ob.StreamIds;
                DeviceElementInformation = ob.DeviceElementInformation;
            }

            // With no device object the caller's devName is used as is; with one, devName is
            // ignored in favor of the generated path.
            if (ob == null)
                DevName = devName;
            else
            {
                var appObjectsList = AppObjects.Instance.Collection.ToList();

                DevName = GenerateFullDevicePath(ob, appObjectsList);
            }
        }

        public DeviceLog(LogType type, AppObject ob, string devName, string description, DateTime execusionDate, LogStatus status,
            bool recognizedDevice = true)
            : this(type, ob, devName, description, execusionDate, recognizedDevice)
        {
            Status = status;           
        }

        #region Streams
        [System.Xml.Serialization.XmlIgnore()]
        public List<long> StreamIds { get; set; }
        #endregion Streams

        #region Device Element Info
        [System.Xml.Serialization.XmlIgnore()]
        public string DeviceElementInformation { get; set; }
        #endregion Device Element Info

        /// <summary>
        /// Prefixes each ancestor name and a hyphen, found with Tools.ElementHasParent, and stops
        /// after adding a CommonSystem or when no parent remains; e.g. Zone under Panel under a
        /// CommonSystem named Site gives "Site-Panel-Zone", and nothing above Site is added.
        /// </summary>
        private string GenerateFullDevicePath(AppObject ob, List<AppObject> list)
        {
            if (ob != null)
            {
                var name = ob.Name;                

                AppObject parent = null;

                parent = Tools.ElementHasParent(ob, list);

                if (parent != null)
                {
                    name = name.Insert(0, parent.Name + "-");

                    while (!(parent is CommonSystem) && (Tools.ElementHasParent(parent, list)) != null)
                    {
                        parent = Tools.ElementHasParent(parent, list);
                        name = name.Insert(0, parent.Name + "-");
                    }

                    return name;
                }

                return name;
            }

            return string.Empty;
        }

        public override Log Copy
        {
            get
            {
                var ret = Cloner.CloneObject<DeviceLog>(this);

                // The clone shares this log's StreamIds list instance rather than getting its own.
                ret.StreamIds = StreamIds;
                ret.DeviceElementInformation = DeviceElementInformation;

                return ret;
            }
        }

        public override string Name => base.Name + "(" + DevName + ")";

        public static string LogDevPropertyName = nameof(DevName);
    }
}
