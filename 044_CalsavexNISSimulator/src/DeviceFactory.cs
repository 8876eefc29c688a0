/*
 * Turns a simulator type string into the matching simulated central device, passing name, IP and
 * port through unchanged. Callers must check the result for null.
 */
namespace Calsavex.NIS.Simulator
{
    public static class DeviceFactory
    {
        public static DeviceSim CreateDevice(string name, string ip, int port, string type)
        {
            DeviceSim device = null;
            // Enum.Parse matches member names case-sensitively and throws ArgumentException for
            // text that is neither a member name nor a number, so such text never reaches the
            // switch.
            switch ((Calsavex.NIS.Common.SimulatorServer.SimulatorType)System.Enum.Parse(typeof(Calsavex.NIS.Common.SimulatorServer.SimulatorType), type))
            {
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.KD:
                    device = new KaDeCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.CCTV:
                    device = new CCTVCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.SSWIN:
                    device = new SSWINCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.PPOZ:
                    device = new PPOZCentralInSim(name, ip, port, type);
                    break;
                case Calsavex.NIS.Common.SimulatorServer.SimulatorType.V1000:
                    device = new V1000CentralInSim(name, ip, port, type);
                    break;
                // A numeric string parses even when it names no member, and it lands here; the
                // device then stays null.
                default:
                    break;
            }

            return device;
        }
    }
}
