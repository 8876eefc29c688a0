using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(TimePoint))]
    [XmlType("SchedulePoint")]
    public class SchedulePoint : Schedule
    {
        public List<TimePoint> tp;

        public SchedulePoint()
        {
            // The parameterless constructor always creates an empty list and a fresh Id, so a new
            // point schedule never holds a null list.
            tp = new List<TimePoint>();
            Id = Kernel.GetNewId();
        }

        ///<summary>Добавляет новую временную точку. первый параметр - день недели или число месяца</summary>
        ///<param name="day_of_week">Из всего времени time_point значимый только день.День недели или месяца - в зависимости от параметра is_week_day</param>
        ///<param name="time_point">Время на которое наступит событие</param>
        public void AddNewTimePoint(bool day_of_week, DateTime time_point)
        {
            // The first argument goes straight to TimePoint.is_week_day and says whether the
            // date's day is read as a day of the week or of the month.
            tp.Add(new TimePoint(day_of_week, time_point));
        }
    }
}
