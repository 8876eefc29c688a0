/*
 * Plain holder that pairs an access group and a composite card with their short indexes and a
 * removal flag; it has no behavior.
 */
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.Cards;

namespace Calsavex.NIS.Common.Devices
{
    public class ValbeBexCardDataToken
    {
        public IAccessGroup Group { get; set; }

        public short GroupIndex { get; set; }

        public ICompositeCard Card { get; set; }

        public short CardIndex { get; set; }

        public bool IsRemoved { get; set; }
    }
}
