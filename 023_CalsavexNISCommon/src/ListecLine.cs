/*
 * Represents a Listec line (at most two per parent) that turns LED status reports into damage and
 * alarm states. LED 3 and LED 4 reports drive the damage state with line fault logs. They also
 * push each decoded trouble description to a lazily created trouble cache, setting or unsetting it
 * on the server. LED 5 and LED 6 reports drive the alarm state with loop alarm logs. Going
 * disconnected clears the cache's troubles on the server, and any exception while handling a
 * report marks the line disconnected.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Listec;
using Calsavex.NIS.Common.DeviceTrouble;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ListecLine : SimpleElemWithNb, IListecElement, IListecElementTrouble, IDeviceTrouble, IHasChildrenToChangeParentId
    {
        /// <summary>
        /// Backing field for troubleCahe; it is created on the first read of that property.
        /// </summary>
        private BaseTroubleCache _troubleCahe;

        public ListecLine() 
        {

        }

        public ListecLine(string name, int nb, long parent):base(name, nb, parent)
        {
            DeviceElementInformation = "";
        }

        public string Cable { get; set; }

        public override string DefaultNameDictionaryKey
        {
            get { return "Line"; }
        }

        public override int MaxNb
        {
            get { return 2; }
        }


        public ListecElementType ElemType
        {
            get { return ListecElementType.Line; }
        }
        
        public override bool SetConnectedState(bool value)
        {
            if (!value)
            {
                // Reading troubleCahe here creates the cache if it does not exist yet, so this
                // check only guards against the generator returning null.
                if (troubleCahe != null)
                {
                    troubleCahe.clearOnServer();
                }
            }
            return base.SetConnectedState(value);
        }

        public bool SetElementState(ushort data, ListecCommandTag command)
        {
            try
            {
                // Any incoming report, whatever its tag, marks the line connected again.
                if (!IsConnected)
                {
                    SetConnectedState(true);
                }
                // The data word is decoded once and used by both LED branches.
                LedStatus st = new LedStatus(data);

                if (command == ListecCommandTag.LED_3_STATUS || command == ListecCommandTag.LED_4_STATUS)
                {
                    // The kernel is only asked when the damage state would change. The fault or
                    // fault-end log is written only if the kernel applied the change.
                    if (HasActive(State.damage) != st.Active)
                    {
                        if (Kernel.Instance.SetState(this, State.damage, st.Active))
                        {
                            if (st.Active == true)
                            {
                                Kernel.Instance.AddLog(new Damage(LogType.lineFault, this, Name, Translation.dictionary.Instance["Fault of line"], DateTime.Now));
                            }
                            else
                            {
                                Kernel.Instance.AddLog(new DeviceLog(LogType.lineFaultEnd, this, Name, Translation.dictionary.Instance["End of line fault"], DateTime.Now));

                            }
                        }
                    }
                    // The trouble descriptions are decoded from the same data word independently
                    // of the state check above. They are therefore pushed to the cache on every
                    // LED 3 or 4 report, even when the damage state did not change.
                    List<ListecCentralTroubleStatus> list = ListecTools.GetDamageDescription(data, this);
                    if (list != null)
                    {
                        foreach (ListecCentralTroubleStatus status in list)
                        {
                            // Each decoded status sets or unsets its trouble by description, so a
                            // report carrying both active and inactive bits updates both kinds in
                            // one pass.
                            if (status.IsDamageActive)
                            {
                                troubleCahe.setTroubleOnServer(status.Description);
                            }
                            else
                            {
                                troubleCahe.unsetTroubleOnServer(status.Description);
                            }
                        }
                    }
                }
                else if (command == ListecCommandTag.LED_5_STATUS || command == ListecCommandTag.LED_6_STATUS)
                {
                    // Alarm handling follows the same pattern as damage: the kernel is only asked
                    // on a change, and a log is written only if the kernel applies it. No trouble
                    // cache update happens here.
                    if (HasActive(State.alarm) != st.Active) {
                        if (Kernel.Instance.SetState(this, State.alarm, st.Active))
                        {
                            if (st.Active == true)
                            {
                                Kernel.Instance.AddLog(new DeviceLog(LogType.loopAlarm, this, Name, Log.GetTypeDescription(LogType.loopAlarm), DateTime.Now));
                            }
                            else
                            {
                                Kernel.Instance.AddLog(new DeviceLog(LogType.loopAlarmInactive, this, Name, Log.GetTypeDescription(LogType.loopAlarmInactive), DateTime.Now));

                            }
                        }
                    }
                }
                // Tags that match neither LED pair still return true after marking the line
                // connected.
                return true;
                
            }
            catch (Exception ex)
            {
                // A failure marks the line disconnected, which also clears its troubles on the
                // server. The error is written to the log file and false is returned.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " " + ElemType.ToString() + " Error: ", ex);

            }
            return false;
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> ret = new List<LogType>();
                ret.AddRange(base.PossibleLogTypes);
                ret.Add(LogType.loopAlarm);
                ret.Add(LogType.loopAlarmInactive);
                ret.Add(LogType.lineFault);
                ret.Add(LogType.lineFaultEnd);
                return ret;
            } 
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> ret = new List<State>();
                ret.AddRange(base.PossibleStates);
                ret.Add(State.alarm);
                ret.Add(State.damage);
                return ret;
            }
        }

       
        
        /// <summary>
        /// A new list is built on each read, with one possible damage: bit 0 from the device
        /// status.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public List<ListecPossibleDamage> PossibleDamages => new List<ListecPossibleDamage>() { 
            new ListecPossibleDamage(0, "Fault of line", ListecDamageStatusSource.DeviceStatus)
        };
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe {
            get {
                // The cache is built from this line on first use, and the same instance is
                // returned afterwards.
                if (_troubleCahe == null) {
                    _troubleCahe = ListecTools.GenerateTroubleCache(this);
                }
                return _troubleCahe;
            }
        }


        /// <summary>
        /// Nb, Cable and the appended information are set before the base copy runs. The
        /// information is appended after a space rather than replaced.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            ListecLine sr = anotherAppObject as ListecLine;
            if (sr != null)
            {
                Nb = sr.Nb;
                Cable = sr.Cable;
                if (!String.IsNullOrEmpty(sr.DeviceElementInformation))
                {
                    DeviceElementInformation += " " + sr.DeviceElementInformation;
                }
            }
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);

        }


        /// <summary>
        /// Two lines match on Nb alone; any other object falls back to the base comparison.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            ListecLine s = objectToCompare as ListecLine;
            if (s != null)
            {
                return s.Nb == Nb;
            }
            return base.IsTheSame(objectToCompare);
        }



    }
}
