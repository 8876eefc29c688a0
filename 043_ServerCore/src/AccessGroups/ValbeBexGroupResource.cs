using Server.Core.Mappings;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Server.Core.AccessGroups
{
    /// <summary>
    /// The group slot (GroupIndex) on one ValbeBex controller; a dirty slot is sent again.
    /// </summary>
    public class ValbeBexGroupResource : GroupResourceBase
    {
        /// <summary>
        /// Number of group slots; valid indexes are 0..199.
        /// </summary>
        public const short Maximum = 200;

        public ValbeBexGroupResource()
        {
        }

        public ValbeBexGroupResource(ControllerResourceId id, short groupIndex, bool isDirty)
            : base(id)
        {
            GroupIndex = groupIndex;
            IsDirty = isDirty;
        }

        [XmlAttribute(nameof(GroupIndex))]
        public short GroupIndex { get; set; }

        public bool IsIndexValid => GroupIndex >= 0 && GroupIndex < Maximum;

        [XmlAttribute(nameof(IsDirty))]
        public bool IsDirty { get; set; }
    }

    /// <summary>
    /// Two resources are equal when controller and group ids match.
    /// </summary>
    internal class ResourceIdComparer : IEqualityComparer<GroupResourceBase>
    {
        public bool Equals(GroupResourceBase x, GroupResourceBase y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(GroupResourceBase obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
