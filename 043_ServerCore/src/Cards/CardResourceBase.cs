using Calsavex.NIS.Common.Helpers;
using Server.Core.Mappings;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Server.Core.Cards
{
    /// <summary>
    /// The slot a card takes on one controller. XmlInclude lets XmlSerializer store the ValbeBex
    /// resource where CardResourceBase is declared.
    /// </summary>
    [XmlInclude(typeof(ValbeBexCardResource))]
    public abstract class CardResourceBase
    {
        public CardResourceBase()
        {
        }

        public CardResourceBase(ControllerResourceId id)
        {
            ControllerId = id.ControllerId;
            CardId = id.ResourceId;
        }

        [XmlAttribute(nameof(ControllerId))]
        public long ControllerId { get; set; }

        [XmlAttribute(nameof(CardId))]
        public long CardId { get; set; }

        /// <summary>
        /// Composite key rebuilt on each read from the two serialized attributes.
        /// </summary>
        public ControllerResourceId Id => new ControllerResourceId(ControllerId, CardId);
    }

    /// <summary>
    /// The repository key of a card resource is its controller and card id pair.
    /// </summary>
    internal class ResourceIdReader : IIdReader<ControllerResourceId, CardResourceBase>
    {
        public ControllerResourceId ReadId(CardResourceBase item)
        {
            return item.Id;
        }
    }

    /// <summary>
    /// Two resources are equal when controller and card ids match.
    /// </summary>
    internal class ResourceIdComparer : IEqualityComparer<CardResourceBase>
    {
        public bool Equals(CardResourceBase x, CardResourceBase y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(CardResourceBase obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
