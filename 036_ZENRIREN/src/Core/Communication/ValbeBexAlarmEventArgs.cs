using System;

namespace ZENRIREN.Core.Communication
{
    /// <summary>
    /// Carries one alarm read from the controller.
    /// </summary>
    public class ValbeBexAlarmEventArgs : EventArgs
    {
        public ValbeBexAlarmEventArgs(IValbeBexResponseFrameAlarm alarm)
        {
            Alarm = alarm;
        }

        public IValbeBexResponseFrameAlarm Alarm { get; private set; }
    }
}
