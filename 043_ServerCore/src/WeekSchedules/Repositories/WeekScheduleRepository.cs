/*
 * Repository for composite week schedules keyed by their long Id, with equality taken from the
 * composite's own Equals. One constructor stores them in WeekSchedules.xml under the given
 * directory, wrapped in a ConcurrentRepository; the other layers the same id reading and comparers
 * over any supplied repository.
 */
using System.IO;
using System.Xml.Serialization;

using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;

using Server.Core.Repositories;


namespace Server.Core.WeekSchedules.Repositories
{
    internal class WeekScheduleRepository : ServerRepositoryBase<long, CompositeWeekScheduleCore>
    {
        public WeekScheduleRepository(string configurationDirectory)
            : base(new IdentifiableReader<CompositeWeekScheduleCore>(), new IdComparer<CompositeWeekScheduleCore>(), new EquatableComparer<CompositeWeekScheduleCore>())
        {
            var file = new XmlFileRepository<WeekScheduleContainer, long, CompositeWeekScheduleCore>(Path.Combine(configurationDirectory, "WeekSchedules.xml"));
            Source = new ConcurrentRepository<long, CompositeWeekScheduleCore>(
                Reader, file);
        }

        public WeekScheduleRepository(IRepository<long, CompositeWeekScheduleCore> source)
            : base(source, new IdentifiableReader<CompositeWeekScheduleCore>(), new IdComparer<CompositeWeekScheduleCore>(), new EquatableComparer<CompositeWeekScheduleCore>())
        {
        }
    }
}
