using System;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Users;
using Quasaren.Common.Static;
using Quasaren.Common.Structs;
using Seldelor.Utilities.Logger;

namespace Quasaren.Common.Base.LogSystem
{
    /// <summary>
    /// The video log of this process: every entry is written as a line to VideoLog.txt in the
    /// log folder and handed to the EntryAdded subscribers (a server sends it on to its clients).
    /// </summary>
    public class LogSystem : ILogSystem
    {
        public const string FileName = "VideoLog.txt";

        private readonly IFileLogger file = new FileLogger(Paths.LogDirectory);

        public event Action<CurrentLog> EntryAdded;

        public void AddLogException(string text)
        {
            Add(new CurrentLog { LogType = LogType.SystemEvent, Priority = Priority.Error, Note = text });
        }

        public void AddLogApplication(string text, Priority priority, LogType logType, ICurrentLogin login, object sender = null)
        {
            Add(new CurrentLog
            {
                LogType = logType,
                Priority = priority,
                Source = sender?.ToString() ?? "",
                UserName = login?.User?.Name ?? "",
                Note = text
            });
        }

        public void AddLogDevice(LogType logType, Priority priority, DevTypes devType, Confirm confirm, ICurrentLogin login, IDevice device, IQuasarenObject camera, string note)
        {
            Add(new CurrentLog
            {
                LogType = logType,
                Priority = priority,
                DevType = devType,
                Confirm = confirm,
                Source = SourceName(device, camera),
                UserName = login?.User?.Name ?? "",
                Note = note
            });
        }

        public void AddDeviceLog(DeviceLog log, string imagePath)
        {
            Add(new CurrentLog
            {
                LogType = log.LogType,
                Priority = log.Priority,
                DevType = log.DevType,
                Confirm = log.Confirm,
                Source = SourceName(log.Parent, log.QuasarenObj),
                UserName = log.CurrentLogin?.User?.Name ?? "",
                Note = log.Note,
                ImagePath = imagePath ?? ""
            });
        }

        private static string SourceName(IDevice device, IQuasarenObject camera)
        {
            string name = device?.Name ?? "";
            if (camera != null)
                name = name.Length > 0 ? name + "/" + camera.Name : camera.Name;
            return name;
        }

        private void Add(CurrentLog entry)
        {
            file.AddLog(entry.ToString(), FileName);
            EntryAdded?.Invoke(entry);
        }
    }
}
