/*
 * Represents a numbered Listec digital input whose on state is driven by two status reports: the
 * plain digital input status and its latched variant. Each report is cached separately, and the on
 * state is the OR of the two cached values. Only a change of that state that the kernel accepts
 * produces an alarm or restoreAlarm log. Going disconnected drops both cached reports, and any
 * exception while handling a report also marks the input disconnected.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Listec;
using Utilities;

namespace Calsavex.NIS.Common
{

    [Serializable]
    public class ListecInput : Input, INotLicensed, IUndeletableElement, IListecInputOutput, IListecElement, IHasChildrenToChangeParentId
    {
        /// <summary>
        /// Last non-latched status report; null until one arrives and after a disconnect. It is not
        /// serialized, so it never outlives the running session.
        /// </summary>
        [NonSerialized]
        private InputStatus st;

        [NonSerialized]
        private InputStatus stLatched;

        /// <summary>
        /// The number is appended to the name, so "Input" and 3 give "Input 3".
        /// </summary>
        public ListecInput(string name, int nb, long parentId):base(name + ' ' + nb.ToString(), nb, parentId)
        {
        }

        public ListecInput():base()
        {
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            ListecInput sr = anotherAppObject as ListecInput;
            if (sr != null)
            {
                Nb = sr.Nb;
                // The other object's information is appended after a space rather than replacing
                // it, so repeated copies keep growing the text.
                if (!String.IsNullOrEmpty(sr.DeviceElementInformation))
                {
                    DeviceElementInformation += " " + sr.DeviceElementInformation;
                }
            }
        }

        public override int MaxNb
        {
            get { return 65535; }
        }


        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> ret = new List<LogType>();
                ret.AddRange(base.PossibleLogTypes);
                ret.Add(LogType.lineFault);
                ret.Add(LogType.lineFaultEnd);
                ret.Add(LogType.loopAlarm);
                ret.Add(LogType.loopAlarmInactive);
                ret.Add(LogType.alarm);
                ret.Add(LogType.restoreAlarm);
                ret.Add(LogType.resetedZone);
                ret.Add(LogType.brakedZone);
                return ret;
            } 
        }
        /// <summary>
        /// Clearing both caches on disconnect means that after reconnecting, the on state is
        /// rebuilt only from reports received since then.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if (!value)
            {
                st = null;
                stLatched = null;
            }
            return base.SetConnectedState(value);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> ret = new List<State>();
                ret.AddRange(base.PossibleStates);
                ret.Add(State.on);
                return ret;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            ListecInput c = objectToCompare as ListecInput;
            if (c != null)
            {
                return c.Nb == Nb;
            }
            return base.IsTheSame(objectToCompare);
        }

        public ListecElementType ElemType
        {
            get { return ListecElementType.Input; }
        }

        public bool SetElementState(ushort data, ListecCommandTag command)
        {
            try

            {
                // Any incoming report marks the input connected again.
                if (!IsConnected)
                {
                    SetConnectedState(true);
                }
                // Other command tags leave both caches as they are, but the combined state is
                // still recomputed below.
                if (command == ListecCommandTag.DIGITAL_INPUT_STATUS)
                {
                    st = new InputStatus(data);
                }
                else if (command == ListecCommandTag.DIGITAL_INPUT_STATUS_LATCHED)
                {
                    stLatched = new InputStatus(data);
                }
                // Example: plain status inactive and latched status active gives true; with both
                // caches null the result is false.
                bool newstate = (st != null ? st.Active:false) || (stLatched != null ? stLatched.Active : false);
                // The kernel is only asked when the state would change, and the log is written
                // only if the kernel reports that it applied the change.
                if (HasActive(State.on) != newstate) {
                    if (Kernel.Instance.SetState(this, State.on, newstate))
                    {
                        LogType logType = newstate ? LogType.alarm : LogType.restoreAlarm;
                        Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
                    }
                }
                return true;
                
            }
            catch (Exception ex)
            {
                // A failure marks the input disconnected, which also clears both caches. The error
                // is written to the log file and false is returned.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " " + ElemType.ToString() + " Error: ", ex);
            }
            return false;
        }
    }

}
