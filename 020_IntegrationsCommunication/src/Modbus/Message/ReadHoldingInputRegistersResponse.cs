/*
 * Parses and rebuilds a register read reply. The frame holds the address, the function code, a
 * byte count, then that many register bytes, which become the RegisterCollection. The point count
 * is the byte count halved, so byte count 6 gives 3 registers.
 */
using IntegrationsCommunication.Modbus.Commonn;
using IntegrationsCommunication.Modbus.Data;
using System.Collections.Generic;
using System.Linq;

namespace IntegrationsCommunication.Modbus.Message
{
    public class ReadHoldingInputRegistersResponse : AbstractModbusMessageWithData<RegisterCollection> , IModbusMessage
    {
        #region attributes
        RegisterCollection date = new RegisterCollection();
        #endregion

        #region Contractors
        public ReadHoldingInputRegistersResponse() { }
        #endregion

        #region overrides
        public ushort ByteCount { get; set; }
        public ushort PointsNumber { get; set; }

        public override RegisterCollection Data => date;


        public override byte[] ProtocolDataUnit
        {
            get
            {
                // The PDU is rebuilt from Data rather than from the stored fields: the function
                // code, the collection's byte count as one byte, then its bytes in network order.
                List<byte> resultProtocol = new List<byte> { FunctionCode, (byte)Data.ByteCount };
                resultProtocol.AddRange(Data.DataAsNetworkBytes);
                return resultProtocol.ToArray();
            }
        }





        protected override void InitializeFromCommunicationFrame(byte[] frame)
        {
            ByteCount = frame[2];

            PointsNumber = (ushort)(frame[2] / 2);
            date = new RegisterCollection(SequenceUtility.Slice(frame, 3, ByteCount).ToArray());
        }

        public override string ToString()
        {
            return string.Format("Response SlaveAddress {0} Read {1} {2} registers.", SlaveAddress, date.Count, FunctionCode == 3 ? "holding" : "input");
        }
        #endregion   
    }
}
