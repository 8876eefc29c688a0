using IntegrationsCommunication.Modbus;
using System.Text;

namespace Modbus.IO
{
    /// <summary>
    /// Line reading over a ModbusSerialAdapter, for the ASCII framing.
    /// </summary>
    internal static class SerialAdapterUtility
    {
        /// <summary>
        /// Reads up to and including Modbus.NewLine (CR LF) and returns the text before it.
        /// </summary>
        internal static string ReadLine(ModbusSerialAdapter adapter)
        {
            var result = new StringBuilder();
            var buffer = new byte[1];
            string newLine = IntegrationsCommunication.Modbus.Modbus.NewLine;
            while (!result.ToString().EndsWith(newLine))
            {
                if (adapter.Read(buffer, 0, 1) == 0)
                    continue;
                result.Append(Encoding.ASCII.GetChars(buffer));
            }
            return result.ToString().Substring(0, result.Length - newLine.Length);
        }
    }
}
