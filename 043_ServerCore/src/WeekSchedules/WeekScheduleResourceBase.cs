/*
 * Stores a resource's composite key as two XML attributes, ControllerId and ScheduleId, and
 * rebuilds the ControllerResourceId from them on each read of Id.
 */
using System.Xml.Serialization;

using Server.Core.Mappings;


namespace Server.Core.WeekSchedules
{
    /// <summary>
    /// XmlInclude lets XmlSerializer read and write the ValbeBex subtype through this abstract
    /// base.
    /// </summary>
    [XmlInclude(typeof(ValbeBexWeekScheduleResource))]
    public abstract class WeekScheduleResourceBase
    {
        public WeekScheduleResourceBase()
        {
        }

        public WeekScheduleResourceBase(ControllerResourceId id)
        {
            ControllerId = id.ControllerId;
            ScheduleId = id.ResourceId;
        }

        [XmlAttribute("ControllerId")]
        public long ControllerId { get; set; }

        [XmlAttribute("ScheduleId")]
        public long ScheduleId { get; set; }

        /// <summary>
        /// Id is a fresh struct each time, so change the key through ControllerId and ScheduleId,
        /// not through Id.
        /// </summary>
        public ControllerResourceId Id => new ControllerResourceId(ControllerId, ScheduleId);
    }
}
