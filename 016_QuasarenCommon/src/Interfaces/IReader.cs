/*
 * Declares a reader for recorded frames. Initialize takes a day plus an hour, minute and second.
 * Frame calls then step forward or backward, either by filling a ref item and returning an int, or
 * by returning the item directly. Other calls fill day and minute data, read a file header's
 * checksum and begin and end times for a given path, and list the dates available.
 */
using System;
using System.Collections.Generic;

using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Time;

namespace Quasaren.Common.Interfaces
{
    public interface IReader
    {
        string ActiveFileName { get; }
        long ActivePosition { get; }
        /// <summary>
        /// onlyCache defaults to false when omitted. SharedDay is passed by ref, so the call may
        /// replace the caller's Day reference.
        /// </summary>
        int FillDay(DateTime date, ref Day SharedDay, bool onlyCache = false);
        void FillMin(ref ISecInfoFrame[] secounds, DateTime time);
        /// <summary>
        /// The ref item may be replaced by the call. The meaning of the int result is left to the
        /// implementation.
        /// </summary>
        int GetNextFrame(ref IDataItem item, DateTime minDateTime);
        int GetNextFullFrame(ref IDataItem item);
        int GetPrevFrame(ref IDataItem item);
        int GetPrevFullFrame(ref IDataItem item);
        bool IsInitialize { get; set; }
        void Initialize(DateTime selectDay, int hour, int min, int sec);
        Day OneDay { get; set; }
        DateTime LastStamp { get; }
        void Release();
  
        /// <summary>
        /// These overloads return the item directly instead of filling a ref argument.
        /// </summary>
        IDataItem GetNextFrame(DateTime minDateTime);
        object GetChecksumFromFileHeader(string path);
        DateTime GetBeginTimeFromFileHeader(string path);
        DateTime GetEndTimeFromFileHeader(string path);

        IDataItem GetNextFullVideo(DateTime minDateTime);
        IDataItem GetPrevFullFrame();
        IDataItem GetPrevFullFrame(DateTime timeMax);
        DateTime GetTimeNearFrame(DateTime time);
        bool SetNextStream();

        /// <summary>
        /// zwraca listę dat z listy video files w plikach wskazanych przez roota
        /// </summary>
        /// <returns>List&lt;DateTimeAndCount&gt;</returns>
        List<Quasaren.Common.Base.DateTimeAndCount> GetDatesAvaiableList();

        /// <summary>
        /// Status flags: remote reading, overwrite reading (settable), and whether a connection
        /// limit has been exceeded.
        /// </summary>
        bool IsRemoteReader { get; }
        bool OverwriteReading { get; set; }
        bool IsLimitConnectionsExceeded { get; }
    }
}
