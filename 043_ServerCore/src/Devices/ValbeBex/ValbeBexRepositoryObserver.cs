/*
 * Watches the repositories for integrations, week and holiday schedules, access areas, access
 * groups, cards and card formats, and pushes the resulting settings to ValbeBex controllers. Each
 * repository event is handled under one lock: it replaces _context with a ChangeContext built
 * around a change state for that repository, and Process steps that context until it reports no
 * more work, then calls SynchronizeChanges. SynchronizeChanges sends first, then saves the touched
 * repositories, then resets the accumulated change. Sending works through controller resources
 * flagged IsDirty, grouped by controller id. A flag is cleared only when the controller's Send
 * returns true, so a failed send leaves the resource dirty for a later pass.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Devices;
using ZENRIREN.Entities;
using Server.Core.AccessAreas;
using Server.Core.AccessGroups;
using Server.Core.Cards;
using Server.Core.CardFormats;
using Server.Core.HolidaySchedules;
using Server.Core.Mappings;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Server.Core.Devices.ValbeBex
{
    /// <summary>
    /// Subscribes to repository events in the constructor and stays subscribed until Detach is
    /// called. The change states and the send methods all share one RepositoryGroup.
    /// </summary>
    internal class ValbeBexRepositoryObserver
    {
        /// <summary>
        /// Serializes event handling and sending. The send methods take this lock again while a
        /// handler already holds it; a C# lock is reentrant on the same thread, so those nested
        /// locks do not block.
        /// </summary>
        private readonly object _syncRoot;
        private readonly RepositoryGroup _repositories;
        /// <summary>
        /// Replaced on every handled event. SendAll and SaveChanges read the change set of
        /// whichever context was built last.
        /// </summary>
        private ChangeContext _context;

        public ValbeBexRepositoryObserver(IServerRepository<long, AppObject> appObjects, IServerRepository<long, CompositeWeekScheduleCore> weekSchedules, IServerRepository<ControllerResourceId, WeekScheduleResourceBase> weekScheduleResources,
            IServerRepository<long, CompositeHolidayScheduleCore> holidaySchedules, IServerRepository<ControllerResourceId, HolidayScheduleResourceBase> holidayScheduleResources,
            IServerRepository<long, AccessAreaCore> accessAreas, IServerRepository<long, AccessGroupCore> accessGroups, IServerRepository<ControllerResourceId, GroupResourceBase> accessGroupResources,
            IServerRepository<long, CompositeCardCore> cards, IServerRepository<ControllerResourceId, CardResourceBase> cardResources, IServerRepository<long, CompositeCardFormatCore> cardFormats)
        {
            _syncRoot = new object();
            _repositories = new RepositoryGroup(appObjects, weekSchedules, weekScheduleResources, holidaySchedules, holidayScheduleResources, accessAreas, accessGroups, accessGroupResources, cards, cardResources, cardFormats);
            // Starts from a no-change state so _context is not null before the first event
            // arrives.
            _context = new ChangeContext(new NoChange());
            // Subscribes last, after every field is assigned, so a handler fired right after
            // construction sees a complete object.
            Attach();
        }

        /// <summary>
        /// Hooks one handler per entity repository. The resource repositories (week, holiday, group
        /// and card resources) are not subscribed to; this class reads them and writes them through
        /// IsDirty and TrySave.
        /// </summary>
        private void Attach()
        {
            _repositories.Integrations.RepositoryChanged += OnAppObjectsChanged;
            _repositories.WeekSchedules.RepositoryChanged += OnWeekSchedulesChanged;
            _repositories.HolidaySchedules.RepositoryChanged += OnHolidaySchedulesChanged;
            _repositories.AccessAreas.RepositoryChanged += OnAccessAreasChanged;
            _repositories.AccessGroups.RepositoryChanged += OnAccessGroupsChanged;
            _repositories.Cards.RepositoryChanged += OnCardsChanged;
            _repositories.CardFormats.RepositoryChanged += OnCardFormatsChanged;
        }

        /// <summary>
        /// Must unhook the same seven handlers that Attach added. Otherwise the repositories keep a
        /// reference to this observer and keep calling it.
        /// </summary>
        public void Detach()
        {
            _repositories.Integrations.RepositoryChanged -= OnAppObjectsChanged;
            _repositories.WeekSchedules.RepositoryChanged -= OnWeekSchedulesChanged;
            _repositories.HolidaySchedules.RepositoryChanged -= OnHolidaySchedulesChanged;
            _repositories.AccessAreas.RepositoryChanged -= OnAccessAreasChanged;
            _repositories.AccessGroups.RepositoryChanged -= OnAccessGroupsChanged;
            _repositories.Cards.RepositoryChanged -= OnCardsChanged;
            _repositories.CardFormats.RepositoryChanged -= OnCardFormatsChanged;
        }

        /// <summary>
        /// Steps the current context until its Process returns false, then sends and saves once for
        /// the whole accumulated change. Callers already hold _syncRoot.
        /// </summary>
        private void Process()
        {
            while (_context.Process())
            {
            }
            SynchronizeChanges();
        }

        private void OnAppObjectsChanged(object sender, RepositoryChangedEventArgs<AppObject> e)
        {
            lock (_syncRoot)
            {
                // Only changes to elements that have ValbeBex settings start processing. Other
                // app objects leave _context as it is and nothing is sent.
                if (e.Added.Where(a => a is IValbeBexSettableElement).FirstOrDefault() != null || e.Removed.Where(a => a is IValbeBexSettableElement).FirstOrDefault() != null || e.Changed.Where(a => a.Item2 is IValbeBexSettableElement).FirstOrDefault() != null)
                {
                    // The filter only checks that at least one settable element is present; the
                    // full event args, including any unrelated objects, are still passed to the
                    // state.
                    _context = new ChangeContext(new IntegrationChangeState(_repositories, e));
                    Process();
                }
            }
        }

        private void OnWeekSchedulesChanged(object sender, RepositoryChangedEventArgs<CompositeWeekScheduleCore> e)
        {
            lock (_syncRoot)
            {
                // Unlike integration changes, every week schedule event starts processing, even
                // one whose added, removed and changed sets are all empty.
                _context = new ChangeContext(new WeekScheduleChangeState(_repositories, e));
                Process();
            }
        }

        private void OnHolidaySchedulesChanged(object sender, RepositoryChangedEventArgs<CompositeHolidayScheduleCore> e)
        {
            lock (_syncRoot)
            {
                _context = new ChangeContext(new HolidayScheduleChangeState(_repositories, e));
                Process();
            }
        }

        private void OnAccessAreasChanged(object sender, RepositoryChangedEventArgs<AccessAreaCore> e)
        {
            lock (_syncRoot)
            {
                _context = new ChangeContext(new AreaChangeState(_repositories, e));
                Process();
            }
        }

        private void OnAccessGroupsChanged(object sender, RepositoryChangedEventArgs<AccessGroupCore> e)
        {
            lock (_syncRoot)
            {
                _context = new ChangeContext(new GroupChangeState(_repositories, e));
                Process();
            }
        }

        private void OnCardsChanged(object sender, RepositoryChangedEventArgs<CompositeCardCore> e)
        {
            lock (_syncRoot)
            {
                _context = new ChangeContext(new CardChangeState(_repositories, e));
                Process();
            }
        }

        private void OnCardFormatsChanged(object sender, RepositoryChangedEventArgs<CompositeCardFormatCore> e)
        {
            lock (_syncRoot)
            {
                _context = new ChangeContext(new CardFormatChangeState(_repositories, e));
                Process();
            }
        }

        /// <summary>
        /// Repoints or resends the device elements that reference a week schedule. For each removed
        /// schedule, every controller, door and input that referenced its id has that id set to 301
        /// and resends its settings. For each changed schedule, only the referencing doors and
        /// inputs resend; controllers are not touched.
        /// </summary>
        private void ProcessDeviceElementWeekScheduleRelations(RepositoryChangedEventArgs<CompositeWeekScheduleCore> e)
        {
            IEnumerable<IValbeBexSettableController> controllers = _repositories.Integrations.GetAll(c => c is IValbeBexSettableController).Cast<IValbeBexSettableController>();
            IEnumerable<IValbeBexSettableDoor> doors = _repositories.Integrations.GetAll(d => d is IValbeBexSettableDoor).Cast<IValbeBexSettableDoor>();
            IEnumerable<IValbeBexSettableInput> inputs = _repositories.Integrations.GetAll(i => i is IValbeBexSettableInput).Cast<IValbeBexSettableInput>();
            if (e.Removed.Count() > 0)
            {
                foreach (var removed in e.Removed)
                {
                    // ToList is needed for ForEach, and it also fixes the set of matches before
                    // any schedule id is overwritten inside the loop.
                    controllers.Where(c => c.DismissSecurityWeekScheduleId == removed.Id).ToList().ForEach(x => { x.DismissSecurityWeekScheduleId = 301; x.SendSettings(); });
                    doors.Where(d => d.ExitButtonAccessScheduleId == removed.Id || d.NormalOpenAccessScheduleId == removed.Id).ToList().ForEach(x =>
                    {
                        // Each id is checked separately because a door can match through one id or
                        // both. A door that uses the removed schedule for both gets both replaced
                        // in a single SendSettings call.
                        if (removed.Id == x.ExitButtonAccessScheduleId)
                        {
                            x.ExitButtonAccessScheduleId = 301;
                        }

                        if (removed.Id == x.NormalOpenAccessScheduleId)
                        {
                            x.NormalOpenAccessScheduleId = 301;
                        }
                        x.SendSettings();
                    });
                    inputs.Where(i => i.ArmWeekScheduleId == removed.Id).ToList().ForEach(x => { x.ArmWeekScheduleId = 301; x.SendSettings(); });
                }
            }
            // Changed entries are pairs, and Item2's Id selects the elements that reference the
            // schedule.
            if (e.Changed.Count() > 0)
            {
                foreach (var changed in e.Changed)
                {
                    doors.Where(d => d.ExitButtonAccessScheduleId == changed.Item2.Id || d.NormalOpenAccessScheduleId == changed.Item2.Id).ToList().ForEach(x =>
                    {
                        if (x.ExitButtonAccessScheduleId == changed.Item2.Id)
                        {
                            x.ExitButtonAccessScheduleId = changed.Item2.Id;
                        }
                        if (x.NormalOpenAccessScheduleId == changed.Item2.Id)
                        {
                            x.NormalOpenAccessScheduleId = changed.Item2.Id;
                        }
                        x.SendSettings();
                    });
                    // Inputs keep their schedule id and only resend their settings.
                    inputs.Where(i => i.ArmWeekScheduleId == changed.Item2.Id).ToList().ForEach(x => { x.SendSettings(); });
                }
            }
        }

        /// <summary>
        /// Runs the send on a thread-pool thread. SendHolidaySchedules takes _syncRoot itself, so
        /// it waits for any handler that is in progress.
        /// </summary>
        private Task SendHolidaySchedulesAsync()
        {
            return Task.Run(SendHolidaySchedules);
        }

        /// <summary>
        /// Sends every dirty ValbeBex holiday schedule resource to its controller. Grouping by
        /// ControllerId means each controller is looked up once. A group whose controller id
        /// resolves to nothing is skipped, and its resources stay dirty. A resource with an invalid
        /// index, or whose schedule no longer exists, is also skipped and stays dirty.
        /// </summary>
        private void SendHolidaySchedules()
        {
            lock (_syncRoot)
            {
                foreach (var controllerGrouping in _repositories.HolidayScheduleResources.GetAll(r => r is ValbeBexHolidayScheduleResource && ((ValbeBexHolidayScheduleResource)r).IsDirty).GroupBy(r => r.ControllerId))
                {
                    var sender = _repositories.Integrations.Get(controllerGrouping.Key);
                    if (sender != null)
                    {
                        // The cast assumes the integration found under a resource's controller id
                        // is a ValbeBexControllerBase; any other type throws InvalidCastException.
                        var controller = (ValbeBexControllerBase)sender;
                        foreach (ValbeBexHolidayScheduleResource resource in controllerGrouping)
                        {
                            if (resource.IsIndexValid)
                            {
                                var composite = _repositories.HolidaySchedules.Get(resource.ScheduleId);
                                if (composite != null)
                                {
                                    // The token carries the composite, its ValbeBex holiday
                                    // schedule and the slot index this resource holds on this
                                    // controller. Resources are keyed by controller and schedule,
                                    // so one schedule can sit at different indexes on different
                                    // controllers.
                                    var holidaySchedule = new ValbeBexHolidayScheduleDataToken
                                    {
                                        Composite = composite,
                                        HolidaySchedule = composite.GetHolidaySchedule<ValbeBexHolidayScheduleCore>(),
                                        ScheduleIndex = resource.ScheduleIndex
                                    };
                                    // Only a true result clears IsDirty. On false the resource is
                                    // retried the next time holiday schedules are sent.
                                    if (controller.Send(holidaySchedule))
                                    {
                                        resource.IsDirty = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private Task SendWeekSchedulesAsync()
        {
            return Task.Run(SendWeekSchedules);
        }

        /// <summary>
        /// Follows the same flow as SendHolidaySchedules, for dirty ValbeBex week schedule
        /// resources. Missing controllers, invalid indexes and missing schedules leave the resource
        /// dirty.
        /// </summary>
        private void SendWeekSchedules()
        {
            lock (_syncRoot)
            {
                foreach (var controllerGrouping in _repositories.WeekScheduleResources.GetAll(r => r is ValbeBexWeekScheduleResource && ((ValbeBexWeekScheduleResource)r).IsDirty).GroupBy(r => r.ControllerId))
                {
                    var sender = _repositories.Integrations.Get(controllerGrouping.Key);
                    if (sender != null)
                    {
                        var controller = (ValbeBexControllerBase)sender;
                        foreach (ValbeBexWeekScheduleResource resource in controllerGrouping)
                        {
                            if (resource.IsIndexValid)
                            {
                                var composite = _repositories.WeekSchedules.Get(resource.ScheduleId);
                                if (composite != null)
                                {
                                    var weekSchedule = new ValbeBexWeekScheduleDataToken
                                    {
                                        Composite = composite,
                                        WeekSchedule = composite.GetWeekSchedule<ValbeBexWeekScheduleCore>(),
                                        ScheduleIndex = resource.ScheduleIndex
                                    };
                                    if (controller.Send(weekSchedule))
                                    {
                                        resource.IsDirty = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private Task SendGroupsAsync()
        {
            return Task.Run(SendGroups);
        }

        /// <summary>
        /// Builds and sends each dirty group resource. Every ValbeBexPermission right of the group
        /// whose ControllerId matches this controller becomes a reader entry. That entry carries
        /// the reader plus week and holiday schedule tokens, each with the index its resource holds
        /// on this controller. Rights for other controllers are ignored.
        /// </summary>
        private void SendGroups()
        {
            lock (_syncRoot)
            {
                foreach (var controllerGrouping in _repositories.AccessGroupResources.GetAll(r => r is ValbeBexGroupResource && ((ValbeBexGroupResource)r).IsDirty).GroupBy(r => r.ControllerId))
                {
                    var sender = _repositories.Integrations.Get(controllerGrouping.Key);
                    if (sender != null)
                    {
                        var controller = (ValbeBexControllerBase)sender;
                        foreach (ValbeBexGroupResource resource in controllerGrouping)
                        {
                            if (resource.IsIndexValid)
                            {
                                var group = _repositories.AccessGroups.Get(resource.GroupId);
                                if (group != null)
                                {
                                    List<ValbeBexReaderDataToken> readers = new List<ValbeBexReaderDataToken>();
                                    foreach (var permission in group.Permissions)
                                    {
                                        // Permissions of any other type contribute no readers.
                                        var ppPermission = permission as ValbeBexPermission;
                                        if (ppPermission != null)
                                        {
                                            foreach (var right in ppPermission.Rights)
                                            {
                                                if (right.ControllerId == controller.Id)
                                                {
                                                    var reader = _repositories.Integrations.Get(right.ReaderId);
                                                    if (reader != null)
                                                    {
                                                        var weekSchedule = _repositories.WeekSchedules.Get(right.WeekScheduleId);
                                                        var weekScheduleResource = _repositories.WeekScheduleResources.Get(new ControllerResourceId(controller.Id, right.WeekScheduleId));
                                                        var holidaySchedule = _repositories.HolidaySchedules.Get(right.HolidayScheduleId);
                                                        var holidayScheduleResource = _repositories.HolidayScheduleResources.Get(new ControllerResourceId(controller.Id, right.HolidayScheduleId));
                                                        // All four lookups must succeed. For example, a
                                                        // right whose week schedule has no resource on this
                                                        // controller contributes no reader, and the group is
                                                        // still sent without it.
                                                        if (weekSchedule != null && weekScheduleResource != null && holidaySchedule != null && holidayScheduleResource != null)
                                                        {
                                                            var weekResrouce = (ValbeBexWeekScheduleResource)weekScheduleResource;
                                                            var weekData = new ValbeBexWeekScheduleDataToken
                                                            {
                                                                Composite = weekSchedule,
                                                                WeekSchedule = weekSchedule.GetWeekSchedule<ValbeBexWeekScheduleCore>(),
                                                                ScheduleIndex = weekResrouce.ScheduleIndex
                                                            };

                                                            var holidayResrouce = (ValbeBexHolidayScheduleResource)holidayScheduleResource;
                                                            var holidayData = new ValbeBexHolidayScheduleDataToken
                                                            {
                                                                Composite = holidaySchedule,
                                                                HolidaySchedule = holidaySchedule.GetHolidaySchedule<ValbeBexHolidayScheduleCore>(),
                                                                ScheduleIndex = holidayResrouce.ScheduleIndex
                                                            };

                                                            // The as cast yields a null Reader when the
                                                            // integration is not an IValbeBexSettableReader; the
                                                            // entry is still added.
                                                            var readerData = new ValbeBexReaderDataToken
                                                            {
                                                                Reader = reader as IValbeBexSettableReader,
                                                                WeekSchedule = weekData,
                                                                HolidaySchedule = holidayData
                                                            };
                                                            readers.Add(readerData);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The group is sent even when readers is empty, for instance
                                    // when none of its rights name this controller.
                                    var groupSchedule = new ValbeBexGroupDataToken
                                    {
                                        Group = group,
                                        GroupIndex = resource.GroupIndex,
                                        Readers = readers
                                    };
                                    // On success the group resource is marked clean. On failure it
                                    // stays dirty and is retried the next time groups are sent.
                                    if (controller.Send(groupSchedule))
                                    {
                                        resource.IsDirty = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The removed cards are captured by the lambda and passed to SendCards on a thread-pool
        /// thread.
        /// </summary>
        private Task SendCardsAsync(IEnumerable<CompositeCardCore> removed)
        {
            return Task.Run(() => { SendCards(removed); });
        }

        /// <summary>
        /// Sends dirty card resources, including those marked IsRemoved. A removed card is first
        /// looked up in the removed set passed in. If it is not there, a CompositeCardCore is built
        /// from the resource's CardId and Number with GroupId 306, so it still passes through the
        /// group lookups below.
        /// </summary>
        private void SendCards(IEnumerable<CompositeCardCore> removed)
        {
            lock (_syncRoot)
            {
                foreach (var controllerGrouping in _repositories.CardResources.GetAll(r => r is ValbeBexCardResource && ((ValbeBexCardResource)r).IsDirty).GroupBy(r => r.ControllerId))
                {
                    var sender = _repositories.Integrations.Get(controllerGrouping.Key);
                    if (sender != null)
                    {
                        var controller = (ValbeBexControllerBase)sender;
                        foreach (ValbeBexCardResource resource in controllerGrouping)
                        {
                            if (resource.IsIndexValid)
                            {
                                CompositeCardCore card;
                                if (resource.IsRemoved)
                                {
                                    card = removed.FirstOrDefault(c => c.Id == resource.CardId);
                                    if (card == null)
                                    {
                                        card = new CompositeCardCore
                                        {
                                            Id = resource.CardId,
                                            GroupId = 306
                                        };
                                        var cardCore = new ValbeBexCardCore
                                        {
                                            Number = resource.Number
                                        };
                                        card.Cards.Add(cardCore);
                                    }
                                }
                                else
                                {
                                    // A live card is read from the repository and may be null if
                                    // it no longer exists.
                                    card = _repositories.Cards.Get(resource.CardId);
                                }
                                // Cards that cannot be found, cards whose group is missing, and
                                // groups with no resource on this controller are all skipped and
                                // stay dirty.
                                if (card != null)
                                {
                                    var group = _repositories.AccessGroups.Get(card.GroupId);
                                    if (group != null)
                                    {
                                        var groupResource = _repositories.AccessGroupResources.Get(new ControllerResourceId(controller.Id, group.Id));
                                        if (groupResource != null)
                                        {
                                            // Removed cards are sent with group index 0. The group
                                            // resource is cast only on the live branch of the
                                            // conditional.
                                            var cardSchedule = new ValbeBexCardDataToken
                                            {
                                                Group = group,
                                                GroupIndex = resource.IsRemoved ? (short)0 : ((ValbeBexGroupResource)groupResource).GroupIndex,
                                                Card = card,
                                                CardIndex = resource.CardIndex,
                                                IsRemoved = resource.IsRemoved
                                            };
                                            // After a successful send, IsDirty is cleared first,
                                            // and a removed card's resource is then dropped from
                                            // CardResources.
                                            if (controller.Send(cardSchedule))
                                            {
                                                resource.IsDirty = false;
                                                if (resource.IsRemoved)
                                                {
                                                    _repositories.CardResources.TryRemove(resource);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Persists the repositories touched by the last change. Some repositories are saved on
        /// wider conditions than their own change flags: week and holiday schedule resources are
        /// also saved when access groups change, are added or are removed, and cards with card
        /// resources are also saved when access groups change. For example, an access group edit
        /// alone saves both schedule resource repositories, access groups, group resources, cards
        /// and card resources, but neither schedule repository. Integrations are saved in SendAll
        /// instead.
        /// </summary>
        private void SaveChanges()
        {
            if (_context.Change.WeekSchedulesChange.HasChanged || _context.Change.WeekSchedulesChange.HasAdded || _context.Change.WeekSchedulesChange.HasRemoved)
            {
                _repositories.WeekSchedules.TrySave();
            }
            if (_context.Change.WeekSchedulesChange.HasChanged || _context.Change.AccessGroupsChange.HasChanged || _context.Change.AccessGroupsChange.HasAdded || _context.Change.AccessGroupsChange.HasRemoved)
            {
                _repositories.WeekScheduleResources.TrySave();
            }
            if (_context.Change.HolidaySchedulesChange.HasChanged || _context.Change.HolidaySchedulesChange.HasAdded || _context.Change.HolidaySchedulesChange.HasRemoved)
            {
                _repositories.HolidaySchedules.TrySave();
            }
            if (_context.Change.HolidaySchedulesChange.HasChanged || _context.Change.AccessGroupsChange.HasChanged || _context.Change.AccessGroupsChange.HasAdded || _context.Change.AccessGroupsChange.HasRemoved)
            {
                _repositories.HolidayScheduleResources.TrySave();
            }
            if (_context.Change.AccessAreasChange.HasChanged || _context.Change.AccessAreasChange.HasAdded || _context.Change.AccessAreasChange.HasRemoved)
            {
                _repositories.AccessAreas.TrySave();
            }
            if (_context.Change.AccessGroupsChange.HasChanged || _context.Change.AccessGroupsChange.HasAdded || _context.Change.AccessGroupsChange.HasRemoved)
            {
                _repositories.AccessGroups.TrySave();
                _repositories.AccessGroupResources.TrySave();
            }
            if (_context.Change.AccessGroupsChange.HasChanged || _context.Change.CardsChange.HasChanged || _context.Change.CardsChange.HasAdded || _context.Change.CardsChange.HasRemoved)
            {
                _repositories.Cards.TrySave();
                _repositories.CardResources.TrySave();
            }
            if (_context.Change.CardFormatsChange.HasChanged || _context.Change.CardFormatsChange.HasAdded || _context.Change.CardFormatsChange.HasRemoved)
            {
                _repositories.CardFormats.TrySave();
            }
        }

        /// <summary>
        /// Sending comes before saving, so resource state updated by the sends, such as cleared
        /// IsDirty flags and dropped card resources, is in place when the repositories are saved.
        /// Reset runs last because both steps read the change flags.
        /// </summary>
        private void SynchronizeChanges()
        {
            SendAll();
            SaveChanges();
            _context.Change.Reset();
        }

        /// <summary>
        /// Sends in a fixed order: integration settings, device week schedule references, then week
        /// schedules, holiday schedules, groups and cards. By the time a group token goes out, the
        /// schedule resources it references have had their send attempted in this pass. By the time
        /// a card goes out, its group has had its send attempted.
        /// </summary>
        private void SendAll()
        {
            // Either of the first two steps sets this flag, so integrations are saved once even
            // when both steps ran.
            bool integrationChanged = false;
            if (_context.Change.IntegrationsChange.HasChanged)
            {
                // Each changed settable element sends its own settings, passing itself as the
                // argument.
                _context.Change.IntegrationsChange.Changed.Where(i => i.Item2 is IValbeBexSettableElement).ToList().ForEach(x => (x.Item2 as IValbeBexSettableElement).SendSettings(x.Item2 as IValbeBexSettableElement));
                integrationChanged = true;
            }
            // Only changed and removed week schedules trigger the device reference step; additions
            // do not.
            if (_context.Change.WeekSchedulesChange.HasChanged || _context.Change.WeekSchedulesChange.HasRemoved)
            {
                ProcessDeviceElementWeekScheduleRelations(_context.Change.WeekSchedulesChange);
                integrationChanged = true;
            }
            if (integrationChanged) _repositories.Integrations.TrySave();
            // Access group changes also trigger this step, because the group tokens sent below
            // carry week schedule data and indexes. Added week schedules alone do not trigger it.
            if (_context.Change.WeekSchedulesChange.HasChanged || _context.Change.WeekSchedulesChange.HasRemoved || _context.Change.AccessGroupsChange.HasChanged || _context.Change.AccessGroupsChange.HasAdded || _context.Change.AccessGroupsChange.HasRemoved)
            {
                SendWeekSchedules();
            }
            if (_context.Change.HolidaySchedulesChange.HasChanged || _context.Change.HolidaySchedulesChange.HasRemoved || _context.Change.AccessGroupsChange.HasChanged || _context.Change.AccessGroupsChange.HasAdded || _context.Change.AccessGroupsChange.HasRemoved)
            {
                SendHolidaySchedules();
            }
            if (_context.Change.AccessGroupsChange.HasChanged || _context.Change.AccessGroupsChange.HasAdded || _context.Change.AccessGroupsChange.HasRemoved)
            {
                SendGroups();
            }
            // The removed cards from this change set are passed along so that deleted cards can
            // still be sent with their own data.
            if (_context.Change.CardsChange.HasChanged || _context.Change.CardsChange.HasAdded || _context.Change.CardsChange.HasRemoved)
            {
                SendCards(_context.Change.CardsChange.Removed);
            }
        }
    }
}
