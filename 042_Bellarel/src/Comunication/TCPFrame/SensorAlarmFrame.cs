/*
 * Builds a sensor-alarm frame for one device and sensor, and decodes a sensor-alarm payload into
 * status flags and, where the device type is recognised, a location object. DecodeData reads the
 * address, sensor number, a one-byte status and a location count from the first seven bytes, and
 * keeps the rest as LocationData. It then looks up the device's type in the AvailableDevices
 * collection and passes that type to DecodeLocation. DecodeLocation slices the location bytes
 * evenly and builds the LocationItem subclass that matches the type. EncodeData writes the device
 * address followed by the sensor number.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using Bellarel.Comunication.TCPFrame.Locations;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// NM_MT_SENSOR_ALARM 
    /// </summary>
    public class SensorAlarmFrame : TCPFrameBase
    {
        public int? DeviceAddress { get; set; }
        public int? SensorAlarmNumber { get; set; }
        public ushort? Status { get; set; }
        public int? LocationCount { get; set; }
        /// <summary>
        /// Needs a positive count and non-null LocationData. Both constructors start LocationData
        /// as an empty array, so it is non-null unless it is replaced.
        /// </summary>
        public bool HasLocation {
            get {
                if (LocationCount.HasValue) {
                    if (LocationCount.Value > 0 && LocationData != null) {
                        return true;
                    }
                }
                return false;
            }
        }
        public byte[] LocationData { get; set; }

        public LocationItem LocationItem { get; private set; }
        public bool IsTamper
        {
            get
            {
                // Status bit 1 is read as tamper here and bit 0 as alarm in IsAlarm. Both flags
                // read false before Status is set.
                if (!Status.HasValue)
                {
                    return false;
                }
                return Status.Value.IsBitSet(1);
            }
        }
        public bool IsAlarm
        {
            get
            {
                if (!Status.HasValue)
                {
                    return false;
                }
                return Status.Value.IsBitSet(0);
            }
        }
        /// <summary>
        /// Used only to find the device type for DeviceAddress. When no collection is passed, an
        /// empty one is used, so the lookup finds nothing and the type is -1.
        /// </summary>
        private BlockingCollection<DeviceTypeSimpleElem> AvailableDevices { get; set; }
        public SensorAlarmFrame(int dev, int sen, IBellarelLogger l, BlockingCollection<DeviceTypeSimpleElem> devs = null) : base(l,MessageType.NM_MT_SENSOR_ALARM)
        {
            this.DeviceAddress = dev;
            this.SensorAlarmNumber = sen;
            LocationData = new byte[0];
            AvailableDevices = devs;
            if (AvailableDevices == null)
            {
                AvailableDevices = new BlockingCollection<DeviceTypeSimpleElem>();
            }
        }

        public SensorAlarmFrame(byte[] arr, IBellarelLogger l, BlockingCollection<DeviceTypeSimpleElem> devs = null) : base(arr, l,MessageType.NM_MT_SENSOR_ALARM) {
            LocationData = new byte[0];
            AvailableDevices = devs;
            if (AvailableDevices == null)
            {
                AvailableDevices = new BlockingCollection<DeviceTypeSimpleElem>();
            }
        }
        public override string ToString()
        {
            return base.ToString() + string.Format("DeviceAddress: {0}, SensorAlarmNumber: {1} LocationCount:{2}, Alarm:{3}, Tamper:{4}", DeviceAddress, SensorAlarmNumber, LocationCount, IsAlarm, IsTamper);
        }
        protected override void DecodeData() {
            DeviceAddress = Data.GetPart(0, 2).GetFromLittleEndianToInt();
            SensorAlarmNumber = Data.GetPart(2, 2).GetFromLittleEndianToInt();
            // Status comes from a single byte, so only its low eight bits can ever be set.
            Status = (ushort)Data.GetPart(4, 1).GetFromLittleEndianToInt();
            LocationCount = Data.GetPart(5, 2).GetFromLittleEndianToInt();
            LocationData = Data.GetPart(7, Data.Length - 7);
            // This lookup must follow the address decode above because it matches on
            // DeviceAddress. No match leaves devType at -1, which no location class accepts, so
            // LocationItem stays null.
            var dev = AvailableDevices.Where(x => x.Number.Value == DeviceAddress).FirstOrDefault();
            int devType = -1;
            if (dev != null) {
                devType = dev.Type.Value;
            }
            DecodeLocation(devType);
        }
        void DecodeLocation(int type) {
            if (LocationCount != null) {
                if (LocationData != null)
                {
                    for (int i = 0; i < LocationCount; i++)
                    {
                        // Location bytes are split evenly by count; for example, 20 bytes with
                        // LocationCount 2 gives two 10-byte slices at offsets 0 and 10. A count of
                        // 0 skips the loop, so this division never runs with a zero divisor.
                        int size = LocationData.Length / LocationCount.Value;
                        byte[] arr = LocationData.GetPart(i * size, size);
                        if (arr != null)
                        {
                            // Each slice replaces LocationItem, so with several locations the
                            // property holds the last one built and decoded.
                            if (type == (int)DeviceTypes.FPSIGMA || type == (int)DeviceTypes.FPSIGMAEXTENDED)
                            {
                                LocationItem = new FiberPatrolSensorUnitLocation(type, arr );
                            }
                            else if (type == (int)DeviceTypes.FLEXZONE || type == (int)DeviceTypes.FLEXZONEC ||
                                     type == (int)DeviceTypes.FLEXZONE_TWO || type == (int)DeviceTypes.FLEXZONE_TWOC ||
                                     type == (int)DeviceTypes.FLEXZONE_IN_FLEXZONE_TWO)
                            {
                                LocationItem = new FlexLocationItem(type, arr);
                            }
                            else if (type == (int)DeviceTypes.OMNITRAX || type == (int)DeviceTypes.OMNITRAXEXTENDED)
                            {
                                LocationItem = new OmniTraxLocationItem(type, arr);
                            }
                            else if (type == (int)DeviceTypes.LM1000)
                            {
                                LocationItem = new LM1000Location(type, arr);
                            }
                            else if (type == (int)DeviceTypes.KRYPTON || type == (int)DeviceTypes.KRYPTONEXTENDED || type == (int)DeviceTypes.KRYPTON_LIGHTCURTAIN)
                            {
                                LocationItem = new KryptonLocation(type, arr );
                            }
                             if (LocationItem != null) {
                                LocationItem.DecodeLocation();
                             }
                        }
                    }
                }
            }
        }

        protected override byte[] EncodeData()
        {
            List<byte> arr = new List<byte>();
            // Order matters: the address comes first, then the sensor number, each little-endian,
            // and a null value is left out.
            if (DeviceAddress != null) {
                arr.AddRange(DeviceAddress.Value.getLittleEndian());
            }
            if (SensorAlarmNumber != null) {
                arr.AddRange(SensorAlarmNumber.Value.getLittleEndian());
            }
            return arr.ToArray();
        }
    }

}
