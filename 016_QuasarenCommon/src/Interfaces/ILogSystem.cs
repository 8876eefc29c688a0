using System;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Users;
using Quasaren.Common.Structs;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// The video log: application, device and exception entries (see Root.LogSystemObject).
    /// </summary>
    public interface ILogSystem
    {
        event Action<CurrentLog> EntryAdded;
        void AddLogException(string text);
        void AddLogApplication(string text, Priority priority, LogType logType, ICurrentLogin login, object sender = null);
        void AddLogDevice(LogType logType, Priority priority, DevTypes devType, Confirm confirm, ICurrentLogin login, IDevice device, IQuasarenObject camera, string note);
        void AddDeviceLog(DeviceLog log, string imagePath);
    }

    /// <summary>
    /// A second, column based log kept beside the video log.
    /// </summary>
    public interface IAdditionalLog
    {
        void AddLog(string[] columns);
    }

    /// <summary>
    /// Something that passes the state changes of digital I/O to its clients.
    /// </summary>
    public interface IIOStateSender
    {
        void SendIOStateChange(Base.DIO.DIO io);
    }

    /// <summary>
    /// The video server as the rest of the system pushes updates through it (see Root.QuasarenServer).
    /// </summary>
    public interface IQuasarenServer : IIOStateSender
    {
        void SendActionCountersListUpdate(object o);
        void SendActionCountersValueUpdate(object o);
        void SendAnalyticsUpdate(object o);
        void SendThermalUpdate(object o);
        void SendPosTextUpdate(object o);
    }
}
