/*
 * Simulated CCTV central device built on DeviceSim, whose only addition is the CCTV central state,
 * reported ahead of the states the base class offers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Logs.Enum;

namespace Calsavex.NIS.Simulator
{
    [Serializable]
    public class CCTVCentralInSim : DeviceSim
    {
        public CCTVCentralInSim()
        {

        }

        public CCTVCentralInSim(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {

        }

        #region Properties
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Calsavex.NIS.Common.State> PossibleStates
        {
            get
            {
                // A new list is built on every get, with the CCTV state first and the base states
                // after it, so callers never share or change one stored list.
                List<Calsavex.NIS.Common.State> possibleStates = new List<Calsavex.NIS.Common.State>()
                {
                    Calsavex.NIS.Common.State.CCTVCentralInState
                };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }
        #endregion
    }
}
