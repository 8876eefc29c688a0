/*
 * Carries a device address and the shunt state of its alarm points, packed two bits per point.
 * Frames built from a list take their elements and count from it. Frames built from raw bytes get
 * them later, when the base Decode calls DecodeData, which fills Elements from Data. EncodeData
 * writes the same layout back, and the base class puts the header in front.
 */
using Bellarel.Comunication.TCPFrame;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class ShuntListFrame : TCPFrameWithElements<ShuntListElement>
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of ShuntListFrame with the given shunt elements
        /// </summary>
        public ShuntListFrame(int dev, List<ShuntListElement> list, IBellarelLogger l) : base(l,Enums.MessageType.NM_MT_SHUNTS)
        {
            DeviceAddress = dev;
            if (list != null)
            {
                foreach (var its in list)
                {
                    AddElem(its);
                }
            }
            // SensorAlarmPoints follows the list size, and SensorAlarmPointStates is sized at two
            // bytes per element and left zeroed; EncodeData builds its state bytes from Elements,
            // not from this array.
            this.SensorAlarmPoints = Elements.Count;
            SensorAlarmPointStates = new byte[Elements.Count * 2];

        }

        public ShuntListFrame(int dev, IBellarelLogger l) : base(l, MessageType.NM_MT_SHUNTS)
        {
            DeviceAddress = dev;
            SensorAlarmPointStates = new byte[0];
        }

        /// <summary>
        /// Initialize new instance of ShuntListFrame and parse raw data
        /// </summary>
        /// <param name="arr">Raw frame</param>
        public ShuntListFrame(byte[] arr, IBellarelLogger l) : base(arr, l, Enums.MessageType.NM_MT_SHUNTS)
        {
            // Starts with no states; DecodeData replaces the array when the raw frame is decoded.
            SensorAlarmPointStates = new byte[0];
        }

        #endregion Constructors

        #region Properties

        public int? DeviceAddress { get; set; }

        public int? SensorAlarmPoints { get; set; }

        public byte[] SensorAlarmPointStates { get; set; }

        #endregion Properties

        
        #region Private Methods

        /// <summary>
        /// Parse raw frame messages.
        /// </summary>
        protected override void DecodeData()
        {
            // Data holds the address in bytes 0 and 1, the point count in bytes 2 and 3, and the
            // packed states from byte 4 to the end.
            DeviceAddress = ByteExtensions.GetFromLittleEndianToInt(ByteExtensions.GetPart(Data, 0, 2));
            SensorAlarmPoints = ByteExtensions.GetFromLittleEndianToInt(ByteExtensions.GetPart(Data, 2, 2));
            SensorAlarmPointStates = ByteExtensions.GetPart(Data, 4, Data.Length - 4);

            if (SensorAlarmPoints.HasValue && SensorAlarmPointStates.Length > 0)
            {
                // Each state byte covers four points, so the count is capped by the bytes present:
                // 10 points with 2 state bytes decode only 8.
                int count = Math.Min(SensorAlarmPoints.Value, SensorAlarmPointStates.Length * 4);
                for (int i = 0; i < count; i++)
                {
                    // Point i sits in byte i/4 at bits 2*(i%4) and up, lowest pair first, so byte
                    // 0xE4 gives points 1 to 4 the statuses 0, 1, 2 and 3; numbering starts at 1.
                    int b = (SensorAlarmPointStates[i / 4] >> ((i % 4) * 2)) & 0x03;
                    AddElem(new ShuntListElement(i + 1, b));
                }
            }
        }

        /// <summary>
        /// Encodes data to bytes.
        /// </summary>
        /// <returns></returns>
        protected override byte[] EncodeData()
        {
            var l = new List<byte>();

            if (DeviceAddress.HasValue)
                l.AddRange(DeviceAddress.Value.getLittleEndian());

            // With no elements, or with no point count, only the address is written.
            if (this.Elements.Count > 0)
            {
                if (this.SensorAlarmPoints.HasValue)
                {
                    l.AddRange(this.SensorAlarmPoints.Value.getLittleEndian());
                    Byte[][] res = this.Elements
                     .Select(x => (byte)x.Status)
                     .ToArray()
                     .SliceArray(4);

                    if (res != null)
                    {
                        for (int i
                          = 0; i < res.Length; i++)
                        {
                            // Statuses 0, 1, 2 and 3 in one group give 0 + 4 + 32 + 192 = 228, the
                            // 0xE4 that DecodeData reads back.
                            Int64 vv = 0;
                            for (int j = 0; j < res[i].Length; j++)
                            {
                                // Point j of the group takes bits 2*j and 2*j+1, lowest first,
                                // the layout DecodeData reads.
                                vv |= (Int64)res[i][j] << (j * 2);
                            }
                            var aa = vv.ConvertToBytes();

                            l.AddRange(aa);
                        }
                    }
                }
            }

            return l.ToArray();
        }

        #endregion Private Methods

        #region Public Methods

        public override string ToString()
        {
            return base.ToString() + String.Format("DeviceAddress: {0}, SensorCount: {1} Alarms:{2}", DeviceAddress, SensorAlarmPoints, String.Join(" ", Elements));
            
        }

        #endregion
    }

}
