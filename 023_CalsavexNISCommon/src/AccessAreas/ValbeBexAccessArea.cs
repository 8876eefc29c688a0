/*
 * Access area that adds a list of door ids. The copy constructor fills a new list from the
 * source's DoorIdCollection, so adding or removing ids on one list does not affect the other.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.AccessAreas
{
    [Serializable]
    public class ValbeBexAccessArea : AccessArea, IValbeBexAccessArea
    {
        public ValbeBexAccessArea()
        {
            DoorIds = new List<long>();
        }

        public ValbeBexAccessArea(IValbeBexAccessArea area) : base(area)
        {
            DoorIds = new List<long>(area.DoorIdCollection);
        }

        public List<long> DoorIds { get; private set; }

        public IEnumerable<long> DoorIdCollection => DoorIds;
    }
}
