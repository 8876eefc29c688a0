/*
 * Adds a state flag, a position and a timestamp to frame data; the alarm and event responses build
 * on it.
 */
using System;

namespace ZENRIREN.Core.Communication
{
    public interface IValbeBexEventalbeResponseFrame : IValbeBexResponseFrameData
    {
        bool STATE { get; set; }
        int POSITION { get; set; }
        DateTime DATE_TIME { get; set; }
    }
}
