/*
 * Serial Modbus master. The factories wrap a SerialPort in a ModbusSerialAdapter and choose RTU or
 * ASCII framing for the ModbusCommunication handed to the ModbusMaster base. A null port returns
 * null rather than a master, so callers must check the result.
 */
using IntegrationsCommunication.Modbus.Communication;
using System;
using System.IO.Ports;

namespace IntegrationsCommunication.Modbus
{
    public class ModbusSerialMaster : ModbusMaster
    {
        #region Contractors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="modbusCommunication"></param>
        public ModbusSerialMaster(ModbusCommunication modbusCommunication) : base(modbusCommunication)
        {
        }
        #endregion

        #region methods
        public static ModbusSerialMaster CreateRTU(SerialPort sp, Action<Exception> onLogException)
        {
            if (sp == null)
                return null;

            // The exception callback is passed only to the adapter.
            return new ModbusSerialMaster(new ModbusSerialRTUCommunication(new ModbusSerialAdapter(sp,onLogException)));
        }
        public static ModbusSerialMaster CreateAscii(SerialPort sp, Action<Exception> onLogException)
        {
            if (sp == null)
                return null;

            return new ModbusSerialMaster(new ModbusSerialAsciiCommunication(new ModbusSerialAdapter(sp, onLogException)));
        }
        #endregion
    }
}
