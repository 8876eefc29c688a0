/*
 * Holds a weekly recording plan and decides, frame by frame, whether a camera frame should be
 * stored. The constructor gives the week seven ScheduleDay entries, Monday at index 0 to Sunday at
 * 6, each with a States array holding one DefaultStates per 15-minute slot, and a holiday whose
 * date matches replaces the weekday. Record and GetScheduleState both turn a time into a slot,
 * pick the holiday or the weekday, and read that slot's state. Record also reads and updates the
 * per-camera ScheduleRun: it calls ActualizeRecordTo on input, motion or analytics triggers and
 * sets Recorder_OnlyFullFrame for slow modes. The remaining members derive coverage figures, copy
 * and compare schedules, and throttle scheduled events through LastEventStamp.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using Quasaren.Common.Static;
using System.Linq;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Globalizator.Controls;

namespace Quasaren.Common.Base.Schedule
{
    [Serializable]
    public class Schedule
    {
        private static ModuleVersion version = new ModuleVersion(1, 18, 36, 0);
        public static ModuleVersion Version
        {
            get { return version; }
        }
        #region fields
        /// <summary>
        /// List of schedules
        /// </summary>
        public static readonly List<Schedule> List = new List<Schedule>();
        /// <summary>
        /// Schedule for a week with one hour grid.
        /// </summary>
        public ScheduleDay[] ScheduleWeek
        {
            get
            {
                return scheduleWeek;
            }
            set
            {
                scheduleWeek = value;
            }
        }
        /// <summary>
        /// Starts empty, but the constructor replaces it with seven days; Record, GetScheduleState
        /// and IndexOfDay all treat index 0 as Monday and 6 as Sunday.
        /// </summary>
        private ScheduleDay[] scheduleWeek = new ScheduleDay[0];
        /// <summary>
        /// Holidays enclosed with date-range.
        /// </summary>
        public List<ScheduleDay> Holidays
        {
            get
            {
                return holidays;
            }
            set
            {
                holidays = value;
            }
        }
        /// <summary>
        /// Searched in list order by checkHolidayDate, where the first matching entry wins.
        /// </summary>
        private List<ScheduleDay> holidays = new List<ScheduleDay>();
        /// <summary>
        /// Time of event if event is present for this schedule.
        /// </summary>
        [XmlIgnore]
        public DateTime LastEventStamp = DateTime.MinValue;
        [Obsolete]
        int interval = 5;
        /// <summary>
        /// Seconds, kept within 0..MAX_PREALARM by the PreAlarm setter; the initial 3 is already in
        /// range.
        /// </summary>
        int preAlarm = 3;
        public const int MAX_PREALARM = 30; // in seconds
        int digitalInputFrameCount = 0;
        #endregion fields

        #region auxiliary fields
        /// <summary>
        /// Working copy of a holiday, exposed as HolidayTemp and excluded from XML; Clone and Copy
        /// duplicate its States array into the target's own instance.
        /// </summary>
        ScheduleDay holiday;
        [XmlIgnore]
        public ScheduleDay HolidayTemp
        {
            get
            {
                return holiday;
            }
            set
            {
                holiday = value;
            }
        }
        /// <summary>
        /// NonSerialized keeps the cache out of binary and SOAP output, so a deserialized schedule
        /// starts at 0 and recomputes on its first read.
        /// </summary>
        [NonSerialized]
        double factorTimeOfWeek;
        /// <summary>
        /// Average of the days' FactorTimeOfDay, computed once and cached. Because 0 means not yet
        /// computed, a real result of 0 is stored as -1 so later reads skip the loop, and it is
        /// reported as 0. Example: five days at 1.0 and two at 0 give 5 × (1/7) ≈ 0.714. Clone and
        /// Copy set the cache back to 0 on the target so that it is recomputed.
        /// </summary>
        public double FactorTimeOfWeek
        {
            get
            {
                // Locks on the instance so that concurrent first reads do not both compute and
                // store the cache.
                lock (this)
                {
                    if (factorTimeOfWeek == 0)
                    {
                        double facrTimeOfWeek = 0;
                        foreach (ScheduleDay day in scheduleWeek)
                        {
                            // Each term is divided by the number of days before summing; with an
                            // empty week the loop does nothing, and the zero result becomes the -1
                            // marker.
                            facrTimeOfWeek += day.FactorTimeOfDay / scheduleWeek.Length;
                        }
                        if (facrTimeOfWeek == 0)
                            factorTimeOfWeek = -1;
                        else factorTimeOfWeek = facrTimeOfWeek;
                    }
                }
                if (factorTimeOfWeek < 0)
                    return 0;
                return factorTimeOfWeek;
            }
        }
        /// <summary>
        /// Average coverage from now to the end of the array, which ends on Sunday; it does not
        /// wrap into the next week. Today contributes its FactorTimeOfDayFromNow and later days
        /// their full FactorTimeOfDay, each divided by the number of days counted. Example: on
        /// Friday (index 4) days is 3, so the result is (Friday from now + Saturday + Sunday) / 3.
        /// Returns 0 when the whole-week factor is 0.
        /// </summary>
        public double FactorTimeOfWeekFromNow
        {
            get
            {
                if (FactorTimeOfWeek > 0)
                {
                    int dayIndex = IndexOfDay(DateTime.Now.DayOfWeek);
                    int todayIndex = dayIndex;
                    double factor = 0;
                    // For a seven-entry week this is at least 1, since IndexOfDay returns at most
                    // 6.
                    int days = scheduleWeek.Length - dayIndex;
                    if (days > 0)
                        for (; dayIndex < scheduleWeek.Length; dayIndex++)
                        {
                            if (dayIndex == todayIndex)
                                factor += scheduleWeek[dayIndex].FactorTimeOfDayFromNow / days;
                            else factor += scheduleWeek[dayIndex].FactorTimeOfDay / days;
                        }
                    return factor;
                }
                return 0;
            }
        }
        /// <summary>
        /// Example: a factor of 0.5 gives 0.5 × 604800 = 302400 seconds, which is three and a half
        /// days.
        /// </summary>
        public TimeSpan TimespanOfWeek
        {
            get
            {
                return TimeSpan.FromSeconds(SECONDS_OF_WEEK * FactorTimeOfWeek);
            }
        }
        /// <summary>
        /// The same figure spread over seven days: a factor of 0.5 gives 43200 seconds, which is
        /// twelve hours per day.
        /// </summary>
        public TimeSpan AverageTimespanOfDay
        {
            get
            {
                return TimeSpan.FromSeconds(SECONDS_OF_WEEK * FactorTimeOfWeek / 7);
            }
        }
        #endregion auxiliary fields
        /// <summary>
        /// Static initializers run in textual order, so SECONDS_OF_DAY (86400) is set before
        /// SECONDS_OF_WEEK is computed as 604800; if the two lines were swapped, SECONDS_OF_WEEK
        /// would be 0.
        /// </summary>
        public static readonly int SECONDS_OF_DAY = 24 * 3600;
        public static readonly int SECONDS_OF_WEEK = 7 * SECONDS_OF_DAY;
        /// <summary>
        /// Each new schedule gets a fresh Identifier and a seven-day week of new ScheduleDay
        /// objects; Clone relies on this array size.
        /// </summary>
        public Schedule()
        {
            this.Identifier = Guid.NewGuid();
            this.Name = StaticTexts.text_NewSchedule;
            scheduleWeek = new ScheduleDay[7];
            ScheduleInitiate();
        }

        /// <summary>
        /// Fills every slot of the current week array and resets holidays and HolidayTemp,
        /// discarding any earlier contents.
        /// </summary>
        private void ScheduleInitiate()
        {

            for (int i = 0; i < scheduleWeek.Length; i++)
                scheduleWeek[i] = new ScheduleDay();
            holidays = new List<ScheduleDay>();
            holiday = new ScheduleDay();
        }
        /// <summary>
        /// Gets or sets interval between saves of recorded frame.
        /// </summary>
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                if (value != interval)
                    interval = value;
            }
        }
        int keyFarameFreq;
        /// <summary>
        /// Minimum gap in seconds between frames stored in the slow, key-frame-only modes;
        /// scheduleDayStateCheck adds it to LastRecordedFrameTime. With the default 0, any key
        /// frame later than the last stored frame passes the gap test.
        /// </summary>
        public int KeyFarameFreq
        {
            get
            {
                return keyFarameFreq;
            }
            set
            {
                keyFarameFreq = value;
            }
        }
        public int PreAlarm
        {
            get
            {
                return preAlarm;
            }
            // Clamps instead of rejecting: 45 becomes 30, and -2 becomes 0.
            set
            {
                if (value >= 0 && value <= MAX_PREALARM)
                    preAlarm = value;
                else if (value > MAX_PREALARM)
                    preAlarm = MAX_PREALARM;
                else if (value < 0)
                    preAlarm = 0;
            }
        }
        DateTime recordTo;
        DateTime frameRecording;

        /// <summary>
        /// Alarm should record?
        /// </summary>
        /// <returns>True</returns>
        public bool Record(ScheduleRun scheduleRun, bool dynamicFPS)
        {
            // Slot within the day, 0..95: 13:40 gives 13 × 4 + 40 / 15 = 52 + 2 = 54. The holiday
            // lookup comes first, so a matching holiday replaces the weekday for the whole date.
            int indexInWeek = scheduleRun.FrameDateTime.Hour * 4 + scheduleRun.FrameDateTime.Minute / 15;
            ScheduleDay holiday = checkHolidayDate(scheduleRun.FrameDateTime);
            if (holiday != null)
                return scheduleDayStateCheck(
                    holiday,
                    indexInWeek, scheduleRun, dynamicFPS);
            else
                switch (scheduleRun.FrameDateTime.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        return scheduleStateCheck(
                            0,
                            indexInWeek, scheduleRun, dynamicFPS);
                    case DayOfWeek.Tuesday:
                        return scheduleStateCheck(
                            1,
                            indexInWeek, scheduleRun, dynamicFPS);
                    case DayOfWeek.Wednesday:
                        return scheduleStateCheck(
                            2,
                            indexInWeek, scheduleRun, dynamicFPS);
                    case DayOfWeek.Thursday:
                        return scheduleStateCheck(
                            3,
                            indexInWeek, scheduleRun, dynamicFPS);
                    case DayOfWeek.Friday:
                        return scheduleStateCheck(
                            4,
                            indexInWeek, scheduleRun, dynamicFPS);
                    case DayOfWeek.Saturday:
                        return scheduleStateCheck(
                            5,
                            indexInWeek, scheduleRun, dynamicFPS);
                    case DayOfWeek.Sunday:
                        return scheduleStateCheck(
                            6,
                            indexInWeek, scheduleRun, dynamicFPS);
                }
            // Not reached for a valid DayOfWeek, since every enum value has a case above.
            return false;
        }
        #region internals
        /// <summary>
        /// Checking state for given day of week in given index.
        /// </summary>
        /// <param name="dayNumber">day of week</param>
        /// <param name="index">time index</param>
        /// <returns>True if should record and sets "recordtTo" to new value.</returns>
        private bool scheduleStateCheck(int dayNumber, int index, ScheduleRun sr,bool DynamicFPS)
        {

            // dayNumber comes from Record's switch, from Monday 0 to Sunday 6.
            ScheduleDay day = scheduleWeek[dayNumber];
            return scheduleDayStateCheck(day, index, sr,DynamicFPS);
        }

        /// <summary>
        /// Decides for one frame from the slot's state and the ScheduleRun flags, and leaves sr
        /// describing the decision: Recorder_RecordState holds the state, and
        /// Recorder_OnlyFullFrame says whether only full frames are wanted. Event states call
        /// sr.ActualizeRecordTo when their trigger is active, then record while sr.RecordTo is
        /// later than DateTime.Now.
        /// </summary>
        private bool scheduleDayStateCheck(ScheduleDay day, int index, ScheduleRun sr, bool DynamicFPS)
        {
            // The previous flag is saved before it is cleared, so sr holds both the last frame's
            // and this frame's full-frame setting; every normal-rate path leaves the new flag
            // false.
            sr.Recorder_Last_OnlyFullFrame = sr.Recorder_OnlyFullFrame;
            sr.Recorder_OnlyFullFrame = false;
            sr.Recorder_RecordState = day.States[index];
            bool eventRec = false;
            // Continuous recording returns true for every frame without consulting triggers or
            // RecordTo.
            if (day.States[index] == DefaultStates.Record)
            {

                return true;
            }
            else if (day.States[index] == DefaultStates.Alarm)
            {
                // Only the digital input refreshes the window in this mode; motion and analytics
                // are ignored.
                eventRec = true;
                if (sr.DigitalInputHighState)
                {
                    sr.ActualizeRecordTo();
                }
            }
            else if (day.States[index] == DefaultStates.AlarmAndMotionDetect)
            {
                // Either the digital input or motion/recordable analytics refreshes the window;
                // the input is tested first, but both lead to the same call.
                eventRec = true;
                if (sr.DigitalInputHighState)
                    sr.ActualizeRecordTo();
                else if (sr.IsMotion || sr.IsRecordableAnalyticDetected)
                    sr.ActualizeRecordTo();


            }
            else if (day.States[index] == DefaultStates.MotionDetect)
            {
                eventRec = true;
                if (sr.IsMotion || sr.IsRecordableAnalyticDetected)
                    sr.ActualizeRecordTo();
            }
            else if (day.States[index] == DefaultStates.Empty)
            {
                // None never records, whatever the triggers.
                eventRec = true;
                return false;
            }
            // For the three normal-rate event states, recording continues while RecordTo is still
            // ahead of the current time, so frames keep being saved after the trigger falls, until
            // that moment passes.
            if (eventRec)
            {
                if (sr.RecordTo > DateTime.Now)
                    return true;
                else return false;
            }
            else
            {
                // RecordSlow stores only key frames, at most one per KeyFarameFreq seconds
                // measured against DateTime.Now. Example with KeyFarameFreq 5 and the last stored
                // frame at 10:00:00: at 10:00:06 a key frame returns true, while at 10:00:03 the
                // method falls through to the shared check at the end.
                if (day.States[index] == DefaultStates.RecordSlow)
                {
                    sr.Recorder_OnlyFullFrame = true;
                    if (sr.LastRecordedFrameTime.AddSeconds(KeyFarameFreq) < DateTime.Now)
                        return FrameTypeConst.IsKeyFrame(sr.FrameType);
                }
                else if (day.States[index] == DefaultStates.AlarmSlow)
                {
                    // AlarmSlow, and likewise the two slow detection states below, only refreshes
                    // RecordTo and marks full frames here; whether the frame is stored is decided
                    // by the shared check at the end.
                    sr.Recorder_OnlyFullFrame = true;
                    if (sr.DigitalInputHighState)
                    {
                        sr.ActualizeRecordTo();
                    }
                }
                else if (day.States[index] == DefaultStates.AlarmAndMotionDetectSlow)
                {
                    if (sr.DigitalInputHighState)
                        sr.ActualizeRecordTo();
                    else if (sr.IsMotion || sr.IsRecordableAnalyticDetected)
                        sr.ActualizeRecordTo();
                    sr.Recorder_OnlyFullFrame = true;

                }
                else if (day.States[index] == DefaultStates.MotionDetectSlow)
                {
                    if (sr.IsMotion || sr.IsRecordableAnalyticDetected)
                        sr.ActualizeRecordTo();
                    sr.Recorder_OnlyFullFrame = true;
                }else if (day.States[index] == DefaultStates.RecordSlowContinuousOnEvent)
                {
                    // Inside the event window every frame is stored at full rate, with
                    // Recorder_OnlyFullFrame still false; outside it the mode falls back to slow
                    // recording.
                    if (sr.DigitalInputHighState)
                        sr.ActualizeRecordTo();
                    else if(sr.IsMotion || sr.IsRecordableAnalyticDetected)
                        sr.ActualizeRecordTo();
                    if (sr.RecordTo > DateTime.Now)
                    {
                        return true;
                    }
                    else
                    {
                        // With dynamic FPS every frame is accepted but flagged as full-frame-only;
                        // otherwise key frames are spaced by KeyFarameFreq, measured against the
                        // frame's own time.
                        if (DynamicFPS)
                        {
                            sr.Recorder_OnlyFullFrame = true;
                            return true;
                        }
                        sr.Recorder_OnlyFullFrame = true;
                        if (sr.LastRecordedFrameTime.AddSeconds(KeyFarameFreq) < sr.FrameDateTime)
                            return FrameTypeConst.IsKeyFrame(sr.FrameType);
                    }
                }
                // Shared tail for the slow modes: a key frame is stored only while RecordTo is
                // ahead of the current time and KeyFarameFreq seconds have passed since the last
                // stored frame, measured to FrameDateTime. A state matched by no branch leaves the
                // flag false and ends at false.
                if (sr.Recorder_OnlyFullFrame)
                {
                    if (sr.RecordTo > DateTime.Now && sr.LastRecordedFrameTime.AddSeconds(KeyFarameFreq) < sr.FrameDateTime)
                        return FrameTypeConst.IsKeyFrame(sr.FrameType);
                }

            }
            return false;
        }
        /// <summary>
        /// Checking interval of recording.
        /// </summary>
        private bool checkRecordInterval(int Interval, DateTime lastDT, DateTime dt)
        {
            if (lastDT.Subtract(dt).Seconds > Interval)
                return false;
            else return true;
        }


        /// <summary>
        /// Reads the state for a time with the same slot and holiday rules as Record, without
        /// touching any ScheduleRun; it falls back to Empty only for an unknown DayOfWeek.
        /// </summary>
        public DefaultStates GetScheduleState(DateTime time)
        {
            int indexInWeek = time.Hour * 4 + time.Minute / 15;
            ScheduleDay holiday = checkHolidayDate(time);
            if (holiday != null)
                return holiday.States[indexInWeek];
            else
                switch (time.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        return scheduleWeek[0].States[indexInWeek];
                    case DayOfWeek.Tuesday:
                        return scheduleWeek[1].States[indexInWeek];
                    case DayOfWeek.Wednesday:
                        return scheduleWeek[2].States[indexInWeek];
                    case DayOfWeek.Thursday:
                        return scheduleWeek[3].States[indexInWeek];
                    case DayOfWeek.Friday:
                        return scheduleWeek[4].States[indexInWeek];
                    case DayOfWeek.Saturday:
                        return scheduleWeek[5].States[indexInWeek];
                    case DayOfWeek.Sunday:
                        return scheduleWeek[6].States[indexInWeek];
                }
            return DefaultStates.Empty;
        }

        /// <summary>
        /// Both branches set LastEventStamp to now, so each call measures from the previous call,
        /// not from the last event that was allowed. The first call sees DateTime.MinValue, more
        /// than a day back, and returns true.
        /// </summary>
        public bool IsScheduleEventCanRun()
        {

            if (isEventPresentOnThisInterval())
            {
                LastEventStamp = DateTime.Now;
                return false;
            }
            else
            {
                LastEventStamp = DateTime.Now;
                return true;
            }


        }

        /// <summary>
        /// True when the previous stamp and now both fall in Record slots of one unbroken run. Both
        /// slot indexes are looked up in the weekday of the previous stamp, and only Empty slots
        /// between them break the run. Example: stamp at 10:05 (slot 40) and now 10:50 (slot 43):
        /// if slots 40 and 43 are Record and slots 41 to 43 hold no Empty, the result is true and
        /// IsScheduleEventCanRun returns false.
        /// </summary>
        private bool isEventPresentOnThisInterval()
        {
            DateTime lastdt = LastEventStamp;
            TimeSpan sp = DateTime.Now - lastdt;
            // A gap of more than one day counts as a new interval, which also covers the initial
            // MinValue stamp.
            if (sp.TotalDays > 1)
                return false;
            int prevIndexInWeek = lastdt.Hour * 4 + lastdt.Minute / 15;
            int currLastIndexInWeek = System.DateTime.Now.Hour * 4 + System.DateTime.Now.Minute / 15;
            if (this.scheduleWeek[this.IndexOfDay(lastdt.DayOfWeek)].States[prevIndexInWeek] == DefaultStates.Record &&
                this.scheduleWeek[this.IndexOfDay(lastdt.DayOfWeek)].States[currLastIndexInWeek] == DefaultStates.Record)
            {

                // When the previous slot is not earlier, the scan runs from the slot after the
                // current one up to the previous slot; equal slots scan nothing and give true.
                if (prevIndexInWeek < currLastIndexInWeek)
                {
                    for (int i = 0; i < (currLastIndexInWeek - prevIndexInWeek); i++)
                    {
                        if (this.scheduleWeek[this.IndexOfDay(lastdt.DayOfWeek)].States[prevIndexInWeek + i + 1] == DefaultStates.Empty)
                            return false;
                    }
                    return true;
                }
                else
                {
                    for (int i = 0; i < (prevIndexInWeek - currLastIndexInWeek); i++)
                    {
                        if (this.scheduleWeek[this.IndexOfDay(lastdt.DayOfWeek)].States[currLastIndexInWeek + i + 1] == DefaultStates.Empty)
                            return false;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Maps DayOfWeek to the array position used throughout, from Monday 0 to Sunday 6; the
        /// fallback 0 is not reached for valid values.
        /// </summary>
        private int IndexOfDay(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday:
                    return 0;
                case DayOfWeek.Tuesday:
                    return 1;
                case DayOfWeek.Wednesday:
                    return 2;
                case DayOfWeek.Thursday:
                    return 3;
                case DayOfWeek.Friday:
                    return 4;
                case DayOfWeek.Saturday:
                    return 5;
                case DayOfWeek.Sunday:
                    return 6;
            }
            return 0;
        }
        #endregion internals

        /// <summary>
        /// Deep copy built on a new Schedule, so the clone has its own Identifier from the
        /// constructor rather than this one's. Week days are written into the clone's seven-entry
        /// array, so this week must not be longer than seven. Holidays are cloned one by one.
        /// </summary>
        public Schedule Clone()
        {
            Schedule schedule = new Schedule();

            schedule.Interval = this.Interval;
            schedule.Name = this.Name;
            schedule.KeyFarameFreq = this.KeyFarameFreq;

            for (int i = 0; i < holidays.Count; i++)
                schedule.holidays.Add(holidays[i].Clone());
            for (int i = 0; i < scheduleWeek.Length; i++)
                schedule.scheduleWeek[i] = scheduleWeek[i].Clone();
            // Cloning the enum array gives the clone independent values, since enums are value
            // types.
            if (holiday != null)
                schedule.holiday.States = (DefaultStates[])holiday.States.Clone();
            schedule.factorTimeOfWeek = 0;

            return schedule;
        }

        /// <summary>
        /// Writes this schedule into s. When the holiday counts differ, s receives the same
        /// ScheduleDay instances rather than copies, so the two schedules then share holidays. When
        /// the counts match, each holiday is copied into the matching one of s.
        /// </summary>
        public void Copy(Schedule s)
        {
            // The Identifier, Interval and PreAlarm of s are left as they are.
            s.Name = Name;
            s.KeyFarameFreq = KeyFarameFreq;
            if (holidays.Count != s.holidays.Count)
            {
                s.holidays.Clear();
                for (int i = 0; i < holidays.Count; i++)
                    s.holidays.Add(holidays[i]);
            }
            else
            {
                for (int i = 0; i < holidays.Count; i++)
                {
                    ScheduleDay day = s.holidays[i];
                    holidays[i].Copy(ref day);
                }
            }


            // Each weekday is copied into the existing ScheduleDay of s, so s must have at least
            // as many days as this schedule.
            for (int i = 0; i < scheduleWeek.Length; i++)
            {
                ScheduleDay day = s.scheduleWeek[i];
                scheduleWeek[i].Copy(ref day);
            }
            if (holiday != null)
                s.holiday.States = (DefaultStates[])holiday.States.Clone();
            // The cached week factor of s is cleared, so its next FactorTimeOfWeek read reflects
            // the copied days.
            s.factorTimeOfWeek = 0;
        }

        /// <summary>
        /// Returns true at the first difference found, and a null argument counts as not different.
        /// Only Name, KeyFarameFreq, week days and holidays are compared, holidays in list order,
        /// so the same holidays in another order count as different. The day loop runs over sch's
        /// length, so this schedule needs at least as many days.
        /// </summary>
        public bool IsNotEqual(Schedule sch)
        {
            if (sch == null)
                return false;
            if (sch.Name != this.Name)
                return true;
            if (sch.keyFarameFreq != this.keyFarameFreq)
                return true;
            for (int i = 0; i < sch.scheduleWeek.Length; i++)
            {
                if (sch.scheduleWeek[i].IsNotEqual(this.scheduleWeek[i]))
                    return true;
            }
            if (sch.holidays.Count != this.holidays.Count)
                return true;
            for (int i = 0; i < sch.holidays.Count; i++)
            {
                if (sch.holidays[i].IsNotEqual(this.holidays[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Walks holidays in list order and returns the first match. A one-off entry must match the
        /// full date, while an annually repeated one matches month and day in any year, so an
        /// annual entry on 29 February matches only in leap years. Returns null when nothing
        /// matches, and callers then fall back to the weekday.
        /// </summary>
        private ScheduleDay checkHolidayDate(DateTime time)
        {
            for (int i = 0; i < holidays.Count; i++)
            {
                if (holidays[i].AnnuallyRepeated == false &&
                    holidays[i].DayDate.Date == time.Date)
                    return holidays[i];
                if (holidays[i].AnnuallyRepeated == true &&
                    holidays[i].DayDate.Date.Month == time.Date.Month && holidays[i].DayDate.Date.Day == time.Date.Day)
                    return holidays[i];
            }
            return null;
        }

        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Fills a null Name with the default text before returning it, so this call can change the
        /// object.
        /// </summary>
        public override string ToString()
        {
            if (Name == null)
                Name = StaticTexts.text_NewSchedule;
            return Name;
        }

        public Guid Identifier
        {
            get;
            set;
        }
    }


    /// <summary>
    /// Event data carrying whether the left mouse button was involved; the flag is fixed at
    /// construction.
    /// </summary>
    public class ScheduleBarControlEventArgs : EventArgs
    {
        public bool LeftMOuseButton
        {
            get { return leftMouseButton; }
        }
        bool leftMouseButton = false;
        public ScheduleBarControlEventArgs(bool lfb)
        {
            leftMouseButton = lfb;
        }
    }



}
