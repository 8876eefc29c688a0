/*
 * Reorders a flat list of application objects so that each Galaxy panel is followed by its own
 * elements in a fixed grouping. Objects that are neither a Galaxy nor an IGalaxyElement keep their
 * relative order. Galaxy elements are dropped from where they stood and re-added only under their
 * panel. Under each panel come the groups, each followed by its detectors, then the DCM modules,
 * each followed by its readers. After them come outputs, keypads, RIO modules and RF pilots, each
 * kind sorted by its own number.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    internal class GalaxySortElementsOtherThanDefault
    {
        private List<AppObject> orginalAppobjectList { get; set; }

        private List<AppObject> sortedAppObjects { get; set; }

        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy, and every later lookup reads
        /// from it.
        /// </summary>
        public GalaxySortElementsOtherThanDefault(List<AppObject> AppobjectListToSort)
        {
            orginalAppobjectList = AppobjectListToSort;
        }

        public List<AppObject> SortListForGalaxyElemnts()
        {
            List<AppObject> sotredAppObject = new List<AppObject>();
            orginalAppobjectList.ForEach(x =>//add default to the sorting
            {
                if (x is Galaxy)
                {
                    sotredAppObject.Add(x);
                    sotredAppObject.AddRange(SortedGalaxyElementList(x));
                }
                else if (!(x is IGalaxyElement))
                {
                    sotredAppObject.Add(x);
                }
            });

            sortedAppObjects = sotredAppObject;
            return sortedAppObjects;
        }

        private List<AppObject> SortedGalaxyElementList(AppObject x)
        {
            // Groups, DCM modules, outputs, keypads, RIO modules and RF pilots come only from
            // direct children of the panel, while detectors and readers are searched across the
            // whole list.
            var allGalaxyElemnts = FindChildren(x);

            //Assinging groups and detector to them           
            var groups = allGalaxyElemnts.FindAll(item => item is GalaxyGroup);
            // OrderBy is stable, so items with equal numbers keep their input order.
            var orderedGroups = groups.OrderBy(i => (i as GalaxyGroup).PartitionNb).ToList();
            var groupsAndDetectors = FindChildrenDetectorsToGroup(orderedGroups);

            //Assinging Dcm reader to its dcm Module            
            var dcmModules = allGalaxyElemnts.FindAll(item => item is GalaxyDCMModule);
            var orderedDcmModule = dcmModules.OrderBy(i => (i as GalaxyDCMModule).PartitionNb).ToList();
            var dcmModuleAndReaders = FindChildrenDCMReaderToModule(orderedDcmModule);

            groupsAndDetectors.AddRange(dcmModuleAndReaders);

            //Assigning the rest galaxy elemnts
            var galaxyElements = FindAllGalaxyElements(allGalaxyElemnts);

            groupsAndDetectors.AddRange(galaxyElements);

            return groupsAndDetectors;
        }

        private List<AppObject> FindAllGalaxyElements(List<AppObject> allmodules)
        {
            List<AppObject> allgalaxyElemnts = new List<AppObject>();

            var outputs = allmodules.FindAll(item => item is GalaxyOutput);
            var orderedOutput = outputs.OrderBy(i => (i as GalaxyOutput).Nb).ToList();
            allgalaxyElemnts.AddRange(orderedOutput);

            var keyPads = allmodules.FindAll(item => item is GalaxyKeypad);
            var orderedKeyPad = keyPads.OrderBy(i => (i as GalaxyKeypad).KeypadNb).ToList();
            allgalaxyElemnts.AddRange(orderedKeyPad);

            var rioModules = allmodules.FindAll(item => item is GalaxyRioModule);
            var orderedRioModules = rioModules.OrderBy(i => (i as GalaxyRioModule).RioNumber).ToList();
            allgalaxyElemnts.AddRange(orderedRioModules);

            var rfPilot = allmodules.FindAll(item => item is GalaxyRfPilot);
            var orderedRFPilot = rfPilot.OrderBy(i => (i as GalaxyRfPilot).UserID).ToList();
            allgalaxyElemnts.AddRange(orderedRFPilot);

            return allgalaxyElemnts;
        }

        private List<AppObject> FindChildrenDCMReaderToModule(List<AppObject> dcmModules)
        {
            List<AppObject> galaxyGroupAndDetectors = new List<AppObject>();

            dcmModules.ForEach(dcmModule =>
            {
                if (dcmModule is GalaxyDCMModule)
                {
                    galaxyGroupAndDetectors.Add(dcmModule);

                    // Readers are matched by partition number across the whole list, limited to
                    // those under the same panel as the module.
                    var dcmReaders = orginalAppobjectList.FindAll(z => z is GalaxyDCMReader && IsUnderSameParent(z, dcmModule)).ToList();
                    // A reader whose PartitionNb matches several modules under the same panel is
                    // added after each of them, and one matching none is left out.
                    var dcmReaderToDcmMoulde = dcmReaders.FindAll(dcmReader => (dcmReader as GalaxyDCMReader).PartitionNb == (dcmModule as GalaxyDCMModule).PartitionNb).ToList();
                    var orderedDcmReaderToDcmMoulde = dcmReaderToDcmMoulde.OrderBy(i => (i as GalaxyDCMReader).DcmModuleNb).ToList();

                    galaxyGroupAndDetectors.AddRange(orderedDcmReaderToDcmMoulde);
                }
            });
            return galaxyGroupAndDetectors;
        }

        private List<AppObject> FindChildrenDetectorsToGroup(List<AppObject> groups)
        {
            List<AppObject> galaxyGroupAndDetectors = new List<AppObject>();

            groups.ForEach(group =>
            {
                if (group is GalaxyGroup)
                {
                    galaxyGroupAndDetectors.Add(group);

                    // The same partition match applies to detectors, limited to those under the
                    // same panel as the group.
                    var detectors = orginalAppobjectList.FindAll(z => z is GalaxyDetector && IsUnderSameParent(z, group)).ToList();
                    // Likewise, a detector matching several groups' PartitionNb appears once per
                    // group, and one matching none is left out.
                    var detectorsToGroup = detectors.FindAll(detector => (detector as GalaxyDetector).PartitionNb == (group as GalaxyGroup).PartitionNb).ToList();
                    var orderedDetectorsToGroup = detectorsToGroup.OrderBy(i => (i as GalaxyDetector).DetectorNb).ToList();

                    galaxyGroupAndDetectors.AddRange(orderedDetectorsToGroup);
                }
            });
            return galaxyGroupAndDetectors;
        }

        private List<AppObject> FindChildren(AppObject parent)
        {
            // Only direct children count here; grandchildren are not followed.
            return orginalAppobjectList.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == parent.Id).ToList();
        }

        /// <summary>
        /// True when item, or any ancestor reached through ParentId, has the same ParentId as
        /// sibling. Example: take a group under panel 5 and a detector whose parent is module 9,
        /// which itself has ParentId 5. The detector's ParentId 9 differs, so the walk moves to
        /// module 9, whose ParentId is 5, and the result is true.
        /// </summary>
        private bool IsUnderSameParent(AppObject item, AppObject sibling)
        {
            var parentId = (sibling as SystemElem).ParentId;
            var current = item as SystemElem;
            // The loop is capped at Count plus one steps, so a parent cycle cannot loop forever.
            // It also ends with false once a ParentId resolves to nothing or to a non-SystemElem.
            for (int i = 0; current != null && i <= orginalAppobjectList.Count; i++)
            {
                if (current.ParentId == parentId)
                {
                    return true;
                }
                var child = current;
                current = orginalAppobjectList.Find(p => p.Id == child.ParentId) as SystemElem;
            }
            return false;
        }
    }
}
