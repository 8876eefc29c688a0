/*
 * Declares a recording index store. Open and Close bracket its use, and IsOpen reports the current
 * state. Other calls add log entries, delete entries by file index or before a timestamp, return
 * the first and last added rows, and fill day and minute views.
 */
using System;
using System.Collections.Generic;

using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Time;

namespace Quasaren.Common.Interfaces
{
    public interface IRecDataBaseMethod
    {
        string RootFolder { get;  set; }

        /// <summary>
        /// Usuñ pliki jesli w bazie zostanie s³u¿¹czków wiêcej ni¿ wynika z tej zmiennej
        /// </summary>
        int DeleteAfter { get; set; }

        string MetaFileName { get;  set; }

        bool IsOpen();
        bool Open();
        bool Close();

        void AddLog(ref RecLog log, string info);
        long GetLastId();
        void DeleteAllFileIndex(long index);
        bool DeleteAllDataTimeBefore(DateTime stamp);

        Settings GetLastAddRow();
        Settings GetFirstAddRow();

        /// <summary>
        /// Both Day arguments are passed by ref, so the implementation may replace either caller
        /// reference.
        /// </summary>
        int FillDay(DateTime Begin, ref Day day, ref Day SharedDay);
        /// <summary>
        /// onlyFromCache limits filling to cached data; ClearCache empties that cache.
        /// </summary>
        int FillMin(DateTime date, ref Day day, bool onlyFromCache);
        int GetRecordedDateCount();
        DbMinInfo GetMinute(DateTime time);

        List<Quasaren.Common.Base.DateTimeAndCount> GetRecordedDate();

        void ClearCache();

        DateTime GetDateOfRecordingBegin(string root, DateTime from, DateTime to);


        void Flush();
    }
}
