/*
 * Models a numbered zone under a CDG central and drives its alarm state from detector data. Zone
 * membership is computed on demand: the zone climbs its parent chain to the owning CDGCentral and
 * takes that central's CDGBaseElement items whose Zone equals ZoneNb. SetElementLogAndState uses
 * that membership to decide whether to clear the zone alarm or raise it from the decoded word. It
 * goes through Kernel for state changes and logs. IsTheSame identifies a zone by ZoneNb alone.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Utilities;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CDGZone : SystemElem, ICDGElement
    {
        public CDGElemType ElemType { get { return CDGElemType.Zone; } }

        public int RegisterAddress { get; set; }
        public int ZoneNb { get; set; }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            var other = objectToCompare as CDGZone;
            if (other != null)
            {
                return other.ZoneNb == ZoneNb;
            }
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// Only ZoneNb is added to what the base copies; RegisterAddress keeps its old value here,
        /// unlike in CopyPropFromObject.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            var other = anotherAppObject as CDGZone;
            if (other != null)
            {
                ZoneNb = other.ZoneNb;
            }
        }

        public override string DisplayName
        {
            get
            {
                return base.DisplayName + " " + ZoneNb;
            }
        }

        public CDGZone()
        {

        }

        /// <summary>
        /// The base name joins name and number, so name "Zone" with nb 3 gives "Zone 3".
        /// </summary>
        public CDGZone(string name, long parent, int nb) : base($"{name} {nb}", parent)
        {
            ZoneNb = nb;
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var logTypesRet = new List<LogType>();

                logTypesRet.AddRange(base.PossibleLogTypes);
                logTypesRet.Add(LogType.AlarmZone);
                logTypesRet.Add(LogType.StopedZoneAlarm);
                return logTypesRet;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // alarm is listed first, before the inherited states.
                var torRet = new List<State>() { State.alarm };
                torRet.AddRange(base.PossibleStates);
                return torRet;
            }
        }

        internal override void CopyPropFromObject(AppObject element)
        {
            var other = element as CDGZone;
            if (other != null)
            {
                Name = other.Name;
                ZoneNb = other.ZoneNb;
                RegisterAddress = other.RegisterAddress;
                ParentId = other.ParentId;
            }
        }

        [XmlIgnore, IgnorePropertyOnComparasion]
        public List<AppObject> ElementsInZone
        {
            get
            {
                var torRet = new List<AppObject>();
                // The walk starts at the zone's parent and stops at the first CDGCentral. If an id
                // along the way cannot be resolved, the result is an empty list.
                AppObject cur = AppObjects.Instance.GetAppObjectById(ParentId);
                if (cur != null)
                {
                    while (!(cur is CDGCentral))
                    {
                        cur = AppObjects.Instance.GetAppObjectById((cur as SystemElem).ParentId);
                        if (cur == null)
                            break;
                    }
                    if (cur != null)
                    {
                        CDGCentral central = cur as CDGCentral;
                        if (central != null)
                        {
                            var elems = central.GetCurrentCDGElements(central.Id);
                            // Only CDGBaseElement items are kept, so other element kinds under the
                            // central never count as zone members.
                            torRet = elems.Where(x => x is CDGBaseElement && (x as CDGBaseElement).Zone == ZoneNb).ToList();
                        }
                    }
                }
                return torRet;
            }
        }

        public bool SetElementLogAndState(ushort data)
        {
            var torRet = false;
            try
            {
                CDGDetectorState detState = new CDGDetectorState(data);

                // Every call marks the zone connected, whatever the decoded word says.
                if (!IsConnected)
                {
                    SetConnectedState(true);
                }


                // All returns true for an empty zone, so a zone with no elements can only clear
                // its alarm here, never raise it.
                bool bAllOk = ElementsInZone.All(x => x.HasActive(State.alarm) == false);
                if (bAllOk)
                {
                    if (HasActive(State.alarm))
                    {
                        // The stop log is written only when SetState returns true for clearing the
                        // alarm.
                        if (Kernel.Instance.SetState(this, State.alarm, false))
                        {
                            Kernel.Instance.AddLog(new DeviceLog(LogType.StopedZoneAlarm, this, Name, Log.GetTypeDescription(LogType.StopedZoneAlarm), DateTime.Now, true));
                        }
                    }
                }
                else
                {
                    // The alarm is raised only when some zone element already has an active alarm
                    // and the decoded word also reports an alarm. alarmProgram and the Alarm log
                    // follow only if SetState returns true.
                    if (detState.IsAlarm)
                    {
                        if (Kernel.Instance.SetState(this, State.alarm, detState.IsAlarm))
                        {
                            Kernel.Instance.SetState(this, State.alarmProgram, true);
                           
                            Kernel.Instance.AddLog(new Alarm(LogType.AlarmZone, this, Name, Log.GetTypeDescription(LogType.AlarmZone), DateTime.Now, null));
                        }
                    }
                }

                torRet = true;
            }
            catch (Exception ex)
            {
                torRet = false;
                LogsTools.AddErrorToFileWithInnerExceptions("CDG SetElementLogAndState " + Name, ex);
            }

            return torRet;

        }

        public override int CompareTo(object obj)
        {
            var other = obj as CDGZone;
            if (other != null)
            {
                // Returns 1 when any of these three fields differ, so the result signals a
                // difference rather than an order. When they all match, the base comparison
                // decides.
                if (other.ZoneNb != ZoneNb || other.ParentId != ParentId || other.RegisterAddress != RegisterAddress )
                    return 1;
            }
            return base.CompareTo(obj);
        }


    }
}
