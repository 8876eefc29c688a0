using System;
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Communication
{
    /// <summary>
    /// One alarm record of an alarm reply, 9 bytes: alarm type, position (door or input number),
    /// state (1 while the alarm lasts), then the time.
    /// </summary>
    internal sealed class ValbeBexResponseFrameAlarm : IValbeBexResponseFrameAlarm
    {
        public const int RecordLength = 9;

        public ValbeBexResponseFrameAlarm(ValbeBexResponseData frameData, int index)
        {
            byte[] f = frameData.Frame;
            FrameData = frameData;
            ALARM_TYPE = (VALBEBEX_RESPONSE_ALARM_TYPE)f[index];
            POSITION = f[index + 1];
            STATE = f[index + 2] != 0;
            DATE_TIME = frameData.ReadTime(index + 3);
        }

        public ValbeBexResponseData FrameData { get; set; }
        public bool STATE { get; set; }
        public int POSITION { get; set; }
        public DateTime DATE_TIME { get; set; }
        public VALBEBEX_RESPONSE_ALARM_TYPE ALARM_TYPE { get; set; }
    }
}
