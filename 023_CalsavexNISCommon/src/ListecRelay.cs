/*
 * Represents a numbered relay on a Listec relay board, with numbers up to 65535. Its on state
 * follows the signal bit of relay status reports that carry the relay board tag. A change that the
 * kernel accepts is logged as relay on or relay off. Reports with other tags only mark the relay
 * connected. Any exception while handling a report marks the relay disconnected.
 */
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Listec;
using System;
using System.Collections.Generic;
using Utilities;

namespace Calsavex.NIS.Common
{

    [Serializable]
    public class ListecRelay : Output, INotLicensed, IUndeletableElement, IListecInputOutput, IListecElement, IHasChildrenToChangeParentId
    {
        public override int MaxNb
        {
            get { return 65535; }
        }

        /// <summary>
        /// The number is appended to the name, so "Relay" and 5 give "Relay 5".
        /// </summary>
        public ListecRelay(string name, int nb, long parentId):base(name + ' ' + nb.ToString(), nb, parentId)
        {

        }

        public override string DefaultNameDictionaryKey
        {
            get { return "Relay"; }
        }

        public ListecRelay():base()
        {
        }

        /// <summary>
        /// Only another relay with the same Nb matches. Every other object gives false without
        /// consulting the base comparison.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            ListecRelay c = objectToCompare as ListecRelay;
            if (c != null)
            {
                return c.Nb == Nb;
            }
            return false;
        }

        public ListecElementType ElemType
        {
            get { return ListecElementType.Relay; }
        }

        public bool SetElementState(ushort data, ListecCommandTag command)
        {
            try
            {
                // Any incoming report marks the relay connected again.
                if (!IsConnected)
                {
                    SetConnectedState(true);
                }
                // The data word is decoded before the tag is checked, so a word that fails to
                // decode throws, even with an unrelated tag, and ends in the catch below.
                RelayStatus st = new RelayStatus(data);
                if (command == ListecCommandTag.RELAY_RELAYBOARD_STATUS)
                {
                    // The kernel is only asked when the state would change. The relay log is
                    // written only if the kernel reports that it applied the change.
                    if (HasActive(State.on) != st.SignalActive)
                    {
                        if (Kernel.Instance.SetState(this, State.on, st.SignalActive))
                        {
                            LogType logType = st.SignalActive ? LogType.relayOn : LogType.relayOff;
                            Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
                        }
                    }
                }

                return true;
                
            }
            catch (Exception ex)
            {
                // A failure marks the relay disconnected, writes the error to the log file and
                // returns false.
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
                ret.Add(LogType.relayOn);
                ret.Add(LogType.relayOff);
                ret.Add(LogType.resetedZone);
                return ret;
            } 
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            ListecRelay sr = anotherAppObject as ListecRelay;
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
    }
}
