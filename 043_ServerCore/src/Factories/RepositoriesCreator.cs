/*
 * Builds every repository once in the constructor and exposes them through repository factories
 * and ValbeBex object builders. File-backed repositories receive the configuration directory,
 * while AppObjects, Schedules and Users are created without it. Plain types use
 * SingleRepositoryFactory, which hands out the stored instance. Domain types use
 * ConvertableRepositoryFactory, which pairs a core repository with a converter to the shared model
 * type. Each Create method returns a new object, but all of them receive the same repository
 * instances, so every consumer works on one set of repositories.
 */
using Server.Core.AccessAreas;
using Server.Core.AccessAreas.Converters;
using Server.Core.AccessAreas.Repositories;
using Server.Core.AccessGroups;
using Server.Core.AccessGroups.Converters;
using Server.Core.AccessGroups.Repositories;
using Server.Core.AccessHolders;
using Server.Core.AccessHolders.Converters;
using Server.Core.AccessHolders.Repositories;
using Server.Core.CardFormats;
using Server.Core.CardFormats.Converters;
using Server.Core.CardFormats.Repositories;
using Server.Core.Cards;
using Server.Core.Cards.Converters;
using Server.Core.Cards.Repositories;
using Server.Core.Devices.ValbeBex;
using Server.Core.HolidaySchedules;
using Server.Core.HolidaySchedules.Converters;
using Server.Core.HolidaySchedules.Repositories;
using Server.Core.Providers;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;
using Server.Core.WeekSchedules.Converters;
using Server.Core.WeekSchedules.Repositories;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;
using Calsavex.NIS.Common.Counters;

namespace Server.Core.Factories
{
	/// <summary>
	/// Creates every repository once and shares those instances between the public factories and
	/// the ValbeBex observer, mediator and event factory.
	/// </summary>
	internal class RepositoriesCreator
	{
		/// <summary>
		/// Repositories must be assigned before the factories below, because each factory captures
		/// the property value when it is built and would otherwise hold null.
		/// </summary>
		public RepositoriesCreator(string configuarionDirectory)
		{
			ConfigurationDirectory = configuarionDirectory;
			AppObjects = new AppObjectRepository();
			AccessAreas = new AccessAreaRepository(ConfigurationDirectory);
			AccessGroups = new AccessGroupRepository(ConfigurationDirectory);
			AccessGroupResources = new AccessGroupResourceRepository(ConfigurationDirectory);
			Cards = new CardRepository(ConfigurationDirectory);
			CardResources = new CardResourceRepository(ConfigurationDirectory);
			AccessHolders = new AccessHolderRepository(ConfigurationDirectory);
			Schedules = new ScheduleRepository();
			WeekSchedules = new WeekScheduleRepository(ConfigurationDirectory);
			WeekScheduleResources = new WeekScheduleResourceRepository(ConfigurationDirectory);
			HolidaySchedules = new HolidayScheduleRepository(ConfigurationDirectory);
			HolidayScheduleResources = new HolidayScheduleResourceRepository(ConfigurationDirectory);
			CardFormats = new CardFormatRepository(ConfigurationDirectory);
			Users = new UserRepository();

			AppObjectsFactory = new SingleRepositoryFactory<long, AppObject>(AppObjects);
			// Each converting factory pairs a core repository with the converter that maps its
			// items to the type named in the matching property.
			AccessAreasFactory = new ConvertableRepositoryFactory<long, AccessAreaCore, AccessArea>(AccessAreas, new AccessAreaConverter());
			AccessGroupsFactory = new ConvertableRepositoryFactory<long, AccessGroupCore, AccessGroup>(AccessGroups, new AccessGroupConverter());
			CardsFactory = new ConvertableRepositoryFactory<long, CompositeCardCore, CompositeCard>(Cards, new CompositeCardConverter());
			AccessHoldersFactory = new ConvertableRepositoryFactory<long, CompositePersonCore, CompositePerson>(AccessHolders, new AccessHolderConverter());
			WeekSchedulesFactory = new ConvertableRepositoryFactory<long, CompositeWeekScheduleCore, CompositeWeekSchedule>(WeekSchedules, new CompositeWeekScheduleConverter());
			HolidaySchedulesFactory = new ConvertableRepositoryFactory<long, CompositeHolidayScheduleCore, CompositeHolidaySchedule>(HolidaySchedules, new CompositeHolidayScheduleConverter());
			CardFormatsFactory = new ConvertableRepositoryFactory<long, CompositeCardFormatCore, CompositeCardFormat>(CardFormats, new CompositeCardFormatConverter());
			// Schedules and users need no conversion, so their factories return the stored
			// repositories themselves.
			SchedulesFactory = new SingleRepositoryFactory<long, Schedule>(Schedules);
			UsersFactory = new SingleRepositoryFactory<long, User>(Users);
		}

