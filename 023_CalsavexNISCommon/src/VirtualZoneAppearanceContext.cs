/*
 * Context for a composition appearing in a virtual zone. Id doubles as VirtualZoneId,
 * CompositionId is stored separately, and Value holds the bool state.
 */
namespace Calsavex.NIS.Common
{
    public class VirtualZoneAppearanceContext : TriggerContext<bool>
    {
        private readonly long _compostionId;

        public VirtualZoneAppearanceContext(long virtualZoneId, long compositionId, bool value) : base(null, virtualZoneId, value)
        {
            _compostionId = compositionId;
        }

        public long VirtualZoneId
        {
            get { return Id; }
        }

        public long CompositionId
        {
            get { return _compostionId; }
        }
    }
}
