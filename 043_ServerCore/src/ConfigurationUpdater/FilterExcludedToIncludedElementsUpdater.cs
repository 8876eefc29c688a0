/*
 * Converts each stored filter from an include-then-exclude form to an explicit inclusion form. For
 * every filter with a positive Id, each empty inclusion list is filled with all currently known
 * ids of that kind minus the filter's exclusions, and those exclusions are then cleared. Virtual
 * zones are only found on panels. Filters with no zone inclusions are therefore remembered in a
 * set, the base update runs the panel pass that calls ActionOnPanel, and only afterwards are zone
 * exclusions cleared and the filters saved. The filters field must be loaded before that pass
 * because ActionOnPanel reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;

namespace Server.Core.ConfigurationUpdater
{
    /// <summary>
    /// Update for bale Filter. Its changing way of handling trees in filters.
    /// from inclusion - > exclusion
    /// to inclusion
    /// </summary>
    class FilterExcludedToIncludedElementsUpdater : PanelsUpdaterBase
    {

        /// <summary>
        /// Set at the start of PerformUpdate and read by ActionOnPanel during the panel pass; it is
        /// null until PerformUpdate has run.
        /// </summary>
        Filters filters = null;

        /// <summary>
        /// Filters whose virtual zone inclusion list was empty before the panel pass.
        /// </summary>
        HashSet<Filter> filtersWithoutZoneInclusions = new HashSet<Filter>();

        #region Constructors

        public FilterExcludedToIncludedElementsUpdater(string configuratonDirectory, string logDirectory)
            : base(configuratonDirectory, logDirectory, new Version(1, 15, 100, 0))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            try
            {
                // Starts empty so that, if AppObjects cannot be loaded, device inclusion becomes
                // an empty list instead of failing.
                List<AppObject> appObjectsList = new List<AppObject>();
                filters = Load<Filters>();

                // load all object because they may not exist on panels
                if (filters != null)
                {
                    AppObjects appObjects = Load<AppObjects>();

                    if (appObjects != null)
                    {
                        appObjectsList = appObjects.LAppObjects.ToList();
                    }
                    // Persons, groups, variables and zone compositions may each be null; every
                    // inclusion list that depends on a null source stays empty.
                    Persons persons = Load<Persons>();
                    GroupsWithUsers groupsWithUsers = Load<GroupsWithUsers>();
                    Calsavex.NIS.Common.Variables Variables = Load<Calsavex.NIS.Common.Variables>();
                    VirtualZoneCompositions virtualZoneCompositions = Load<VirtualZoneCompositions>();

                    foreach (Filter item in filters.LFilters)
                    {
                        if (item.Id > 0)
                        {
                            if (item.IncludedDeviceIds.Count() == 0)
                            {
                                // Example: app object ids {1, 2, 3} with ExcludedDeviceIds {2}
                                // give IncludedDeviceIds {1, 3}; Except also drops repeated ids.
                                item.IncludedDeviceIds = appObjectsList.Select(x => x.Id).Except(item.ExcludedDeviceIds).ToList();
                            }
                            // Persons are taken only from the devices just included, so a person
                            // found only on excluded devices is left out, while one also listed on
                            // an included device is kept unless excluded by id.
                            if (item.IncludedPersonIds.Count() == 0)
                            {
                                foreach (long id in item.IncludedDeviceIds)
                                {
                                    if (persons != null)
                                    {
                                        List<Person> personsInDevice = persons.GetPersonsByDeviceId(id);
                                        if (personsInDevice != null)
                                        {
                                            foreach (Person per in personsInDevice)
                                            {
                                                if (!item.ExcludedPersonIds.Contains(per.Id))
                                                {
                                                    item.IncludedPersonIds.Add(per.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (item.IncludedUserIds.Count == 0)
                            {
                                if (groupsWithUsers != null)
                                {
                                    foreach (GroupWithUsers grp in groupsWithUsers.LGroupsWithUsersList)
                                    {
                                        foreach (User user in grp.Users)
                                        {
                                            if (!item.ExcludedUserIds.Contains(user.Id))
                                            {
                                                item.IncludedUserIds.Add(user.Id);
                                            }
                                        }
                                    }
                                }
                            }
                            if (item.IncludedVirtualVariableIds.Count == 0)
                            {
                                if (Variables != null)
                                {
                                    foreach (var variable in Variables.VariableList)
                                    {
                                        if (!item.ExcludedVirtualVariableIds.Contains(variable.Id))
                                        {
                                            item.IncludedVirtualVariableIds.Add(variable.Id);
                                        }
                                    }
                                }
                            }
                            if (item.IncludedVirtualZoneCompositionIds.Count == 0)
                            {
                                if (virtualZoneCompositions != null)
                                {
                                    foreach (var variable in virtualZoneCompositions.LvirtualZoneComposition)
                                    {
                                        if (!item.ExcludedVirtualZoneCompositionIds.Contains(variable.Id))
                                        {
                                            item.IncludedVirtualZoneCompositionIds.Add(variable.Id);
                                        }
                                    }
                                }
                            }

                            // The check must happen here, before any panel adds zones. After the
                            // first panel fills the list its count is no longer zero, so without
                            // the set later panels would skip this filter.
                            if (item.IncludedVirtualZonesIds.Count == 0)
                            {
                                filtersWithoutZoneInclusions.Add(item);
                            }

                            // The null-conditional clears let a filter with a missing exclusion
                            // list pass through. Zone exclusions are kept for now because
                            // ActionOnPanel still consults them.
                            item.ExcludedDeviceIds?.Clear();
                            item.ExcludedPersonIds?.Clear();
                            item.ExcludedUserIds?.Clear();
                            item.ExcludedVirtualVariableIds?.Clear();
                            item.ExcludedVirtualZoneCompositionIds?.Clear();
                        }
                    }

                    // A failed panel pass ends the step before any filter is saved, so the stored
                    // filters keep their old form.
                    if (!(base.PerformUpdate(version)))
                    {
                        return false;
                    }

                    foreach (Filter item in filters.LFilters)
                    {
                        if (item.Id > 0)
                        {
                            // Clearing these before the panel pass would let ActionOnPanel add
                            // zones that the filter had excluded.
                            item.ExcludedVirtualZonesIds.Clear();
                        }
                    }

                    var result = filters.Save(ConfigurationDirectory);
                    if (!result)
                    {
                        Log("FilterExcludedToIncludedElementsUpdater: Saving filters FAILED");
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the step returns false.
                Log("FilterExcludedToIncludedElementsUpdater " + ex.Message + (ex.StackTrace ?? ""));
                return false;
            }
            // Reached when no filters could be loaded; nothing is written and the step counts as
            // done.
            return true;
        }

        /// <summary>
        /// Called for each panel during the base panel pass. It adds the panel's VirtualZone ids to
        /// remembered filters and skips excluded zones; for example, panel zones {10, 11} with
        /// exclusions {11} add only 10.
        /// </summary>
        protected override void ActionOnPanel(Panel panel)
        {
            foreach (Filter item in filters.LFilters)
            {
                if (item.Id > 0)
                {
                    // Zones are added from every panel for filters whose list was empty before
                    // the panel pass.
                    if (filtersWithoutZoneInclusions.Contains(item))
                    {
                        foreach (VirtualZone vZone in panel.GetElementsOfType<VirtualZone>())
                        {
                            if (!item.ExcludedVirtualZonesIds.Contains(vZone.Id))
                            {
                                item.IncludedVirtualZonesIds.Add(vZone.Id);
                            }
                        }
                    }
                    // Exclusions are cleared after all panels have been processed.
                }
            }
        }
        #endregion
    }
}
