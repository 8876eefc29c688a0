/*
 * Keeps an index of recorded segments in a Params table of a Firebird database, reached through
 * one connection whose file path is RootFolder joined with MetaFileName. Open has to succeed
 * before any query runs. AddLog stores one row per segment with its begin and end time, file index
 * and byte position. The read methods turn those rows back into Settings, per-minute Day entries,
 * a single Sec or DbMinInfo, or per-day counts. Inserts and deletes go through SQLNoAnswer, which
 * logs failures instead of throwing; the reading queries let database exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;
using LogSystem = Quasaren.Common.Enums.LogSystem;
using FirebirdSql.Data.FirebirdClient;

using System.Data;
using System.Data.Common;
using Quasaren.Common.Interfaces;
using Quasaren.Forms.NBase_GUI.Forms;

namespace Quasaren.FileSystem.Recorder
{
    [Serializable]
    public class DataBaseMethod : IRecDataBaseMethod
    {
        /// <summary>
        /// Folder that holds the database file. Open appends a backslash and MetaFileName (rec3.fdb
        /// by default), so this must be set before Open.
        /// </summary>
        public string RootFolder
        {
            get { return rootFolder; }
            set { rootFolder = value; }
        }
        public int DeleteAfter
        {
            set { this.deleteAfter = value; }
            get { return this.deleteAfter; }
        }
        public string MetaFileName
        {
            set { this.metaFileName = value; }
           get { return this.metaFileName; }
        }
        string rootFolder = "";
        string metaFileName = "rec3.fdb";
        FbConnection dbcon = null;
        FbConnection Dbcon
        {
            get { return dbcon; }
        }
        /// <summary>
        /// Number of Open calls since the last successful one; Open stops trying once it passes 25.
        /// It is NonSerialized, so a deserialized instance starts again from zero.
        /// </summary>
        [NonSerialized]
        int errorCount = 0;
        /// <summary>
        /// Day count from the latest GetRecordedDate call, handed out by GetRecordedDateCount; it
        /// is zero before the first call.
        /// </summary>
        [NonSerialized]
        int lastDTListCount = 0;
        /// <summary>
        /// Positions of the Params columns. AddLog's VALUES list supplies them positionally in this
        /// same order, so a change to the table must be matched in both places.
        /// </summary>
        private enum ColumnsIndex
        {
            Id = 0,
            BeginTime = 1,
            BeginFileName = 2,
            BeginFileIndex = 3,
            BeginFilePosition = 4,
            EndTime = 5,
            EndFileName = 6,
            EndFileIndex = 7,
            EndFilePosition = 8,
            IsMotionDetected=9,
            IsComunicateDetected=10,
            IsAlarm=11,
            Info=12
        }
        int deleteAfter = 0;
        public DataBaseMethod() { }

        /// <summary>
        /// True only when a connection object exists and its state is exactly Open; Closed,
        /// Connecting and Broken all give false.
        /// </summary>
        public bool IsOpen()
        {
            if (dbcon != null)
            {
                if (dbcon.State == ConnectionState.Open)
                {
                    return true;
                }
            }
            return false;
        }
        public bool Open()
        {
            // Retry limit: errorCount rises by one on every call and is reset only on success.
            // After 26 failed calls in a row, the 27th sees 26 > 25 and returns false without
            // touching the connection. Every later call does the same, because the count no longer
            // changes.
            if (errorCount > 25) return false;
            errorCount++;
            // ServerType=1 selects the embedded Firebird server, and Pooling=true keeps
            // connections in the client pool, which Close clears.
            string dSrc = "ServerType=1;User=SYSDBA;Password=masterkey;Charset=UNICODE_FSS;Pooling=true;";
            dSrc += "Database=" + RootFolder + "\\" + MetaFileName;
            // Releases any current connection before dbcon is replaced. When there is none, Close
            // just returns false.
            Close();
            try
            {
                dbcon = new FirebirdSql.Data.FirebirdClient.FbConnection(dSrc);
            }
            catch (Exception)
            {
              
                return false;
            }
            try
            {
                dbcon.Open();

            }
            catch (Exception) { return false; }
            errorCount = 0;
            return true;
        }
        public bool Close()
        {
            if (dbcon == null) return false;
            try
            {
                // Pooling is on, so the pool for this connection is cleared before the connection
                // is closed and disposed. Any exception is caught and turned into a false result.
                FirebirdSql.Data.FirebirdClient.FbConnection.ClearPool(dbcon);
                if (dbcon != null)
                {
                    dbcon.Close();
                    dbcon.Dispose();
                }
                return true;
            }
            catch (Exception) { }
            return false;
        }
        /// <summary>
        /// Runs a statement that returns no rows. Any failure, including a missing connection, is
        /// caught and written to the application log rather than thrown, so callers cannot tell
        /// whether the statement took effect.
        /// </summary>
        void SQLNoAnswer(String quest)
        {
            try
            {
                using (IDbCommand com = Dbcon.CreateCommand())
                {
                    string querySelectType = quest;
                    com.CommandText = querySelectType;
                    com.ExecuteNonQuery();
                    com.Dispose();
                }
            }
            catch (Exception er)
            {
                Root.LogApplication("Recorder error: - data base no answert. Error des: " + er.ToString(), LogSystem.Priority.ERROR, LogSystem.LogType.FILE_SYSTEM);
            }
        }


        /// <summary>
        /// Inserts one Params row from the segment's data, starting with 0 for Id. Times are
        /// written to whole seconds, so fractions of a second are dropped.
        /// </summary>
        public void AddLog(ref RecLog log, string info)
        {
            string sqlcmd = "insert into Params";
            sqlcmd += " values(0,";
            sqlcmd += "'" + log.BeginTime.ToString("yyyy-MM-dd HH:mm:ss") + "',";
            // The two file-name columns (BeginFileName and EndFileName in ColumnsIndex) are always
            // filled with empty strings.
            sqlcmd += "'',";
            sqlcmd += log.BeginFileIndex.ToString() + ",";
            sqlcmd += log.BeginFilePosition.ToString() + ",";
            sqlcmd += "'" + log.EndTime.ToString("yyyy-MM-dd HH:mm:ss") + "',";
            sqlcmd += "'',";
            sqlcmd += log.EndFileIndex.ToString() + ",";
            sqlcmd += log.EndFilePosition.ToString() + ",";
            sqlcmd += log.IsMotionDetected.ToString() + ",";
            sqlcmd += log.IsComunicateDetected.ToString() + ",";
            sqlcmd += log.IsAlarm.ToString() + ",";
            // Double quotes, single quotes and backslashes in info become spaces, so the text
            // cannot close the SQL string literal early; for example door's open is stored as door
            // s open. Null or empty info is stored as an empty string.
            if (!String.IsNullOrEmpty(info))
            {
                string infostr = info.Replace("\"", " ");
                infostr = infostr.Replace("'", " ");
                infostr = infostr.Replace("\\", " ");
                sqlcmd += "'" + infostr + "')";
            }
            else
            {
                sqlcmd += "'')";
            }

            SQLNoAnswer(sqlcmd);
        }

        /// <summary>
        /// Returns the current value of ID_Prm_Generator, or -1 when the query yields no row.
        /// </summary>
        public long GetLastId()
        {
            long id = -1;
            // An increment of 0 in gen_id reads the generator without advancing it, and
            // RDB$DATABASE has exactly one row, so exactly one value comes back.
            string querySelectType = "select gen_id(ID_Prm_Generator,0)ID FROM RDB$DATABASE";
            using (IDbCommand com = Dbcon.CreateCommand())
            {
                com.CommandText = querySelectType;
                FbDataReader dr = (FbDataReader)com.ExecuteReader();
                if (dr.Read())
                {
                    id = (long)dr["ID"];
                }
            }
            return id;
        }

        public void DeleteAllFileIndex(long index)
        {
            // Removes every segment that starts or ends in the given file, including one that runs
            // from a neighbouring file into it.
            string Query = "delete from Params where End_FileIndex = " + index.ToString() + " or Begin_FileIndex = " + index.ToString();
            SQLNoAnswer(Query);
        }

        public bool DeleteAllDataTimeBefore(DateTime stamp)
        {
            // The bound is inclusive. The method returns true in every case, because SQLNoAnswer
            // swallows errors.
            string Query = "delete from Params where Begin_Time <= '" + stamp.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            SQLNoAnswer(Query);
            return true;
        }

        /// <summary>
        /// Reads the row with the highest id and copies its end file index, end byte position and
        /// end time into a new Settings. An empty table yields Settings with its default values.
        /// </summary>
        public Settings GetLastAddRow()
        {
            int id = -1;
            Settings set = new Settings();
            string querySelect = "Select first 1 skip 0 *";
            querySelect += " from Params order by id desc";
            using (IDbCommand selectCmd = Dbcon.CreateCommand())
            {
                selectCmd.CommandText = querySelect;
                FbDataReader dr = (FbDataReader)selectCmd.ExecuteReader();
                if (dr.Read())
                {
                    set.LastFileIndex = (int)dr["END_FILEINDEX"];
                    set.LastPosition = Convert.ToInt64(dr["END_FILEPOSITION"]);
                    set.ToRecordFrame = (DateTime)dr["END_TIME"];
                }
            }
            return set;
        }

        /// <summary>
        /// Works like GetLastAddRow but takes the lowest id. It also reads the END_ columns, and
        /// puts the end time into FromRecordFrame instead of ToRecordFrame.
        /// </summary>
        public Settings GetFirstAddRow()
        {
            int id = -1;
            Settings set = new Settings();
            string querySelect = "Select first 1 skip 0 *";
            querySelect += " from Params order by id asc";
            using (IDbCommand selectCmd = Dbcon.CreateCommand())
            {
                selectCmd.CommandText = querySelect;
                FbDataReader dr = (FbDataReader)selectCmd.ExecuteReader();
                if (dr.Read())
                {
                    set.LastFileIndex = (int)dr["END_FILEINDEX"];
                    set.LastPosition = Convert.ToInt64(dr["END_FILEPOSITION"]);
                    set.FromRecordFrame = (DateTime)dr["END_TIME"];
                }
            }
            return set;
        }

        /// <summary>
        /// Fills the minute slots of day and SharedDay from the segments recorded on Begin's date.
        /// Returns the file index of the last row read, or -1 when no row matches or an argument
        /// check fails. A failed check shows a message box instead of throwing.
        /// </summary>
        public int FillDay(DateTime Begin, ref Day day, ref Day SharedDay)
        {
            int getIndex=-1;
            int getPosition=-1;
            int countMotion = 0;
            int countAlarm = 0;            
            if (day == null)
            {
                NMessageBox.ShowF("Parameter day can't be null");
                return -1;
            }
            if (SharedDay == null)
            {
                NMessageBox.ShowF("Parameter SharedDay can't be null");
                return -1;
            }
            if (Dbcon.State == System.Data.ConnectionState.Closed)
            {
                NMessageBox.ShowF("Connection with data base is closed.");
                return -1;
            }
            int prewBeginMin = -1;
            int prewBeginHour = -1;
            string querySelect = "Select Begin_Time,Begin_FileIndex,Begin_FilePosition,IsMotionDetected,ISALARM";
            // A row qualifies when it begins on or after that date's midnight and ends by
            // 23:59:59, so a segment running past midnight is left out. The ascending Begin_Time
            // order is what lets the loop link each minute to the next one.
            querySelect += " from Params where Begin_Time >= '" + Begin.ToString("yyyy-MM-dd 00:00:00") + "' and End_Time <= '" + Begin.ToString("yyyy-MM-dd 23:59:59") + "' order by Begin_Time  ASC";
            using (IDbCommand selectCmd = Dbcon.CreateCommand())
            {
                selectCmd.CommandText = querySelect;
                FbDataReader dr = (FbDataReader)selectCmd.ExecuteReader();
                while (dr.Read())
                {
                    DateTime stamp = (DateTime)dr[0];

                    getPosition = (int)dr[2];
                    getIndex = (int)dr[1];
                    countMotion = (int)dr[3];
                    countAlarm = (int)dr[4];

                    // Hour and Min objects are created on first use in both structures, indexed by
                    // the row's hour (0-23) and minute (0-59).
                    if (day.Hours[stamp.Hour] == null) day.Hours[stamp.Hour] = new Hour();
                    if (day.Hours[stamp.Hour].minuts[stamp.Minute] == null) day.Hours[stamp.Hour].minuts[stamp.Minute] = new Min();
                    if (SharedDay.Hours[stamp.Hour] == null) SharedDay.Hours[stamp.Hour] = new Hour();
                    if (SharedDay.Hours[stamp.Hour].minuts[stamp.Minute] == null) SharedDay.Hours[stamp.Hour].minuts[stamp.Minute] = new Min();

                    // A FileIndex of 0 or less marks a minute that is not filled yet. Example:
                    // rows at 10:05:10 (file 3, position 100), 10:05:40 (3, 900) and 10:07:00 (4,
                    // 0) set minute 10:05 of day to file 3, position 100. On the third row its
                    // NextMin values become file 4, position 0, and 10:07 gets file 4, position 0.
                    // The method then returns 4.
                    if (day.Hours[stamp.Hour].minuts[stamp.Minute].FileIndex <= 0)
                    {
                        // Chains the minute that last started a segment to this one, so a run of
                        // empty minutes in between is bridged directly.
                        if (prewBeginHour >= 0 & prewBeginMin >= 0)
                        {
                            day.Hours[prewBeginHour].minuts[prewBeginMin].NextMinFileIndex = getIndex;
                            day.Hours[prewBeginHour].minuts[prewBeginMin].NextMinPosition = getPosition;
                        }
                        day.Hours[stamp.Hour].minuts[stamp.Minute].FileIndex = getIndex;
                        day.Hours[stamp.Hour].minuts[stamp.Minute].Position = getPosition;
                        day.Hours[stamp.Hour].minuts[stamp.Minute].CountMotionDetection = 0;
                        day.Hours[stamp.Hour].minuts[stamp.Minute].CountAlarm = 0;
                        prewBeginMin = stamp.Minute;
                        prewBeginHour = stamp.Hour;
                    }

                    // This also runs for the first segment of a minute, right after the counts
                    // were reset, so every segment's counts are added once.
                    day.Hours[stamp.Hour].minuts[stamp.Minute].CountMotionDetection = day.Hours[stamp.Hour].minuts[stamp.Minute].CountMotionDetection + countMotion;
                    day.Hours[stamp.Hour].minuts[stamp.Minute].CountAlarm = day.Hours[stamp.Hour].minuts[stamp.Minute].CountAlarm + countAlarm;

                    // Unlike day, SharedDay takes every row's file index and position, so the last
                    // segment of each minute wins (file 3, position 900 for 10:05 in the example
                    // above). Its counts are added without being reset first, so they build on
                    // whatever SharedDay already held.
                    SharedDay.Hours[stamp.Hour].minuts[stamp.Minute].FileIndex = getIndex;
                    SharedDay.Hours[stamp.Hour].minuts[stamp.Minute].Position = getPosition;
                    SharedDay.Hours[stamp.Hour].minuts[stamp.Minute].CountMotionDetection = SharedDay.Hours[stamp.Hour].minuts[stamp.Minute].CountMotionDetection + countMotion;
                    SharedDay.Hours[stamp.Hour].minuts[stamp.Minute].CountAlarm = SharedDay.Hours[stamp.Hour].minuts[stamp.Minute].CountAlarm + countAlarm;
                }
            }
            return getIndex;
        }

        /// <summary>
        /// Finds the first segment beginning at or after the given day and time, and returns its
        /// begin time as ticks, its file index and its position in a Sec. Returns null when there
        /// is no connection, when the connection is closed (after a message box) or when no row
        /// matches.
        /// </summary>
        public Sec FindNextFrame(DateTime selectDay,int hour, int min,int sec)
        {
            int getIndex = -1;
            int getPosition = -1;
            int countMotion = 0;           
            if (Dbcon == null) return null;

            if (Dbcon.State == System.Data.ConnectionState.Closed)
            {
                NMessageBox.ShowF("Connection with data base is closed.");
                return null;
            }

            string querySelect = "Select first 1 Begin_Time,Begin_FileIndex,Begin_FilePosition,IsMotionDetected";
            // hour, min and sec are pasted into the format string without padding, so 9, 5 and 0
            // give the time text 9:5:0 after the date. The colons are format characters and become
            // the current culture's time separator.
            querySelect += " from Params where Begin_Time >= '" + selectDay.ToString("yyyy-MM-dd "+hour.ToString()+":"+min.ToString()+":"+sec.ToString()) + "' order by Begin_Time";
            using (IDbCommand selectCmd = Dbcon.CreateCommand())
            {
                selectCmd.CommandText = querySelect;
                FbDataReader dr = (FbDataReader)selectCmd.ExecuteReader();
                if (dr.Read())
                {
                    Sec se = new Sec();
                    se.Stamp = ((DateTime)dr[0]).Ticks;
                    se.FileIndex = (int)dr[1];
                    se.Position = (int)dr[2];
                    return se;
                }
            }
            return null;
        }
        /// <summary>
        /// Counts Params rows per calendar day of Begin_Time and returns one DateTimeAndCount per
        /// day, stamped at midnight. The query has no ORDER BY, so the days come in whatever order
        /// the database returns the groups.
        /// </summary>
        public List<DateTimeAndCount> GetRecordedDate()
        {
            // The day key joins the EXTRACT results with dashes, so month and day have no leading
            // zero; month 3 and day 7 end the key with -3-7.
            string request = "select count(id), EXTRACT(Year FROM BEGIN_TIME) || '-' || EXTRACT(Month FROM BEGIN_TIME) || '-' ||  EXTRACT(Day FROM BEGIN_TIME) from params GROUP BY EXTRACT(Year FROM BEGIN_TIME) || '-' ||  EXTRACT(Month FROM BEGIN_TIME) || '-' ||  EXTRACT(Day FROM BEGIN_TIME)";
            List<DateTimeAndCount> list = new List<DateTimeAndCount>();
            using (IDbCommand com = Dbcon.CreateCommand())
            {
                com.CommandText = request;
                FbDataReader dr = (FbDataReader)com.ExecuteReader();
                while (dr.Read())
                {
                    // DateTime.Parse reads the key with the current culture after a midnight time
                    // is appended.
                    string data= dr[1].ToString()+" 00:00:00";
                    DateTime time=DateTime.Parse(data);
                    int count = (int)dr[0];
                    DateTimeAndCount dt = new DateTimeAndCount();
                    dt.Stamp = time;
                    dt.Count = count;
                    list.Add(dt);
                }
            }
            lastDTListCount = list.Count;

            return list;
        }

        /// <summary>
        /// Returns the number of days found by the most recent GetRecordedDate call without
        /// querying again; returns 0 before any call.
        /// </summary>
        public int GetRecordedDateCount()
        {
            return lastDTListCount;
        }

        


        /// <summary>
        /// Works like FindNextFrame but takes the moment as one DateTime, formatted as H:m:s
        /// without leading zeros. The found segment's begin time, file index and position go into a
        /// RecLog, which becomes the only entry of the returned DbMinInfo's Parts; this method sets
        /// none of its end fields.
        /// </summary>
        public DbMinInfo GetMinute(DateTime time)
        {
            int getIndex = -1;
            int getPosition = -1;
            int countMotion = 0;
            if (Dbcon == null) return null;

            if (Dbcon.State == System.Data.ConnectionState.Closed)
            {
                NMessageBox.ShowF("Connection with data base is closed.");
                return null;
            }

            string querySelect = "Select first 1 Begin_Time,Begin_FileIndex,Begin_FilePosition,IsMotionDetected";
            querySelect += " from Params where Begin_Time >= '" + time.ToString("yyyy-MM-dd H:m:s") + "' order by Begin_Time";
            using (IDbCommand selectCmd = Dbcon.CreateCommand())
            {
                selectCmd.CommandText = querySelect;
                FbDataReader dr = (FbDataReader)selectCmd.ExecuteReader();
                if (dr.Read())
                {
                    DbMinInfo dbmi = new DbMinInfo();
                    RecLog re = new RecLog();
                    Sec se = new Sec();
                    re.BeginTime = (DateTime)dr[0];
                    re.BeginFileIndex = (int)dr[1];
                    re.BeginFilePosition = (int)dr[2];
                    dbmi.Parts = new List<RecLog>();
                    dbmi.Parts.Add(re);
                    return dbmi;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns from as it is, without querying the database.
        /// </summary>
        public DateTime GetDateOfRecordingBegin(string root, DateTime from, DateTime to)
        {
            return from;
        }
        /// <summary>
        /// ClearCache and Flush have empty bodies, and FillMin below returns -1 without touching
        /// day.
        /// </summary>
        public void ClearCache()
        {

        }
        public int FillMin(DateTime date, ref Day day, bool onlyFromCache)
        {
            return -1;
        }
        public void Flush()
        {

        }

    }
}
