/*
 * Repository of composite holiday schedules keyed by long, with items read by Id, ordered by an Id
 * comparer and matched for equality by an equatable comparer.
 */
using System.IO;

using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;

using Server.Core.Repositories;

namespace Server.Core.HolidaySchedules.Repositories
{
	internal class HolidayScheduleRepository : ServerRepositoryBase<long, CompositeHolidayScheduleCore>
	{
		public HolidayScheduleRepository(string configurationDirectory) : base(new IdentifiableReader<CompositeHolidayScheduleCore>(), new IdComparer<CompositeHolidayScheduleCore>(), new EquatableComparer<CompositeHolidayScheduleCore>())
		{
			// The first constructor stores its data in HolidaySchedules.xml inside the given
			// configuration directory.
			XmlFileRepository<HolidayScheduleContainer, long, CompositeHolidayScheduleCore> xmlFileRepository = new XmlFileRepository<HolidayScheduleContainer, long, CompositeHolidayScheduleCore>(Path.Combine(configurationDirectory, "HolidaySchedules.xml"), false);
			// Reader is set by the base constructor, which runs before this body, and the same
			// Reader is shared with the concurrent wrapper.
			Source = new ConcurrentRepository<long, CompositeHolidayScheduleCore>(Reader, xmlFileRepository);
		}


		/// <summary>
		/// Takes a ready source and hands it to the base instead of creating the XML file.
		/// </summary>
		public HolidayScheduleRepository(IRepository<long, CompositeHolidayScheduleCore> source) : base(source, new IdentifiableReader<CompositeHolidayScheduleCore>(), new IdComparer<CompositeHolidayScheduleCore>(), new EquatableComparer<CompositeHolidayScheduleCore>())
		{ }
	}
}