		public string ConfigurationDirectory { get; private set; }

		/// <summary>
		/// The raw repositories are private so outside code reaches them only through the factories
		/// or the ValbeBex objects built here.
		/// </summary>
		private AppObjectRepository AppObjects { get; set; }

		private AccessAreaRepository AccessAreas { get; set; }

		private AccessGroupRepository AccessGroups { get; set; }

		/// <summary>
		/// The four resource repositories have no factory; outside code reaches them only through
		/// the ValbeBex observer and mediator.
		/// </summary>
		private AccessGroupResourceRepository AccessGroupResources { get; set; }

		private CardRepository Cards { get; set; }

		private CardResourceRepository CardResources { get; set; }

		private AccessHolderRepository AccessHolders { get; set; }

		private ScheduleRepository Schedules { get; set; }

		private WeekScheduleRepository WeekSchedules { get; set; }

		private WeekScheduleResourceRepository WeekScheduleResources { get; set; }

		private HolidayScheduleRepository HolidaySchedules { get; set; }

		private HolidayScheduleResourceRepository HolidayScheduleResources { get; set; }

		private CardFormatRepository CardFormats { get; set; }

		private UserRepository Users { get; set; }

		public IRepositoryFactory<long, AppObject> AppObjectsFactory { get; private set; }

		public IRepositoryFactory<long, AccessArea> AccessAreasFactory { get; private set; }

		public IRepositoryFactory<long, AccessGroup> AccessGroupsFactory { get; private set; }

		public IRepositoryFactory<long, CompositeCard> CardsFactory { get; private set; }

		public IRepositoryFactory<long, CompositePerson> AccessHoldersFactory { get; private set; }

		public IRepositoryFactory<long, CompositeWeekSchedule> WeekSchedulesFactory { get; private set; }

		public IRepositoryFactory<long, CompositeHolidaySchedule> HolidaySchedulesFactory { get; private set; }

		public IRepositoryFactory<long, CompositeCardFormat> CardFormatsFactory { get; private set; }

		public IRepositoryFactory<long, Schedule> SchedulesFactory { get; private set; }

		public IRepositoryFactory<long, User> UsersFactory { get; private set; }

		/// <summary>
		/// The observer receives eleven repositories, including access areas and card formats but
		/// not access holders, schedules or users.
		/// </summary>
		public ValbeBexRepositoryObserver CreateValbeBexObserver()
		{
			return new ValbeBexRepositoryObserver(
				AppObjects
				, WeekSchedules
				, WeekScheduleResources
				, HolidaySchedules
				, HolidayScheduleResources
				, AccessAreas
				, AccessGroups
				, AccessGroupResources
				, Cards
				, CardResources
				, CardFormats
			);
		}

		/// <summary>
		/// The mediator receives the observer's set minus access areas and card formats.
		/// </summary>
		public ValbeBexMediator CreateValbeBexMediator()
		{
			return new ValbeBexMediator(
				AppObjects
				, WeekSchedules
				, WeekScheduleResources
				, HolidaySchedules
				, HolidayScheduleResources
				, AccessGroups
				, AccessGroupResources
				, Cards
				, CardResources
			);
		}

		/// <summary>
		/// Each call creates a new LogIdProvider, so separate event factories do not share one. The
		/// event side reads week schedules, access groups, cards, access holders and users, but
		/// none of the resource repositories.
		/// </summary>
		public ValbeBexEventBuilderFactory CreateValbeBexEventFactory(ITorlaren torlaren)
		{
			return new ValbeBexEventBuilderFactory(
				torlaren
				, new LogIdProvider()
				, AppObjects
				, WeekSchedules
				, AccessGroups
				, Cards
				, AccessHolders
				, Users
			);
		}

		/// <summary>
		/// Fixes the type arguments to DeviceCounters and CountersReceiver, the pair for which
		/// DeviceCountersFactory's casts succeed. Each call returns a factory with its own counter
		/// store, which needs InitializeAsync before use.
		/// </summary>
		public DeviceCountersFactory<DeviceCounters, Calsavex.NIS.Common.Counters.CountersReceiver> CreateCountersFactory(Variables variables)
		{
			return new DeviceCountersFactory<DeviceCounters, Calsavex.NIS.Common.Counters.CountersReceiver>(AppObjects, variables);
		}
	}
}
