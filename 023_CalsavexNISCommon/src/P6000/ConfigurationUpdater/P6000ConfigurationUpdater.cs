/*
 * Reconciles a stored list of configuration objects with a new list for one configured object. The
 * stored list is edited in place so that objects that survive keep their identity. The entry point
 * puts both lists and the target into static fields, and every helper reads and changes those
 * fields instead of taking parameters. When the stored list already holds children of the target,
 * each category is merged in a fixed order: central, slaves, misplaced detectors, zones with their
 * elements, linear elements, control inputs, central outputs and modules. Each category pairs old
 * and new objects by their numbering and register keys, renames or reparents the pairs, drops
 * stored objects with no partner and appends new objects that were left over.
 */
using Calsavex.NIS.Common.Essential.Integrations.Polon;
using Torlaren.Integrations.Polon.P6000;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.P6000.ConfigurationUpdater
{
    public static class P6000ConfigurationUpdater
    {
        /// <summary>
        /// The target object; its Id is the ParentId that the per-category steps use to select
        /// direct children. The entry point sets it once per call.
        /// </summary>
        private static AppObject polonToConfigure;
        /// <summary>
        /// The caller's stored list, changed in place: every removal and addition made by the merge
        /// lands here.
        /// </summary>
        private static List<AppObject> oldObjectsList;
        /// <summary>
        /// The caller's new list. Entries are read from it, some steps remove matched entries so
        /// that later steps no longer see them, and a full merge clears it.
        /// </summary>
        private static List<AppObject> newObjectsList;

        /// <summary>
        /// Does nothing when PolonToConfigure is null. The ref parameters are never reassigned, so
        /// the caller sees the result through the same list objects, which are changed in place.
        /// </summary>
        public static void ActualizePolon6000Configuration(ref List<AppObject> oldListAppObjects, ref List<AppObject> newListAppObjects, ref AppObject PolonToConfigure)
        {
            if (PolonToConfigure != null)
            {
                polonToConfigure = PolonToConfigure;
                oldObjectsList = oldListAppObjects;
                newObjectsList = newListAppObjects;
                ActualizeConfiguration();
            }
        }

        private static void ActualizeConfiguration()
        {
            // Takes the full merge path when the stored list already has any SystemElem whose
            // ParentId is the target's Id. Otherwise the target has no children yet, and the new
            // objects are appended after the central step.
            if (ContainsOldConfiguration)
            {
                // The central step must run first. On a match it gives the new central the
                // target's Id, and UpdateNoneZoneChildren later relies on that Id to find the new
                // central in the new list.
                ActualizeCentral();
                ActualizeSlaves();
                // Misplaced detectors are removed before zones are matched, so ActualizeZones only
                // sees stored detectors whose zone number agrees with their parent zone.
                RemoveInproperZonesElement();
                // Zones are merged before the linear, input, output and module steps. Elements
                // matched inside a zone are removed from the new list there, so later lookups in
                // the new list no longer find them.
                ActualizeZones();
                ActualizeLinearElements();
                ActualizeControlInput();
                ActualizePolonCentralOutputs();
                ActualizeModuleElements();

                // After this the caller's new list is empty, and only the stored list carries the
                // merged result.
                ClearNewList();
                
            }
            else
            {

                ActualizeCentral();
                // With no previous children, every new object is appended unchanged.
                oldObjectsList.AddRange(newObjectsList);

                foreach (var ele in oldObjectsList)
                {
                    if (ele is Polon6000)
                    {
                        Console.WriteLine(ele.Name);
                    }
                }

            }
        }
        private static void ClearNewList()
        {
            newObjectsList.Clear();
        }

        private static bool ContainsOldConfiguration
        {
            get { return P6000ConfigurationUpdater_AppObjectConnector.ContainsOldConfiguration(oldObjectsList, polonToConfigure).Count() > 0; }
        }

        /// <summary>
        /// Replaces the stored central with the new one only when they share IP and Port and also
        /// RegisterAddress and SlaveUnitId.
        /// </summary>
        private static void ActualizeCentral()
        {
            LogDebugInformation("");
            LogDebugInformation("> > A c t u a l i z e Polon6000Central");
            // Takes the first Polon6000 in the new list. When there is none, the step only logs.
            Polon6000 newCentral = P6000ConfigurationUpdater_AppObjectConnector.GetCentrals(newObjectsList);

            if (newCentral != null)
            {

                // The stored central is looked up by IP and Port alone. When no stored central has
                // them, nothing changes.
                var oldCentral = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingCentral(oldObjectsList, newCentral);

                if (oldCentral != null)
                {
                    // For example, a new central at the same IP and port with SlaveUnitId 2, while
                    // the stored one has 1, is removed from the new list and the stored central
                    // stays.
                    if (oldCentral.RegisterAddress == newCentral.RegisterAddress && oldCentral.SlaveUnitId == newCentral.SlaveUnitId)
                    {
                        LogDebugInformation("- Add Central");
                        // The new central takes over the target's Id, so stored children whose
                        // ParentId is that Id now hang under it.
                        newCentral.Id = polonToConfigure.Id;
                        oldObjectsList.Remove(oldCentral);
                        oldObjectsList.Add(newCentral);
                    }
                    else
                    {
                        newObjectsList.Remove(newCentral);
                    }

                }


            }
            LogDebugInformation("- - - - - - - - - - - - - -");
            LogDebugInformation("");
        }
        /// <summary>
        /// Keeps stored slaves whose SlaveUnitId appears among the new slaves, drops the rest, and
        /// appends new slaves that matched no stored one.
        /// </summary>
        private static void ActualizeSlaves()
        {
            LogDebugInformation("");
            LogDebugInformation("> > A c t u a l i z e Polon6000Slaves");
            List<Slave6000> oldSlaveList = GetFromOld_CentralChildrenObjects<Slave6000>();
            // Both lists are copies made by the connector, so removing from newSlaveList here does
            // not touch newObjectsList.
            List<Slave6000> newSlaveList = GetFromNew_CentralChildrenObjects<Slave6000>();

            for (int i = 0; i < oldSlaveList.Count; i++)
            {
                var oldSlave = oldSlaveList[i];

                AppObject newSlave = P6000ConfigurationUpdater_AppObjectConnector.GetSlave(newSlaveList, oldSlave, polonToConfigure);

                if (newSlave != null)
                {
                    // The matched new slave is struck from the working copy so it is not appended
                    // below; the stored slave object is kept.
                    newSlaveList.Remove((Slave6000)newSlave);
                }
                else
                {
                    oldObjectsList.Remove(oldSlave);
                }
            }

            if (newSlaveList.Count > 0)
            {
                oldObjectsList.AddRange(newSlaveList);
            }
            newSlaveList.Clear();
            oldSlaveList.Clear();
            LogDebugInformation("- - - - - - - - - - - - - -");
            LogDebugInformation("");
        }

        /// <summary>
        /// Deletes fire detectors that sit under a stored zone but carry a ZoneNb different from
        /// that zone's Nb, for example a detector with ZoneNb 5 under zone 3.
        /// </summary>
        private static void RemoveInproperZonesElement()
        {

            LogDebugInformation("R e m o v e  Improper elements");
            List<Polon6000Zone> zones = GetFromOld_CentralChildrenObjects<Polon6000Zone>();

            try
            {
                foreach (var zon in zones)
                {
                    var bugObjects = P6000ConfigurationUpdater_AppObjectConnector.GetInproperObjects(oldObjectsList, zon);

                    if (bugObjects != null)
                    {
                        for (int i = bugObjects.Count() - 1; i >= 0; i--)
                        {
                            LogDebugInformation("- Remove element (BugObject): ", bugObjects[i]);
                            oldObjectsList.Remove(bugObjects[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An exception stops the zones not yet processed; it is only logged and not
                // rethrown.
                LogDebugInformation(" Error in -> Remove BugObject");
            }
        }

        /// <summary>
        /// Pairs stored zones with new ones by Nb, RegisterAddress and SlaveUnitId, searching the
        /// whole new list rather than only the target's children.
        /// </summary>
        private static void ActualizeZones()
        {
            LogDebugInformation("");
            LogDebugInformation("> > A c t u a l i z e Polon6000 Zones");
            List<Polon6000Zone> oldZones = GetFromOld_CentralChildrenObjects<Polon6000Zone>();
            List<Polon6000Zone> newZones = GetFromNew_CentralChildrenObjects<Polon6000Zone>();
            List<Polon6000SimpleLinearElement> zoneLinear = null;

            for (int i = 0; i < oldZones.Count(); i++)
            {
                LogDebugInformation("Actualize Zone " + (i + 1).ToString());
                var oldZone = oldZones[i];

                AppObject newZone = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondentZone(newObjectsList, oldZone);
                if (newZone != null)
                {
                    if (oldZone.Name != newZone.Name)
                    {
                        LogDebugInformation("- Rename Zone: ", newZone);
                        oldZone.Name = newZone.Name;
                    }
                    // Children are reconciled while the stored zone object is kept, so its Id
                    // stays the parent of the elements that survive.
                    UpdateOldZoneChildrens(oldZone, (Polon6000Zone)newZone);
                    newZones.Remove((Polon6000Zone)newZone);
                }
                else if (newZone == null)
                {
                    // A zone with no counterpart loses its simple linear elements first and then
                    // is removed itself.
                    zoneLinear = GetFromOld_Objects<Polon6000SimpleLinearElement>(oldZone.Id);
                    for (int j = 0; j < zoneLinear.Count; j++)
                    {
                        LogDebugInformation("- Remove Zone: ", zoneLinear[j]);
                        oldObjectsList.Remove(zoneLinear[j]);
                    }
                    oldObjectsList.Remove(oldZones[i]);
                }
            }
            // Leftover new zones are adopted under the target. Their elements are attached through
            // the same helper used for stored zones, which can pull matching elements out of the
            // zero zone.
            for (int i = 0; i < newZones.Count(); i++)
            {
                LogDebugInformation("- Add Zone: ", newZones[i]);
                newZones[i].ParentId = polonToConfigure.Id;
                oldObjectsList.Add(newZones[i]);
                // The children of the new zone are read from the new list by that zone's own Id.
                UpdateZoneChildrens_FromZeroZone_AndNew(GetFromNew_Objects<Polon6000SimpleLinearElement>(newZones[i].Id), polonToConfigure.Id, newZones[i]);
            }
            // Runs after all zones, so elements moved into a zone above no longer have the target
            // as parent and are not treated as zero-zone elements.
            UpdateNoneZoneChildren();

            oldZones.Clear();
            newZones.Clear();
            LogDebugInformation("- - - - - - - - - - - - - -");
            LogDebugInformation("");
        }

        // Updates the elements belonging to an existing zone
        private static void UpdateOldZoneChildrens(Polon6000Zone oldZone, Polon6000Zone newZone)
        {
            // Each stored child is looked up in the whole new list by type, LoopNb, Nb,
            // RegisterAddress and SlaveUnitId, whatever its parent zone.
            AppObject newZoneElement = null;
            List<Polon6000SimpleLinearElement> oldZoneChildren = GetFromOld_Objects<Polon6000SimpleLinearElement>(oldZone.Id);
            List<Polon6000SimpleLinearElement> newZoneChildren = GetFromNew_Objects<Polon6000SimpleLinearElement>(newZone.Id);
            Polon6000SimpleLinearElement oldZoneElement = null;
            for (int j = 0; j < oldZoneChildren.Count; j++)
            {
                oldZoneElement = oldZoneChildren[j];
                newZoneElement = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingPolon6000Element(newObjectsList, oldZoneElement);
                if (newZoneElement != null)
                {
                    // Same zone number: the stored element survives and takes the name from the
                    // new list. The new copy is removed from both the working list and
                    // newObjectsList, so no later step adopts it a second time.
                    if (((IInPolon6000Zone)newZoneElement).ZoneNb == ((IInPolon6000Zone)oldZoneElement).ZoneNb)
                    {
                        if (oldZoneElement.Name != newZoneElement.Name)
                        {
                            oldZoneElement.Name = newZoneElement.Name;
                        }
                        newZoneChildren.Remove((Polon6000SimpleLinearElement)newZoneElement);
                        newObjectsList.Remove(newZoneElement);
                    }
                    else
                    {
                        // A different zone number means the element has moved. The stored copy is
                        // dropped here, and the new copy stays in newObjectsList, where the step
                        // for its new zone can pick it up.
                        oldObjectsList.Remove(oldZoneElement);
                        string pName = $"{(newZoneElement as IInPolon6000Zone).ZoneNb.ToString()}";
                        LogDebugInformation("- Delate element (changed Zone" + pName + "): ", oldZoneElement);
                    }
                }
                else
                {
                    LogDebugInformation("- Delate element: ", oldZoneElement);
                    oldObjectsList.Remove(oldZoneElement);
                }
            }
            // New children left unmatched are attached to the stored zone, reusing a zero-zone
            // element wherever one matches.
            UpdateZoneChildrens_FromZeroZone_AndNew(newZoneChildren, polonToConfigure.Id, oldZone);
        }

        // Updated for 0 Zone, and zone
        private static void UpdateZoneChildrens_FromZeroZone_AndNew(List<Polon6000SimpleLinearElement> newZoneChildren, long objectToConfigureId, Polon6000Zone ZoneToPine)
        {
            // Snapshot of the stored simple linear elements parented directly to the target;
            // elements are moved from this pool into a zone.
            List<Polon6000SimpleLinearElement> oldObjectsZeroZone = GetFromOld_CentralChildrenObjects<Polon6000SimpleLinearElement>();

            Polon6000SimpleLinearElement newZoneEle = null;
            for (int j = 0; j < newZoneChildren.Count; j++)
            {
                newZoneEle = newZoneChildren[j];
                // A match moves the existing stored object into the zone by rewriting its ZoneNb
                // and ParentId, so its identity is kept instead of adding the new copy.
                AppObject objOnZero = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingPolon6000Element(oldObjectsZeroZone, newZoneEle);
                if (objOnZero != null)
                {
                    if (objOnZero.Name != newZoneEle.Name)
                    {
                        objOnZero.Name = newZoneEle.Name;
                    }
                    ((objOnZero as IInPolon6000Zone).ZoneNb) = ZoneToPine.Nb;
                    (objOnZero as SystemElem).ParentId = ZoneToPine.Id;
                    LogDebugInformation("- Connect Element (from 0-Zone): ", objOnZero);
                }
                else
                {
                    // Without a zero-zone match, the new object itself is parented to the zone and
                    // added to the stored list.
                    newZoneEle.ParentId = ZoneToPine.Id;
                    oldObjectsList.Add(newZoneEle);
                    LogDebugInformation("- Create Element: ", newZoneEle);
                }
            }
        }
        /// <summary>
        /// Reconciles stored elements still parented to the target with new ones parented to it,
        /// matching on LoopNb and Nb only.
        /// </summary>
        private static void UpdateNoneZoneChildren()
        {
            List<Polon6000SimpleLinearElement> oldZeroZoneChildren = GetFromOld_CentralChildrenObjects<Polon6000SimpleLinearElement>();

            // Found only when some new object carries the target's Id, which ActualizeCentral
            // arranges by giving that Id to a matched new central. Otherwise this step only logs.
            AppObject newZeroZoon = newObjectsList.Where(x => x.Id == polonToConfigure.Id).FirstOrDefault();

            if (newZeroZoon != null)
            {
                List<Polon6000SimpleLinearElement> newZeroZoneChildren = GetFromNew_Objects<Polon6000SimpleLinearElement>(newZeroZoon.Id);
                Polon6000SimpleLinearElement freeElement;
                for (int i = 0; i < oldZeroZoneChildren.Count; i++)
                {
                    freeElement = oldZeroZoneChildren[i];
                    var objOnZero = newZeroZoneChildren.Where(x => x.LoopNb == freeElement.LoopNb && x.Nb == freeElement.Nb).FirstOrDefault();
                    if (objOnZero != null)
                    {
                        // A matched pair keeps the stored object, and the new one is dropped from
                        // the working copy so it is not added below.
                        newZeroZoneChildren.Remove(objOnZero);
                    }
                    else
                    {
                        oldObjectsList.Remove(freeElement);
                        LogDebugInformation("- Remove 0-Zone Element: ", freeElement);
                    }

                }
                for (int i = 0; i < newZeroZoneChildren.Count; i++)
                {
                    var newEle = newZeroZoneChildren[i];
                    newEle.ParentId = polonToConfigure.Id;

                    oldObjectsList.Add(newEle);
                    LogDebugInformation("- Add 0-Zone Element: ", newEle);
                }
            }
            else
            {
                LogDebugInformation("Osiągnieto zabezpieczenie w funkcji UpdateNoneZoneChildren");
            }
        }


        /// <summary>
        /// Pairs stored linear elements under the target with new ones of the same runtime type,
        /// the same parent, and equal LoopNb, Nb, RegisterAddress and SlaveUnitId.
        /// </summary>
        private static void ActualizeLinearElements()
        {
            LogDebugInformation("");
            LogDebugInformation("> > A c t u a l i z e LinearElements");
            List<Polon6000LinearElement> oldLinearElementList = GetFromOld_CentralChildrenObjects<Polon6000LinearElement>();
            List<Polon6000LinearElement> newLinearElementList = GetFromNew_CentralChildrenObjects<Polon6000LinearElement>();

            for (int i = 0; i < oldLinearElementList.Count; i++)
            {
                AppObject oldLinear = oldLinearElementList[i];

                AppObject newLinear = P6000ConfigurationUpdater_AppObjectConnector.GetNewLinearElements(newObjectsList, (Polon6000LinearElement)oldLinear, polonToConfigure.Id);

                if (newLinear != null)
                {
                    if (oldLinear.Name != newLinear.Name)
                    {
                        LogDebugInformation("Rename: ", oldLinear);
                        oldLinear.Name = newLinear.Name;
                    }
                    // The stored element is kept; only its inputs, outputs and lines are brought
                    // in line with those of the new element.
                    ActualizePolonLinearInputsOutputs(oldLinear, newLinear);
                    newLinearElementList.Remove((Polon6000LinearElement)newLinear);
                }
                else
                {
                    LogDebugInformation("Remove: ", oldLinear);
                    // Only direct children are removed together with an unmatched element.
                    var child = P6000ConfigurationUpdater_AppObjectConnector.GetChildrenElements(oldObjectsList, oldLinear);
                    foreach (var childele in child)
                    {
                        oldObjectsList.Remove(childele);
                    }
                    oldObjectsList.Remove(oldLinear);
                }

            }
            for (int i = 0; i < newLinearElementList.Count(); i++)
            {
                LogDebugInformation("Add", newLinearElementList[i]);
                oldObjectsList.Add(newLinearElementList[i]);
                // The new element's direct children still point at its Id, and that same object is
                // the one added, so the parent link stays valid.
                List<AppObject> childList = P6000ConfigurationUpdater_AppObjectConnector.GetChildrenElements(newObjectsList, newLinearElementList[i]);
                oldObjectsList.AddRange(childList);
            }
            oldLinearElementList.Clear();
            newLinearElementList.Clear();
            LogDebugInformation("- - - - - - - - - - - - - -");
            LogDebugInformation("");
        }
        /// <summary>
        /// Control inputs are matched on parent, LoopNb, InpNb, ZoneNb, RegisterAddress and
        /// SlaveUnitId. Matched stored inputs are kept as they are, without renaming.
        /// </summary>
        private static void ActualizeControlInput()
        {
            LogDebugInformation("");
            LogDebugInformation("> > A c t u a l i z e Polon6000ControlInput");
            List<Polon6000InputControl> oldControlInput = GetFromOld_CentralChildrenObjects<Polon6000InputControl>();
            List<Polon6000InputControl> newControlInput = GetFromNew_CentralChildrenObjects<Polon6000InputControl>();

            for (int i = 0; i < oldControlInput.Count; i++)
            {
                var oldInput = oldControlInput[i];

                AppObject newInput = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingControlInputs(newObjectsList, oldInput, polonToConfigure);

                if (newInput != null)
                {
                    newControlInput.Remove((Polon6000InputControl)newInput);
                }
                else
                {
                    LogDebugInformation("- Remove", oldControlInput[i]);
                    oldObjectsList.Remove(oldControlInput[i]);
                }
            }
            if (newControlInput.Count > 0)
            {
                oldObjectsList.AddRange(newControlInput);
            }
            oldControlInput.Clear();
            newControlInput.Clear();
            LogDebugInformation("- - - - - - - - - - - - - -");
            LogDebugInformation("");
        }
        /// <summary>
        /// Same pattern for outputs directly under the target, keyed by LoopNb and OutNb plus
        /// register and slave ids. Unlike the other steps, it writes no section log lines.
        /// </summary>
        private static void ActualizePolonCentralOutputs()
        {
            List<Polon6000Output> oldOut = GetFromOld_CentralChildrenObjects<Polon6000Output>();
            List<Polon6000Output> newOut = GetFromNew_CentralChildrenObjects<Polon6000Output>();

            for (int i = 0; i < oldOut.Count; i++)
            {
                var oldEle = oldOut[i];

                Polon6000Output newPorts = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingCentralOutputs(newObjectsList, oldEle, polonToConfigure);

                if (newPorts != null)
                {
                    newOut.Remove(newPorts);
                }
                else
                {
                    LogDebugInformation("- Remove", oldOut[i]);
                    oldObjectsList.Remove(oldOut[i]);
                }
            }
            if (newOut.Count > 0)
            {
                oldObjectsList.AddRange(newOut);
            }

            oldOut.Clear();
            newOut.Clear();
        }
        /// <summary>
        /// Modules are matched on type, Nb, RegisterAddress, SlaveUnitId and parent. Matched
        /// modules have their inputs, outputs and lines reconciled. Unmatched modules are removed
        /// with their SystemElem children, and new modules are added with theirs.
        /// </summary>
        private static void ActualizeModuleElements()
        {
            LogDebugInformation("");
            LogDebugInformation("> > A c t u a l i z e centralModuleElements");
            List<Polon6000CentralModule> oldModuleElementList = GetFromOld_CentralChildrenObjects<Polon6000CentralModule>();
            List<Polon6000CentralModule> newModuleElementList = GetFromNew_CentralChildrenObjects<Polon6000CentralModule>();

            for (int i = 0; i < oldModuleElementList.Count; i++)
            {

                Polon6000CentralModule newModule = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingCentralModule(newObjectsList, oldModuleElementList[i], polonToConfigure);

                if (newModule != null)
                {
                    ActualizePolonLinearInputsOutputs(oldModuleElementList[i], newModule);
                    newModuleElementList.Remove(newModule);
                }
                else
                {
                    LogDebugInformation("Remove", oldModuleElementList[i]);
                    var ele = P6000ConfigurationUpdater_AppObjectConnector.GetObjects<SystemElem>(oldObjectsList, oldModuleElementList[i].Id);
                    foreach (AppObject obje in ele)
                    {
                        oldObjectsList.Remove(obje);
                    }
                    oldObjectsList.Remove(oldModuleElementList[i]);
                }
            }
            for (int i = 0; i < newModuleElementList.Count(); i++)
            {
                LogDebugInformation("- Add", newModuleElementList[i]);
                oldObjectsList.Add(newModuleElementList[i]);
                List<SystemElem> addedEle = P6000ConfigurationUpdater_AppObjectConnector.GetObjects<SystemElem>(newObjectsList, newModuleElementList[i].Id);
                oldObjectsList.AddRange(addedEle);
            }
            oldModuleElementList.Clear();
            newModuleElementList.Clear();
            LogDebugInformation("- - - - - - - - - - - - - -");
            LogDebugInformation("");
        }
        /// <summary>
        /// Merges the direct SystemElem children of a kept stored element with those of its new
        /// counterpart. Each kind is matched by its own key, always together with RegisterAddress
        /// and SlaveUnitId: InpNb and ZoneNb for inputs, OutNb for outputs, LoopNb for lines.
        /// </summary>
        private static void ActualizePolonLinearInputsOutputs(AppObject oldLinear, AppObject newLinear)
        {
            List<SystemElem> oldLines_IO = P6000ConfigurationUpdater_AppObjectConnector.GetObjects<SystemElem>(oldObjectsList, oldLinear.Id);
            List<SystemElem> newLines_IO = P6000ConfigurationUpdater_AppObjectConnector.GetObjects<SystemElem>(newObjectsList, newLinear.Id);

            AppObject newLinearInput = null;
            for (int i = 0; i < oldLines_IO.Count; i++)
            {

                if (oldLines_IO[i] is Polon6000Input)
                {
                    newLinearInput = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingInputs(newObjectsList, newLinear, oldLines_IO[i]);
                }
                else if (oldLines_IO[i] is Polon6000Output)
                {
                    newLinearInput = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingOutputs(newObjectsList, newLinear, oldLines_IO[i]);
                }
                else if (oldLines_IO[i] is Polon6000Line)
                {
                    newLinearInput = P6000ConfigurationUpdater_AppObjectConnector.GetCorrespondingLines(newObjectsList, newLinear, oldLines_IO[i]);
                }

                // When no counterpart was found, the stored child is dropped. Otherwise the stored
                // object is kept and takes the new name.
                if (newLinearInput == null)
                {
                    LogDebugInformation("Remove", oldLines_IO[i]);
                    oldObjectsList.Remove(oldLines_IO[i]);
                }
                else
                {
                    if (oldLines_IO[i].Name != newLinearInput.Name)
                    {
                        oldLines_IO[i].Name = newLinearInput.Name;
                    }
                    newLines_IO.Remove((SystemElem)newLinearInput);
                }
            }
            if (newLines_IO.Count > 0)
            {
                // Leftover new children are moved under the stored element, because the new parent
                // object is not added to the stored list. Only Input, Output and Line children are
                // reparented; any other kind is appended with its ParentId unchanged.
                for (int i = 0; i < newLines_IO.Count; i++)
                {
                    if (newLines_IO[i] is Polon6000Input)
                    {
                        newLines_IO[i].ParentId = oldLinear.Id;
                    }
                    else if (newLines_IO[i] is Polon6000Output)
                    {
                        newLines_IO[i].ParentId = oldLinear.Id;
                    }
                    else if (newLines_IO[i] is Polon6000Line)
                    {
                        newLines_IO[i].ParentId = oldLinear.Id;
                    }
                }
                oldObjectsList.AddRange(newLines_IO);
            }
            oldLines_IO.Clear();
            newLines_IO.Clear();
        }

        /// <summary>
        /// Each helper returns a fresh list from the connector, filtered by type T and an exact
        /// ParentId, so removing from the result never changes the shared lists. The
        /// CentralChildren variants use the target's Id and therefore return direct children only.
        /// </summary>
        internal static List<T> GetFromOld_CentralChildrenObjects<T>() where T : SystemElem
        {
            return P6000ConfigurationUpdater_AppObjectConnector.GetObjects<T>(oldObjectsList, polonToConfigure.Id);
        }
        internal static List<T> GetFromOld_Objects<T>(long parentId) where T : SystemElem
        {
            return P6000ConfigurationUpdater_AppObjectConnector.GetObjects<T>(oldObjectsList, parentId);
        }
        internal static List<T> GetFromNew_CentralChildrenObjects<T>() where T : SystemElem
        {
            return P6000ConfigurationUpdater_AppObjectConnector.GetObjects<T>(newObjectsList, polonToConfigure.Id);
        }
        internal static List<T> GetFromNew_Objects<T>(long parentId) where T : SystemElem
        {
            return P6000ConfigurationUpdater_AppObjectConnector.GetObjects<T>(newObjectsList, parentId);
        }

        public static void LogDebugInformation(string text)
        {
        }
        public static void LogDebugInformation(string text, AppObject ob)
        {
        }

    }
}
