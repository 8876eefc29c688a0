using System;
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Communication
{
    /// <summary>
    /// One event record of an event reply, 14 bytes: event type, position (reader, door or relay
    /// number), flags (bit 0 state, bit 1 remote request), the card number in 5 bytes high byte
    /// first (an entered code arrives BCD-coded in the same place), then the time.
    /// </summary>
    internal sealed class ValbeBexResponseFrameEvent : IValbeBexResponseFrameEvent
    {
        public const int RecordLength = 14;

        public ValbeBexResponseFrameEvent(ValbeBexResponseData frameData, int index)
        {
            byte[] f = frameData.Frame;
            FrameData = frameData;
            EVENT_TYPE = (VALBEBEX_RESPONSE_EVENT_TYPE)f[index];
            POSITION = f[index + 1];
            STATE = (f[index + 2] & 0x01) != 0;
            REMOTE_REQUEST = (f[index + 2] & 0x02) != 0;
            for (int i = 0; i < 5; i++)
                CARD_NB = (CARD_NB << 8) | f[index + 3 + i];
            DATE_TIME = frameData.ReadTime(index + 8);
        }

        public ValbeBexResponseData FrameData { get; set; }
        public bool STATE { get; set; }
        public int POSITION { get; set; }
        public DateTime DATE_TIME { get; set; }
        public VALBEBEX_RESPONSE_EVENT_TYPE EVENT_TYPE { get; set; }
        public long CARD_NB { get; set; }
        public bool REMOTE_REQUEST { get; set; }
    }
}
