/*
 * Tracks one schedule slot on a controller: its index, a dirty flag and how many references hold
 * it, each saved as an XML attribute.
 */
using System.Xml.Serialization;

using Server.Core.Mappings;


namespace Server.Core.WeekSchedules
{
    public class ValbeBexWeekScheduleResource : WeekScheduleResourceBase
    {
        public const short Maximum = 184;

        public ValbeBexWeekScheduleResource()
        {
        }

        public ValbeBexWeekScheduleResource(ControllerResourceId id, short scheduleIndex, bool isDirty)
            : base(id)
        {
            ScheduleIndex = scheduleIndex;
            IsDirty = isDirty;
        }

        [XmlAttribute("ScheduleIndex")]
        public short ScheduleIndex { get; set; }

        /// <summary>
        /// Valid indexes run from 0 to 183; 184 or -1 is out of range.
        /// </summary>
        public bool IsIndexValid => ScheduleIndex >= 0 && ScheduleIndex < Maximum;

        [XmlAttribute("ReferenceCount")]
        public int ReferenceCount { get; set; }

        [XmlAttribute("IsDirty")]
        public bool IsDirty { get; set; }

        public bool IsUsed => ReferenceCount > 0;

        public void AddReference()
        {
            ReferenceCount++;
        }

        public void RemoveReference()
        {
            // No lower bound: an extra call drives the count below zero, and IsUsed is then false.
            ReferenceCount--;
        }
    }
}
