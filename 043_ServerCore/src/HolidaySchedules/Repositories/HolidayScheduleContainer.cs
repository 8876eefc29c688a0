/*
 * Container of composite holiday schedules keyed by long, used by the holiday schedule
 * repository's XML file.
 */
using System.Xml.Serialization;

using Server.Core.Repositories;

namespace Server.Core.HolidaySchedules.Repositories
{
	public class HolidayScheduleContainer : Container<long, CompositeHolidayScheduleCore>
	{
	}
}
