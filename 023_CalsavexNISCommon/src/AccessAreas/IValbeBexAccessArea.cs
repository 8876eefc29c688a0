/*
 * A ValbeBex access area: an identified, named access area that lists its doors by id.
 */
using Calsavex.NIS.Common.Entities;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.AccessAreas
{
    public interface IValbeBexAccessArea : IAccessArea, IIdentifiable, INameable
    {
        IEnumerable<long> DoorIdCollection { get; }
    }
}
