/*
 * Bundles the eleven server repositories that the ValbeBex change states share, so each state, and
 * every state it creates, receives one object. Object repositories are keyed by long ids. Resource
 * repositories are keyed by ControllerResourceId, and holiday schedule resources are looked up by
 * matching its ResourceId to the schedule id.
 */
using Calsavex.NIS.Common;
using Server.Core.AccessAreas;
using Server.Core.AccessGroups;
using Server.Core.CardFormats;
using Server.Core.Cards;
using Server.Core.Devices.ValbeBex;
using Server.Core.HolidaySchedules;
using Server.Core.Mappings;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;

namespace Server.Core.Devices.ValbeBex
{
    internal class RepositoryGroup
    {
        #region Ctor

        /// <summary>
        /// Stores each argument as given; the setters are private, so the set of repositories is
        /// fixed once constructed.
        /// </summary>
        public RepositoryGroup(IServerRepository<long, AppObject> integrations, 
            IServerRepository<long, CompositeWeekScheduleCore> weekSchedules, IServerRepository<ControllerResourceId, WeekScheduleResourceBase> weekScheduleResources,
            IServerRepository<long, CompositeHolidayScheduleCore> holidaySchedules, IServerRepository<ControllerResourceId, HolidayScheduleResourceBase> holidayScheduleResources,
            IServerRepository<long, AccessAreaCore> accessAreas,
            IServerRepository<long, AccessGroupCore> accessGroups, IServerRepository<ControllerResourceId, GroupResourceBase> accessGroupResources,
            IServerRepository<long, CompositeCardCore> cards, IServerRepository<ControllerResourceId, CardResourceBase> cardResources,
            IServerRepository<long, CompositeCardFormatCore> cardFormats)
        {
            Integrations = integrations;

            WeekSchedules = weekSchedules;
            WeekScheduleResources = weekScheduleResources;

            HolidaySchedules = holidaySchedules;
            HolidayScheduleResources = holidayScheduleResources;

            AccessAreas = accessAreas;

            AccessGroups = accessGroups;
            AccessGroupResources = accessGroupResources;

            Cards = cards;
            CardResources = cardResources;

            CardFormats = cardFormats;
        }

        #endregion

        #region Repositories

        /// <summary>
        /// IntegrationChangeState handles changes of this AppObject type and picks out ValbeBex
        /// controllers and readers among them.
        /// </summary>
        public IServerRepository<long, AppObject> Integrations { get; private set; }

        public IServerRepository<long, CompositeWeekScheduleCore> WeekSchedules { get; private set; }

        public IServerRepository<ControllerResourceId, WeekScheduleResourceBase> WeekScheduleResources { get; private set; }

        public IServerRepository<long, CompositeHolidayScheduleCore> HolidaySchedules { get; private set; }

        /// <summary>
        /// Queried by matching the key's ResourceId to a schedule id, then entries are removed or
        /// flagged dirty by HolidayScheduleChangeState.
        /// </summary>
        public IServerRepository<ControllerResourceId, HolidayScheduleResourceBase> HolidayScheduleResources { get; private set; }

        public IServerRepository<long, AccessAreaCore> AccessAreas { get; private set; }

        /// <summary>
        /// Both change states update groups here with TryUpdate, passing the unchanged original as
        /// the expected value next to the edited clone.
        /// </summary>
        public IServerRepository<long, AccessGroupCore> AccessGroups { get; private set; }

        public IServerRepository<ControllerResourceId, GroupResourceBase> AccessGroupResources { get; private set; }

        public IServerRepository<long, CompositeCardCore> Cards { get; private set; }

        public IServerRepository<ControllerResourceId, CardResourceBase> CardResources { get; private set; }

        public IServerRepository<long, CompositeCardFormatCore> CardFormats { get; private set; }

        #endregion
    }
}
