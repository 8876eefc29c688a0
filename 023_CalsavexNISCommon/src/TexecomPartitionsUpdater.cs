/*
 * Periodic updater that syncs Texecom partition states on Initialize and on every UpdateWork. Each
 * pass makes two partition output status reads. The first marks alarm on partitions that have any
 * flag set and clears alarm on the zones of every other partition. The second drives the armed,
 * not-ready, exit-delay and entry-delay states. Each read is applied independently, so a null
 * reply skips only its own part.
 */
using IntegrationsCommunication.Texecom;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    public class TexecomPartitionsUpdater : TexecomUpdaterTemplate
    {
        public TexecomPartitionsUpdater(Texecom texecom, IntegrationsCommunication.Texecom.TexecomCommands texecomCommands, double seconds)
                                : base(texecom, texecomCommands, seconds)
        {

        }

        protected override void UpdateWork()
        {
            UpdatePartitions();
        }

        protected override void Initialize()
        {
            UpdatePartitions();
        }

        private void UpdatePartitions()
        {
            int partition1Nb = 0;
            int partition15Nb = 15;
            // Both reads are made before either result is used.
            var partitionsStatus = texecomCommands.ReadPartitionOutputStatus(partition1Nb, 15, false, null);
            var partitions15StatusArmAndDeley = texecomCommands.ReadPartitionOutputStatus(partition15Nb, 11, false, null);
            if (partitionsStatus != null)
            {
                List<int> partitionsWithAnyFlag = partitionsStatus.PartitionsWithAnyFlag;
                TexecomStatesHelper.SetStateForPartitions(partitionsWithAnyFlag, texecom.Partitions, State.alarm);
                // Partitions absent from the any-flag list have alarm disabled on their zones, not
                // on the partitions themselves.
                TexecomStatesHelper.DisableStateForZones(texecom.Partitions.Select(x=>x.PartitionNb).ToList()
                                                                                  .Except(partitionsWithAnyFlag).ToList(), texecom.Zones, State.alarm);
            }
            
            if (partitions15StatusArmAndDeley != null)
            {
                List<int> partitionsWithArmFlag = partitions15StatusArmAndDeley[TexecomPartitionOutputFlag.Armed];
                TexecomStatesHelper.SetStateForPartitions(partitionsWithArmFlag, texecom.Partitions, State.armed);
                // Armed is applied both to the flagged partitions and to their zones.
                TexecomStatesHelper.SetStateForZones(partitionsWithArmFlag, texecom.Zones, State.armed);

                List<int> partitionsWithReadyFlag = partitions15StatusArmAndDeley[TexecomPartitionOutputFlag.Ready];
                // notReady is applied to partitions missing from the Ready list. For example,
                // partitions 1, 2 and 3 with Ready [1,3] mark only partition 2.
                TexecomStatesHelper.SetStateForPartitions(texecom.Partitions.Select(x => x.PartitionNb).ToList().Except(partitionsWithReadyFlag).ToList(), texecom.Partitions, State.notReady);

                List<int> partitionsWithExitDelayFlag = partitions15StatusArmAndDeley[TexecomPartitionOutputFlag.ExitDelay];
                TexecomStatesHelper.SetStateForPartitions(partitionsWithExitDelayFlag, texecom.Partitions, State.exitDelay);

                List<int> partitionsWithEntryDelayFlag = partitions15StatusArmAndDeley[TexecomPartitionOutputFlag.EntryDelay];
                TexecomStatesHelper.SetStateForPartitions(partitionsWithEntryDelayFlag, texecom.Partitions, State.entryDelay);
            }
        }
    }
}
