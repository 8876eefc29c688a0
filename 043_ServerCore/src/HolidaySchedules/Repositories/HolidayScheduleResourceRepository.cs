/*
 * Repository of holiday schedule resources keyed by ControllerResourceId, using a resource-Id
 * reader and comparer and Equals-based equality.
 */
using System.IO;

using Calsavex.NIS.Common.Repositories;

using Server.Core.Mappings;
using Server.Core.Repositories;

namespace Server.Core.HolidaySchedules.Repositories
{
    internal class HolidayScheduleResourceRepository : ServerRepositoryBase<ControllerResourceId, HolidayScheduleResourceBase>
    {
        public HolidayScheduleResourceRepository(string configurationDirectory) : base(new ResourceIdReader(), new ResourceIdComparer(), new Calsavex.NIS.Common.Helpers.EqualsComparer<HolidayScheduleResourceBase>())
        {
            // Stores to HolidayScheduleResources.xml in the configuration directory, wrapped in a
            // ConcurrentRepository that uses the base's Reader.
            Source = new ConcurrentRepository<ControllerResourceId, HolidayScheduleResourceBase>(Reader, new XmlFileRepository<HolidayScheduleResourceContainer, ControllerResourceId, HolidayScheduleResourceBase>(Path.Combine(configurationDirectory, "HolidayScheduleResources.xml"), false));
        }


        public HolidayScheduleResourceRepository(IRepository<ControllerResourceId, HolidayScheduleResourceBase> source) : base(source, new ResourceIdReader(), new ResourceIdComparer(), new Calsavex.NIS.Common.Helpers.EqualsComparer<HolidayScheduleResourceBase>())
        {
            // The given source also goes to the base, and here it is set directly as Source,
            // without a concurrent wrapper.
            Source = source;
        }
    }
}
