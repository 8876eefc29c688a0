/*
 * Decides whether a weekly schedule held in a DataRow is active at the current time of day.
 * IsActive picks the three columns for a day, and CheckCurrentDaySchedule copies them into a
 * reused list. IsNowActive unpacks each nonzero value into a start and stop time, which
 * ToDateTimeAndCheck compares with the clock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Calsavex.NIS.Common{
   
    [Serializable]
    public class DbWeekSchedule
    {
        public DataRow DataRow { get; set; }
        public Int64 Id { get; set; }
        

        [NonSerialized]
        List<object> Lobs = new List<object>();
        public DbWeekSchedule(DataRow dr)
        {
            DataRow = dr;
            // The first column must hold a value that converts to Int64, and it becomes the
            // schedule Id.
            Id = Convert.ToInt64(dr.ItemArray.FirstOrDefault().ToString());
        }


        [NonSerialized]
        DateTime now ;
        [NonSerialized]
        Boolean result;
        /// <summary>
        /// Each day owns three consecutive columns starting at 2 + 3 * day; for example, day 3
        /// reads columns 11 to 13. Days outside 0 to 6 are never active.
        /// </summary>
        public bool IsActive(int day)
        {
            switch (day)
            {
                case 0: return CheckCurrentDaySchedule(2, 4);
                case 1: return CheckCurrentDaySchedule(5, 7);
                case 2: return CheckCurrentDaySchedule(8, 10);
                case 3: return CheckCurrentDaySchedule(11, 13);
                case 4: return CheckCurrentDaySchedule(14, 16);
                case 5: return CheckCurrentDaySchedule(17, 19);
                case 6: return CheckCurrentDaySchedule(20, 22);
            }
            return false;
        }
        
        
        private bool CheckCurrentDaySchedule(int startCol, int stopCol)
        {
            if (DataRow != null)
            {
                Lobs.Clear();
                for (int i = startCol; i <= stopCol; i++)
                {
                    // Columns past the end of the row are skipped, so a short row yields fewer
                    // periods. A null DataRow is inactive.
                    if (i < DataRow.ItemArray.Length)
                        Lobs.Add(DataRow.ItemArray[i]);
                }
                return IsNowActive(Lobs);
            }
            return false;
        }

        private bool IsNowActive(List<object> objects)
        {
            DateTime mytime = now;
            now = DateTime.Now;
            result = false;
            foreach (var item in objects)
            {
                if (Convert.ToInt64(item) != 0)
                {
                    // Each nonzero value packs four bytes, in BitConverter byte order, as start
                    // hour, start minute, stop hour and stop minute. On a little-endian machine
                    // 1121800 (0x00111E08) gives 8:30 to 17:00. A value outside the Int32 range
                    // makes Convert.ToInt32 throw OverflowException.
                    byte[] period = BitConverter.GetBytes(Convert.ToInt32(item));
                    result = ToDateTimeAndCheck(period);
                    if (result)
                        return result;
                }
            }
            return result;
        }


        private static bool ToDateTimeAndCheck(byte[] peroid)
        {
            if (peroid != null && peroid.Length == 4)
            {
                TimeSpan start = new TimeSpan(peroid[0], peroid[1], 0);
                TimeSpan stop = new TimeSpan(peroid[2], peroid[3], 0);
                TimeSpan current = DateTime.Now.TimeOfDay;
                // Both bounds are exclusive, so exactly 08:30 is not active. A stop at or before
                // the start, such as 22:00 to 06:00, never matches.
                if (current > start && current < stop)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }




}
