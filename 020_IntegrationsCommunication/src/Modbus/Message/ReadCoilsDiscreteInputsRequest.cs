using System;
using System.Linq;

namespace IntegrationsCommunication.Modbus.Message
{
  /// <summary>
  /// Serializable so the message can be copied by serialization; the backing field below is
  /// included.
  /// </summary>
  [Serializable]
	public  class ReadCoilsDiscreteInputsRequest : AbstractModbusMessage, IModbusMessage
	{
    private byte[] inputsCoils;

    /// <summary>
    /// Address of first coil/input.
    /// </summary>
    public ushort StartAddress { get;set;}
    
    /// <summary>
    /// Number of coils/inputs to read.
    /// </summary>
    public ushort PointsNumber{get;set;}
    
    public ushort ByteCount{get;set;}
    /// <summary>
    /// Interprets data portion of message frame and initializes message accordingly.
    /// </summary>
    protected override void InitializeFromCommunicationFrame(byte[] frame)
    {
      if (FunctionCode == (byte) ModbusFunctionCodes.ReadCoils || FunctionCode == (byte) ModbusFunctionCodes.ReadDiscreteInputs)
      {
        // This is the same byte at index 2 that FrameToInputsCoils reads as the data length, so
        // PointsNumber holds a byte count here.
        this.PointsNumber =frame[2];
        
        // Drops the slave address and function code, so the array passed on starts with the byte
        // count.
        this.InputsCoils = FrameToInputsCoils(frame.Skip(2).Take(frame.Length-2).ToArray());
      }
     
    }

    /// <summary>
    /// Expects mframe[0] to be the number of data bytes, followed by those bytes. For example, {2,
    /// 0xA5, 0x01} gives {0xA5, 0x01}. Null input gives null, and too few bytes throws
    /// IndexOutOfRangeException.
    /// </summary>
    private byte[] FrameToInputsCoils(byte[] mframe)
    {
      byte[] r=null;
      if (mframe != null)
      {
        r = new byte[mframe[0]];
        for (var i = 0; i < r.Length; i++)
        {
          r[i] = mframe[i+1];
        }
      }
      return r;
    }

    /// <summary>
    /// Coils/Data in message (result of read request).
    /// </summary>
    public byte[] InputsCoils
    {
      get
      {
        return this.inputsCoils;
      }
      private set
      {
        this.inputsCoils = value;
      }
    }
    
    public override string ToString()
    {
      // Count() gives packed data bytes, not single coils. It throws if InputsCoils was never set.
      return string.Format("Read {0} {1} from address {2}.", this.InputsCoils.Count(), this.FunctionCode == (byte) ModbusFunctionCodes.ReadCoils ? "Coils" : "Inputs",  this.StartAddress);
    }

	}
}
