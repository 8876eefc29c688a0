/*
 * A task delegate receives one or two IProgress records and returns a bool. The task reports its
 * value, info and state through each record, and Abort can be set or read through the same record.
 */
using System;

namespace Quasaren.Common.Interfaces
{
    public interface IProgress
    {
        double ProgressValue { get; set; }
        string ProgressInfo { get; set; }
        string ProgressState { get; set; }
        bool Abort { get; set; }
    }

    public delegate bool TaskDelegate(IProgress progress);
    public delegate bool TaskComplexDelegate(IProgress progress1, IProgress progress2);
}
