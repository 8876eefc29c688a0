/*
 * Builds the data a ValbeBex controller needs (week schedules, holiday schedules, access groups
 * with their readers, and cards) by reading the per-controller resource records and joining each
 * to its core object. A resource record links a core object to one controller and carries an index
 * and an IsDirty flag. The Get methods either return every ValbeBex resource for the controller or
 * only the dirty ones, and they wrap each match in a data token. GetGroups calls both schedule
 * getters so that each reader right can carry its schedule tokens, and GetCards looks up the
 * card's group resource to obtain its GroupIndex. ResetResources raises every dirty flag, and the
 * CompleteSend methods clear one flag after a send; for a removed card, CompleteSendCard deletes
 * the resource instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Repositories;
using ZENRIREN.Entities;
using Server.Core.AccessGroups;
using Server.Core.Cards;
using Server.Core.HolidaySchedules;
using Server.Core.Mappings;
using Server.Core.Repositories;
using Server.Core.WeekSchedules;

namespace Server.Core.Devices.ValbeBex
{
    /// <summary>
    /// Keeps no state of its own beyond the nine injected repositories, so every method reads or
    /// changes the shared resource records they hold.
    /// </summary>
    internal class ValbeBexMediator : IValbeBexMediator
    {
        /// <summary>
        /// Устройства
        /// </summary>
        private readonly IReadOnlyRepository<long, Calsavex.NIS.Common.AppObject> _devices;

        /// <summary>
        /// Посуточные расписания
        /// </summary>
        private readonly IReadOnlyRepository<long, CompositeWeekScheduleCore> _weekSchedules;

        /// <summary>
        /// Ресурсы посуточных расписаний
        /// </summary>
        private readonly IServerRepository<ControllerResourceId, WeekScheduleResourceBase> _weekScheduleResources;

        /// <summary>
        /// Праздничные расписания
        /// </summary>
        private readonly IReadOnlyRepository<long, CompositeHolidayScheduleCore> _holidaySchedules;

        /// <summary>
        /// Ресурсы праздничных расписаний
        /// </summary>
        private readonly IServerRepository<ControllerResourceId, HolidayScheduleResourceBase> _holidayScheduleResources;

        /// <summary>
        /// Группы доступа
        /// </summary>
        private readonly IReadOnlyRepository<long, AccessGroupCore> _accessGroups;

        /// <summary>
        /// Ресурсы групп доступа
        /// </summary>
        private readonly IServerRepository<ControllerResourceId, GroupResourceBase> _accessGroupResources;

        /// <summary>
        /// Карты
        /// </summary>
        private readonly IReadOnlyRepository<long, CompositeCardCore> _cards;

        /// <summary>
        /// Ресурсы карт
        /// </summary>
        private readonly IServerRepository<ControllerResourceId, CardResourceBase> _cardResources;

        /// <summary>
        /// Stores the repositories as given, with no null checks; every method dereferences them,
        /// so each argument must be non-null.
        /// </summary>
        public ValbeBexMediator(IReadOnlyRepository<long, Calsavex.NIS.Common.AppObject> devices,
            IReadOnlyRepository<long, CompositeWeekScheduleCore> weekSchedules,
            IServerRepository<ControllerResourceId, WeekScheduleResourceBase> weekScheduleResources,
            IReadOnlyRepository<long, CompositeHolidayScheduleCore> holidaySchedules,
            IServerRepository<ControllerResourceId, HolidayScheduleResourceBase> holidayScheduleResources,
            IReadOnlyRepository<long, AccessGroupCore> accessGroups,
            IServerRepository<ControllerResourceId, GroupResourceBase> accessGroupResources,
            IReadOnlyRepository<long, CompositeCardCore> cards,
            IServerRepository<ControllerResourceId, CardResourceBase> cardResources)
        {
            _devices = devices;
            _weekSchedules = weekSchedules;
            _weekScheduleResources = weekScheduleResources;
            _holidaySchedules = holidaySchedules;
            _holidayScheduleResources = holidayScheduleResources;
            _accessGroups = accessGroups;
            _accessGroupResources = accessGroupResources;
            _cards = cards;
            _cardResources = cardResources;
        }

        /// <summary>
        /// The result is a fully built List rather than a deferred query, so callers can enumerate
        /// it many times; GetGroups relies on this when it searches the list once for every access
        /// right.
        /// </summary>
        public IEnumerable<ValbeBexWeekScheduleDataToken> GetWeekSchedules(long controllerId, bool onlyDirty)
        {
            var tokens = new List<ValbeBexWeekScheduleDataToken>();
            IEnumerable<WeekScheduleResourceBase> resources;

            // When onlyDirty is true, the filter adds the IsDirty test; when false, every ValbeBex
            // week-schedule resource of the controller is returned whatever its flag.
            if (onlyDirty)
            {
                resources = _weekScheduleResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexWeekScheduleResource && ((ValbeBexWeekScheduleResource)r).IsDirty);
            }
            else
            {
                resources = _weekScheduleResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexWeekScheduleResource);
            }

            // The filter passes only ValbeBexWeekScheduleResource, so the typed foreach cast
            // cannot fail.
            foreach (ValbeBexWeekScheduleResource resource in resources)
            {
                // The resource's ResourceId is the week schedule id; a resource whose schedule is
                // no longer in the repository is skipped without any token or error.
                CompositeWeekScheduleCore wsCore = _weekSchedules.Get(resource.Id.ResourceId);
                if (wsCore != null)
                {
                    // First throws InvalidOperationException when the composite holds no
                    // IValbeBexWeekScheduleToken, so every composite with a ValbeBex resource must
                    // contain one; if it holds several, the first in sequence is used.
                    var token = new ValbeBexWeekScheduleDataToken
                    {
                        Composite = wsCore,
                        WeekSchedule = wsCore.WeekSchedules.Where(s => s is Calsavex.NIS.Common.WeekSchedules.IValbeBexWeekScheduleToken).Select(s => ((Calsavex.NIS.Common.WeekSchedules.IValbeBexWeekScheduleToken)s)).First(),
                        ScheduleIndex = resource.ScheduleIndex
                    };
                    tokens.Add(token);
                }
            }

            // A controller with no matching resources yields an empty list, not null.
            return tokens;
        }

        /// <summary>
        /// Follows the same steps as GetWeekSchedules, with holiday resources and the composite's
        /// Holidays collection.
        /// </summary>
        public IEnumerable<ValbeBexHolidayScheduleDataToken> GetHolidaySchedules(long controllerId, bool onlyDirty)
        {
            var tokens = new List<ValbeBexHolidayScheduleDataToken>();
            IEnumerable<HolidayScheduleResourceBase> resources;
            if (onlyDirty)
            {
                resources = _holidayScheduleResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexHolidayScheduleResource && ((ValbeBexHolidayScheduleResource)r).IsDirty);
            }
            else
            {
                resources = _holidayScheduleResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexHolidayScheduleResource);
            }

            foreach (ValbeBexHolidayScheduleResource resource in resources)
            {
                CompositeHolidayScheduleCore core = _holidaySchedules.Get(resource.Id.ResourceId);
                if (core != null)
                {
                    // As with week schedules, First throws if the composite's Holidays contain no
                    // IValbeBexHolidayScheduleToken.
                    var token = new ValbeBexHolidayScheduleDataToken
                    {
                        Composite = core,
                        HolidaySchedule =
                            core.Holidays.Where(s => s is Calsavex.NIS.Common.HolidaySchedules.IValbeBexHolidayScheduleToken)
                                .Select(s => (Calsavex.NIS.Common.HolidaySchedules.IValbeBexHolidayScheduleToken) s)
                                .First(),
                        ScheduleIndex = resource.ScheduleIndex
                    };
                    tokens.Add(token);
                }
            }

            return tokens;
        }

        /// <summary>
        /// Each group token lists only the readers that the group's ValbeBex rights grant on this
        /// controller, so the same group can yield different reader lists on different controllers.
        /// </summary>
        public IEnumerable<ValbeBexGroupDataToken> GetGroups(long controllerId, bool onlyDirty)
        {
            var tokens = new List<ValbeBexGroupDataToken>();
            IEnumerable<GroupResourceBase> resources;
            if (onlyDirty)
            {
                resources = _accessGroupResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexGroupResource && ((ValbeBexGroupResource)r).IsDirty);
            }
            else
            {
                resources = _accessGroupResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexGroupResource);
            }

            // Both schedule lists are loaded with onlyDirty false, because a right must find its
            // schedule even when that schedule was already sent; a dirty-only list would leave
            // WeekSchedule null for schedules that are already clean.
            IEnumerable<ValbeBexWeekScheduleDataToken> weekSchedules = GetWeekSchedules(controllerId, false);
            IEnumerable<ValbeBexHolidayScheduleDataToken> holidaySchedules = GetHolidaySchedules(controllerId, false);
            foreach (ValbeBexGroupResource resource in resources)
            {
                // The group is found with a predicate over the whole repository rather than by
                // key.
                AccessGroupCore group = _accessGroups.Get(g => g.Id == resource.Id.ResourceId);
                if (group != null)
                {
                    List<ValbeBexReaderDataToken> readers = new List<ValbeBexReaderDataToken>();
                    foreach (Permission permission in group.Permissions)
                    {
                        // Permissions of any other type are ignored.
                        var pPermission = permission as ValbeBexPermission;
                        if (pPermission != null)
                        {
                            foreach (ValbeBexAccessRightCore right in pPermission.Rights)
                            {
                                // Rights that point at another controller are skipped. For
                                // example, a right with ControllerId 7 is dropped while building
                                // data for controller 5.
                                if (right.ControllerId == controllerId)
                                {
                                    // ReaderId is looked up as a device id; when no device
                                    // matches, the right adds no reader.
                                    Calsavex.NIS.Common.AppObject reader = _devices.Get(right.ReaderId);
                                    if (reader != null)
                                    {
                                        // This is a linear search of the preloaded list for each
                                        // right. When the schedule has no ValbeBex resource on
                                        // this controller, FirstOrDefault gives null and the
                                        // reader is still added with a null WeekSchedule.
                                        ValbeBexWeekScheduleDataToken weekScheduleToken =
                                            weekSchedules.Where(s => s.Composite.Id == right.WeekScheduleId)
                                                .FirstOrDefault();
                                        ValbeBexHolidayScheduleDataToken holidayScheduleToken =
                                            holidaySchedules.Where(
                                                s => s.Composite.Id == right.HolidayScheduleId)
                                                .FirstOrDefault();
                                        // The as-cast yields a null Reader when the device does
                                        // not implement IValbeBexSettableReader; the entry is
                                        // added in either case.
                                        var readerDataToken = new ValbeBexReaderDataToken
                                        {
                                            Reader = reader as IValbeBexSettableReader,
                                            WeekSchedule = weekScheduleToken,
                                            HolidaySchedule = holidayScheduleToken
                                        };
                                        readers.Add(readerDataToken);
                                    }
                                }
                            }
                        }
                    }

                    // A group token is added even when no reader matched, and then Readers is
                    // empty.
                    var groupDataToken = new ValbeBexGroupDataToken
                    {
                        Group = group,
                        GroupIndex = resource.GroupIndex,
                        Readers = readers
                    };

                    tokens.Add(groupDataToken);
                }
            }

            return tokens;
        }

        /// <summary>
        /// Resources not marked removed are joined to live card and group data. Removed ones are
        /// turned into removal tokens built from the values kept on the resource itself.
        /// </summary>
        public IEnumerable<ValbeBexCardDataToken> GetCards(long controllerId, bool onlyDirty)
        {
            var tokens = new List<ValbeBexCardDataToken>();

            IEnumerable<CardResourceBase> resources;
            if (onlyDirty)
            {
                resources = _cardResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexCardResource && ((ValbeBexCardResource)r).IsDirty);
            }
            else
            {
                resources = _cardResources.GetAll(
                    r => r.Id.ControllerId == controllerId && r is ValbeBexCardResource);
            }
            foreach (ValbeBexCardResource resource in resources)
            {
                if (!resource.IsRemoved)
                { 
                    // The card is found by predicate; the t!=null test only keeps null entries
                    // from matching.
                    CompositeCardCore card = _cards.Get(t => t.Id == resource.Id.ResourceId && t!=null);

                    if (card != null)
                    {
                        // A card is sent only when its group also has a ValbeBex resource on this
                        // controller. Without it there is no GroupIndex to send, so the card is
                        // skipped.
                        var id = new ControllerResourceId(controllerId, card.GroupId);
                        // ControllerResourceId pairs the controller with the card's group. For
                        // example, controller 5 and card.GroupId 12 give (5, 12), and a resource
                        // matches when CompareTo returns 0 and it is a ValbeBexGroupResource.
                        var groupResource =
                            _accessGroupResources.Get(
                                r => r.Id.CompareTo(id) == 0 && r is ValbeBexGroupResource);
                        if (groupResource != null)
                        {
                            // The group resource's ResourceId equals card.GroupId here, because
                            // that id is what made the resource match.
                            AccessGroupCore group = _accessGroups.Get(groupResource.Id.ResourceId);
                            if (group != null)
                            {
                                // GroupIndex comes from the group resource found above, not from
                                // the card resource.
                                var token = new ValbeBexCardDataToken
                                {
                                    Card = card,
                                    CardIndex = resource.CardIndex,
                                    Group = group,
                                    GroupIndex = ((ValbeBexGroupResource)groupResource).GroupIndex
                                };

                                tokens.Add(token);
                            }
                        }
                    }
                   
                    
                }
                else
                {

                    // The removal token uses a card object built from the resource's CardId and
                    // Number, with GroupId fixed at 306, instead of reading the card repository.
                    var card = new CompositeCardCore {Id = resource.CardId, GroupId = 306};
                    card.Cards.Add(new ValbeBexCardCore{Number = resource.Number});

                    // The group is looked up by that same fixed id. Unlike the live branch, the
                    // token is added whatever this lookup returns, and its GroupIndex keeps its
                    // default.
                    var group = _accessGroups.Get(306);
                            var token = new ValbeBexCardDataToken
                            {
                                Card = card,
                                CardIndex = resource.CardIndex,
                                Group = group,
                                IsRemoved = true
                            };
                    // IsRemoved marks the token as a deletion; once it is sent, CompleteSendCard
                    // deletes the resource instead of clearing its flag.
                    tokens.Add(token);
                }
            }

            return tokens;
        }

        /// <summary>
        /// Every ValbeBex resource on the controller is marked dirty, so the next call with
        /// onlyDirty returns everything. Each repository is saved only when at least one flag
        /// actually changed.
        /// </summary>
        public void ResetResources(long controllerId)
        {
            // The flag records whether any resource switched from clean to dirty. For example,
            // with three resources of which two are already dirty, one switches, the flag becomes
            // true and TrySave runs once; if all three are already dirty, nothing is saved.
            IEnumerable<WeekScheduleResourceBase> scheduleResources = _weekScheduleResources.GetAll(
                r => r.ControllerId == controllerId && r is ValbeBexWeekScheduleResource);
            bool result = false;
            foreach (ValbeBexWeekScheduleResource scheduleResource in scheduleResources)
            {
                if (!scheduleResource.IsDirty)
                {
                    scheduleResource.IsDirty = true;
                    result = true;
                }
            }

            if (result)
            {
                _weekScheduleResources.TrySave();
            }

            IEnumerable<HolidayScheduleResourceBase> holidayScheduleResources = _holidayScheduleResources.GetAll(
                r => r.ControllerId == controllerId && r is ValbeBexHolidayScheduleResource);
            // The flag is reset for each repository so that each save decision depends only on
            // that repository's own resources.
            result = false;
            foreach (ValbeBexHolidayScheduleResource scheduleResource in holidayScheduleResources)
            {
                if (!scheduleResource.IsDirty)
                {
                    scheduleResource.IsDirty = true;
                    result = true;
                }
            }

            if (result)
            {
                _holidayScheduleResources.TrySave();
            }

            IEnumerable<GroupResourceBase> groupResources = _accessGroupResources.GetAll(
                r => r.ControllerId == controllerId && r is ValbeBexGroupResource);
            // Group resources follow the same rule: they are saved only if at least one flag
            // changed.
            result = false;
            foreach (ValbeBexGroupResource groupResource in groupResources)
            {
                if (!groupResource.IsDirty)
                {
                    groupResource.IsDirty = true;
                    result = true;
                }
            }

            if (result)
            {
                _accessGroupResources.TrySave();
            }

            IEnumerable<CardResourceBase> cardResources = _cardResources.GetAll(
                r => r.ControllerId == controllerId && r is ValbeBexCardResource);
            // Removed card resources are marked dirty as well, so the next dirty-only GetCards
            // call reports them again as removal tokens.
            result = false;
            foreach (ValbeBexCardResource cardResource in cardResources)
            {
                if (!cardResource.IsDirty)
                {
                    cardResource.IsDirty = true;
                    result = true;
                }
            }

            if (result)
            {
                _cardResources.TrySave();
            }
        }

        /// <summary>
        /// The key is built from the controller and schedule id. A missing resource, or one that is
        /// not a ValbeBex resource, fails the type test and is ignored.
        /// </summary>
        public void CompleteSendWeekSchedule(long controllerId, long weekScheduleId)
        {
            // Only IsDirty changes here, and this method calls no TrySave on the repository.
            WeekScheduleResourceBase resource = _weekScheduleResources.Get(new ControllerResourceId(controllerId, weekScheduleId));
            if (resource is ValbeBexWeekScheduleResource)
            {
                ((ValbeBexWeekScheduleResource) resource).IsDirty = false;
            }
        }

        /// <summary>
        /// Clears the dirty flag of one holiday-schedule resource, under the same matching rules as
        /// CompleteSendWeekSchedule.
        /// </summary>
        public void CompleteSendHolidaySchedule(long controllerId, long holidayScheduleId)
        {
            HolidayScheduleResourceBase resource = _holidayScheduleResources.Get(new ControllerResourceId(controllerId, holidayScheduleId));
            if (resource is ValbeBexHolidayScheduleResource)
            {
                ((ValbeBexHolidayScheduleResource) resource).IsDirty = false;
            }
        }

        /// <summary>
        /// Clears the dirty flag of one group resource, keyed by controller and group id, and
        /// ignores non-ValbeBex resources.
        /// </summary>
        public void CompleteSendGroup(long controllerId, long groupId)
        {
            GroupResourceBase resource = _accessGroupResources.Get(new ControllerResourceId(controllerId, groupId));
            if (resource is ValbeBexGroupResource)
            {
                ((ValbeBexGroupResource) resource).IsDirty = false;
            }
        }

        /// <summary>
        /// Ends a card send in one of two ways: a live card's resource becomes clean, while a
        /// removed card's resource is deleted so that no later GetCards call reports it again.
        /// </summary>
        public void CompleteSendCard(long controllerId, long cardId)
        {
            var resource = _cardResources.Get(new ControllerResourceId(controllerId, cardId));
            if (resource is ValbeBexCardResource)
            {
                var card = (ValbeBexCardResource)resource;
                if (!card.IsRemoved)
                {
                    card.IsDirty = false;
                }
                else
                {
                    // TryRemove takes the resource object itself, not its ControllerResourceId
                    // key.
                    _cardResources.TryRemove(card);
                }
            }
        }
    }
}
