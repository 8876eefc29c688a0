/*
 * Asks a device for its database version and reads the answer. The request payload holds only the
 * device address; the decoded reply has the device address at offset 0 and the version at offset
 * 2, both as two-byte little-endian values.
 */
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class DataBaseVersionFrame : TCPFrameBase
    {
        public int? DeviceAddress { get; set; }
        /// <summary>
        /// Left null on the outgoing side; only DecodeData sets it.
        /// </summary>
        public int? DataBaseVersion { get; set; }

        public DataBaseVersionFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_DB_VERSION)
        {
            DeviceAddress = dev;
        }

        public DataBaseVersionFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_DB_VERSION)
        {
        }

        protected override byte[] EncodeData()
        {
            List<byte> buffer = new List<byte>();
            if (DeviceAddress.HasValue)
            {
                buffer.AddRange(DeviceAddress.Value.getLittleEndian());
            }
            return buffer.ToArray();
        }

        protected override void DecodeData()
        {
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            DataBaseVersion = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
        }
    }
}
