/*
 * Rebuilds the child elements of a DSC Neo panel from the configuration the panel reports. Update
 * reads that configuration only while the panel is connected. It then fills the inherited
 * NewElements list with partitions first and zones second. Any existing child of DeviceId with the
 * same number is reused, so that object keeps its identity and only takes the new name. Inactive
 * partitions and zones of type None are left out of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;

namespace Calsavex.NIS.Common
{
    public class DscNeoConfigurationUpdater : DeviceConfigurationUpdater
    {

        #region Fields

        private DSCNEO DscNeo;

        #endregion

        public DscNeoConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, DSCNEO dscNeo)
            : base(newElements, progressReporter, id)
        {
            DscNeo = dscNeo;
        }

        public override bool Update(ref bool isActive, ref string message)
        {
            // When the panel is not connected, nothing is read and the result is false.
            return DscNeo.IsConnected && ReadDevices(ref isActive);
        }

        private bool ReadDevices(ref bool isActive)
        {
            // A null configuration means the read failed; in that case nothing is added to
            // NewElements and false is returned.
            SystemConfiguration config = DscNeo.readConfiguration(ProgressReporter);
            
            if (config != null)
            {
                getPartition(config);
                getZone(config);

                return true;
            }
            else
            {
                return false;
            }
        }

        

        private void getZone(SystemConfiguration configuration)
        {
            foreach (var zoneConfiguration in configuration.Zones)
            {
                if (zoneConfiguration.Type != ZoneType.None)
                {
                    // Finds an existing detector among the panel's children by zone number, e.g.
                    // zone 7 matches the DscNeoDetector whose DetectorNb is 7; FirstOrDefault
                    // gives null when there is none, and a new detector is created.
                    AppObject dscNeoDetector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(DeviceId).Where(ob => ob is DscNeoDetector && ((ob as DscNeoDetector)).DetectorNb == zoneConfiguration.Number).FirstOrDefault();

                    if (dscNeoDetector == null)
                    {
                        dscNeoDetector = new DscNeoDetector(zoneConfiguration.Name, DeviceId, zoneConfiguration.Number);
                    }
                    else
                    {
                        dscNeoDetector.Name = zoneConfiguration.Name;
                    }

                    (dscNeoDetector as DscNeoDetector).Partitions = zoneConfiguration.PartitionList;
                    // Both reused and new detectors are added, each carrying the partition list
                    // just taken from the panel in place of its old one.
                    NewElements.Add(dscNeoDetector);
                }
            }
        }

        private void getPartition(SystemConfiguration configuration)
        {
            foreach (var partConfiguration in configuration.Partitions)
            {
                if (partConfiguration.IsActive)
                {
                    // The lookup accepts any Partition child with the same number, while a missing
                    // one is created as a DscNeoPartition.
                    AppObject dscNeoPartition = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(DeviceId).Where(ob => ob is Partition && ((ob as Partition)).PartitionNb == partConfiguration.Number).FirstOrDefault();

                    if (dscNeoPartition == null)
                    {
                        dscNeoPartition = new DscNeoPartition(partConfiguration.Name, DeviceId, partConfiguration.Number);
                    }
                    else
                    {
                        dscNeoPartition.Name = partConfiguration.Name;
                    }
                    NewElements.Add(dscNeoPartition);
                }
            }
        }
    }
}
