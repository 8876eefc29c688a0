/*
 * Builds the object list for a Texecom panel during device configuration. Update reads zone
 * information in blocks of 16 and reports progress along the way. Only if the number of zones
 * returned equals the panel's ZonesNumber does it append objects to NewElements: one TexecomZone
 * per used zone, one TexecomPartition per distinct partition those zones refer to, and eight
 * PC-controlled outputs. Otherwise it returns false and adds nothing.
 */
namespace Calsavex.NIS.Common
{
    using System.Collections.Generic;
    using System.Linq;
    using IntegrationsCommunication.Texecom;



    public class TexecomConfigurationUpdater : DeviceConfigurationUpdater
    {
        TexecomControlPanel TexecomControlPanel;
        TexecomCommands TexecomCommands;

        public TexecomConfigurationUpdater(List<AppObject> newElements,
                                           progressReportDel progressReporter,
                                           long id,
                                           TexecomCommands texecomCommands,
                                           TexecomControlPanel texecomControlPanel) : base(newElements, progressReporter, id)
        {
            TexecomCommands = texecomCommands;
            TexecomControlPanel = texecomControlPanel;
        }

        public override bool Update(ref bool isActive, ref string message)
        {
            var totalZones = TexecomControlPanel.ZonesNumber;
            var allZones = QueryAllZones(totalZones);

            // A short read, for example after a failed block, returns false with NewElements left
            // untouched.
            if (allZones.Count == totalZones)
            {
                var usedZones = allZones.FindAll(x => x.ZoneType != TexecomZoneType.notUsed);
                var detectors = GetTexecomZones(usedZones);
                NewElements.AddRange(detectors);

                // Partitions are derived only from used zones, so a partition referenced by no
                // used zone is not created.
                var partitionsNumbers = GetUsedPartitionsNumbers(usedZones);
                var partitions = GetTexecomPartitions(partitionsNumbers);
                NewElements.AddRange(partitions);

                // Outputs are added whenever the zone read succeeds, independent of the zones
                // found.
                var pcControlledOutputs = GetTexecomOutputs();
                NewElements.AddRange(pcControlledOutputs);

                return true;
            }
            return false;

        }

        private int GetPercentsToReport(int request, int allRequests)
        {
            // Scales block progress into 0–90 with integer division. For example, block 3 of 4
            // gives 300/4=75, then 75*90/100=67; the last block gives 90. The 95 report after the
            // blocks comes from QueryAllZones.
            return (request * 100) / allRequests * 90 / 100;
        }

        private List<ZoneInformation> QueryAllZones(int zonesCount)
        {
            var readZoneCount = 0;
            // Full blocks of 16 are read first. For example, 40 zones give two blocks (zones 1–16
            // and 17–32), and then a remainder of 8 zones starting at 33.
            var parts = zonesCount / 16;
            var queriedZones = new List<ZoneInformation>();
            
            for (int i = 0; i < parts; i++)
            {
                var newQueriedZones = TexecomCommands.QueryZone(i * 16 + 1, 16, false, null);
                if (newQueriedZones != null)
                {
                    readZoneCount += 16;
                    var percentsToReport = GetPercentsToReport(i + 1, parts);
                    ProgressReporter.Invoke(percentsToReport);
                    queriedZones.AddRange(newQueriedZones);
                }
                else
                {
                    // A null block stops reading and returns what was gathered so far, without the
                    // 95 report, so Update sees a count mismatch.
                    return queriedZones;
                }
            }

            // Reads the remainder when the zone count is not a multiple of 16; a null result
            // leaves the list short.
            if (zonesCount != readZoneCount)
            {
                int totalZonestToGet = zonesCount - readZoneCount;
                List<ZoneInformation> newQueriedZones = TexecomCommands.QueryZone(readZoneCount + 1, totalZonestToGet, false, null);
                if (newQueriedZones != null)
                {
                    queriedZones.AddRange(newQueriedZones);
                }

            }

            ProgressReporter.Invoke(95);
            return queriedZones;
        }

        private List<int> GetUsedPartitionsNumbers(List<ZoneInformation> usedZones)
        {
            List<int> partitions = new List<int>();
            foreach (ZoneInformation item in usedZones)
            {
                partitions.AddRange(item.Partitions);
            }
            // Each zone can list several partitions; Distinct merges them. For example, zones in
            // [1,2] and [2,3] yield [1,2,3].
            return partitions.Distinct().ToList();
        }

        private List<TexecomZone> GetTexecomZones(List<ZoneInformation> zonesInformation)
        {
            List<TexecomZone> zonesList = new List<TexecomZone>();

            foreach (var zoneInformation in zonesInformation)
            {
                // Names use the translated "Detector" text followed by the zone number.
                var zone = new TexecomZone(string.Format("{0} {1}", Translation.dictionary.Instance["Detector"], zoneInformation.ZoneNumber), DeviceId, zoneInformation);
                zonesList.Add(zone);
            }

            return zonesList;

        }

        private List<TexecomPartition> GetTexecomPartitions(List<int> partitionsNumbers)
        {
            List<TexecomPartition> partitionsList = new List<TexecomPartition>();

            foreach (var partitionNumber in partitionsNumbers)
            {
                var partition = new TexecomPartition(string.Format("{0} {1}", Translation.dictionary.Instance["Area"], partitionNumber), DeviceId, partitionNumber);
                partitionsList.Add(partition);
            }
            return partitionsList;
        }

        private List<TexecomOutput> GetTexecomOutputs()
        {
            List<TexecomOutput> outputsList = new List<TexecomOutput>();

            // Always exactly eight outputs, numbered 1 to 8, independent of the panel.
            for (int i = 1; i <= 8; i++)
            {
                var output = new TexecomOutput(string.Format("{0} {1}", Translation.dictionary.Instance["PCControlledOutput"], i), i, DeviceId);
                outputsList.Add(output);
            }
            return outputsList;
        }
    }
}
