/*
 * Simulated V1000 central device with only the two DeviceSim constructors and no overrides of its
 * own.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Simulator
{
    [Serializable]
    public class V1000CentralInSim : DeviceSim
    {
        public V1000CentralInSim()
        {

        }

        public V1000CentralInSim(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {

        }
    }
}
