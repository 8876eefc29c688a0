using Bellarel.Common;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Bellarel.Comunication
{
    /// <summary>
    /// Makes the request frames the client sends, and turns each frame read from the manager
    /// (E0 31, length, type, data) into the frame class of its type, decoded. Alarm frames decode
    /// their locations by the device types last reported, held in AvailableDevices.
    /// </summary>
    internal class FrameBuilder
    {
        private readonly IBellarelLogger Logger;

        internal BlockingCollection<DeviceTypeSimpleElem> AvailableDevices { get; set; } = new BlockingCollection<DeviceTypeSimpleElem>();

        internal FrameBuilder(IBellarelLogger l)
        {
            Logger = l;
        }

        /// <summary>
        /// Returns null for bytes that are not a frame, or a frame whose data cannot be decoded;
        /// a type with no frame class gives an UnknownMessage.
        /// </summary>
        internal TCPFrameBase MakeFrame(byte[] data)
        {
            if (!BellarelHelper.IsTcpMessageOk(data))
                return null;

            TCPFrameBase frame = null;
            try
            {
                frame = NewFrame((MessageType)data[4], data);
                frame.Decode();
                return frame;
            }
            catch (Exception ex)
            {
                Logger?.Error("MakeFrame error", new BellarelExceptionFrameEventArgs(frame, ex, string.Join(" ", data)));
                return null;
            }
        }

        private TCPFrameBase NewFrame(MessageType type, byte[] data)
        {
            switch (type)
            {
                case MessageType.NM_MT_LOOPBACK: return new LoopbackFrame(data, Logger);
                case MessageType.NM_MT_DEVC_TYPE: return new DeviceTypeFrame(data, Logger);
                case MessageType.NM_MT_COMM_STAT: return new CommunicationStatusFrame(data, Logger);
                case MessageType.NM_MT_DIAG_ALARM: return new DiagAlarmFrame(data, Logger);
                case MessageType.NM_MT_DIAG_ALARMS: return new DiagAlarmsFrame(data, Logger);
                case MessageType.NM_MT_SENSOR_ALARM: return new SensorAlarmFrame(data, Logger, AvailableDevices);
                case MessageType.NM_MT_SENSOR_ALARMS: return new SensorAlarmListFrame(data, Logger);
                case MessageType.NM_MT_CONTROL: return new ControlOutputFrame(data, Logger);
                case MessageType.NM_MT_CONTROLS: return new ControlOutputsFrame(data, Logger);
                case MessageType.NM_MT_STANDBY: return new StandByFrame(data, Logger);
                case MessageType.NM_MT_MATE_STAT: return new MateStatFrame(data, Logger);
                case MessageType.NM_MT_AUDIO_EVENT: return new AudioEventFrame(data, Logger);
                case MessageType.NM_MT_SHUNT: return new ShuntFrame(data, Logger);
                case MessageType.NM_MT_SHUNTS: return new ShuntListFrame(data, Logger);
                case MessageType.NM_MT_FILTER_ALARM: return new FilterAlarmFrame(data, Logger, AvailableDevices);
                case MessageType.NM_MT_FILTER_ALARMS: return new FilterAlarmListFrame(data, Logger);
                case MessageType.NM_MT_DESC: return new DescriptionFrame(data, Logger);
                case MessageType.NM_MT_DEVC_SMRY: return new SummaryDeviceFrame(data, Logger);
                case MessageType.NM_MT_SENSOR_TRBL: return new SensorTroubleFrame(data, Logger);
                case MessageType.NM_MT_PRE_ALARMS: return new PreAlarmsFrame(data, Logger);
                case MessageType.NM_MT_SENSOR_INUSE: return new SensorInUseFrame(data, Logger);
                case MessageType.NM_MT_SMRY_INUSE: return new SummaryInUseFrame(data, Logger);
                case MessageType.NM_MT_VERSION: return new VersionFrame(data, Logger);
                case MessageType.NM_MT_CONTROL_INUSE: return new ControlInUseFrame(data, Logger);
                case MessageType.NM_MT_LRANGE_ALARMS: return new RangeAlarmsFrame(data, Logger);
                case MessageType.NM_MT_GPS_PATH_ALARMS: return new GraphPathAlarmsFrame(data, Logger);
                case MessageType.NM_MT_DB_VERSION: return new DataBaseVersionFrame(data, Logger);
                default: return new UnknownMessage(data, Logger);
            }
        }

        internal LoopbackFrame GetLoopback() => new LoopbackFrame(Logger);

        internal VersionFrame VersionPackage() => new VersionFrame(Logger);

        internal StandByFrame GetStandBy() => new StandByFrame(Logger);

        internal MateStatFrame GetMateState() => new MateStatFrame(Logger);

        /// <summary>
        /// Device -1 (sent as FF FF) asks for every device.
        /// </summary>
        internal DeviceTypeFrame GetDeviceType(int device) => new DeviceTypeFrame(device, Logger);

        internal CommunicationStatusFrame GetCommStatus(int device) => new CommunicationStatusFrame(device, Logger);

        internal DiagAlarmsFrame GetDiagAlarm(int device) => new DiagAlarmsFrame(device, Logger);

        internal SensorAlarmFrame GetSensorAlarm(int device, int sensor) => new SensorAlarmFrame(device, sensor, Logger, AvailableDevices);

        internal SensorAlarmListFrame GetSensorAlarmList(int device) => new SensorAlarmListFrame(device, Logger);

        internal ShuntFrame GetShunt(int device, int sensor) => new ShuntFrame(device, sensor, Logger);

        internal ShuntFrame SetShunt(int device, int sensor, ShuntMonitoringSource mask, ShuntMonitoringSource state) => new ShuntFrame(device, sensor, mask, state, Logger);

        internal ShuntListFrame GetShuntList(int device) => new ShuntListFrame(device, Logger);

        internal ShuntListFrame SetShuntList(int device, List<ShuntListElement> list) => new ShuntListFrame(device, list, Logger);

        internal DataBaseVersionFrame GetDataBaseVersion(int device) => new DataBaseVersionFrame(device, Logger);

        internal ControlInUseFrame GetControlInUse(int device) => new ControlInUseFrame(device, Logger);

        internal ControlOutputFrame GetControlOutput(int device, int point, bool state) => new ControlOutputFrame(device, point, state, Logger);

        internal ControlOutputsFrame GetControlOutputs(int device) => new ControlOutputsFrame(device, Logger);

        internal FilterAlarmFrame GetFilterAlarm(int device, int sensor) => new FilterAlarmFrame(device, sensor, Logger, AvailableDevices);

        internal FilterAlarmListFrame GetFilterAlarms(int device) => new FilterAlarmListFrame(device, Logger);

        internal PreAlarmsFrame GetPreAlarms(int device) => new PreAlarmsFrame(device, Logger);

        internal RangeAlarmsFrame GetRangeAlarms(int device) => new RangeAlarmsFrame(device, Logger);

        internal GraphPathAlarmsFrame GetGraphAlarms(int device) => new GraphPathAlarmsFrame(device, Logger);

        internal SensorInUseFrame GetSensorInUse(int device) => new SensorInUseFrame(device, Logger);

        internal SensorTroubleFrame GetSensorTrouble(int device) => new SensorTroubleFrame(device, Logger);

        internal SummaryDeviceFrame GetSummaryDevice(int device) => new SummaryDeviceFrame(device, Logger);

        internal SummaryInUseFrame GetSummaryDeviceInUse(int device) => new SummaryInUseFrame(device, Logger);

        /// <summary>
        /// Point 0 with the Device kind asks for the device's own name.
        /// </summary>
        internal DescriptionFrame GetDescription(int device, int point, BellarelDescriptionEnum type)
        {
            return new DescriptionFrame(Logger)
            {
                DeviceAddress = device,
                PointNumber = point,
                DescriptionType = type
            };
        }
    }
}
