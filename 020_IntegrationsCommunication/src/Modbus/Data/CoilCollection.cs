/*
 * Holds coil or discrete input states as one ushort per point, with 1 meaning on. It converts
 * between that list and the packed bit form used on the wire. The byte constructor unpacks and
 * DataAsNetworkBytes repacks, both least significant bit first.
 */
using System;
using System.Collections.Generic;

namespace IntegrationsCommunication.Modbus.Data
{
  public class CoilCollection : System.Collections.ObjectModel.Collection<ushort>, IModbusDataCollection
  {
    private readonly List<ushort> _discretes;
    
    public CoilCollection()
      : this(new List<ushort>())
    {
    }
    
    public CoilCollection(ushort[] bytes)
      : this(new List<ushort>(bytes))
    {
    }
    
    public CoilCollection(params byte[] bytes)
      : this()
    {
      if (bytes == null)
      {
        throw new ArgumentNullException(nameof(bytes));
      }
      
      this._discretes.Capacity = bytes.Length * 8;
      
      foreach (var b in bytes)
      {
        // Bit 0 becomes the first point, so 0x05 yields 1,0,1,0,0,0,0,0, and the count is a
        // multiple of 8.
        this._discretes.Add(((b & 1) == 1) ? (ushort) 1 : (ushort) 0);
        this._discretes.Add(((b & 2) == 2) ? (ushort) 1 : (ushort) 0);
        this._discretes.Add(((b & 4) == 4) ? (ushort) 1 : (ushort) 0);
        this._discretes.Add(((b & 8) == 8) ? (ushort) 1 : (ushort) 0);
        this._discretes.Add(((b & 0x10) == 0x10) ? (ushort) 1 : (ushort) 0);
        this._discretes.Add(((b & 0x20) == 0x20) ? (ushort) 1 : (ushort) 0);
        this._discretes.Add(((b & 0x40) == 0x40) ? (ushort) 1 : (ushort) 0);
        this._discretes.Add(((b & 0x80) == 0x80) ? (ushort) 1 : (ushort) 0);
      }
    }
    
    public CoilCollection(List<ushort> registers)
      : base(registers)
    {
      _discretes = registers;
    }
    
    public byte ByteCount
    {
      get
      {
        // Rounds up, so 10 coils need 2 bytes.
        return (byte) ((Count + 7) / 8);
      }
    }
    public byte[] DataAsNetworkBytes
    {
      get
      {
        var r = new byte[ByteCount];
        for (var i = 0; i < _discretes.Count; i++)
        {
          // Only a value of exactly 1 sets a bit; any other value is treated as off.
          if (_discretes[i] == 1)
          {
            r[i / 8] |= (byte)(1 << (i % 8));
          }
        }
        return r;
      }
    }
  }
}
