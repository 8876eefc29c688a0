/*
 * Represents a numbered output on the Listec main board, with numbers up to 16. Its on state
 * follows the signal bit of relay status reports that carry the main board tag. A change that the
 * kernel accepts is logged as switch on or switch off. Reports with other tags only mark the
 * output connected. Any exception while handling a report marks the output disconnected.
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
    public class ListecMainBoardOutput : Output, INotLicensed, IUndeletableElement, IListecInputOutput, IListecElement, IHasChildrenToChangeParentId
    {
        public override int MaxNb{
            get{ return 16;}
        }

        /// <summary>
        /// The number is appended to the name, so "Output" and 2 give "Output 2".
        /// </summary>
        public ListecMainBoardOutput(string name, int nb, long parentId):base(name + ' ' + nb.ToString(), nb, parentId)
        {
        }

        public override string DefaultNameDictionaryKey
        {
            get { return "Output"; }
        }

        public ListecMainBoardOutput():base()
        {

        }

        /// <summary>
        /// Only another main board output with the same Nb matches. Every other object gives false
        /// without consulting the base comparison.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            ListecMainBoardOutput c = objectToCompare as ListecMainBoardOutput;
            if (c != null)
            {
                return c.Nb == Nb;
            }
            return false;
        }

        public ListecElementType ElemType
        {
            get { return ListecElementType.Output; }
        }

        public bool SetElementState(ushort data, ListecCommandTag command)
        {
            try
            {
                // Any incoming report marks the output connected again.
                if (!IsConnected)
                {
                    SetConnectedState(true);
                }
                // The data word is decoded before the tag is checked, so a word that fails to
                // decode throws, even with an unrelated tag, and ends in the catch below.
                RelayStatus st = new RelayStatus(data);
                if (command == ListecCommandTag.RELAY_MAINBOARD_STATUS)
                {
                    // The kernel is only asked when the state would change. The switch log is
                    // written only if the kernel reports that it applied the change.
                    if (HasActive(State.on) != st.SignalActive)
                    {
                        if (Kernel.Instance.SetState(this, State.on, st.SignalActive))
                        {
                            LogType logType = st.SignalActive ? LogType.switchOn : LogType.switchOff;
                            Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
                        }
                    }
                }

                return true;
                
            }
            catch (Exception ex)
            {
                // A failure marks the output disconnected, writes the error to the log file and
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
                ret.Add(LogType.switchOff);
                ret.Add(LogType.switchOn);
                ret.Add(LogType.resetedZone);
                return ret;
            } 
        }


        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            ListecMainBoardOutput sr = anotherAppObject as ListecMainBoardOutput;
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
