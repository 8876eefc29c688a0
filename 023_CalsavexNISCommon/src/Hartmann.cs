/*
 * Models a key cabinet as a system element and adds cabinet states and log types to those of the
 * base class. Its keys are not stored; they are looked up on each access from the AppObjects
 * singleton. setKeysConnStateToFalse clears the connected state of each key found this way through
 * the Kernel singleton.
 */
using Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Hartmann : SystemElem
    {
        public int DatabaseSystemID { get; set; }

        public int HartmannNb { get; set; }

        /// <summary>
        /// Children of the same ParentId that are HartmannKey objects whose HartmannSystemNb equals
        /// HartmannNb; XmlIgnore keeps this computed list out of XML.
        /// </summary>
        [XmlIgnore]
        public List<HartmannKey> keysList
        {
            get { return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(ParentId).Where(xx => xx is HartmannKey && (xx as HartmannKey).HartmannSystemNb == HartmannNb).Select(xx => xx as HartmannKey).ToList(); }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Cabinet states come before the base class's states, and a new list is built on
                // every read.
                List<State> temp = new List<State>() { State.open, State.openToLong, State.notReady };
                temp.AddRange(base.PossibleStates);
                return temp;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> temp = new List<LogType>()
                {
                    LogType.KeyCabinetOpen,
                    LogType.KeyCabinetOpenKeyNotBack,
                    LogType.KeyCabinetKeyTaken,
                    LogType.KeyCabinetKeyReturned
                };
                temp.AddRange(base.PossibleLogTypes);
                return temp;
            }
        }

        public Hartmann(string name, Int64 parentID, HartmannDataBase dataBase, int databaseSystemID)
            : base(name, parentID)
        {
            // keysList matches keys against this number, which is taken from the database's
            // KeyManagementNo.
            HartmannNb = dataBase.KeyManagementNo;
            DatabaseSystemID = databaseSystemID;
        }

        public Hartmann()
        {

        }

        public void setKeysConnStateToFalse()
        {
            foreach (var key in keysList)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(key, State.connected, false);
        }

    }
}
