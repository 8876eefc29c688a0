/*
 * Implements ITorlaren for a client by holding injected repositories and providers and exposing
 * them through properties with private setters. The parameterless constructor supplies the default
 * implementations, among them the repositories that relay to MessagesSender, and chains to the
 * full constructor. That constructor stores each argument and starts a fresh PerformanceMonitor.
 * ServerState is never set here, so it stays at its default until a caller assigns it.
 */
using Calsavex.NIS.Common;
using Client.Core.Repositories;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Providers;
using DorsaTor.Essential;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.WeekSchedules;
using Client.Core.Providers;
using User = DorsaTor.Essential.User;

namespace Client.Core
{
    public partial class TorlarenClient : ITorlaren
    {
        /// <summary>
        /// Creates one new instance of each default repository and provider per client, so two
        /// TorlarenClient objects share no repository objects, though the repositories shown all
        /// relay through the same MessagesSender singleton.
        /// </summary>
        public TorlarenClient() : this(
            new IdProvider(), 
            new AppObjectRepository(), new AccessAreaRepository(), 
            new AccessGroupRepository(), new CardRepository(), 
            new AccessHolderRepository(), new ScheduleRepository(), new WeekScheduleRepository(), new HolidayScheduleRepository(),
            new CardFormatRepository(), new UserRepository(), new RemoteFileProvider())
        {
        }
         
        /// <summary>
        /// Stores every argument as given, with no null checks, so a null passed here surfaces only
        /// when that property is used. Several parameter names differ from the properties they
        /// fill: accessTokens becomes Cards, accessScheduleExceptions becomes HolidaySchedules and
        /// accessDataCardFormats becomes CardFormats.
        /// </summary>
        public TorlarenClient(IIdProvider idProvider, IRepository<long, AppObject> appObjects, IRepository<long, AccessArea> accessAreas, 
            IRepository<long, AccessGroup> accessGroups, IRepository<long, CompositeCard> accessTokens, IRepository<long, CompositePerson> accessHolders, 
            IRepository<long, Schedule> schedules, IRepository<long, CompositeWeekSchedule> weekSchedules, IRepository<long, CompositeHolidaySchedule> accessScheduleExceptions, IRepository<long, CompositeCardFormat> accessDataCardFormats,  
            IRepository<long, User> users, IRemoteFileProvider remoteFileProvider

            )
        {
            IdProvider = idProvider;
            AppObjects = appObjects;
            AccessAreas = accessAreas;
            AccessGroups = accessGroups;
            Cards = accessTokens;
            AccessHolders = accessHolders;
            Schedules = schedules;
            WeekSchedules = weekSchedules;
            HolidaySchedules = accessScheduleExceptions;
            CardFormats = accessDataCardFormats;
            Users = users;
            RemoteFileProvider = remoteFileProvider;
            // Every construction creates and starts its own monitor; assigning the public setter
            // later swaps the reference without calling anything on the instance started here.
            PerformanceCounterInstance = new PerformanceMonitor();
            PerformanceCounterInstance.Monitor();
        }

        public IIdProvider IdProvider { get; private set; }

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

        /// <summary>
        /// Set only by the constructor; with the parameterless constructor it is a new
        /// RemoteFileProvider.
        /// </summary>
        public IRemoteFileProvider RemoteFileProvider { get; private set; }

        public TorlarenServerState ServerState { get; set; }

        public PerformanceMonitor PerformanceCounterInstance { get; set; }

        /// <summary>
        /// A station drives no ValbeBex controller and keeps no device counters (it asks the
        /// server for them through MessagesSender): these three stay null here and are filled
        /// by the server's ITorlaren.
        /// </summary>
        public IValbeBexMediator ValbeBexMediator => null;

        public IValbeBexEventBuilderFactory ValbeBexEventBuilderFactory => null;

        public IDeviceCountersFactory<DeviceCounters, CountersReceiver> DeviceCounters => null;
    }
}
