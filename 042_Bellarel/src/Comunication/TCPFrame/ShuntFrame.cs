/*
 * Builds and parses a shunt message of type NM_MT_SHUNT that carries a device address, a sensor
 * alarm number, a shunt mask and a shunt state. Decoding reads fixed offsets of the base class's
 * Data, while encoding appends only the fields that are set.
 */
using System;
using System.Collections.Generic;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;

namespace Bellarel.Comunication.TCPFrame
{
    public class ShuntFrame : TCPFrameBase
    {
        public int? DeviceAddress { get; set; }
        public int? SensorAlarmNumber { get; set; }
        public int? ShuntMask { get; set; } 
        public int? ShuntState { get; set; }
        public ShuntFrame(int dev, int sens, IBellarelLogger l) : base(l, MessageType.NM_MT_SHUNT)
        {
            this.DeviceAddress = dev;
            this.SensorAlarmNumber = sens;
        }
        public ShuntFrame(int dev, int sens,ShuntMonitoringSource shuntmask,ShuntMonitoringSource shuntstate, IBellarelLogger l) : base(l, MessageType.NM_MT_SHUNT)
        {
            this.DeviceAddress = dev;
            this.SensorAlarmNumber = sens;
            this.ShuntState = 0;

            this.ShuntMask = (int)shuntmask;
            this.ShuntState = (int)shuntstate;
        }
        /// <summary>
        /// True when bit 0 of the state is set, for example state 3; false while the state is
        /// unset.
        /// </summary>
        public bool IsAlarmDisable{
            get {
                if (!ShuntState.HasValue) {
                    return false;
                }
                return ShuntState.Value.IsBitSetInt(0);
            }
        }
        /// <summary>
        /// Same as IsAlarmDisable but tests bit 1, so state 2 gives true.
        /// </summary>
        public bool IsTamperDisable
        {
            get
            {
                if (!ShuntState.HasValue)
                {
                    return false;
                }
                return ShuntState.Value.IsBitSetInt(1);
            }
        }

        public ShuntFrame(byte[] arr, IBellarelLogger l) : base(arr, l, MessageType.NM_MT_SHUNT) {}
        protected override void DecodeData()
        {
            // Layout: bytes 0–1 little-endian address, 2–3 sensor number, byte 4 mask, byte 5
            // state, so Data needs at least six bytes; 01 00 03 00 gives address 1, sensor 3.
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            SensorAlarmNumber = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            ShuntMask = (byte)Convert.ToByte(Data.GetPart(4, 1).GetFromLittleEndianToInt());
            ShuntState = (byte)Convert.ToByte(Data.GetPart(5, 1).GetFromLittleEndianToInt());
        }
        /// <summary>
        /// Null fields are skipped, so a frame from the first constructor, which leaves the mask
        /// and state null, encodes only the address and sensor fields.
        /// </summary>
        protected override byte[] EncodeData() {
            List<byte> arr = new List<byte>();
            if (DeviceAddress != null) {
                arr.AddRange(DeviceAddress.Value.getLittleEndian());
            }
            if (SensorAlarmNumber != null) {
                arr.AddRange(SensorAlarmNumber.Value.getLittleEndian());
            }
            if (ShuntMask != null) {
                arr.AddRange(ShuntMask.Value.ConvertToBytes());
            }
            if (ShuntState != null) {
                arr.AddRange(ShuntState.Value.ConvertToBytes());
            }
            return arr.ToArray();
        }
        public override string ToString()
        {
            return base.ToString() + string.Format(" DeviceAddress: {0}, SensorAlarmNumber: {1}, Mask: {2}, State:{3}", DeviceAddress, SensorAlarmNumber, ShuntMask, ShuntState);
        }
    }
}
