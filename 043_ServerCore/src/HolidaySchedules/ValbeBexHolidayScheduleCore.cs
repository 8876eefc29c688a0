/*
 * Defines a ValbeBex holiday schedule as an ordered list of month/day dates, together with the
 * per-controller resource record that tracks it. The schedule can be copied from any ValbeBex
 * token, flattened into a fixed 64-int array of alternating month and day values, and compared
 * date by date in order. The resource record pairs a controller/schedule id with a slot index, a
 * dirty flag and a reference count. ResourceIdReader exposes that id to generic helpers.
 */
using Seldelor.Utilities.Date;
using Calsavex.NIS.Common.HolidaySchedules;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Server.Core.HolidaySchedules
{
    public class ValbeBexHolidayScheduleCore : HolidayScheduleBase, IValbeBexHolidayScheduleToken
    {
        public ValbeBexHolidayScheduleCore()
        {
            MonthDays = new List<MonthDay>();
        }

        public ValbeBexHolidayScheduleCore(IValbeBexHolidayScheduleToken holidaySchedule)
        {
            // Copies the token's dates into a new list, so later edits to MonthDays do not touch
            // the source token.
            MonthDays = new List<MonthDay>(holidaySchedule.Dates);
        }

        public List<MonthDay> MonthDays { get; set; }
        public IEnumerable<MonthDay> Dates => MonthDays;

        /// <summary>
        /// Writes each date as two consecutive slots, month then day, so 64 slots fit 32 dates and
        /// the slots after the last date stay 0; for example, dates 12/25 and 1/1 give [12, 25, 1,
        /// 1, 0, ...].
        /// </summary>
        public int[] ConvertToArray()
        {
            var array = new int[64];
            int index = 0;

            foreach (var md in Dates)
            {
                array[index] = md.Month;
                index++;

                array[index] = md.Day;
                index++;
            }

            return array;
        }

        public override bool Equals(HolidayScheduleBase other)
        {
            var valbebex = other as ValbeBexHolidayScheduleCore;

            // A null argument or a schedule of another kind is never equal; otherwise the dates
            // must match one by one in the same order.
            if (valbebex == null || MonthDays.Count != valbebex.MonthDays.Count)
                return false;

            for (int i = 0; i < MonthDays.Count; i++)
            {
                if (!MonthDays[i].Equals(valbebex.MonthDays[i]))
                    return false;
            }

            return true;
        }
    }

    public class ValbeBexHolidayScheduleResource : HolidayScheduleResourceBase
    {
        /// <summary>
        /// Number of schedule slots; valid indexes are 0 to 63.
        /// </summary>
        public const short Maximum = 64;

        public ValbeBexHolidayScheduleResource()
            : base()
        {
        }

        public ValbeBexHolidayScheduleResource(
            Mappings.ControllerResourceId id,
            short scheduleIndex, bool isDirty)
            : base(id)
        {
            ScheduleIndex = scheduleIndex;
            IsDirty = isDirty;
        }

        [XmlAttribute(nameof(ScheduleIndex))]
        public short ScheduleIndex { get; set; }

        /// <summary>
        /// The cast to uint turns negative indexes into huge values, so one comparison rejects both
        /// ends: -1 becomes 4294967295 and fails, and 64 also fails.
        /// </summary>
        public bool IsIndexValid => (uint)ScheduleIndex < Maximum;
        [XmlAttribute(nameof(ReferenceCount))]
        public int ReferenceCount { get; set; }
        [XmlAttribute(nameof(IsDirty))]
        public bool IsDirty { get; set; }

        /// <summary>
        /// The resource counts as in use only while at least one reference is held; AddReference
        /// and RemoveReference move the count by one.
        /// </summary>
        public bool IsUsed =>
            ReferenceCount > 0;

        public void AddReference() =>
            ReferenceCount += 1;

        public void RemoveReference() =>
            ReferenceCount -= 1;
    }

    internal class ResourceIdReader : Calsavex.NIS.Common.Helpers.IIdReader<Mappings.ControllerResourceId, HolidayScheduleResourceBase>
    {
        public Mappings.ControllerResourceId ReadId(HolidayScheduleResourceBase item)
        {
            return item.Id;
        }
    }
}
