/*
 * Keeps the state of the zones held by a Texecom object in step with the values read from it,
 * polling on a background thread. TexecomUpdaterTemplate owns the worker. Restart stops any
 * running worker, lets the derived class rebuild its state through Initialize, and starts a loop
 * that sleeps, calls UpdateWork and sleeps again while the connection reports connected.
 * TexecomZonesUpdater groups the sorted detector numbers into read requests, each spanning fewer
 * than 50 zone numbers. It reads every request once during Initialize, then one request per tick
 * in round-robin order. Bypass, tamper and alarm states are written onto the matching zones.
 */
using IntegrationsCommunication.Texecom;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TimeSpan = System.TimeSpan;

namespace Calsavex.NIS.Common
{
    public class TexecomUpdaterTemplate
    {
        #region types
        #endregion

        #region fields
        /// <summary>
        /// Null until the first start, so Stop before any Restart does nothing.
        /// </summary>
        private Thread updaterThread;
        protected Texecom texecom;
        protected TexecomCommands texecomCommands;
        /// <summary>
        /// Used both before the first UpdateWork call and between later ones.
        /// </summary>
        protected TimeSpan updateWorkerSleepTimeSpan;
        #endregion

        #region constructor
        public TexecomUpdaterTemplate(Texecom texecom, TexecomCommands texecomCommands, double seconds)
        {
            this.texecom = texecom;
            this.texecomCommands = texecomCommands;
            this.updateWorkerSleepTimeSpan = TimeSpan.FromSeconds(seconds);
        }
        #endregion

