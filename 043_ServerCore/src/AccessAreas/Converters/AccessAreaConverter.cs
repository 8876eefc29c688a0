/*
 * Converts access areas both ways between the stored model and the shared AccessArea entity. Only
 * objects implementing the ValbeBex area interface are converted; any other object yields null.
 */
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.DataConverters;
using Server.Core.AccessAreas;

namespace Server.Core.AccessAreas.Converters
{
    internal class AccessAreaConverter : IDataConverter<AccessAreaCore, AccessArea>
    {
        public AccessArea Convert(AccessAreaCore source)
        {
            if (source is IValbeBexAccessArea area)
            {
                return new ValbeBexAccessArea(area);
            }

            return null;
        }

        public AccessAreaCore Convert(AccessArea target)
        {
            if (target is IValbeBexAccessArea area)
            {
                return new ValbeBexAccessAreaCore(area);
            }

            return null;
        }
    }
}
