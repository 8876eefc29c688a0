/*
 * An element that can send its settings, alone or with another element, and carries a dirty flag.
 */
using ZENRIREN.Entities;

namespace ZENRIREN.Entities
{
    public interface IValbeBexSettableElement : IValbeBexElementIdentifiable
    {
        void SendSettings();
        void SendSettings(IValbeBexSettableElement elem);
        bool IsDirty { get; set; }
    }
}
