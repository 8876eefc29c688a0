/*
 * Requests and parses the alarm and tamper state of one sensor, including optional location data.
 * DecodeData reads the fixed header, looks up the device's type in the AvailableDevices
 * collection, and DecodeLocation picks a location parser by that type. The collection comes from
 * the caller and is only read here, so it must already hold the device type records for a location
 * to be decoded; without a match the type is -1 and no LocationItem is created. The request
 * payload carries just the device address and sensor number.
 */
using Bellarel.Comunication.TCPFrame.Locations;
using Bellarel.Common;
using Bellarel.Enums;
using Bellarel.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    public class FilterAlarmFrame : TCPFrameBase
    {
        public int? DeviceAddress { get; set; }
        public int? SensorNumber { get; set; }
        public int? LocationCount { get; set; }
        public int? Status { get; set; }
        public byte[] LocationData { get; set; }
        /// <summary>
        /// Status bit 1 is tamper and bit 0 is alarm; a null Status reads as neither.
        /// </summary>
        public bool IsTamper => Status.HasValue ? Status.Value.IsBitSetInt(1) : false;
        public bool IsAlarm => Status.HasValue ? Status.Value.IsBitSetInt(0) : false;
        /// <summary>
        /// True only when at least one location is declared and location bytes are present.
        /// </summary>
        public bool HasLocation => (LocationCount.HasValue && LocationCount.Value > 0 && LocationData != null) ? true : false;
        public LocationItem LocationItem { get; private set; }
        /// <summary>
        /// The initializer makes the field non-null before any constructor body runs; each
        /// constructor then replaces it with the caller's collection or a new empty one.
        /// </summary>
        BlockingCollection<DeviceTypeSimpleElem> AvailableDevices = new BlockingCollection<DeviceTypeSimpleElem>();

        public FilterAlarmFrame(int dev, int sen, IBellarelLogger l, BlockingCollection<DeviceTypeSimpleElem> devs = null) : base(l, MessageType.NM_MT_FILTER_ALARM)
        {
            DeviceAddress = dev;
            SensorNumber = sen;
            LocationData = new byte[] { };
            AvailableDevices = devs;
            if(AvailableDevices == null)
{
                AvailableDevices = new BlockingCollection<DeviceTypeSimpleElem>();
            }
        }

        public FilterAlarmFrame(byte[] arr, IBellarelLogger l, BlockingCollection<DeviceTypeSimpleElem> devs = null) : base(arr, l, MessageType.NM_MT_FILTER_ALARM)
        {
            LocationData = new byte[] { };
            AvailableDevices = devs;
            if (AvailableDevices == null)
            {
                AvailableDevices = new BlockingCollection<DeviceTypeSimpleElem>();
            }
        }

        protected override void DecodeData()
        {
            // Header layout: device address at 0 and sensor number at 2 (two bytes each,
            // little-endian), status at 4 (one byte), location count at 5 (two bytes), then
            // location data from 7 to the end.
            DeviceAddress = ByteExtensions.GetPart(Data, 0, 2).GetFromLittleEndianToInt();
            SensorNumber = ByteExtensions.GetPart(Data, 2, 2).GetFromLittleEndianToInt();
            Status = ByteExtensions.GetPart(Data, 4, 1).GetFromLittleEndianToInt();
            LocationCount = ByteExtensions.GetPart(Data, 5, 2).GetFromLittleEndianToInt();
            LocationData = ByteExtensions.GetPart(Data, 7, Data.Length - 7);
            // The device whose Number equals DeviceAddress supplies the type; with no match the
            // type stays -1, which matches none of the cases in DecodeLocation.
            var device = AvailableDevices.Where(x => x.Number.Value == DeviceAddress).FirstOrDefault();
            int type = -1;
            if (device != null)
            {
                type = device.Type.Value;
            }
            DecodeLocation(type);
        }

        void DecodeLocation(int type)
        {
            if (LocationCount.HasValue && LocationData != null)
            {
                for (int i = 0; i < LocationCount.Value; i++)
                {
                    // The location bytes are split into equal chunks of Length / LocationCount, so
                    // 24 bytes with a count of 3 gives 8-byte chunks at 0, 8 and 16; remainder
                    // bytes left by the integer division are not read.
                    var locData = ByteExtensions.GetPart(LocationData, i * (LocationData.Length / LocationCount.Value), LocationData.Length / LocationCount.Value);
                    if (locData != null)
                    {
                        if(type == (int)DevicesTypes.Akstern || type == (int)DevicesTypes.AksternDiE)
                        {
                            LocationItem = new FiberPatrolSensorUnitLocation(type, locData);
                        }
                        else if(type == (int)DevicesTypes.Flex || type == (int)DevicesTypes.GEM_II || type == (int)DevicesTypes.GEM_III || type == (int)DevicesTypes.FlexRetrofit)
                        {
                            LocationItem = new FlexLocationItem(type, locData);
                        }
                        else if(type == (int)DevicesTypes.Omnitrax || type == (int)DevicesTypes.OmnitraxDiE)
                        {
                            LocationItem = new OmniTraxLocationItem(type, locData);
                        }
                        else if(type == (int)DevicesTypes.LM1000)
                        {
                            LocationItem = new LM1000Location(type, locData);
                        }
                        else if(type == (int)DevicesTypes.Krypton || type == (int)DevicesTypes.Heracles || type == (int)DevicesTypes.Heracles2)
                        {
                            LocationItem = new KryptonLocation(type, locData);
                        }

                        // Each iteration overwrites LocationItem, so after the loop it holds the
                        // location from the last chunk, after that item's own DecodeLocation has
                        // run.
                        if(LocationItem != null)
                        {
                            LocationItem.DecodeLocation();
                        }                        
                    }
                }
            }
        }

        public override string ToString()
        {
            return base.ToString() + $"DeviceAddress: {DeviceAddress}, SensorNumber: {SensorNumber}, Alarm: {IsAlarm}, Tamper: {IsTamper}, locationCount: {LocationCount}";
        }

        protected override byte[] EncodeData()
        {
            List<byte> buffer = new List<byte>();
            if(DeviceAddress.HasValue)
            {
                buffer.AddRange(DeviceAddress.Value.getLittleEndian());
            }
            if(SensorNumber.HasValue)
            {
                buffer.AddRange(SensorNumber.Value.getLittleEndian());
            }
            return buffer.ToArray();
        }
    }
}
