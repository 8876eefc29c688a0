/*
 * Simulated KaDe central device that reports one KaDe access log type ahead of the base log types
 * and implements IPermission.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Logs.Enum;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Simulator
{
    [Serializable]
    public class KaDeCentralInSim : DeviceSim, IPermission
    {
        public KaDeCentralInSim()
        {
        }
        public KaDeCentralInSim(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {

        }

        #region Properties
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // A fresh list on each get: the KaDe access-out type first, then whatever the base
                // class lists.
                List<LogType> possibleLogType = new List<LogType>()
                {
                    LogType.KaDEAccessOutCentralIn
                };
                possibleLogType.AddRange(base.PossibleLogTypes);
                return possibleLogType;
            }
        }
        #endregion

        #region IPermission Members
        /// <summary>
        /// Remove personel Access
        /// </summary>
        /// <returns></returns>
        public bool RemovePersonel() 
        {
            // Always reports false, so no personnel access is ever removed by this simulator.
            return false; 
        }
        #endregion
    }
}
