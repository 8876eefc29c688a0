using Server.Core.Mappings;
using System.Xml.Serialization;

namespace Server.Core.Cards
{
    /// <summary>
    /// The card slot (CardIndex) on one ValbeBex controller. Number is set only while the card is
    /// to be erased from the controller: it holds the number to erase, and 0 means the card is
    /// written.
    /// </summary>
    public class ValbeBexCardResource : CardResourceBase
    {
        /// <summary>
        /// Number of card slots; valid indexes are 0..19999.
        /// </summary>
        public const short Maximum = 20000;

        public ValbeBexCardResource()
        {
        }

        public ValbeBexCardResource(ControllerResourceId id, short cardIndex, bool isDirty)
            : base(id)
        {
            CardIndex = cardIndex;
            IsDirty = isDirty;
        }

        [XmlAttribute(nameof(CardIndex))]
        public short CardIndex { get; set; }

        public bool IsIndexValid => CardIndex >= 0 && CardIndex < Maximum;

        [XmlAttribute(nameof(IsDirty))]
        public bool IsDirty { get; set; }

        [XmlAttribute(nameof(Number))]
        public long Number { get; set; }

        public bool IsRemoved => Number != 0;
    }
}
