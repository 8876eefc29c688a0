/*
 * Reshapes the Polon 6000 hierarchy inside AppObjects. For each Polon6000 panel it drops generic
 * ElementGroup parents and moves their Polon6000Zone children straight under the panel. When the
 * panel has no Zone-type Polon6000Group yet but has system elements under it, it creates one and
 * moves the zones beneath it. Because zone ParentIds change, the zone objects are then pushed into
 * panel device elements and action trigger commands. ActionTriggers, Panels and AppObjects are
 * saved in that order; the first failed save ends the update with false, and any exception is
 * logged and also yields false.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server.Core.ConfigurationUpdater
{
    public class Polon6000ZoneGroupUpdater : ConfigurationUpdaterBase
    {
        public Polon6000ZoneGroupUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 15, 95, 0))
        {
        }

        /// <summary>
        /// Calls UpdateAppObjectCommands on the whole trigger collection for every zone, once per
        /// entry in TriggerList; with 3 triggers and 4 zones that is 12 calls.
        /// </summary>
        void UpdateZoneOnActionTrigger(ActionTriggers triggers, IEnumerable<AppObject> zones)
        {
            foreach (var trigger in triggers.TriggerList)
            {
                foreach (var zone in zones)
                {
                    triggers.UpdateAppObjectCommands(zone);
                } 
            }
        }

        /// <summary>
        /// Swaps each device element's _AppObject for the zone object carrying the same Id, so
        /// panels reference the reparented zones; elements with no _AppObject or no matching zone
        /// keep what they had.
        /// </summary>
        void UpdateZoneDeviceElements(Panels panels, IEnumerable<AppObject> zones)
        {
            foreach (var panel in panels.LPanels)
            {
                foreach (var visualElement in panel.LVisulaElements)
                {
                    if (visualElement is DeviceElement)
                    {
                        var device = visualElement as DeviceElement;
                        foreach (var appobject in zones)
                        {
                            if (device._AppObject != null && device._AppObject.Id == appobject.Id)
                            {
                                device._AppObject = appobject;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves every Polon6000Zone whose ParentId equals oldParent under newParent, setting
        /// LogicalParentID too so the two stay equal; other object types are not touched.
        /// </summary>
        private void SetNewParentId(AppObjects appobjects, long oldParent, long newParent)
        {
            var zonesWithOldParentId = appobjects.LAppObjects.Where(o => o is Polon6000Zone && (o as Polon6000Zone).ParentId == oldParent);

            foreach (var appobject in zonesWithOldParentId)
            {
                if (appobject is Polon6000Zone)
                {
                    (appobject as Polon6000Zone).ParentId = newParent;
                    (appobject as Polon6000Zone).LogicalParentID = newParent;
                }
            }
        }

        /// <summary>
        /// The next free Id is the current maximum plus one, e.g. Ids 5, 12 and 40 give 41; Max
        /// throws on an empty list, so the list passed in must hold at least one object.
        /// </summary>
        long GetNewId(List<AppObject> list)
        {
            return (from x in list select x.Id).Max() + 1;
        }

        public override bool PerformUpdate(Version version)
        {
            try
            {
                var appobject = Load<AppObjects>();

                var groupesToAdd = new List<Polon6000Group>();
                var groupsToRemove = new List<ElementGroup>();

                if (appobject != null)
                {
                    foreach (var polon in appobject.LAppObjects.OfType<Polon6000>())
                    {
                        
                         // Generic groups (any ElementGroup that is not a Polon6000Group) under
                         // this panel are queued for removal once per Id, and their zones are
                         // lifted to the panel itself.
                         if (appobject.LAppObjects.Where(o => o is ElementGroup && !(o is Polon6000Group) && (o as ElementGroup).ParentId == polon.Id).Any())
                         {
                            foreach (var group in appobject.LAppObjects.Where(o => o is ElementGroup && !(o is Polon6000Group) && (o as ElementGroup).ParentId == polon.Id))
                            {
                                if (!groupsToRemove.Any(x => x.Id == group.Id))
                                {
                                    groupsToRemove.Add(group as ElementGroup);
                                }

                                // This runs before the zone-group check below, so zones from
                                // dropped groups already sit under polon.Id when that step may
                                // move them on.
                                SetNewParentId(appobject, group.Id, polon.Id);
                            }

                      }

                        // A zone group is created only when the panel has none yet and at least
                        // one SystemElem has the panel as parent.
                        if (!appobject.LAppObjects.Where(o => o is Polon6000Group && (o as Polon6000Group).GroupType == Polon6000GroupType.Zone && (o as Polon6000Group).ParentId == polon.Id).Any() && appobject.LAppObjects.Where(o => o is SystemElem && (o as SystemElem).ParentId == polon.Id).Count() > 0)
                        {
                            Polon6000Group g = null;
                            g = new Polon6000Group(Polon6000GroupType.Zone, polon.Id);
                            if (!groupesToAdd.Any(x => x.Id == g.Id))
                            {
                                groupesToAdd.Add(g);
                            }
                            // Zones are reparented to g.Id right away, before the group itself is
                            // added to the list further down.
                            SetNewParentId(appobject, polon.Id, g.Id);
                        }
                        else
                        {
                            Log("TEST 2");
                        }
       
                    }

                    foreach (var gr in groupsToRemove)
                    {
                        // A queued group is removed only if an object with its Id exists that is
                        // not a Polon6000, so a panel sharing that Id stays in the list.
                        if (appobject.LAppObjects.Any(x=> x.Id == gr.Id && !(x is Polon6000)))
                        {
                            appobject.LAppObjects.Remove(gr as AppObject);
                        }

                    }

                    foreach (var gr in groupesToAdd)
                    {
                        if (!appobject.LAppObjects.Any(x => x.Id == gr.Id))
                        {
                            appobject.LAppObjects.Add(gr as AppObject);
                        }
                        else
                        {
                            // The Id is already taken: only a clash with a Polon6000 is resolved,
                            // by renumbering the group; a clash with any other type leaves the
                            // group out.
                            var existingId = appobject.LAppObjects.Where(x => x.Id == gr.Id).FirstOrDefault();
                            if (existingId != null )
                            {
                                if (existingId is Polon6000) // BECAUSE THE POLON ID MUST STAY THE SAME FOR COMPATIBILITY... SO WE CHANGE THE NEW GROUP ID!
                                {
                                    gr.Id = GetNewId(appobject.LAppObjects);
                                    // If the group shares the panel's Id, the earlier
                                    // SetNewParentId moved zones from that Id to itself, so they
                                    // are moved now from the panel's Id to the fresh group Id,
                                    // e.g. from 7 to 41.
                                    SetNewParentId(appobject, (existingId as Polon6000).Id, gr.Id);
                                    appobject.LAppObjects.Add(gr as AppObject);
                                }

                            }

                        }
                    }

                    // Taken after all reparenting, so device elements and triggers receive zones
                    // with their final ParentId.
                    var zones = appobject.LAppObjects.OfType<Polon6000Zone>().ToList();
                    var panels = Load<Panels>();

                    if (panels != null)
                    {
                        UpdateZoneDeviceElements(panels, zones);
                    }

                    // A missing Panels or ActionTriggers file is skipped and counts as saved.
                    bool savedtrigg = true;
                    bool savedpanels = true;
                    bool savedobj = true;

                    var triggers = Load<ActionTriggers>();
                    if (triggers != null)
                    {
                        UpdateZoneOnActionTrigger(triggers, zones);
                        // Saves stop at the first failure, so files saved before it stay written
                        // while later ones are not.
                        savedtrigg = triggers.Save(ConfigurationDirectory);
                        if (!savedtrigg)
                        {
                            Log("Polon6000ZoneGroupUpdater  Saving ActionTriggers FAILED");
                            return false;
                        }
                    }

                    if (panels != null)
                    {
                        savedpanels = panels.Save(ConfigurationDirectory);
                        if (!savedpanels)
                        {
                            Log("Polon6000ZoneGroupUpdater  Saving Panels FAILED");
                            return false;
                        }
                    }

                    if (appobject != null)
                    {
                        savedobj = appobject.Save(ConfigurationDirectory);
                        if (!savedobj)
                        {
                            Log("Polon6000ZoneGroupUpdater  Saving Appobjects FAILED");
                            return false;
                        }
                    }

                    if (savedpanels && savedobj && savedtrigg)
                    {
                        return true;
                    }

                }
                else
                {
                    Log("Polon6000ZoneGroupUpdater apobjects instance is null");
                }
            }
            catch (Exception e)
            {
                Log("Polon6000ZoneGroupUpdater " + e.Message);
            }

            return false;
        }

    }
}
