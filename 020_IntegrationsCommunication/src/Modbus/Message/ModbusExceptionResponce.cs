/*
 * Models a Modbus exception reply: byte 2 of the received frame becomes the exception code, and
 * the PDU is the function code followed by that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IntegrationsCommunication.Modbus.Message
{
    public class ModbusExceptionResponce : AbstractModbusMessage,IModbusMessage
    {
        #region overrides

         protected override void InitializeFromCommunicationFrame(byte[] frame)
        {
            // A frame shorter than three bytes makes the index throw; the catch leaves
            // exceptionCode at its default value.
            try
            {
               exceptionCode = (ModbusExceptionCode)frame[2];

            }
            catch (Exception)
            {
            }

        }

        public ushort ByteCount { get; set; }

        public override byte[] ProtocolDataUnit
        {
            get
            {
                List<byte> response = new List<byte>() { FunctionCode, (byte)exceptionCode};

                return response.ToArray();
            }
        }

        public ushort PointsNumber { get; set; }
        #endregion

        #region Contractors
        public ModbusExceptionResponce() { }


        #endregion
    }
}
