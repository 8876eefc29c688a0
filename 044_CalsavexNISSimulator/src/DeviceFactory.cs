using Calsavex.Interface;
using Calsavex.NIS.Common.Connector;
using Calsavex.NIS.Common.Kse;
using SimulatorServer;
using SNMPIDefine = Calsavex.Communication.SNMPInterface.SNMPInterfaceMib.SNMPInterfaceMObject;


namespace Calsavex.NIS.Simulator
{
    /// <summary>
    /// Maps a simulator type name to the matching simulated panel.
    /// </summary>
    public static class DeviceFactory
    {
        /// <summary>
        /// The type must be a SimulatorType member name, matched case-sensitively; an unknown name
        /// makes Enum.Parse throw, while a defined member without a case here returns null, which
        /// callers must check.
        /// </summary>
        public static DeviceSim CreateDevice(string name, string ip, int port, string type)
        {
            DeviceSim device = null;
            switch ((Calsavex.NIS.Common.SimulatorServer.SimulatorType)System.Enum.Parse(typeof(Calsavex.NIS.Common.SimulatorServer.SimulatorType), type))
            {
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.KACentral:
                    device = new KaDeCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.CCTVCentral:
                    device = new CCTVCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.SSWINCentral:
                    device = new SSWINCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.PozarnicaCentral:
                    device = new PPOZCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.LANCentral:
                    device = new V1000CentralInSim(name, ip, port, type);
                    break;
                default:
                    break;
            }

            return device;
        }
    }
}
