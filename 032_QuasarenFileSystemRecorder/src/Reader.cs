/*
 * Plays back recorded frames from numbered data files under the recorder's root folder. Each file
 * is named from baseName, the file index and baseExtension. A time seek asks the recorder for the
 * minute's info record and reads that minute's 60-slot second table, either from the data file or
 * from the recorder's in-memory frame for the minute being recorded. It then positions the raw
 * reader at the chosen second's file index and offset. Forward and backward reads walk frames
 * through RawReader, crossing to the next or previous file index that the recorder supplies at
 * file boundaries. The open file, its index and the initialized flag are shared by these methods
 * and guarded by lock(this), which is reentrant, so the methods can call one another. Day calendar
 * filling goes through the recorder's database and removes data before the recording start.
 */
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.FileSystem;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Time;
using static Quasaren.Common.Base.Time.MinSecDetail;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.NBuffer;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quasaren.Common.Interfaces.Devices;
using System.IO;

namespace Quasaren.FileSystem.Recorder
{
    public class Reader : IReader
    {
        #region members
        /// <summary>
        /// Copied into the minute record's OverwritesMode before each time seek in SetNextFrame.
        /// </summary>
        private bool overwriteReading;
        public bool OverwriteReading
        {
            get { return overwriteReading; }
            set { overwriteReading = value; }
        }
        /// <summary>
        /// Paths are built as RootFolder + "\\" + baseName + index + baseExtension, so index 7
        /// gives RootFolder\Data7.ndat.
        /// </summary>
        protected string baseName = "Data";
        protected string baseExtension = ".ndat";
        /// <summary>
        /// file base indexer
        /// </summary>
        private int index = -1;
        /// <summary>
        /// raw reader
        /// </summary>
        protected RawReader raw;
        /// <summary>
        /// recorder object
        /// </summary>
        protected Recorder rec;
        /// <summary>
        /// Created on first seek or on Initialize by index. BackHeaderLenght relies on it for the
        /// header size.
        /// </summary>
        private Header Nheader;

        /// <summary>
        /// fileset reader
        /// </summary>
        private StreamReader sr;

        /// <summary>
        /// reader is initialized
        /// </summary>
        protected bool isInitialize = false;

        RawFrame rfLast;
        /// <summary>
        /// Minute last passed to the hour/minute/second Initialize overload.
        /// </summary>
        int activeMin = -1;
        bool lastFrameIsForward = true;
        #endregion
        #region properties
        public string ActiveFileName
        {
            get { return raw.Filename; }
        }
        public long ActivePosition
        {
            // Reports 0 while no file is open, instead of asking the raw reader.
            get { if (raw.IsOpen) return raw.Position; else return 0; }
        }
        public int ActiveFileIndex
        {
            get { return index; }
        }
        private long nextFullFrame = -1;
        /// <summary>
        /// Data length of the last frame handed out by the forward or backward reads.
        /// </summary>
        private int prevLenght = -1;
        private long prevFullFrameAddress = -1;

        /// <summary>
        /// Cleared and re-stamped on every FillDay call, even when FillDay returns 0.
        /// </summary>
        Day oneDay;

