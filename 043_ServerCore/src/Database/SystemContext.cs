/*
 * Entity Framework context opened with a given connection string. It exposes the composite week
 * schedule entities and the week schedule entities as queryable sets.
 */
using Server.Core.WeekSchedules;
using System.Data.Entity;

namespace Server.Core.Database
{
    class SystemContext : DbContext
    {
        public SystemContext(string connectionString) : base(connectionString)
        { }

        public DbSet<CompositeWeekScheduleEntity> CompositeWeekSchedules { get; set; }

        public DbSet<WeekScheduleEntityBase> WeekSchedules { get; set; }
    }
}
