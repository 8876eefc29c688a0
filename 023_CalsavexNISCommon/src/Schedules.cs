/*
 * Keeps the list of schedules and reports to Kernel when any schedule becomes active. Init
 * detaches and then attaches one IsActiveChanged handler per schedule, and the first call also
 * starts a background thread that, every 3 seconds, asks each schedule to recheck itself while
 * holding SyncRoot. Save holds the same lock: it detaches the handlers, records each schedule's
 * IsActive by id, saves through the base class, writes the recorded values back onto schedules
 * with matching ids, and reattaches the handlers. LSchedules must be set before Init or Save,
 * because every loop here reads it without a null check.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using System.Linq;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

namespace Calsavex.NIS.Common
{
    public class Schedules : OwnerItemsConfiguration<Schedules, Schedule, ScheduleXml>
    {
        private List<Schedule> _scheduleList;
        private Thread thread;
        public List<Schedule> LSchedules
        {
            get { return _scheduleList; }
            set { _scheduleList = value; }
        }

        [XmlIgnore]
        public override List<Schedule> Items
        {
            get { return _scheduleList; }

            set { _scheduleList = value; }
        }

        public void Init()
        {
            // Detaching first means a second Init leaves one subscription per schedule, not two.
            UnHandleIsActiveChanged();
            HandleIsActiveChanged();
           StartCheckAktive();
        }
        
        private void StartCheckAktive()
        {
            // Only the first Init creates the thread, and later calls just rewire the handlers. As
            // a background thread it does not keep the process alive.
            if (thread == null)
            {
                thread = new Thread(CheckActive);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        public void CheckActive()
        {
            while (true)
            {
                // TryEnter does not wait: if Save holds SyncRoot, this pass is skipped and the
                // next try comes after the 3 s sleep.
                if (Monitor.TryEnter(SyncRoot))
                {
                    try
                    {
                        foreach(var item in LSchedules)
                        {
                            item.CheckActive();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(SyncRoot);
                    }
                }
                Thread.Sleep(3000);
            }
        }   

        void schedule_IsActiveChanged(object sender, System.EventArgs e)
        {
            if (sender is Schedule)
            {
                Schedule item= sender as Schedule;
                // IsActive is nullable, so only a change to true is reported; false and null are
                // ignored.
                if (item.IsActive==true)
                {
                    Kernel.Instance.GotScheduleActive(item.Id);
                    
                }
            }
        }

        public Schedule GetScheduleById(long id)
        {
            return LSchedules.Where<Schedule>(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Whether the schedule with the given id is active now; an unknown id is not.
        /// </summary>
        public static bool Active(long scheduleId)
        {
            Schedule schedule = Instance.GetScheduleById(scheduleId);
            return schedule != null && schedule.IsActive == true;
        }

        public override bool Save(List<Schedule> lSchedules)
        {
            bool res = false;
            lock(SyncRoot)
            {
                // With the handlers detached, IsActive values written back by AssignIsActive
                // cannot reach schedule_IsActiveChanged and be reported to Kernel again.
                UnHandleIsActiveChanged();
                Dictionary<long, bool?> dictionaryIdIsActive = new Dictionary<long, bool?>();
                FillDictionry(dictionaryIdIsActive);
                res = base.Save(lSchedules);
                AssignIsActive(dictionaryIdIsActive);
                HandleIsActiveChanged();
            }
            return res;
           
        }

        private void FillDictionry(Dictionary<long, bool?> dictionaryIdIsActive)
        {
            foreach (var item in LSchedules)
            {
                // Dictionary.Add throws ArgumentException if two schedules share an Id.
                dictionaryIdIsActive.Add(item.Id, item.IsActive);
            }
        }

        private void AssignIsActive(Dictionary<long, bool?> dictionaryIdIsActive)
        {
            if (dictionaryIdIsActive.Count > 0)
            {
                foreach (KeyValuePair<long, bool?> item in dictionaryIdIsActive)
                {
                    // Example: schedule 5 was active before the save and id 5 is still in
                    // LSchedules, so it gets true again. Recorded ids with no match are skipped,
                    // and schedules with new ids keep their own IsActive.
                    Schedule schedule = LSchedules.Where(x => x.Id == item.Key).FirstOrDefault();
                    if (schedule != null)
                    {
                        schedule.IsActive = item.Value;
                    }
                }
            }
        }

        private void HandleIsActiveChanged()
        {
            foreach(var item in LSchedules)
            {
                item.IsActiveChanged += schedule_IsActiveChanged;
            }
        }

        private void UnHandleIsActiveChanged()
        {
            foreach(var item in LSchedules)
            {
                item.IsActiveChanged -= schedule_IsActiveChanged;
            }
        }
    }
}
