/*
 * Holds one repository change record for each of seven kinds of data, from integrations to card
 * formats, so that they can be read together as a single compound change. Every record starts at
 * its type's None value and Reset returns all seven to None.
 */
using Calsavex.NIS.Common;
using Server.Core.AccessAreas;
using Server.Core.AccessGroups;
using Server.Core.CardFormats;
using Server.Core.Cards;
using Server.Core.HolidaySchedules;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;

namespace Server.Core.Devices.ValbeBex
{
    internal class CompoundChange
    {
        public CompoundChange()
        {
            // Calling Reset here means a new instance starts with all seven records at None
            // instead of left unset.
            Reset();
        }

        /// <summary>
        /// The setters are internal, so only code in the same assembly can store a change here.
        /// </summary>
        public RepositoryChangedEventArgs<AppObject> IntegrationsChange { get; internal set; }
        public RepositoryChangedEventArgs<CompositeWeekScheduleCore> WeekSchedulesChange { get; internal set; }
        public RepositoryChangedEventArgs<CompositeHolidayScheduleCore> HolidaySchedulesChange { get; internal set; }
        public RepositoryChangedEventArgs<AccessAreaCore> AccessAreasChange { get; internal set; }
        public RepositoryChangedEventArgs<AccessGroupCore> AccessGroupsChange { get; internal set; }
        public RepositoryChangedEventArgs<CompositeCardCore> CardsChange { get; internal set; }
        public RepositoryChangedEventArgs<CompositeCardFormatCore> CardFormatsChange { get; internal set; }

        /// <summary>
        /// Each property needs its own line here; a property left out would keep its old change
        /// after a reset.
        /// </summary>
        public void Reset()
        {
            IntegrationsChange = RepositoryChangedEventArgs<AppObject>.None;
            WeekSchedulesChange = RepositoryChangedEventArgs<CompositeWeekScheduleCore>.None;
            HolidaySchedulesChange = RepositoryChangedEventArgs<CompositeHolidayScheduleCore>.None;
            AccessAreasChange = RepositoryChangedEventArgs<AccessAreaCore>.None;
            AccessGroupsChange = RepositoryChangedEventArgs<AccessGroupCore>.None;
            CardsChange = RepositoryChangedEventArgs<CompositeCardCore>.None;
            CardFormatsChange = RepositoryChangedEventArgs<CompositeCardFormatCore>.None;
        }
    }
}
