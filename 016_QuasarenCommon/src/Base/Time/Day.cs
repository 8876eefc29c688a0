using System;

namespace Quasaren.Common.Base.Time
{
    /// <summary>
    /// One day witch start at 00:00:00 and end next day at 00:00:00
    /// </summary>
    [Serializable]
    public class Day
    {
        private DateTime dayStamp;
        private Hour[] hours;

        /// <summary>
        /// Day constructor
        /// </summary>
        public Day()
        {
            // 24 slots, each null until a second in that hour is filled.
            Hours = new Hour[24];
        }

        /// <summary>
        /// Date, the exact day, start and end stamp
        /// </summary>
        public DateTime DayStamp
        {
            get { return dayStamp; }
            set
            {
                dayStamp = Date.ClipToDay(value);
            }
        }

        /// <summary>
        /// Hours in this day
        /// </summary>
        public Hour[] Hours
        {
            get { return hours; }
            set { hours = value; }
        }

        /// <summary>
        /// check if day has recordings
        /// </summary>
        public bool IsWrited
        {
            get
            {
                for (int i = 0; i < Hours.Length; i++)
                {
                    if (Hours[i] != null)
                    {
                        if (Hours[i].IsWrited == true)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// clear the day (remove all hours stamps)
        /// </summary>
        public void Clear()
        {
            // Keeps the Hour objects and clears their minutes. Reset instead drops every hour.
            for (int j = 0; j < 24; j++)
            {
                if (Hours[j] != null)
                {
                    Hours[j].Clear();
                }
            }
        }

        /// <summary>
        /// clear the day (remove all hours)
        /// </summary>
        public void Reset()
        {
            Hours = new Hour[24];
        }

        /// <summary>
        /// fill info of MinSecDetail (secound) between date and return true of it pass (and DateMini and DateMax need to be the same day)
        /// </summary>
        /// <param name="sec">MinSecDetail to fill to day info</param>
        /// <param name="start">Start Date</param>
        /// <param name="end">End date</param>
        /// <returns>true if date pass</returns>
        public bool FillInfo(MinSecDetail.SecDetail sec, DateTime start, DateTime end)
        {
            // Start and end must both fall on this day, otherwise nothing is written and false is
            // returned. If start is after end, nothing is written but true is returned.
            if (Date.EqualsToDays(DayStamp, start) && Date.EqualsToDays(end, start))
            {
                for (DateTime time = start; time <= end; time = time.AddSeconds(1))
                {
                    if (Hours[time.Hour] == null)
                    {
                        Hours[time.Hour] = new Hour();
                    }

                    if (Hours[time.Hour].minuts[time.Minute] == null)
                    {
                        Hours[time.Hour].minuts[time.Minute] = new Min();
                        Hours[time.Hour].minuts[time.Minute].Seconds = new MinSecDetail();
                    }

                    // Every second from start to end inclusive gets the same detail, replacing
                    // what was there.
                    Hours[time.Hour].minuts[time.Minute].Seconds[time.Second] = sec;
                    // Runs once per second, so a 90-second range updates the minute state 90
                    // times.
                    Hours[time.Hour].minuts[time.Minute].UpdateState();
                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// check if time has recording
        /// </summary>
        /// <param name="timeToCheck"></param>
        /// <returns>true if exists</returns>
        public bool TimeExists(DateTime timeToCheck)
        {

            // The date of timeToCheck is not compared with DayStamp. Only its hour, minute and
            // second are used.
            var hour = Hours[timeToCheck.Hour];
            if (hour != null)
            {
                var min = hour.minuts[timeToCheck.Minute];
                if (min != null)
                {
                    var sec = min.Seconds[timeToCheck.Second];
                    if (sec.Writed == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ToString represantation of object
        /// </summary>
        /// <returns>label string value</returns>
        public override string ToString()
        {
            int filled = 0;
            // Counts allocated hours, not hours that hold recordings.
            foreach (Hour h in Hours)
                if (h != null)
                    filled++;

            return "Total hours: " + filled.ToString();
        }

        /// <summary>
        /// Clear records before time
        /// </summary>
        /// <param name="time"></param>
        public void ClearBefor(DateTime time)
        {
            DateTime startTime = this.DayStamp.Date;
            // The whole day is skipped when it starts at or after time.
            if (startTime < time) //If day is before or is the current day
            {
                for (int hour = 0; hour < 24; hour++)
                {
                    for (int minute = 0; minute < 60; minute++)
                    {
                        // A minute is dropped when it starts before time, or lies after now, or
                        // the whole day is in the future. Example: time 10:30 on this day clears
                        // 00:00 to 10:29 and keeps 10:30 unless it is after now.
                        if ((startTime.AddHours(hour).AddMinutes(minute) < time) || (startTime.AddHours(hour).AddMinutes(minute) > DateTime.Now) || ((DayStamp.Date) > DateTime.Now))
                        {
                            if (Hours[hour] != null)
                                Hours[hour].minuts[minute] = null;
                        }
                    }
                }
            }
        }
    }
}
