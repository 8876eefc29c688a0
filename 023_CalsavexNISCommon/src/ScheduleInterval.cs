using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(TimePoint))]
    [XmlInclude(typeof(TimeRange))]
    [XmlInclude(typeof(Schedule))]
    [XmlType("ScheduleInterval")]
    public class ScheduleInterval : Schedule
    {
        public List<TimeRange> range;
        public bool state = false;

        public ScheduleInterval()
        {
            
        }

        /// <summary>
        /// Only the range field is serialized; this property lazily creates it so callers never see
        /// null, even after deserializing.
        /// </summary>
        [XmlIgnore]
        public override List<TimeRange> ListRanges
        {
            get
            {
                if (range == null)
                {
                    range = new List<TimeRange>();
                }
                return range;
            }
            
            set
            {
                range = value;
            }
            
        }

        /// <summary>
        /// The bool argument is ignored. This overload marks a brand-new schedule: it takes a fresh
        /// Id and the client type as Owner, which the parameterless constructor leaves for
        /// deserialization.
        /// </summary>
        public ScheduleInterval(bool newInterval)
        {
            this.Id = Kernel.GetNewId();
            this.Owner = Calsavex.NIS.Common.ClientSide.ClientInfo.AppClientType;
            this.range = new List<TimeRange>();
            this.state = false;
        }

        /// <param name="dow">Из всего времени tp значимый только день.День недели или месяца - в зависимости от параметра is_week_day</param>
        /// <param name="tp">Время на которое наступит событие</param>
        /// <param name="interv">Интервал считая от времени tp и до tp + interv</param>      
        public void AddNewInterval(bool dow, DateTime tp, TimeSpan interv)
        {
            // The range list is reached through ListRanges, which creates it when the
            // parameterless constructor left it null.
            this.ListRanges.Add(new TimeRange(dow, tp, interv));
        }
    }


}
