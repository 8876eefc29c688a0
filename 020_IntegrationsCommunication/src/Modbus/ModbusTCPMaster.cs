/*
 * TCP Modbus master: CreateIp wraps a TcpClient in a ModbusTcpAdapter and ModbusIpCommunication,
 * and a null client returns null. The adapter never connects the client; it only configures one
 * that is already open.
 */
using IntegrationsCommunication.Modbus.Communication;
using System;
using System.Net.Sockets;

namespace IntegrationsCommunication.Modbus
{
    public class ModbusTCPMaster : ModbusMaster
    {
        #region Contractors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="modbusCommunication"></param>
        public ModbusTCPMaster(ModbusCommunication modbusCommunication) : base(modbusCommunication)
        {
        }
        #endregion

        #region methods
        public static ModbusTCPMaster CreateIp(TcpClient tcpClient, Action<Exception> reportLogAction)
        {
            if (tcpClient == null)
                return null;

            return new ModbusTCPMaster(new ModbusIpCommunication(new ModbusTcpAdapter(tcpClient,reportLogAction)));
        }
        #endregion
    }
}
