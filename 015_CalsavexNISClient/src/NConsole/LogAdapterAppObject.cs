using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client.NConsole
{
    /// <summary>
    /// A log shown in the diagnostic console, with the element of the station's configuration that
    /// the log is about (null for a log of no device, or of one the station does not know).
    /// </summary>
    public class LogAdapterAppObject : LogAdapter
    {
        public LogAdapterAppObject(Log log) : base(log)
        {
            if (log is DeviceLog deviceLog)
            {
                AppObject = ClientSide.Instance.CurrentAppObjects?.FirstOrDefault(o => o.Id == deviceLog.DevId);
            }
        }

        public AppObject AppObject { get; }
    }
}
