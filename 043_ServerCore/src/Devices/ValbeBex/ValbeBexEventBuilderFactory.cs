/*
 * Holds the shared services and repositories and builds one event builder per controller from
 * them, each with a 20-second remote timeout and a 10-second code timeout.
 */
using System;
using Calsavex.NIS.Common.Devices;
using ZENRIREN.Entities;
using Calsavex.NIS.Providers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.WeekSchedules;
using Calsavex.NIS.Common;
using Server.Core.AccessGroups;
using Server.Core.Cards;
using Server.Core.AccessHolders;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;

namespace Server.Core.Devices.ValbeBex
{
    internal class ValbeBexEventBuilderFactory : IValbeBexEventBuilderFactory
    {
        private readonly ITorlaren _torlaren;
        private readonly IIdProvider _logIdProvider;
        /// <summary>
        /// Given to each builder as its integrations repository, where the controller's doors and
        /// readers are found by type and ContID.
        /// </summary>
        private readonly IReadOnlyRepository<long, AppObject> _devices;
        private readonly IReadOnlyRepository<long, CompositeWeekScheduleCore> _weekSchedules;
        private readonly IReadOnlyRepository<long, AccessGroupCore> _accessGroups;
        private readonly IReadOnlyRepository<long, CompositeCardCore> _cards;
        private readonly IReadOnlyRepository<long, CompositePersonCore> _persons;
        private readonly IReadOnlyRepository<long, User> _users;

        public ValbeBexEventBuilderFactory(
            ITorlaren torlaren,
            IIdProvider logIdProvider,
            IReadOnlyRepository<long, AppObject> devices,
            IReadOnlyRepository<long, CompositeWeekScheduleCore> weekSchedules,
            IReadOnlyRepository<long, AccessGroupCore> accessGroups,
            IReadOnlyRepository<long, CompositeCardCore> cards,
            IReadOnlyRepository<long, CompositePersonCore> persons,
            IReadOnlyRepository<long, User> users)
        {
            _torlaren = torlaren;
            _logIdProvider = logIdProvider;
            _devices = devices;
            _weekSchedules = weekSchedules;
            _accessGroups = accessGroups;
            _cards = cards;
            _persons = persons;
            _users = users;
        }

        /// <summary>
        /// Each call creates a new builder, which lists the controller's doors at once and makes
        /// their door builders, so doors added to the device repository later get none from this
        /// instance. Repeated calls for one controller give separate builders.
        /// </summary>
        public IValbeBexEventBuilder CreateEventBuilder(IValbeBexController controller)
        {
            return new ValbeBexEventBuilder(_torlaren, _logIdProvider, _devices, _weekSchedules, _accessGroups, _cards, _persons, _users, controller, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(10));
        }
    }
}
