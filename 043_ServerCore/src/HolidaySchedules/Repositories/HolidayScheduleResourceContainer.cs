/*
 * Container of holiday schedule resources keyed by ControllerResourceId, used by the resource
 * repository's XML file.
 */
using System.Xml.Serialization;

using Server.Core.Repositories;

namespace Server.Core.HolidaySchedules.Repositories
{
    public class HolidayScheduleResourceContainer : Container<Mappings.ControllerResourceId, HolidayScheduleResourceBase>
    {
    }
}
