/*
 * Contracts for a recorder's minute index. A minute holds an array of per-second entries, and each
 * entry carries its DefaultStates flags, several int frame fields, a file index, a long position,
 * a timestamp, an IsUsed flag and a Clear method.
 */
using System;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.Recorder
{
    public interface IMinInfoFrame
    {
        ISecInfoFrame[] Seconds { get; set; }
        DefaultStates GetStates { get; }
    }

    public interface ISecInfoFrame
    {
        DefaultStates RecordState { get; set; }
        int MotionDetectionFrame { get; set; }
        int AlarmFrame { get; set; }
        int VideoFrame { get; set; }
        int AudioFrame { get; set; }
        int FileIndex { get; set; }
        long Position { get; set; }
        DateTime Stamp { get; set; }
        bool IsUsed { get; set; }
        void Clear();
    }
}
