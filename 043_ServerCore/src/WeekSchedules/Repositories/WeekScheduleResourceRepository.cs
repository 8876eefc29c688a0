/*
 * Repository of schedule slots per controller, keyed by ControllerResourceId. Items count as the
 * same resource under ResourceIdComparer, that is by controller and schedule id together. The
 * directory constructor persists them to WeekScheduleResources.xml behind a ConcurrentRepository,
 * and the other wraps a supplied repository.
 */
using System.IO;
using System.Xml.Serialization;

using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;

using Server.Core.Repositories;


namespace Server.Core.WeekSchedules.Repositories
{
    internal class WeekScheduleResourceRepository : ServerRepositoryBase<Mappings.ControllerResourceId, WeekScheduleResourceBase>
    {
        public WeekScheduleResourceRepository(string configurationDirectory)
            : base(new ResourceIdReader(), new ResourceIdComparer(), new EqualsComparer<WeekScheduleResourceBase>())
        {
            var file = new XmlFileRepository<WeekScheduleResourceContainer, Mappings.ControllerResourceId, WeekScheduleResourceBase>(Path.Combine(configurationDirectory, "WeekScheduleResources.xml"));
            Source = new ConcurrentRepository<Mappings.ControllerResourceId, WeekScheduleResourceBase>(
                Reader, file);
        }

        public WeekScheduleResourceRepository(IRepository<Mappings.ControllerResourceId, WeekScheduleResourceBase> source) 
            : base(source, new ResourceIdReader(), new ResourceIdComparer(), new EqualsComparer<WeekScheduleResourceBase>())
        {
            Source = source;
        }
    }
}
