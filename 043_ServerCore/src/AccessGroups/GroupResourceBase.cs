/*
 * Abstract base for group resources, stored as XML and keyed by a controller id and a group id.
 * The constructor splits a ControllerResourceId into these two attributes, using its ResourceId as
 * the group id. Id builds a new key from the two attributes on each read.
 */
using Calsavex.NIS.Common.Helpers;
using Server.Core.Mappings;
using System.Xml.Serialization;

namespace Server.Core.AccessGroups
{
    /// <summary>
    /// Lets XmlSerializer store ValbeBexGroupResource items where GroupResourceBase is declared.
    /// </summary>
    [XmlInclude(typeof(ValbeBexGroupResource))]
    public abstract class GroupResourceBase
    {
        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances.
        /// </summary>
        public GroupResourceBase()
        {
        }

        public GroupResourceBase(ControllerResourceId id)
        {
            ControllerId = id.ControllerId;
            GroupId = id.ResourceId;
        }

        [XmlAttribute("ControllerId")]
        public long ControllerId { get; set; }

        [XmlAttribute("GroupId")]
        public long GroupId { get; set; }

        public ControllerResourceId Id => new ControllerResourceId(ControllerId, GroupId);
    }
}
