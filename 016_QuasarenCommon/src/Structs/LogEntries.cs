using System;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Users;

namespace Quasaren.Common.Structs
{
    /// <summary>
    /// One entry of the video log, as it is written and sent to the clients.
    /// </summary>
    [Serializable]
    public class CurrentLog
    {
        public DateTime Time { get; set; } = DateTime.Now;
        public LogType LogType { get; set; }
        public Priority Priority { get; set; }
        public Confirm Confirm { get; set; }
        public DevTypes DevType { get; set; }
        public string Source { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Note { get; set; } = "";
        public string ImagePath { get; set; } = "";
        public LogCategory Category { get; set; }
        public int ChannelId { get; set; }

        /// <summary>
        /// The names a remote server's entries are read by: Name is the Note, Type the LogType,
        /// Date the Time.
        /// </summary>
        public string Name { get => Note; set => Note = value; }
        public LogType Type { get => LogType; set => LogType = value; }
        public DateTime Date { get => Time; set => Time = value; }

        /// <summary>
        /// The remote server's own record of the entry, carried as received.
        /// </summary>
        public int Id { get; set; }
        public string Address { get; set; }
        public int DevId { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }
        public string ChanelNb { get; set; }
        public string SPriority { get; set; }
        public string Confirmed { get; set; }
        public string ConfirmedBy { get; set; }
        public string ConfirmedDate { get; set; }
        public string ConfirmedNote { get; set; }
        public string Recording { get; set; }

        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2} {3}: {4}", Time, Priority, LogType, Source, Note);
        }
    }

    /// <summary>
    /// A device log entry as a device or camera fills it in (see ILogSystem.AddDeviceLog).
    /// </summary>
    public class DeviceLog
    {
        public LogType LogType { get; set; }
        public Priority Priority { get; set; }
        public DevTypes DevType { get; set; }
        public Confirm Confirm { get; set; }
        public ICurrentLogin CurrentLogin { get; set; }
        public IDevice Parent { get; set; }
        public IQuasarenObject QuasarenObj { get; set; }
        public string Note { get; set; } = "";
    }
}
