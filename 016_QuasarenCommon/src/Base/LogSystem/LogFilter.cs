/*
 * Holds one set of log view filter criteria: a per-log-type map of colour and enabled state,
 * selected device channels, user ids, a time window, a text filter and a few flags. GetSQLDevice
 * and GetSQLApplication turn these into condition text for the DevLogs and ApplicationLogs tables
 * by joining the enabled types, the device or user list from GetSQLDevList or GetSQLUserList, and
 * the range from GetSQLTime, falling back to a fixed LogType_Id condition when a list is empty.
 * TypeInFilter and DeviceInFilter answer the same questions in memory for single entries. Clone,
 * Copy and Equals treat all fields as the filter's state, rebuilding FilterData entries instead of
 * sharing them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using Quasaren.Common.Enums.LogSystem;

namespace Quasaren.Common.Base.LogSystem
{
    /// <summary>
    /// Filter settings for log systems
    /// </summary>
    [Serializable]
    public class LogFilter : ICloneable
    {                
        /// <summary>
        /// The getter creates an empty map on first access and after null is assigned, so callers
        /// never get null through DLogsData.
        /// </summary>
        private Dictionary<LogType, FilterData> dLogsData;
        /// <summary>
        /// Filters data 
        /// </summary>
        public Dictionary<LogType, FilterData> DLogsData
        {
            get
            {
                if ( dLogsData == null )
                { 
                    dLogsData = new Dictionary<LogType, FilterData>();
                }
                return dLogsData;
            }
            set { dLogsData = value; }
        }

        /// <summary>
        /// Each entry pairs a DeviceID with an ObjectID, which the SQL builders use as the channel;
        /// one device may appear several times with different channels.
        /// </summary>
        private List<LogFilterCamera> devID = new List<LogFilterCamera>();
        /// <summary>
        /// device ids
        /// </summary>
        public List<LogFilterCamera> DevID
        {
            get { return devID; }
            set { devID = value; }
        }

        private List<int> userID = new List<int>();
        /// <summary>
        /// user ids
        /// </summary>
        public List<int> UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        /// <summary>
        /// Initializers read the clock once per instance, so a new filter spans from ten days
        /// before construction to one day after it.
        /// </summary>
        private DateTime dateTimeStart = DateTime.Now.Subtract(TimeSpan.FromDays(10));
        /// <summary>
        /// start time
        /// </summary>
        public DateTime DateTimeStart
        {
            get { return dateTimeStart; }
            set { dateTimeStart = value;}
        }

        private DateTime dateTimeEnd = DateTime.Now.AddDays(1);
        /// <summary>
        /// end time
        /// </summary>
        public DateTime DateTimeEnd
        {
            get { return dateTimeEnd; }
            set { dateTimeEnd = value;}
        }				

        private bool isSaved = false;
        /// <summary>
        /// Is filter saved
        /// </summary>
        public bool IsSaved
        {
            get { return isSaved; }
            set { isSaved = value;}
        }

        private bool enabled = true;
        /// <summary>
        /// Is filter enabled
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        private string textFilter = "";
        /// <summary>
        /// text filter
        /// </summary>
        public string TextFilter
        {
            get { return textFilter; }
            set { textFilter = value; }
        }

        public bool ShowUnreadOnly { get; set; }

        /// <summary>
        /// Constructor 
        /// </summary>
        public LogFilter() : this(false) { ; }

        /// <summary>
        /// Constructor, optionally filled with all log types
        /// </summary>
        public LogFilter(bool useDefault = false)
        {
            // Without useDefault the map stays empty, so TypeInFilter returns false for every type
            // and both SQL builders return their fixed condition until AddAllTypes or
            // UpdateNewTypes runs.
            if (useDefault)
                AddAllTypes();
        }

        /// <summary>
        /// Fills filter data with defaults for all log types
        /// </summary>
        public void AddAllTypes()
        {
            // Clearing first discards any custom colours or enabled states; entries are added in
            // the order of LogTypeAdditional.SortedList.
            DLogsData.Clear();
            List<LogType> types = LogTypeAdditional.SortedList;
            foreach (LogType val in types)
                DLogsData[val] = GetDefaultFor(val);
        }

        /// <summary>
        /// Adds defaults for log types missing in filter data
        /// </summary>
        public void UpdateNewTypes()
        {
            // Unlike AddAllTypes this keeps existing entries and only adds absent types, so chosen
            // colours and states survive.
            List<LogType> types = LogTypeAdditional.SortedList;
            foreach (LogType val in types)
                if (!DLogsData.ContainsKey(val))
                    DLogsData[val] = GetDefaultFor(val);
        }

        /// <summary>
        /// Enables or disables all log types
        /// </summary>
        public void SetVisibilityForAll(bool enabled = true)
        {
            // ToList takes a snapshot of the values; only Enabled is changed on each entry,
            // colours stay as they are.
            DLogsData.Values.ToList().ForEach(x => x.Enabled = enabled);
        }

        /// <summary>
        /// Listed types are enabled with their colour; any type not listed gets White and disabled.
        /// </summary>
        private FilterData GetDefaultFor(LogType lt)
        {
            switch (lt)
            {
                case LogType.LocalUser:
                case LogType.LocalUserOut:
                    return new FilterData(Color.Yellow, true);
                case LogType.HardDrive:
                case LogType.LogingInError:
                    return new FilterData(Color.Red, true);
                case LogType.deviceInput:
                case LogType.deviceOutput:
                    return new FilterData(Color.Cyan, true);
                case LogType.deviceNetworkLost:
                    return new FilterData(Color.Orange, true);
                case LogType.deviceMotionDetection:
                    return new FilterData(Color.Green, true);
                case LogType.deviceComunicateDetection:
                    return new FilterData(Color.Blue, true);
                case LogType.alarmDeviceAlarm:
                case LogType.alarmDeviceFault:
                case LogType.alarmDeviceCommandOutput:
                case LogType.AlarmDevicePartitionState:
                case LogType.alarmDeviceZoneBypassChanged:
                    return new FilterData(Color.Gainsboro, true);
                case LogType.UserIsSleeping:
                case LogType.UserIsNotSleeping:
                case LogType.UserClickedBadButton:
                    return new FilterData(Color.Azure, true);
                case LogType.AnalogVideoLost:
                    return new FilterData(Color.DeepSkyBlue, true);
                case LogType.StreamStatus:
                    return new FilterData(Color.Azure, true);
                case LogType.NBaseFileDeleted:
                case LogType.DeleteAfterDaysChanged:
                    return new FilterData(Color.BlueViolet, true);
            }
            return new FilterData(Color.White, false);
        }

        /// <summary>
        /// Default filter data for a log type
        /// </summary>
        public FilterData GetDefaultColor(LogType lt)
        {
            // Returns the whole default FilterData, enabled flag included, not only the colour.
            return GetDefaultFor(lt);
        }

        // sql code for user filtration
        public string GetSQLUserList(string table)
        {
            // Seeding with User_Id = -1 keeps the OR chain valid when UserID is empty; for table
            // "ApplicationLogs" and ids 3 and 7 the result is "ApplicationLogs.User_Id = -1 or
            // ApplicationLogs.User_Id=3 or ApplicationLogs.User_Id=7".
            string outstring = table + ".User_Id = -1";            
            foreach (int usID in UserID)
                outstring = outstring + " or "+table+".User_Id=" + usID.ToString();            
            return outstring;
        }

        /// <summary>
        /// get sql code for time filtration
        /// </summary>
        /// <returns></returns>
        public string GetSQLTime( string table )
        {
            string outstring = "";            
            // Both bounds are inclusive and written as quoted 24-hour date-time text with seconds,
            // fractions dropped.
            outstring = outstring + table + ".Added >= '" + dateTimeStart.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            outstring = outstring + " and ";
            outstring = outstring + table + ".Added <= '" + dateTimeEnd.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            return outstring;
        }

        // sql code for device filtration
        public string GetSQLDevList( bool lost )
        {
            // foundDevices makes each DeviceID produce one bracketed group, in first-seen order;
            // the inner loop then collects every channel listed for that device.
            string outstring = "";
            List<int> foundDevices = new List<int>();            
            foreach ( LogFilterCamera db in devID)
            {
                // device wasn't found
                if ( !foundDevices.Contains( db.DeviceID ))
                {
                    foundDevices.Add(db.DeviceID);
                    if ( outstring != "" )
                    {
                        outstring += " or ";
                    }
                    else
                        outstring += " ";
                    outstring = outstring + " (Devices_Id=" + db.DeviceID.ToString() + " and (";
                    foreach (LogFilterCamera db2 in devID)
                    {
                        if (db.DeviceID == db2.DeviceID)
                            outstring = outstring + "channel=" + db2.ObjectID.ToString() + " or ";
                    }
                    // With lost true each group also admits channel -1 after the last "or";
                    // otherwise the trailing "or " is cut off.
                    if (lost)
                        outstring += " channel=-1";
                    else
                    {
                        // db itself always matches in the inner loop, so each group has at least
                        // one "channel=x or " for LastIndexOf to find. Example: entries (5,1),
                        // (5,2), (8,0) with lost false give "  (Devices_Id=5 and (channel=1 or
                        // channel=2 )) or  (Devices_Id=8 and (channel=0 ))"; with lost true the
                        // first group ends "channel=2 or  channel=-1))".
                        var index = outstring.LastIndexOf("or");
                        outstring = outstring.Remove(index, 3);
                    }
                    outstring += "))";
                }
            }
            return outstring;
        }

        // sql code for channel filtration
        public string GetSQLChannelList()
        {            
            // ORs every entry's ObjectID against DevLogs.channel without regard to device; returns
            // an empty string when DevID is empty.
            string outstring = "";
            foreach ( LogFilterCamera db in devID )
            {
                if ( outstring != "" )
                {
                    outstring += " or ";
                }
                else
                    outstring += " ";
                outstring = outstring + "DevLogs.channel=" + db.ObjectID.ToString();
            }
            return outstring;
        }
       
        // sql condition for device logs
        public string GetSQLDevice()
        {
            string outstring = "";
            // lost is always true here, so every selected device's group also admits channel -1.
            bool lost = true;

            // Only enabled types of the DeviceLogs category contribute, each as " OR
            // DevLogs.LogType_Id=n" with the enum's integer value.
            foreach (LogType val in DLogsData.Keys)
                if ((DLogsData[val].Enabled) && (LogTypeAdditional.Category(val) == LogCategory.DeviceLogs))
                    outstring = outstring + " OR DevLogs.LogType_Id=" + ((int)val).ToString();

            if (outstring == "")
            {
                // With no enabled device type only this fixed condition is returned; device and
                // time parts are skipped.
                outstring = "DevLogs.LogType_Id=666";
                return outstring;
            }
            else
            {
                if (outstring != "")
                {
                    // Remove(0, 3) strips the leading " OR" of the first term, leaving a space
                    // inside the opening bracket.
                    outstring = outstring.Remove(0, 3);
                    outstring = "(" + outstring + ")";
                }
                // An empty device selection also returns the fixed condition, discarding the type
                // list built so far.
                if ( devID.Count != 0 )
                {
                    if (outstring != "")
                    {
                        outstring += " and ";
                    }
                    outstring = outstring + " (" + GetSQLDevList(lost) + ")";
                }
                else
                {
                    outstring = "DevLogs.LogType_Id=666";
                    return outstring;
                }
                if (outstring != "")
                {
                    outstring += " and ";
                }
                // The result has the shape "(types) and  (device groups) and  (time range)", each
                // part bracketed so its inner ORs stay grouped.
                outstring = outstring + " (" +GetSQLTime("DevLogs")+")";
                return outstring;
            }
        }

        // sql condition for application logs
        public string GetSQLApplication()
        {
            // Same steps as GetSQLDevice for the ApplicationLogs category, with the user list from
            // GetSQLUserList in place of the device list; an empty UserID yields the fixed
            // condition.
            string outstring = "";

            foreach (LogType val in DLogsData.Keys)
                if ((DLogsData[val].Enabled) && (LogTypeAdditional.Category(val) == LogCategory.ApplicationLogs))
                    outstring = outstring + " OR ApplicationLogs.LogType_Id=" + ((int)val).ToString();

            if (outstring == "")
            {
                outstring = "ApplicationLogs.LogType_Id=666";
                return outstring;
            }
            else
            {
                if (outstring != "")
                {
                    outstring = outstring.Remove(0, 3);
                    outstring = "(" + outstring + ")";
                }
                if (UserID.Count != 0)
                {
                    if (outstring != "")
                    {
                        outstring += " and ";
                    }                    
                    outstring = outstring + " (" +GetSQLUserList("ApplicationLogs")+ ")";
                }
                else
                {
                    outstring = "ApplicationLogs.LogType_Id=666";
                    return outstring;
                }
                if (outstring != "")
                {
                    outstring += " and ";
                }
                outstring = outstring + " ("+GetSQLTime("ApplicationLogs") +")";
                return outstring;
            }
        }

        public object Clone()
        {
            // Starts from an empty filter and fills every field; the lists are new but hold the
            // same elements, and each FilterData is rebuilt from BackColor and Enabled so the two
            // filters share no map entries.
            LogFilter sampleBase = new LogFilter();
            sampleBase.dateTimeStart = dateTimeStart;
            sampleBase.dateTimeEnd = dateTimeEnd;
            sampleBase.devID.AddRange(devID);
            sampleBase.enabled = enabled;
            sampleBase.isSaved = isSaved;
            foreach (LogType val in DLogsData.Keys)
                sampleBase.DLogsData[val] = new FilterData(DLogsData[val].BackColor,DLogsData[val].Enabled);
            sampleBase.textFilter = textFilter;            
            sampleBase.userID.AddRange(userID);            
            sampleBase.ShowUnreadOnly = ShowUnreadOnly;
            return sampleBase;
        }

        /// <summary>
        /// The as-cast cannot yield null because Clone always returns a LogFilter.
        /// </summary>
        public LogFilter CloneLF()
        {
            return Clone() as LogFilter;
        }

        public void Copy( LogFilter lf )
        {
            // Clearing and refilling lf's own lists and map keeps their identity, so code holding
            // lf.DevID, lf.UserID or lf.DLogsData sees the new contents.
            lf.devID.Clear();
            for( int i = 0 ; i < devID.Count ; i++ )
            {
                lf.devID.Add( devID[i] );
            }
            lf.DLogsData.Clear();
            foreach (LogType val in DLogsData.Keys)
                lf.DLogsData[val] = new FilterData(DLogsData[val].BackColor, DLogsData[val].Enabled);
            lf.dateTimeStart = dateTimeStart;
            lf.dateTimeEnd = dateTimeEnd;
            lf.enabled = enabled;
            lf.isSaved = isSaved;            
            lf.textFilter = textFilter;            
            lf.userID.Clear();
            for (int i = 0; i < userID.Count; i++)
            {
                lf.userID.Add(userID[i]);
            }
            lf.ShowUnreadOnly = ShowUnreadOnly;
        }

        /// <summary>
        /// devID and userID are compared by position, so the same entries in another order make the
        /// filters unequal; device entries use their own Equals.
        /// </summary>
        public bool Equals(LogFilter lf)
        {
            if (lf == null)
                return false;

            if (lf.DateTimeStart != DateTimeStart)
                return false;

            if (lf.DateTimeEnd != DateTimeEnd)
                return false;

            if ( lf.devID.Count != devID.Count)
            {
                return false;
            }

            for ( int i = 0 ; i < lf.devID.Count ; i++ )
            {
                if (! lf.devID[i].Equals(devID[i]))
                    return false;
            }
            
            if ( lf.enabled != enabled )
            {
                return false;
            }
            if (lf.isSaved != isSaved)
            {
                return false;
            }

            if (lf.textFilter != textFilter)
            {
                return false;
            }        
            if (lf.userID.Count != userID.Count)
            {
                return false;
            }
            for (int i = 0; i < lf.userID.Count; i++)
            {
                if (lf.userID[i] != userID[i])
                    return false;
            }

            if ( lf.ShowUnreadOnly != ShowUnreadOnly)
            {
                return false;
            }

            // Every type in this filter must be present in lf with the same colour and enabled
            // state.
            foreach (LogType val in DLogsData.Keys)
            {
                if (!lf.DLogsData.Keys.Contains(val)) return false;
                if ((lf.DLogsData[val].BackColor != DLogsData[val].BackColor) ||
                    (lf.DLogsData[val].Enabled != DLogsData[val].Enabled))
                    return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a plain LogFilter.
            if (( obj == null ) || !this.GetType().Equals(obj.GetType()) )
                return false;
            else
            {

                LogFilter lf = obj as LogFilter;
                if (lf != null)
                    return Equals(lf);
                else
                    return false;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool TypeInFilter(LogType logType)
        {
            // A type absent from the map counts as filtered out.
            if (DLogsData.ContainsKey(logType)) return DLogsData[logType].Enabled;
            else return false;
        }

        public bool DeviceInFilter(int devId, int camId)
        {
            // A camId of zero or below matches any entry for the device; otherwise an entry with
            // that ObjectID is needed. With DevID holding (5,2): (5,0) and (5,2) give true, (5,3)
            // and (6,0) give false.
            return DevID.Cast<LogFilterCamera>().Where(d =>
                           (d.DeviceID == devId && camId <= 0) ||
                           (d.DeviceID == devId && camId == d.ObjectID)
                       ).FirstOrDefault()!=null;            
        }
    }
}
