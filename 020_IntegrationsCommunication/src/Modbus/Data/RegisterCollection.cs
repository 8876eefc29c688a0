/*
 * Holds 16-bit register values and converts them to and from big-endian byte pairs, the network
 * order that Modbus uses on the wire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;

namespace IntegrationsCommunication.Modbus.Data
{
	public partial class RegisterCollection : System.Collections.ObjectModel.Collection<ushort>, IModbusDataCollection
	{
    public RegisterCollection()	{ }
    /// <summary>
    /// Decodes the big-endian pairs through NetworkBytesToHostUInt16 before passing the values to
    /// the base collection.
    /// </summary>
    public RegisterCollection(byte[] bytes) : this((IList<ushort>) NetworkBytesToHostUInt16(bytes)){ }
    public RegisterCollection(params ushort[] registers) : this((IList<ushort>) registers) { }
    public RegisterCollection(IList<ushort> registers) : base(registers) { }

    public byte[] NetworkBytes
    {
      get
      {
        var stream = new MemoryStream(ByteCount);
        foreach (var register in this)
        {
          // Each register is written high byte first, whatever the host order, so 258 becomes
          // 0x01, 0x02.
          var bytes = BitConverter.GetBytes((ushort)IPAddress.HostToNetworkOrder((short)register));
          stream.Write(bytes, 0, bytes.Length);
        }
        return stream.ToArray();
      }
    }

    public byte ByteCount { get { return (byte) (Count*2); } }

    public byte[] DataAsNetworkBytes {get {
        return NetworkBytes;
      }
} 
    public override string ToString()
    {
      return "{" + string.Join(", ", this.Select(v => v.ToString()).ToArray()) + "}";
    }
		
    public static ushort[] NetworkBytesToHostUInt16(byte[] networkBytes)
    {
      if (networkBytes == null)
        throw new ArgumentNullException();
      // An odd length throws FormatException because every register needs a full pair. Null throws
      // ArgumentNullException.
      if (networkBytes.Length % 2 != 0)
        throw new System.FormatException();
      var r = new ushort[networkBytes.Length/2];
      for (var i = 0; i < r.Length; i++)
        r[i] = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(networkBytes, i*2));
      return r;
    }
  }
}
