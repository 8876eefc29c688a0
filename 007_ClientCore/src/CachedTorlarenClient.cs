/*
 * Implements ITorlaren as a wrapper over another ITorlaren, giving each of its ten repositories a
 * ConcurrentRepository built from an IdentifiableReader and the matching source repository. The
 * constructor does all the wiring once, and the repository properties have private setters, so the
 * wrappers created there are the ones callers see for the object's lifetime. Members that are not
 * repositories (ids, ValbeBex mediator and event builder factory, device counters) are forwarded
 * to Source on each read. A source that reports null, as TorlarenClient does for the three
 * ValbeBex and counter members, therefore gives null here too.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common;
using Calsavex.NIS.Providers;
using DorsaTor.Essential;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.WeekSchedules;
using User = DorsaTor.Essential.User;

namespace Client.Core
{
    public partial class CachedTorlarenClient : ITorlaren
    {
        /// <summary>
        /// Wraps another ITorlaren and mirrors each of its collections in a ConcurrentRepository keyed
        /// by long id. The source must be non-null, since every line of this constructor
        /// dereferences it.
        /// </summary>
        public CachedTorlarenClient(ITorlaren source)
        {
            // Assigned before anything else because every following line reads the source's
            // collections through this property rather than through the parameter.
            Source = source;
            // Each wrapper gets its own IdentifiableReader of the matching item type, and that
            // type argument has to line up with the source repository's item type or the line
            // won't compile.
            AppObjects = new ConcurrentRepository<long, AppObject>(new IdentifiableReader<AppObject>(), Source.AppObjects);
            AccessAreas = new ConcurrentRepository<long, AccessArea>(new IdentifiableReader<AccessArea>(), Source.AccessAreas);
            AccessGroups = new ConcurrentRepository<long, AccessGroup>(new IdentifiableReader<AccessGroup>(), Source.AccessGroups);
            Cards = new ConcurrentRepository<long, CompositeCard>(new IdentifiableReader<CompositeCard>(), Source.Cards);
            AccessHolders = new ConcurrentRepository<long, CompositePerson>(new IdentifiableReader<CompositePerson>(), Source.AccessHolders);
            Schedules = new ConcurrentRepository<long, Schedule>(new IdentifiableReader<Schedule>(), Source.Schedules);
            WeekSchedules = new ConcurrentRepository<long, CompositeWeekSchedule>(new IdentifiableReader<CompositeWeekSchedule>(), Source.WeekSchedules);
            HolidaySchedules = new ConcurrentRepository<long, CompositeHolidaySchedule>(new IdentifiableReader<CompositeHolidaySchedule>(), Source.HolidaySchedules);
            CardFormats = new ConcurrentRepository<long, CompositeCardFormat>(new IdentifiableReader<CompositeCardFormat>(), Source.CardFormats);
            Users = new ConcurrentRepository<long, User>(new IdentifiableReader<User>(), Source.Users);
            // ServerState and PerformanceCounterInstance are copied once and can be reassigned
            // independently of the source afterwards. IdProvider and ValbeBexMediator instead
            // read through to the source on every access.
            ServerState = Source.ServerState;
            PerformanceCounterInstance = Source.PerformanceCounterInstance;
        }

        /// <summary>
        /// Kept so the forwarding properties below can reach the wrapped client; only the
        /// constructor sets it.
        /// </summary>
        public ITorlaren Source { get; private set; }

        public IIdProvider IdProvider => Source.IdProvider;

        public IRepository<long, AppObject> AppObjects { get; private set; }

        public IRepository<long, AccessArea> AccessAreas { get; private set; }

        public IRepository<long, AccessGroup> AccessGroups { get; private set; }

        public IRepository<long, CompositeCard> Cards { get; private set; }

        public IRepository<long, CompositePerson> AccessHolders { get; private set; }

        public IRepository<long, Schedule> Schedules { get; private set; }

        public IRepository<long, CompositeWeekSchedule> WeekSchedules { get; private set; }

        public IRepository<long, CompositeHolidaySchedule> HolidaySchedules { get; private set; }

        public IRepository<long, CompositeCardFormat> CardFormats { get; private set; }

        public IRepository<long, User> Users { get; private set; }

        public IValbeBexMediator ValbeBexMediator => Source.ValbeBexMediator;

        /// <summary>
        /// Like ValbeBexMediator, this and DeviceCounters read through to the source on every
        /// access, so they follow any change the source makes without this wrapper being rebuilt.
        /// </summary>
        public IValbeBexEventBuilderFactory ValbeBexEventBuilderFactory => Source.ValbeBexEventBuilderFactory;

        public IDeviceCountersFactory<DeviceCounters, CountersReceiver> DeviceCounters => Source.DeviceCounters;

        public TorlarenServerState ServerState { get; set; }
        public PerformanceMonitor PerformanceCounterInstance { get; set; }
    }
}
