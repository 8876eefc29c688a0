using Bellarel.Comunication.TCPFrame;
using System;

namespace Bellarel.Common
{
    /// <summary>
    /// Outcome of a request: whether its frame was sent, and else why not. A result made without
    /// arguments counts as completed until a failure is set on it.
    /// </summary>
    public class BellarelSendingTaskResult
    {
        public bool IsCempleted { get; set; }

        public string Desc { get; set; }

        public Exception BellarelException { get; set; }

        public BellarelSendingTaskResult() : this(true)
        {
        }

        public BellarelSendingTaskResult(bool completed, Exception ex = null, string desc = "")
        {
            IsCempleted = completed;
            BellarelException = ex;
            Desc = desc;
        }
    }

    /// <summary>
    /// Outcome of a device-type request, with the device-type reply held when it came.
    /// </summary>
    public class BellarelSendingTaskResultDeviceType : BellarelSendingTaskResult
    {
        public DeviceTypeFrame DeviceTypeResp { get; set; }

        public BellarelSendingTaskResultDeviceType() : base()
        {
        }

        public BellarelSendingTaskResultDeviceType(bool completed, Exception ex = null, string desc = "") : base(completed, ex, desc)
        {
        }
    }
}
