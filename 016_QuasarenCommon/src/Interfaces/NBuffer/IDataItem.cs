/*
 * Contract for one buffered frame. It holds a byte array with its sizes, a frame number, a stamp
 * and flags for the kind of frame. It also has settable flags for recording, panic, motion,
 * thermal, analytic, communicate and alarm state.
 */
using System;

namespace Quasaren.Common.Interfaces.NBuffer
{
    public interface IDataItem
    {
        DateTime DataTimeStamp { get; set; }
        int BuffSize { get; }
        bool IsFullFrame { get; }
        bool IsVirtualKeyFrame { get; }
        bool IsVideoFrame { get; }
        bool IsMotionDetectedFrame { get; }
        bool IsPcmFrame { get; }
        int Size { get; set; }
        int NrFrame { get; set; }
        long Stamp { get; set; }
        byte[] Buff { get; }
        bool IsControlFrame { get; }
        bool IsRec { get; set; }
        bool IsInPanic { get; set; }
        bool IsInMotion { get; set; }
        bool IsInThermalDetection { get; set; }
        bool IsInAnalyticDetection { get; set; }
        bool IsInComunicate { get; set; }
        bool IsInAlarm { get; set; }
        /// <summary>
        /// FrameId is a read-only uint while NrFrame is a settable int, so the two numbers are held
        /// separately.
        /// </summary>
        uint FrameId { get; }
    }
}