        #endregion
        #region constructors
        /// <summary>
        /// Leaves raw and rec null, so only the Recorder constructor gives a reader that can open
        /// files.
        /// </summary>
        public Reader() { }
        public Reader(Recorder record)
        {
            isInitialize = false;
            raw = new RawReader();
            rec = record;
        }
        #endregion
        #region Recorder
        /// <summary>
        /// Scans slots 0 to 59 forward and returns the first filled one whose stamp is at or after
        /// begin and in begin's minute, with its slot index in secnum. Example: begin 10:15:20 with
        /// slots 18 and 25 filled returns slot 25 and secnum 25. With no match it returns null and
        /// secnum 0. The array must hold at least 60 entries.
        /// </summary>
        private SecInfoFrame GetFirstSec(ref SecInfoFrame[] secound, DateTime begin, out int secnum)
        {
            //ogni sec spostandomi in avanti mi torna il primo sec utile (nearest)
            DateTime minute = Date.ClipToMinute(begin);
            for (int i = 0; i < 60; i++)
            {
                if (secound[i] != null)
                {
                    if (secound[i].Stamp >= begin && Date.ClipToMinute(secound[i].Stamp) == minute)
                    {
                        secnum = i;
                        return secound[i];
                    }
                }
            }
            secnum = 0;
            return null;
        }
        /// <summary>
        /// The same scan runs backward from slot 59 and takes the first stamp at or before begin in
        /// the same minute. With begin 10:15:20 and slots 18 and 25 filled, it returns slot 18.
        /// </summary>
        private SecInfoFrame GetNearestPrevSec(ref SecInfoFrame[] secound, DateTime begin, out int secnum)
        {
            DateTime minute = Date.ClipToMinute(begin);
            for (int i = 59; i > -1; i--)
            {
                if (secound[i] != null)
                {
                    if (secound[i].Stamp <= begin && Date.ClipToMinute(secound[i].Stamp) == minute)
                    {
                        secnum = i;
                        return secound[i];
                    }
                }
            }
            secnum = 0;
            return null;
        }
        /// <summary>
        /// Returns the second nearest to time that has a recorded slot, keeping time's date, hour
        /// and minute and dropping milliseconds. DateTime.MinValue means no recorder, no minute
        /// record, no readable second table, or no matching slot.
        /// </summary>
        public DateTime GetTimeNearFrame(DateTime time)
        {
            if (rec == null) return DateTime.MinValue;

            DbMinInfo mi = rec.GetMinInfo(time);
            if (mi != null)
            {
                SecInfoFrame[] sec = null;
                if (IsMinInfoFrameAndFill(ref sec, mi.FileIndexMinInfoFrame, mi.PositionMinInfoFrame))
                {
                    DateTime dt = time;
                    int secNum;
                    SecInfoFrame itm = GetFirstSec(ref sec, dt, out secNum);
                    // The backward fallback runs only after second 4. For example, 10:15:03 with
                    // only slot 1 filled finds nothing forward, never looks back, and returns
                    // MinValue.
                    if (itm == null)//if nearest not found here, maybe placed prev minute info frame
                        if (dt.Second > 4)
                        {
                            itm = GetNearestPrevSec(ref sec, dt, out secNum);
                        }
                    if (itm != null)
                    {
                        // The slot index becomes the second. For example, 10:15:20.500 with slot
                        // 25 found gives 10:15:25.
                        return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, secNum);
                    }
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// change the index , the file index(file name)
        /// </summary>
        /// <param name="selectDay"></param>
        /// <param name="hour"></param>
        /// <param name="min"></param>
        /// <param name="sec"></param>
        /// <returns></returns>
        private bool SetNextFrame(DateTime selectDay, int hour, int min, int sec)
        {
            // Looks up the minute record by selectDay, but the searched second comes from the
            // separate hour, min and sec arguments. On success the raw reader stands at that
            // second's offset and the method returns true. Any lookup failure returns false with
            // the file closed.
            lock (this)
            {
                if (rec == null) return false;
                if (raw == null) return false;
                DbMinInfo mi = rec.GetMinInfo(selectDay);
                SecInfoFrame[] seconds = null;
                if (mi == null)
                {
                    CloseFile();
                    return false;
                }
                mi.OverwritesMode = OverwriteReading;
                ISecInfoFrame itm = null;
                // When the stored table can't be read, the recorder's in-memory frame is used
                // instead. This happens only if it covers the same minute as selectDay.
                if (!IsMinInfoFrameAndFill(ref seconds, mi.FileIndexMinInfoFrame, mi.PositionMinInfoFrame))
                {
                    //while recording, the minute info frame of the current minute is still in memory
                    MinInfoFrame current = null;
                    if (rec != null) current = rec.MinInfoFrame;
                    if (current != null)
                        if (Date.ClipToMinute(selectDay) == Date.ClipToMinute(current.DataTimeStamp))
                        {
                            // This cast yields null when the in-memory array is not a
                            // SecInfoFrame[], which leads to the false return below.
                            seconds = current.Seconds as SecInfoFrame[];
                        }
                }
                if (seconds != null)
                {
                    int secNum;
                    DateTime dt = new DateTime(selectDay.Year, selectDay.Month, selectDay.Day, hour, min, sec);
                    itm = GetFirstSec(ref seconds, dt, out secNum);
                    if (itm == null)//if nearest not found here, maybe placed prev minute info frame
                    {
                        if (dt.Second > 4) itm = GetNearestPrevSec(ref seconds, dt, out secNum);
                    }
                }

                if (itm == null)
                {
                    // Setting the property to false also closes the open file.
                    IsInitialize = false;
                    return false;
                }
                if (raw.IsOpen)
                {
                    // An open file with the same index is kept, so only the position moves. A
                    // different index closes it first, and CloseFile resets index, which is
                    // reassigned next.
                    if (index != itm.FileIndex) CloseFile();
                }
                index = itm.FileIndex;
                long position = itm.Position;

                if (Nheader == null) Nheader = new Header();

                // A negative file index opens nothing, yet the method still falls through and
                // reports success.
                if (index >= 0)
                    if (baseName != null)
                        if (baseExtension != null)
                        {
                            string oFile = rec.RootFolder + "\\" + baseName + index.ToString() + baseExtension;
                            if (raw.FileExists(oFile))
                            {
                                // OpenFile first moves past the file header, and the following
                                // SetPosition then jumps to the second's recorded offset.
                                if (!raw.IsOpen) OpenFile(oFile);
                                raw.SetPosition(position);
                            }
                            else
                            {
                                IsInitialize = false;
                                return false;
                            }
                        }

                isInitialize = true;
                return true;
            }
        }
        public bool IsInitialize
        {
            get
            {
                return isInitialize;
            }
            set
            {
                // Setting false closes the file, which resets index. Setting true only raises the
                // flag and opens nothing.
                if (!value)
                    CloseFile();
                isInitialize = value;
            }
        }
        public void Initialize(int fileIndex, long filePosition)
        {
            lock (this)
            {
                long filepos = filePosition;
                if (Nheader == null) Nheader = new Header();
                // Any open file is closed first, so a failed open returns with isInitialize
                // already false from CloseFile.
                CloseFile();
                index = fileIndex;
                // A negative index leaves no file open, but the reader is still flagged
                // initialized.
                if (index >= 0)
                {
                    if (OpenFile(rec.RootFolder + "\\" + baseName + index.ToString() + baseExtension))
                        raw.SetPosition(filepos);
                    else return;
                }

                isInitialize = true;
            }
        }
        public void Initialize(DateTime selectDay, int hour, int min, int sec)
        {
            lock (this)
            {
                activeMin = min;
                // The success result is dropped, and callers read IsInitialize to learn whether
                // the seek worked.
                SetNextFrame(selectDay, hour, min, sec);
            }
        }
        public void Initialize(DateTime timeBegin)
        {
            Initialize(timeBegin, timeBegin.Hour, timeBegin.Minute, timeBegin.Second);
        }
        protected virtual bool OpenFile(string file)
        {
            if (raw.OpenFile(file))
            {
                // Starts reading just after the file header, so the first read returns the first
                // stored frame.
                raw.SetPosition(RawReader.FILE_HEADER_LENGHT);
                return true;
            }
            else return false;
        }
        protected void CloseFile()
        {
            lock (this)
            {
                raw.CloseFile();
                index = -1;
                isInitialize = false;
            }
        }
        private long ReadLastPosition()
        {
            lock (this)
            {
                // These header readers return 0 while no file is open.
                if (!raw.IsOpen) return 0;
                return raw.FileHeader.LastPosition;
            }
        }
        private long ReadAddressLastFullFrame()
        {
            lock (this)
            {
                if (!raw.IsOpen) return 0;
                return raw.FileHeader.AddressLastFullFrame;
            }
        }
        private long ReadAddressFirstFullFrame()
        {
            lock (this)
            {
                if (!raw.IsOpen) return 0;
                return raw.FileHeader.AddressFirstFullFrame;
            }
        }
        public bool SetNextStream()
        {
            lock (this)
            {
                // The recorder chooses the following file index. If that file is missing, the
                // current file is closed and false is returned. Otherwise the result is whether
                // the new file opened.
                int i = rec.ReadNextFileIndex2(index);
                string file = rec.RootFolder + "\\" + baseName + i.ToString() + baseExtension;
                if (raw.FileExists(file))
                {
                    CloseFile();
                    index = i;
                    IsInitialize = OpenFile(file);
                }
                else
                {
                    CloseFile();
                    return false;
                }
                return IsInitialize;
            }
        }
        private void SetBackStream()
        {
            lock (this)
            {
                int iOld = index;
                // The recorder chooses the preceding index, and the current file is always closed
                // first. When the previous index equals the current one, the reader is left closed
                // with index -1. A missing previous file also leaves it closed.
                int i = rec.ReadPrevFileIndex2(index);
                CloseFile();
                if (iOld == i) return;

                index = i;
                string file = rec.RootFolder + "\\" + baseName + index.ToString() + baseExtension;
                if (raw.FileExists(file))
                {
                    IsInitialize = OpenFile(file);
                }
            }
        }
        private bool BackHeaderLenght()
        {
            lock (this)
            {
                long pos = raw.Position;
                // Steps the position back by one frame header length. Nheader must already exist.
                pos -= Nheader.Size();
                raw.SetPosition(pos);
                return true;
            }

        }
        public RawFrame GetNextRawFrame(DateTime minDateTime, bool onlyHeaders)
        {
            // Read outside the lock, so a recorder without settings throws here rather than in the
            // swallowed try.
            var s6minFileIndex = rec.Setting.LastFileIndex;

            lock (this)
            {
                try
                {
                    lastFrameIsForward = true;
                    if (raw.IsOpen)
                    {
                        // Caps one call at 200 reads. Frames older than minDateTime and null reads
                        // that are not at end of file both use up the budget, and running out
                        // returns null.
                        int iExit = 200;//a loop exit position
                        do
                        {
                            bool isRecordingOnline = false;
                            //see to recorder if playing online
                            if (rec.Parent != null)
                                if (index == s6minFileIndex && ((ICamera)rec.Parent).IsRecording == true)
                                    isRecordingOnline = true;

                            iExit--;
                            RawFrame rawFrame = raw.GetNextDataFrame(onlyHeaders);
                            if (rawFrame != null)
                            {
                                DateTime dt = rawFrame.Header.Timestamp;
                                if (dt >= minDateTime)
                                {
                                    prevLenght = rawFrame.Header.GetDataLenght;
                                    return rawFrame;
                                }
                                // A frame older than minDateTime is skipped by moving the raw
                                // position past it.
                                raw.UpdatePositionToNextFrame(rawFrame);
                            }
                            else
                            {
                                if (raw.FrameHeader.IsEndFile())
                                {
                                    int iPrev = index;
                                    if (!SetNextStream())//stop to last file-play
                                    {
                                        return null;
                                    }
                                    // If the recorder hands back the same index as the next file,
                                    // playback stops rather than reread the one file.
                                    if (iPrev == index)//stop one file
                                    {
                                        return null;
                                    }
                                    // Continues in the newly opened file with the same lower time
                                    // bound. The lock is reentrant, so the nested call proceeds,
                                    // and each file crossed adds one level of recursion.
                                    return GetNextRawFrame(minDateTime, onlyHeaders);
                                }
                            }
                        } while (iExit > 0);
                        return null;
                    }
                }
                catch { }
            }
            return null;
        }
        public IDataItem GetNextFrame(DateTime minDateTime)
        {
            RawFrame rf = GetNextRawFrame(minDateTime, false);
            if (rf != null)
            {
                return rf.Data;
            }
            return null;
        }
        public object GetChecksumFromFileHeader(string path)
        {
            // These three header queries read the header of the file at path into the raw reader's
            // FileHeader object, then return one of its fields.
            raw.FileHeader.ReadFromFile(path);
            return raw.FileHeader.CheckSum;
        }
        public DateTime GetBeginTimeFromFileHeader(string path)
        {
            raw.FileHeader.ReadFromFile(path);
            return raw.FileHeader.BeginTime;
        }
        public DateTime GetEndTimeFromFileHeader(string path)
        {
            raw.FileHeader.ReadFromFile(path);
            return raw.FileHeader.EndTime;
        }
        public IDataItem GetNextFullVideo(DateTime minDateTime)
        {
            lock (this)
            {
                if (raw.IsOpen)
                {
                    IDataItem item = null;
                    GetNextFullFrame(ref item, minDateTime);
                    // Null when the item found is not a DataFrame.
                    return item as DataFrame;
                }
                return null;
            }
        }
        /// <summary>
        /// Result codes: the data length on success. -1 when the frame is older than minDateTime
        /// (the file is then closed), when no file is open, or when an exception occurs. -2 for a
        /// null read that is not at end of file. -9 when there is no next file. -3 when the next
        /// file index equals the current one.
        /// </summary>
        public int GetNextFrame(ref IDataItem item, DateTime minDateTime)
        {
            lock (this)
            {
                try
                {
                    lastFrameIsForward = true;
                    if (raw.IsOpen)
                    {
                        RawFrame rawFrame = raw.GetNextDataFrame();
                        if (rawFrame != null)
                        {
                            DateTime dt = rawFrame.Header.Timestamp;
                            // Unlike GetNextRawFrame, an older frame is not skipped; it ends
                            // playback by closing the file.
                            if (dt < minDateTime)
                            {
                                CloseFile();
                                return -1;
                            }
                            prevLenght = rawFrame.Header.GetDataLenght;
                            lastStamp = dt;
                            item = rawFrame.Data;
                            return prevLenght;
                        }
                        if (raw.FrameHeader.IsEndFile())
                        {
                            int iPrev = index;
                            if (!SetNextStream())
                            {
                                return -9;
                            }
                            if (iPrev == index)
                            {
                                return -3;
                            }
                            return GetNextFrame(ref item, minDateTime);
                        }
                        else
                            return -2;
                    }
                }
                catch { }
            }
            return -1;
        }

        #endregion
        #region Video with headers
        public int GetNextFullFrame(ref IDataItem item)
        {
            // DateTime.MinValue turns off the time check in GetNextFullVideoRaw.
            return GetNextFullFrame(ref item, DateTime.MinValue);
        }
        public int GetNextFullFrame(ref IDataItem item, DateTime timeMin)
        {
            // This local named raw hides the RawReader field of the same name inside this method.
            RawFrame raw = GetNextFullVideoRaw(timeMin);
            if (raw == null) return -1;
            item = raw.Data;
            if (item != null)
                return item.Size;
            return -1;
        }
        protected RawFrame GetNextFullVideoRaw(DateTime timeMin)
        {
            lock (this)
            {
                try
                {
                    // The counter drops before each check, so there are 10 attempts, for iError 9
                    // down to 0, before null is returned.
                    int iError = 10;
                    RawFrame rawFrame = null;
                    do
                    {
                        iError--;
                        if (iError < 0) return null;

                        lastFrameIsForward = true;
                        if (raw.IsOpen)
                        {
                            if (timeMin > DateTime.MinValue)
                            {
                                // When timeMin lies outside the open file's video time range, the
                                // reader seeks by time again. That may switch files or close the
                                // reader.
                                if (raw.TimeVideoMin <= timeMin && raw.TimeVideoMax >= timeMin)
                                {

                                }
                                else
                                {
                                    Initialize(timeMin);
                                }
                                if (raw.IsOpen == false) return null;
                            }
                            rawFrame = raw.GetNextFullVideoFrame(timeMin);
                            if ((rawFrame != null) && (rawFrame.Data != null))
                            {
                                prevLenght = rawFrame.Data.Size;
                                lastStamp = rawFrame.Data.DataTimeStamp;
                                return rawFrame;
                            }
                            // At end of file the reader moves to the next file and retries within
                            // the same attempt budget. A closed reader just uses up attempts.
                            if (raw.FrameHeader.IsEndFile())
                            {
                                SetNextStream();
                            }
                        }

                    } while (rawFrame == null);
                }
                catch { }
            }
            return null;
        }
        protected RawFrame GetPrevRawFrame(DateTime timeMax)
        {
            RawFrame rawFrame = null;
            // Allows 10 attempts. Each one takes the lock separately, so other callers can run
            // between file switches.
            int iError = 10;
            do
            {
                iError--;
                if (iError < 0) return null;
                lock (this)
                {
                    if (raw.IsOpen)
                    {
                        rawFrame = raw.GetPrevFullVideoFrame(false, timeMax);
                        // No earlier frame and a position before the file header mean the start of
                        // the file was reached. The reader then switches to the previous file and
                        // continues from its last frame header.
                        if (rawFrame == null && raw.Position < RawReader.FILE_HEADER_LENGHT)
                        {
                            SetBackStream();
                            raw.GoToLastHeaderFrame();
                        }
                        else
                        {
                            // Any other result ends the search, including a null frame found away
                            // from the file start.
                            break;
                        }
                    }
                }
            } while (rawFrame == null);
            return rawFrame;
        }
        public int GetPrevFrame(ref IDataItem item)
        {
            // DateTime.MaxValue sets no upper time limit.
            return GetPrevFrame(ref item, DateTime.MaxValue);
        }
        public int GetPrevFrame(ref IDataItem item, DateTime timeMax)
        {
            RawFrame rawFrame = GetPrevRawFrame(timeMax);
            IDataItem frameData = null;
            if (rawFrame != null)
                frameData = rawFrame.Data;
            if (frameData != null)
            {
                item = frameData;
                // Success records the length and timestamp for later queries and returns the frame
                // size. Otherwise it returns -1 and item is left unchanged.
                prevLenght = item.Size;
                lastStamp = item.DataTimeStamp;
                return prevLenght;
            }
            else
                return -1;
        }

        public IDataItem GetPrevFullFrameNew()
        {
            return null;
        }
        public IDataItem GetPrevFullFrame()
        {
            lock (this)
            {

                if (raw.IsOpen)
                {
                    IDataItem item = null;
                    GetPrevFrame(ref item);
                    // Null when the previous item is not a DataFrame.
                    return item as DataFrame;
                }
                return null;
            }
        }

        public IDataItem GetPrevFullFrame(DateTime timeMax)
        {
            lock (this)
            {

                if (raw.IsOpen)
                {
                    IDataItem item = null;
                    GetPrevFrame(ref item, timeMax);
                    return item as DataFrame;
                }
                return null;
            }
        }

        public int GetPrevFullFrame(ref IDataItem item)
        {
            lock (this)
            {

                if (raw.IsOpen)
                {
                    return GetPrevFrame(ref item);
                }
            }
            // Returns -1 when no file is open.
            return -1;
        }
        #endregion
        #region Day Calendar DB  
        public Day OneDay
        {
            get { return oneDay; }
            set { oneDay = value; }
        }
        /// <summary>
        /// Returns 1 when the recorder is open and date is not before the recording start day, and
        /// 0 otherwise. With onlyCache set, only date's minute and the one before it are filled
        /// into SharedDay. Otherwise the whole day is filled into both oneDay and SharedDay.
        /// </summary>
        public int FillDay(DateTime date, ref Day SharedDay, bool onlyCache)
        {
            if (oneDay == null)
                oneDay = new Day();
            oneDay.Clear();
            oneDay.DayStamp = date;
            if (rec != null)
            {
                if (Date.ClipToDay(date) < Date.ClipToDay(rec.RecordFrom))
                    return 0;
                if (rec.IsOpen)
                {
                    if (onlyCache)
                    {
                        // Fills the preceding minute too. For example, a date of 10:15:30 fills
                        // 10:14 and 10:15.
                        rec.Dbm.FillMin(date.AddMinutes(-1), ref SharedDay, true);
                        rec.Dbm.FillMin(date, ref SharedDay, true);
                    }
                    else
                        rec.Dbm.FillDay(date, ref oneDay, ref SharedDay);

                    // For today only, cached recorder logs are merged into SharedDay.
                    if (Date.ClipToDay(date) == Date.ClipToDay(DateTime.Now))
                    {
                        List<RecLog> logs = rec.GetLogsFromCache();
                        if (logs != null && logs.Count > 0)
                            FileManagement.UpdateDay(ref SharedDay, logs);
                    }


                    //have to clip
                    if (Date.ClipToDay(date) == Date.ClipToDay(rec.RecordFrom))
                    {
                        ClipFrom(rec.RecordFrom, ref SharedDay);
                    }
                    if (SharedDay != null) SharedDay.DayStamp = date;
                    return 1;
                }
            }
            return 0;
        }
        public int FillDay(DateTime date, ref Day SharedDay)
        {
            return FillDay(date, ref SharedDay, false);
        }
        /// <summary>
        /// Drops everything before start. For example, with start 08:30:15, hours 0 to 7 become
        /// null, minutes 8:00 to 8:29 become null, and seconds 0 to 14 of 8:30 are reset to
        /// SecDetail(0), with the minute's state recomputed. Later hours are left untouched. An
        /// empty start hour ends the method, and an empty start minute ends the minute loop.
        /// </summary>
        protected void ClipFrom(DateTime start, ref Day day)
        {
            if (day.Hours != null)
            {
                for (int i = 0; i < day.Hours.Length; i++)
                {
                    if (i < start.Hour)
                        day.Hours[i] = null;
                    else if (i == start.Hour)
                        if (day.Hours[i] != null)
                        {
                            for (int j = 0; j < 60; j++)
                            {
                                if ((j < start.Minute))
                                    day.Hours[i].minuts[j] = null;
                                else if (j == start.Minute)
                                    if (day.Hours[i].minuts[j] != null)
                                    {
                                        for (int k = 0; k < 60; k++)
                                        {
                                            if (k < start.Second)
                                            {
                                                if (day.Hours[i].minuts[j].Seconds != null)
                                                {
                                                    day.Hours[i].minuts[j].Seconds.SetSecond(new SecDetail(0), k);
                                                    day.Hours[i].minuts[j].UpdateState();
                                                }
                                            }

                                            else
                                                break;
                                        }
                                    }
                                    else
                                        break;
                            }
                        }
                        else return;
                }
            }
        }
        #endregion
        public List<DateTimeAndCount> GetDatesAvaiableList()
        {
            return rec.GetRecordedDate();
        }

        /// <summary>
        /// Timestamp of the last frame returned by the frame-by-reference, full-video and backward
        /// reads. GetNextRawFrame does not update it.
        /// </summary>
        private DateTime lastStamp;

        /// <summary>
        /// Reads the frame header at position in the given file. It returns true only when that
        /// header is a minute info frame, and then replaces secounds with the deserialized table.
        /// </summary>
        protected virtual bool IsMinInfoFrameAndFill(ref SecInfoFrame[] secounds, int index, long position)
        {
            bool result = false;
            string file = rec.RootFolder + "\\" + baseName + index.ToString() + baseExtension;
            if (!raw.FileExists(file)) return false;
            FileStream rawFileSet = null;
            try
            {
                // Opens with FileShare.ReadWrite so a file another stream still has open for
                // writing can be read.
                rawFileSet = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                Header h = new Header();

                rawFileSet.Position = position;
                rawFileSet.Read(h.Head, 0, h.Size());

                if (h.GetFrameType == StreamFrameType.MinInfoFrame)
                {
                    // Set before the payload is read. A failure while reading or deserializing
                    // still returns true, leaving secounds as it was passed in.
                    result = true;
                    byte[] buff = new byte[h.GetDataLenght];
                    rawFileSet.Read(buff, 0, buff.Length);

                    object obj = MinInfoFrame.FromBinary(buff);
                    if (obj is MinInfoFrame)
                    {
                        MinInfoFrame m = (MinInfoFrame)obj;
                        if (m != null)
                            secounds = m.Seconds as SecInfoFrame[];
                    }
                }
            }
            catch (Exception ex)
            { }
            if (rawFileSet != null)
            {
                rawFileSet.Close();
                rawFileSet.Dispose();
            }
            return result;
        }
        public void FillMin(ref ISecInfoFrame[] seconds, DateTime time)
        {
            lock (this)
            {
                DbMinInfo mi = rec.GetMinInfo(time);
                // An unknown minute closes the open file, which also clears index and the
                // initialized flag.
                if (mi == null)
                {
                    CloseFile();
                    return;
                }

                SecInfoFrame[] retval = null;
                // Seconds is replaced only when the stored minute table was found. Otherwise the
                // caller's array stays as it was.
                if (IsMinInfoFrameAndFill(ref retval, mi.FileIndexMinInfoFrame, mi.PositionMinInfoFrame))
                    seconds = retval;
            }
        }
        #region dispose
        public void Release()
        {
            lock (this)
            {
                // After Release, rec and the name parts are null, so the reader can no longer
                // build file paths or look up minutes.
                rec = null;
                try
                {
                    CloseFile();
                }
                catch
                {
                }
                baseExtension = null;
                baseName = null;
                index = -1;
                nextFullFrame = -1;
                prevFullFrameAddress = -1;
                prevLenght = -1;
                rec = null;
                try
                {
                    if (sr != null)
                    {
                        sr.Close();
                        sr.Dispose();
                    }
                }
                catch { }
            }
        }
        #endregion
        #region IReader interface implementation
        public DateTime LastStamp
        {
            get { return lastStamp; }
        }
        public bool IsRemoteReader
        {
            // Frames come from local files through RawReader.
            get { return false; }
        }

        public bool IsLimitConnectionsExceeded => false;
        #endregion

    }

    #region ReaderObject
    /// <summary>
    /// Pairs a reader command with an untyped payload object.
    /// </summary>
    [Serializable]
    public class ReaderObject
    {
        private CommandReader command;
        private object obj = null;
        public ReaderObject()
        {
        }

        public CommandReader Command
        {
            get { return command; }
            set { command = value; }
        }
        public object Obj
        {
            get { return obj; }
            set { obj = value; }
        }
    }
    #endregion
}
