/*
 * Central server object that owns the application's repositories and brings up the kernel. It is
 * filled either through the constructor with ready-made repositories or by Start, which builds
 * each repository from XML configuration, then the ValbeBex observer, performance monitor,
 * mediator, event factory and counters, and finally wires and runs the Kernel singleton. Start
 * assigns every property the constructor sets, so injected repositories are replaced once Start
 * runs. Stop shuts down the kernel first and then the shared connections.
 */
using System;

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;

using Calsavex.NIS;
using Calsavex.NIS.Providers;

using Server.Core.Communication;
using Server.Core.ConfigurationUpdater;
using Server.Core.Devices.ValbeBex;
using Server.Core.Factories;
using Server.Core.Providers;
using Server.Core.Repositories;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;
using IIdProvider = Calsavex.NIS.Providers.IIdProvider;


namespace Server.Core
{
    public class TorlarenServer : ITorlaren
    {
        public TorlarenServer()
        {
        }

        /// <summary>
        /// Assigns ten members, with the accessUsers argument landing in AccessHolders;
        /// WeekSchedules, DeviceCounters and the ValbeBex members have no parameter and stay unset
        /// until Start.
        /// </summary>
        public TorlarenServer(IIdProvider idProvider, IRepository<long, AppObject> appObjects, IRepository<long, AccessArea> accessAreas, IRepository<long, AccessGroup> accessGroups, IRepository<long, CompositeCard> cards, IRepository<long, CompositePerson> accessUsers, IRepository<long, Schedule> schedules, IRepository<long, CompositeHolidaySchedule> holidaySchedules, IRepository<long, CompositeCardFormat> cardFormats, IRepository<long, User> users)
        {
            IdProvider = idProvider;
            AppObjects = appObjects;
            AccessAreas = accessAreas;
            AccessGroups = accessGroups;
            Cards = cards;
            AccessHolders = accessUsers;
            Schedules = schedules;
            HolidaySchedules = holidaySchedules;
            CardFormats = cardFormats;
            Users = users;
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

        public IDeviceCountersFactory<DeviceCounters, CountersReceiver> DeviceCounters { get; private set; }

        public IValbeBexMediator ValbeBexMediator { get; private set; }

        public IValbeBexEventBuilderFactory ValbeBexEventBuilderFactory { get; private set; }

        internal ValbeBexRepositoryObserver ValbeBexObserver { get; private set; }

        public PerformanceMonitor PerformanceCounterInstance { get; set; }

        public TorlarenServerState ServerState { get; set; }

        public void Start()
        {
            // The state is set first, so IsServerActive already reports true while the rest of
            // Start runs.
            ServerState = TorlarenServerState.Starting;
            IdProvider = new IdProvider();
            // Every repository factory below shares this creator and the Config folder under the
            // application base directory, with the trailing backslash as written.
            var repositoriesCreator = new RepositoriesCreator(AppDomain.CurrentDomain.BaseDirectory + @"Config\");
            AppObjects = repositoriesCreator.AppObjectsFactory.CreateRepository();
            AccessAreas = repositoriesCreator.AccessAreasFactory.CreateRepository();
            AccessGroups = repositoriesCreator.AccessGroupsFactory.CreateRepository();
            Cards = repositoriesCreator.CardsFactory.CreateRepository();
            AccessHolders = repositoriesCreator.AccessHoldersFactory.CreateRepository();
            Schedules = repositoriesCreator.SchedulesFactory.CreateRepository();
            WeekSchedules = repositoriesCreator.WeekSchedulesFactory.CreateRepository();
            HolidaySchedules = repositoriesCreator.HolidaySchedulesFactory.CreateRepository();
            CardFormats = repositoriesCreator.CardFormatsFactory.CreateRepository();
            Users = repositoriesCreator.UsersFactory.CreateRepository();

            ValbeBexObserver = repositoriesCreator.CreateValbeBexObserver();

            PerformanceCounterInstance = new PerformanceMonitor();
            PerformanceCounterInstance.Monitor();

            ValbeBexMediator = repositoriesCreator.CreateValbeBexMediator();
            // Receives this server, and by this point each repository property and the mediator
            // have already been assigned.
            ValbeBexEventBuilderFactory = repositoriesCreator.CreateValbeBexEventFactory(this);

            // Built from the Variables singleton and then handed to Kernel.Initialize together
            // with the server.
            DeviceCounters = repositoriesCreator.CreateCountersFactory(Variables.Instance);

            // The backup generator factory and the kernel updater are assigned before Initialize,
            // and Connections after it; Running comes last, once the kernel holds the server,
            // counters, updater and connections.
            BackupEngine.Instance.updateGeneratorFabric = new ServerConfigurationFabric();
            Kernel.Instance.updater = new ServerConfigurationUpdater();
            Kernel.Instance.Initialize(this, DeviceCounters);
            Kernel.Instance.Connections = Connections.Instance;

            Kernel.Instance.Running();
        }

        public void Stop()
        {
            // The kernel stops before the Connections singleton that Start attached to it.
            Kernel.Instance.StopRunning();
            Connections.Instance.Stop();
        }

        /// <summary>
        /// True for every state except Null, including Starting.
        /// </summary>
        public bool IsServerActive => ServerState != TorlarenServerState.Null;
    }
}
