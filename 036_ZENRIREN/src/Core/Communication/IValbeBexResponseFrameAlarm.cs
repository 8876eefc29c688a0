/*
 * Alarm response: the event-frame fields plus the alarm type code.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Communication
{
    public interface IValbeBexResponseFrameAlarm : IValbeBexEventalbeResponseFrame
    {
        VALBEBEX_RESPONSE_ALARM_TYPE ALARM_TYPE { get; set; }
    }
}
