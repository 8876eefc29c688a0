/*
 * Reads the zones, partitions, outputs and expanders of a connected Integra panel one index at a
 * time and turns accepted replies into application objects added to NewElements. Update picks the
 * 256-index or 128-index variant from the panel type, then runs the four reads in a fixed order
 * and stops at the first one that fails. Each read sends one request per index through the shared
 * IntegraEthn connection, checks the connection and the caller's isActive flag before every
 * request, and reports progress within its own quarter of 0 to 100. Existing objects under
 * DeviceId are renamed and reused rather than created again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calsavex.NIS.Common
{
    public class SatelConfigurationUpdater : DeviceConfigurationUpdater
    {
        /// <summary>
        /// Connection used for every request; Update and each read loop check IsConnected before
        /// sending.
        /// </summary>
        private IntegraEthn IntegraEthm;
        /// <summary>
        /// Panel type text; only the exact string Integra 256 selects the 256-index zone and output
        /// reads.
        /// </summary>
        private string CentralType;

        public SatelConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id,IntegraEthn integraEthm,string centralType) : base(newElements, progressReporter, id) 
        {
            this.IntegraEthm = integraEthm;
            this.CentralType = centralType;
        }

        /// <summary>
        /// Returns false at once when the connection is down; otherwise it returns the result of
        /// the chosen read sequence.
        /// </summary>
        public override bool Update(ref bool isActive, ref string message)
        {
            if (IntegraEthm.IsConnected) 
            {
                // An exact, case-sensitive match; any other value, including null, takes the
                // 128-index path.
                if(CentralType =="Integra 256")
                    return ReadDevicesv256(ref isActive);
                else return ReadDevices(ref isActive);
            }
            else return false;
        }

        /// <summary>
        /// Zones, partitions, outputs and expanders run in that order; the nested ifs stop at the
        /// first read that returns false, so a failed zone read skips the rest. Partitions and
        /// expanders are read the same way for both panel types.
        /// </summary>
        private bool ReadDevicesv256(ref bool isActive)
        {
            if (ReadZonesv256(ref isActive)) 
                if(ReadPartitions(ref isActive)) 
                    if(ReadOutputsv256(ref isActive)) 
                        if(ReadExpanders(ref isActive)) return true;
            return false;
        }

        /// <summary>
        /// Same order as ReadDevicesv256 but with the 128-index zone and output reads.
        /// </summary>
        private bool ReadDevices(ref bool isActive)
        {
            if (ReadZones(ref isActive))
                if (ReadPartitions(ref isActive))
                    if (ReadOutputs(ref isActive))
                        if (ReadExpanders(ref isActive)) return true;
            return false;
        }

        /// <summary>
        /// Requests zones 1 to 256. A null reply, a lost connection or a cleared isActive flag ends
        /// the read with false, and objects added for earlier zones stay in NewElements.
        /// </summary>
        private bool ReadZonesv256(ref bool isActive)
        {
            for (int index = 1; index <= 256; index++)
            {
                if (IntegraEthm.IsConnected & isActive)
                {
                    byte[] buf = IntegraEthm.SendAndReadAswer(IntegraProtocol.ReadZone(index), "ReadZonesv256", false);
                    if (buf != null)
                    {
                        CheckAndAddDetector(buf);
                        // Zones fill the first quarter of the progress range with integer division
                        // at each step: index 128 gives 100*128/256 = 50, then 50/4 = 12, and
                        // index 256 gives 25.
                        int progress = (100 * index / 256 / 4);
                        ProgressReporter(progress);
                    }
                    else return false;
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// The 128-zone variant; a non-null reply is passed on even when it is not a zone record,
        /// since CheckAndAddDetector filters by type byte and length.
        /// </summary>
        private bool ReadZones(ref bool isActive)
        {
            for (int index = 1; index <= 128; index++)
            {
                if (IntegraEthm.IsConnected & isActive)
                {
                    byte[] buf = IntegraEthm.SendAndReadAswer(IntegraProtocol.ReadZone(index), "ReadZones", false);
                    if (buf != null)
                    {
                        CheckAndAddDetector(buf);
                        int progress = (100 * index / 128 / 4);
                        ProgressReporter(progress);
                    }
                    else return false;
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Reads partitions 1 to 32 for either panel type, with the same stop rules as the zone
        /// reads.
        /// </summary>
        private bool ReadPartitions(ref bool isActive)
        {
            var temp = new byte[] { 0xee, 0x00, 0x00 };
            for (int index = 1; index <= 32; index++)
            {
                if (IntegraEthm.IsConnected & isActive)
                {
                    temp[2] = (byte)index;
                    byte[] buf = IntegraEthm.SendAndReadAswer(IntegraProtocol.ReadPartition(index), "ReadPartitions", false);
                    if (buf != null)
                    {
                        CheckAndAddPartition(buf);
                        // Partitions occupy 25 to 50: index 1 gives 100/32 = 3, 3/4 = 0, plus 25;
                        // index 32 gives 50.
                        int progress = (100 * index / 32 / 4) + 25;
                        ProgressReporter(progress);
                    }
                    else return false;
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Reads outputs 1 to 256. Unlike the zone reads, a non-null reply whose byte 3 is not 0x04
        /// is skipped and the loop goes on; only a null reply aborts. Reading buf[3] needs a reply
        /// of at least four bytes.
        /// </summary>
        private bool ReadOutputsv256(ref bool isActive)
        {
            var temp = new byte[] { 0xee, 0x04, 0x00 };
            for (int index = 1; index <= 256; index++)
            {
                if (IntegraEthm.IsConnected & isActive)
                {
                    byte[] buf = IntegraEthm.SendAndReadAswer(IntegraProtocol.ReadOutput(index), "ReadOutputsv256", false);
                    if (buf != null && buf[3] == 0x04)
                    {
                        CheckAndAddOutput(buf);
                    }
                    else if (buf == null) return false;
                    // Outputs occupy 50 to 75; progress is reported for skipped indexes too, so
                    // the last index reaches 75.
                    int progress = (100 * index / 256 / 4) + 50;
                    ProgressReporter(progress);
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// The 128-output variant passes every non-null reply on and leaves the type check to
        /// CheckAndAddOutput; progress is reported only for non-null replies.
        /// </summary>
        private bool ReadOutputs(ref bool isActive)
        {
            for (int index = 1; index <= 128; index++)
            {
                if (IntegraEthm.IsConnected & isActive)
                {
                    byte[] buf = IntegraEthm.SendAndReadAswer(IntegraProtocol.ReadOutput(index), "ReadOutputs", false);
                    if (buf != null)
                    {
                        CheckAndAddOutput(buf);
                        int progress = (100 * index / 128 / 4) + 50;
                        ProgressReporter(progress);
                    }
                    else return false;
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Requests the 64 expander indexes 129 to 192, skipping replies whose byte 3 is not 0x03
        /// and aborting only on a null reply.
        /// </summary>
        private bool ReadExpanders(ref bool isActive)
        {
            for (int index = 129; index <= 192; index++)
            {
                if (IntegraEthm.IsConnected & isActive)
                {
                    byte[] buf = IntegraEthm.SendAndReadAswer(IntegraProtocol.ReadExpander(index), "ReadExpanders", false);
                    if (buf!= null && buf[3] == 0x03)
                    {
                        CheckAndAddExpander(buf);
                    }
                    else if (buf == null) return false;
                    // The offset index - 129 runs from 0 to 63 and is divided by 63, so index 129
                    // gives 75 and index 192 gives 100*63/63/4 + 75 = 100.
                    int progress = (100 * (index - 129) / 63 / 4) + 75;
                    ProgressReporter(progress);
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts only replies of at least 27 bytes whose byte 3 is 0x05. Byte 4 gives the number,
        /// byte 5 the reaction type, bytes 6 to 21 the 16-byte name (decoded with Encoding.Default
        /// and trimmed) and byte 22 the partition.
        /// </summary>
        private void CheckAndAddDetector(byte[] buf)
        {
            if (buf != null && buf.Length >= 0x1b && buf[3] == 0x05)
            {
                int detectorNb = buf[4];
                // A number byte of 0 is taken as 256 (0x100), the highest index ReadZonesv256
                // requests.
                if (detectorNb == 0) 
                    detectorNb = 0x100;

                int partitionNb = buf[22];
                string detektorName = Encoding.Default.GetString(buf, 6, 16).Trim();
                // Looks among the existing children of DeviceId for a Detector with the same
                // number; a match keeps its identity and only its name, partition and reaction
                // type change. New and updated objects are both added to NewElements.
                AppObject ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(DeviceId).Where(ob => ob is Detector && (ob as Detector).DetectorNb == detectorNb).FirstOrDefault();
                if (ao == null) ao = new IntegraDetector(detektorName, DeviceId, detectorNb, partitionNb);
                else
                {
                    ao.Name = detektorName;
                    (ao as IntegraDetector).PartitionNb = partitionNb;
                }
                (ao as IntegraDetector).ReactionType = buf[5];
                NewElements.Add(ao);
            }
        }

        /// <summary>
        /// Accepts replies whose byte 3 is 0x00 and that have at least 26 bytes; byte 4 is the
        /// partition number and bytes 6 to 21 the name. No 0-to-256 mapping is applied, since only
        /// partitions 1 to 32 are requested.
        /// </summary>
        private void CheckAndAddPartition(byte[] buf)
        {
            if (buf != null && buf[3] == 0x00 && buf != null && buf.Length >= 0x1a)
            {
                int partitionNb = buf[4];
                string name = Encoding.Default.GetString(buf, 6, 16).Trim();
                AppObject ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(DeviceId).Where(ob => ob is Partition && (ob as Partition).PartitionNb == partitionNb).FirstOrDefault();
                if (ao == null) ao = new IntegraPartition(name, DeviceId, partitionNb);
                else ao.Name = name;
                NewElements.Add(ao);
            }
        }

        /// <summary>
        /// Accepts replies whose byte 3 is 0x04, with at least 26 bytes and a non-zero byte 5; byte
        /// 5 is stored as Function, so outputs whose byte 5 is zero are never added. A number byte
        /// of 0 is taken as 256.
        /// </summary>
        private void CheckAndAddOutput(byte[] buf)
        {
            if (buf != null && buf[3] == 0x04 && buf != null && buf.Length >= 0x1a && buf[5] != 0)
            {
                int outputNb = buf[4];
                if (outputNb == 0) outputNb = 0x100;
                string name = Encoding.Default.GetString(buf, 6, 16).Trim();
                AppObject ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(DeviceId).Where(ob => ob is Output && (ob as Output).Nb == outputNb).FirstOrDefault();
                if (ao == null) ao = new IntegraOutput(name, outputNb, DeviceId);
                else ao.Name = name;
                (ao as IntegraOutput).Function = buf[5];
                NewElements.Add(ao);
            }
        }

        /// <summary>
        /// Accepts replies whose byte 3 is 0x03 and that have at least 26 bytes. The door number is
        /// byte 4 minus 0x81, so 0x81 gives 0 and 0x85 gives 4.
        /// </summary>
        private void CheckAndAddExpander(byte[] buf)
        {
            if (buf != null && buf[3] == 0x03 && buf != null && buf.Length >= 0x1a)
            {
                int expnaderNb = buf[4] - 0x81;
                int expanderType = buf[5];
                string name = Encoding.Default.GetString(buf, 6, 16).Trim();
                // Only the type codes 8, 9, 10, 11, 17, 19 and 20 become IntegraDoor objects;
                // replies of any other type are read but not added.
                if (expanderType == 10 || expanderType == 11 || expanderType == 8 || expanderType == 9 || expanderType == 17 || expanderType == 19 || expanderType == 20)
                {
                    // An existing IntegraDoor with the same DoorNb is renamed and reused instead
                    // of being created again.
                    AppObject ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(DeviceId).Where(ob => ob is IntegraDoor && (ob as IntegraDoor).DoorNb == expnaderNb).FirstOrDefault();
                    if (ao == null) ao = new IntegraDoor(name, DeviceId, expnaderNb);
                    else ao.Name = name;
                    NewElements.Add(ao);
                }
            }
        }
    }
}
