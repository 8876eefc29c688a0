/*
 * Models access areas in a form XmlSerializer can read and write. The abstract base holds Id and
 * Name, and the ValbeBex subtype adds a list of door ids. The XmlInclude lets that subtype be
 * stored where the base type is declared. Equality in the base compares Id and Name, and the
 * subtype also requires the same door ids in the same order.
 */
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Server.Core.AccessAreas
{
    [XmlInclude(typeof(ValbeBexAccessAreaCore))]
    public abstract class AccessAreaCore : IAccessArea, IEquatable<AccessAreaCore>
    {
        protected AccessAreaCore()
        {
        }

        protected AccessAreaCore(IAccessArea area)
        {
            Id = area.Id;
            Name = area.Name;
        }

        [XmlAttribute("Id")]
        public long Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        public virtual bool Equals(AccessAreaCore other)
        {
            return other != null && Id == other.Id && Name == other.Name;
        }
    }

    public class ValbeBexAccessAreaCore : AccessAreaCore, IValbeBexAccessArea
    {
        public ValbeBexAccessAreaCore()
        {
            DoorIds = new List<long>();
        }

        public ValbeBexAccessAreaCore(IValbeBexAccessArea area) : base(area)
        {
            // Copies the door ids into a new list, so this object never shares the source's
            // collection.
            DoorIds = new List<long>(area.DoorIdCollection);
        }

        public List<long> DoorIds { get; set; }

        public IEnumerable<long> DoorIdCollection => DoorIds;

        public override bool Equals(AccessAreaCore other)
        {
            // A plain base instance, or lists of different lengths, fail before the loop runs; for
            // example, [1,2] and [2,1] fail at index 0.
            if (!(other is ValbeBexAccessAreaCore core) || !base.Equals(core) || DoorIds.Count != core.DoorIds.Count)
                return false;
            for (var i = 0; i < DoorIds.Count; i++)
            {
                if (DoorIds[i] != core.DoorIds[i])
                    return false;
            }

            return true;
        }
    }
}
