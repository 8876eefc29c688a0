/*
 * Keeps a newest-first, size-capped list of simulated state changes. A DescriptionLog captures the
 * wall-clock time, the object name, the translated state name and ON/OFF text at the moment it is
 * built. LogsEngingeSim is a lazily created shared instance; AddLogSim does not touch the
 * collection directly but hands the insert to Tools.DispatcherInvoke at Normal priority.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{    
    public class DescriptionLog
    {
        public string Time { get; set; }
        public string ObjectName { get; set; }
        public string StateName { get; set; }
        public string StringVal { get; set; }

        public DescriptionLog(string objName, State state, int val)
        {
            this.Time = DateTime.Now.ToLongTimeString();
            this.ObjectName = objName;
            // The translation lookup is keyed by the enum member's name, as given by ToString.
            this.StateName = Translation.dictionary.Instance[state.ToString()];
            // Any positive value gives "ON"; zero and negative values give "OFF".
            this.StringVal = val > 0 ? "ON" : "OFF";
        }
    }

    public sealed class LogsEngingeSim
    {
        /// <summary>
        /// Volatile, so the double-checked lock in Instance sees a fully built object.
        /// </summary>
        private static volatile LogsEngingeSim instance;
        private static object syncRoot = new object();
        private static object _itemsLock = new object();

        private ObservableCollection<DescriptionLog> logSims;

        public static LogsEngingeSim Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new LogsEngingeSim();
                    }
                }
                return instance;
            }
        }
        public ObservableCollection<DescriptionLog> LogSims
        {
            get
            {
                return logSims;
            }
        }

        public LogsEngingeSim()
        {
            logSims = new ObservableCollection<DescriptionLog>();
        }

        public void AddLogSim(DescriptionLog descriptionLog)
        {
            Tools.DispatcherInvoke(
                delegate ()
                {
                    InsertIntoLogSim(descriptionLog);
                }, DispatcherPriority.Normal);
        }
        
        private void InsertIntoLogSim(DescriptionLog descriptionLog)
        {
            // Inserting at index 0 keeps the newest entry first.
            logSims.Insert(0, descriptionLog);
            int count = logSims.Count;
            // Once the list passes 1000 entries it is cut back to its first 11. For example, at
            // 1001 entries the loop removes indices 1000 down to 11, leaving indices 0 to 10. It
            // removes from the end so the lower indices do not shift.
            if (count > 1000)
                for (int i = count - 1; i > 10; i--)
                    logSims.RemoveAt(i);
        }
    }    
}
