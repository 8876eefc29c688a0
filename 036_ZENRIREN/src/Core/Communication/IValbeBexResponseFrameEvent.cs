/*
 * Event response: the event-frame fields plus an event type, a 64-bit card number and a
 * remote-request flag.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Communication
{
    public interface IValbeBexResponseFrameEvent : IValbeBexEventalbeResponseFrame
    {
        VALBEBEX_RESPONSE_EVENT_TYPE EVENT_TYPE { get; set; }
        long CARD_NB { get; set; }
        bool REMOTE_REQUEST { get; set; }
    }
}
