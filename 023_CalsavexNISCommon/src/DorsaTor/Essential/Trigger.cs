/*
 * Base trigger that fires at a fixed interval counted from StartDate, and the shared plumbing for
 * the calendar triggers derived from it. The polling loop in Triggers calls CheckDate about once a
 * second and, on a hit, sets IsDone and increments Repeats. tmpSeconds and IsDone are runtime
 * state kept between those calls and never written to XML.
 */
using Seldelor.Utilities.Bindable;
using System;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Entities;

namespace DorsaTor.Essential
{
    [Serializable]
    [XmlInclude(typeof(WeekTrigger))]
    [XmlInclude(typeof(DayInMonthTrigger))]
    [XmlInclude(typeof(DayOfMonthTrigger))]
    [XmlInclude(typeof(YearTrigger))]
    public class Trigger : BindableBase, IElement, IIdentifiable, INameable
    {
        private string name;
        private DateTime startDate;
        private string repeatName;
        private int repeatIndex;
        private RepeatTime repeatTime;
        private int repeats;
        private bool isRunOnce;

        public Trigger()
        {
            // SetRepeatName is virtual, so a derived override runs here, before the derived
            // constructor body.
            SetRepeatName();
        }
        public Trigger(long id, string name) : this()
        {
            Name = name;
            this.Id = id;
            // An id of -1 asks for a new id. The start is set to the current minute and the
            // interval defaults to one day.
            if (Id == -1) Id = Calsavex.NIS.Common.Kernel.GetNewId();
            this.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

            this.RepeatTime = new RepeatTime();
            this.tmpSeconds = 0;
        }

        public virtual void SetRepeatName()
        {
            RepeatName = Translation.dictionary.Instance["Time span"];
            Name = RepeatName;
        }

        public long Id { get; set; }

        public bool IsChecked { get; set; }

        public String Name 
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                SetProperty(ref startDate, value);
                // Setting a new start clears IsDone, so the trigger can fire again.
                IsDone = false;
            }
        }

        public int RepeatIndex
        {
            get { return repeatIndex; }
            set { SetProperty(ref repeatIndex, value); }
        }

        public String RepeatName
        {
            get { return repeatName; }
            set { SetProperty(ref repeatName, value); }
        }

        public RepeatTime RepeatTime
        {
            get { return repeatTime; }
            set { SetProperty(ref repeatTime, value); }
        }
        
        public int Repeats
        {
            get { return repeats; }
            set { SetProperty(ref repeats, value); }
        }

        public bool IsRunOnce
        {
            get { return isRunOnce; }
            set { SetProperty(ref isRunOnce, value); }
        }

        [XmlIgnore]
        public int tmpSeconds { get; set; }
        [XmlIgnore]
        public bool IsDone { get; set; }

        public virtual bool CheckDate(DateTime dt)
        {
            bool check = false;
            if (this.StartDate < dt)
            {
                // Takes the remainder of elapsed seconds within the interval; a hit is a remainder
                // of 0, or one smaller than last time, which means a boundary was crossed. For
                // example, with a 60-second period, a previous remainder of 58 and a new one of 1,
                // the trigger fires.
                var s = ((dt - this.StartDate).TotalSeconds) % this.RepeatTime.TimeSpan.TotalSeconds;
                var sec = (int)s;

                if (sec == 0 || sec < tmpSeconds)
                {
                    check = true;
                }

                tmpSeconds = sec;
            }
            return check;
        }

        /// <summary>
        /// Compares only StartDate's hour and minute, ignores the date, and fails once IsDone is
        /// set.
        /// </summary>
        protected bool CheckTime(DateTime dt)
        {
            bool check = false;
            if (dt.Hour == StartDate.Hour && !IsDone)
            {
                if (dt.Minute == StartDate.Minute)
                {
                    check = true;
                }
            }
            return check;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
