/*
 * Base for holiday schedule resources. Each resource is identified by a controller id and a
 * schedule id, which are stored as two separate XML attributes and recombined into a
 * ControllerResourceId on each read of Id. ResourceIdComparer treats two resources as equal
 * whenever those ids match, whatever their other fields hold.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Server.Core.HolidaySchedules
{
    [XmlInclude(typeof(ValbeBexHolidayScheduleResource))]
    public abstract class HolidayScheduleResourceBase
    {
        public HolidayScheduleResourceBase()
        {
        }

        public HolidayScheduleResourceBase(Mappings.ControllerResourceId id)
        {
            ControllerId = id.ControllerId;
            ScheduleId = id.ResourceId;
        }

        [XmlAttribute(nameof(ControllerId))]
        public long ControllerId { get; set; }
        [XmlAttribute(nameof(ScheduleId))]
        public long ScheduleId { get; set; }

        /// <summary>
        /// Built anew from the two stored fields on every access, so setting ControllerId or
        /// ScheduleId changes Id immediately.
        /// </summary>
        public Mappings.ControllerResourceId Id => new Mappings.ControllerResourceId(ControllerId, ScheduleId);
    }

    internal class ResourceIdComparer : IEqualityComparer<HolidayScheduleResourceBase>
    {
        public bool Equals(HolidayScheduleResourceBase x, HolidayScheduleResourceBase y)
        {
            // Equality and hashing both go through the rebuilt Id, so the comparer stays
            // consistent for use in hash sets and LINQ Distinct or Except.
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(HolidayScheduleResourceBase obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