        #region methods
        /// <summary>
        /// Initialize runs on the calling thread after the old worker has ended and before the new
        /// one starts, so derived state is rebuilt before the new loop reads it.
        /// </summary>
        internal void Restart()
        {
            StopUpdateWorkerThread();
            Initialize();
            StartUpdateWorkerThread();
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        internal void Stop()
        {
            StopUpdateWorkerThread();
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private void StopUpdateWorkerThread()
        {
            if (updaterThread != null && updaterThread.IsAlive)
            {
                updaterThread.Abort();
                // Join blocks the caller until the worker has ended, so Restart's Initialize never
                // runs while an UpdateWork call is still in progress.
                updaterThread.Join();
            }
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private void StartUpdateWorkerThread()
        {
            updaterThread = new Thread(UpdateWorker);
            // As a background thread, the worker does not keep the process alive.
            updaterThread.IsBackground = true;
            updaterThread.Start();
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected virtual void Initialize()
        { }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private void UpdateWorker()
        {
            // The first wait comes before any tick, so the first batch read happens one interval
            // after Initialize's full read.
            Thread.Sleep(updateWorkerSleepTimeSpan);
            // IsConnected is checked only between ticks. Once it is false the loop ends and the
            // thread exits, and only a later Restart starts a new worker.
            while (texecom.IsConnected)
            {
                UpdateWork();
                Thread.Sleep(updateWorkerSleepTimeSpan);
            }
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected virtual void UpdateWork()
        { }
        #endregion
    }
    /////////////////////////////////////////////////////////////////////////////////////////////////
    public class TexecomZonesUpdater: TexecomUpdaterTemplate
    {
        #region types
        #endregion

        #region fields
        /// <summary>
        /// One entry per read request, in ascending zone order; updateZonesCounter indexes into it.
        /// </summary>
        private List<ReadZoneStatusCommandParameters> readZoneStatusCommandsParameters;
        /// <summary>
        /// Configured detector numbers, ascending.
        /// </summary>
        private List<int> allZonesNb;
        /// <summary>
        /// Number of read requests; the round-robin counter wraps to zero at this value.
        /// </summary>
        private int allrequestNumber;
        /// <summary>
        /// Index of the next request that UpdateWork reads.
        /// </summary>
        private int updateZonesCounter;
        #endregion

        #region properties
        #endregion

        #region constructor
        public TexecomZonesUpdater(Texecom texecom, TexecomCommands texecomCommands, double seconds) :
            base(texecom, texecomCommands, seconds)
        { }
        #endregion

        #region methods

        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void Initialize()
        {
            // Sorting is required because batching collects following numbers with TakeWhile and
            // assumes they ascend.
            allZonesNb = texecom.Zones.Select(x => x.DetectorNb).OrderBy(x => x).ToList();

            // With no zones nothing is built, and UpdateWork then skips every tick by the same
            // check.
            if (allZonesNb.Count > 0)
            {
                SetReadZoneStatusRequestsParameters(allZonesNb);
                // A full read before the worker starts gives every zone a state before the partial
                // round-robin reads begin.
                UpdateAllZones();
                updateZonesCounter = 0;
                allrequestNumber = readZoneStatusCommandsParameters.Count;
            }
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        protected override void UpdateWork()
        {
            if (allZonesNb.Count > 0)
            {
                List<ZoneStatus> zonesStatus = GetZonesStatus(updateZonesCounter);
                UpdateZones(zonesStatus);
                updateZonesCounter++;
                // With three requests the reads go 0, 1, 2, 0, 1, and so on.
                if (updateZonesCounter == allrequestNumber)
                    updateZonesCounter = 0;
            }
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private void SetReadZoneStatusRequestsParameters(List<int> zonesNb)
        {
            bool allZonesReadRequestsCreated = false;
            int maxZonesPerRequest = 50;

            int i = 0;
            readZoneStatusCommandsParameters = new List<ReadZoneStatusCommandParameters>();

            while (!allZonesReadRequestsCreated)
            {
                // Requires a non-empty list; Initialize calls this only when Count > 0.
                int startZone = zonesNb[i];

                // For zones [1, 2, 40, 60, 130], the first pass takes 1, 2, 40 and stops at 60
                // because 60 is not below 51.
                List<int> zonesRange = zonesNb.Skip(i).TakeWhile(item => item < startZone + maxZonesPerRequest).ToList();

                // Holds the last zone number of the batch, not an index, and is then looked up
                // with IndexOf.
                int lastIndexOfZonesRange = zonesRange.Last();

                ReadZoneStatusCommandParameters readZoneStatusCommandParameters = new ReadZoneStatusCommandParameters(zonesRange);
                readZoneStatusCommandsParameters.Add(readZoneStatusCommandParameters);

                // In the example, IndexOf(40) + 1 = 3, so the next batch starts at 60 and holds
                // only 60. The one after holds 130, leaving i equal to Count (5).
                i = zonesNb.IndexOf(lastIndexOfZonesRange) + 1;

                if (i == zonesNb.Count)
                {
                    allZonesReadRequestsCreated = true;
                    break;
                }
            }
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private List<ZoneStatus> GetAllZonesStatus()
        {
            List<ZoneStatus> allZonesStatus = new List<ZoneStatus>();

            for (int i = 0; i < readZoneStatusCommandsParameters.Count; i++)
                allZonesStatus.AddRange(GetZonesStatus(i));

            return allZonesStatus;
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private List<ZoneStatus> GetZonesStatus(int requestIndex)
        {
            List<ZoneStatus> zonesStatus = new List<ZoneStatus>();

            ReadZoneStatusCommandParameters readZoneStatusCommandParameters = readZoneStatusCommandsParameters[requestIndex];
            List<ZoneStatus> zoneStatus = texecomCommands.ReadZoneStatus(
                readZoneStatusCommandParameters.StartZone,
                readZoneStatusCommandParameters.NumberOfZones,
                false,
                null);

            // A null read gives an empty list, so that tick updates no zones.
            if (zoneStatus == null)
                return zonesStatus;

            zonesStatus.AddRange(zoneStatus);

            // Keeps only statuses whose number is a configured detector number, dropping any other
            // zone returned within the requested range.
            return zonesStatus.Where(item => allZonesNb.Contains(item.ZoneNumber)).ToList();
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private void UpdateZones(List<ZoneStatus> zonesStatus)
        {
            foreach (ZoneStatus zoneStatus in zonesStatus)
            {
                // Statuses with no matching zone are skipped.
                TexecomZone texecomZone = texecom.Zones.FirstOrDefault(x => x.DetectorNb == zoneStatus.ZoneNumber);
                if (texecomZone != null)
                {
                    TexecomStatesHelper.SetState(texecomZone, State.bypass, zoneStatus.IsBypassed);
                    TexecomStatesHelper.SetState(texecomZone, State.sabotage, zoneStatus.IsTamper);
                    
                    // The alarm state depends on the status, whether all of the zone's partitions
                    // are armed, and the zone type.
                    bool isInAlarm = TexecomStatesHelper.IsInAlarm(zoneStatus, texecomZone.AllPartitionsAreArmed, texecomZone.ZoneType);

                    TexecomStatesHelper.SetState(texecomZone, State.alarm, isInAlarm);
                }
            }
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private void UpdateAllZones()
        {
            List<ZoneStatus> zonesStatus = GetAllZonesStatus();
            UpdateZones(zonesStatus);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        #endregion
    }
}
