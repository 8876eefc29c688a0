/*
 * Tracks Bellarel point faults as status records and turns them into add and remove trouble
 * events. BellarelTroubleStatusInfo identifies a fault by device number, point number, description
 * type and trouble kind, and two records with that identity but a different Status count as
 * opposites. The cache adds each new record to the active list of its base class, but fires an add
 * event only when no opposite record is already listed. On restore it looks up the opposite first,
 * then drops the relevant entries, and fires remove only if an opposite was found.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.Bellarel
{
    using Calsavex.NIS.Common.DeviceTrouble;
    using System;
    using System.Linq;
    using Translation;
    using global::Bellarel.Enums;

    /// <summary>
    /// One fault state of a Bellarel point, identified by device, point, type and trouble kind.
    /// </summary>
    public class BellarelTroubleStatusInfo : ITroubleStatus
    {
        public BellarelTroubleStatus Status { get; private set; }

        public BellarelDescriptionEnum Type { get; private set; }

        public BellarelTrouble Trouble { get; private set; }

        public int PointNr { get; private set; }

        public int deviceNr { get; private set; }

        /// <summary>
        /// Only the Trouble status counts as an active fault; any other BellarelTroubleStatus value
        /// reads as inactive.
        /// </summary>
        public bool IsDamageActive
        {
            get
            {
                return Status == BellarelTroubleStatus.Trouble;
            }
        }

        public string Description
        {
            get
            {
                return EnumHelper.Description(Trouble);
            }
        }

        public BellarelTroubleStatusInfo(BellarelTroubleStatus st, BellarelDescriptionEnum d, int device, int point, BellarelTrouble t)
        {
            this.Status = st;
            this.Type = d;
            this.deviceNr = device;
            this.PointNr = point;
            this.Trouble = t;
        }

        /// <summary>
        /// True when compare has the same identity that IsSimilar checks but a different Status,
        /// e.g. a Trouble record and a non-Trouble record for device 1, point 4, with the same type
        /// and trouble kind.
        /// </summary>
        public bool IsCorrespondentOpposite(BellarelTroubleStatusInfo compare)
        {
            if (IsSimilar(compare))
            {
                if (Status != compare.Status)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Identity check: device number, trouble kind, type and point number must all match.
        /// Status is ignored, and a status of any other type gives false.
        /// </summary>
        public bool IsSimilar(ITroubleStatus status)
        {
            if (status is BellarelTroubleStatusInfo)
            {
                BellarelTroubleStatusInfo info = (BellarelTroubleStatusInfo)status;
                if (info.deviceNr == this.deviceNr)
                {
                    if (info.Trouble == this.Trouble)
                    {
                        if (info.Type == this.Type)
                        {
                            if (info.PointNr == this.PointNr)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }

    class BellarelTroubleStatusCache : DeviceTroubleStatusCache
    {
        /// <summary>
        /// Compares name with the translated description of each sabotage trouble, so name must be
        /// the text from the translation dictionary, not the enum member name.
        /// </summary>
        public bool IsSabotageTrouble(string name)
        {
            return GetSabotageTroubles().Any(x => Translation.dictionary.Instance[EnumHelper.Description(x)] == name);
        }

        public BellarelTrouble[] GetSabotageTroubles()
        {
            return new BellarelTrouble[] { BellarelTrouble.GeneralDeviceAlarm, BellarelTrouble.Open };
        }

        public BellarelTrouble[] GetCriticalDiagnostic()
        {
            // The critical diagnostics a device, its heads or its summary frame report.
            return new BellarelTrouble[] { BellarelTrouble.CriticalDiagnostic, BellarelTrouble.CriticalHeadDiagnostic, BellarelTrouble.AnyCriticalDiagAlarmActive };
        }

        /// <summary>
        /// Records already on the list are ignored. The opposite lookup decides whether to fire: if
        /// an opposite record is already listed, the new one is still added but no add event is
        /// raised.
        /// </summary>
        protected override void HandleNewTrouble(ITroubleStatus arg)
        {
            if (arg is BellarelTroubleStatusInfo)
            {
                BellarelTroubleStatusInfo status = (BellarelTroubleStatusInfo)arg;
                if (!checkIfElementIsOnTheList(status))
                {
                    bool raiseEvent = false;
                    raiseEvent = getOppositeElement(status) == null;
                    active.Add(status);
                    if (raiseEvent)
                    {
                        fireEvent(TroubleAction.add, status.Description);
                    }
                }
            }
        }

        protected override void handleRestoreTrouble(ITroubleStatus arg)
        {
            if (arg is BellarelTroubleStatusInfo)
            {
                BellarelTroubleStatusInfo status = (BellarelTroubleStatusInfo)arg;
                // The lookup runs before removeAllRelevantTrouble, so it sees the active list as
                // it stood before that call.
                BellarelTroubleStatusInfo opposite = getOppositeElement(status);
                removeAllRelevantTrouble(status);
                // The remove event is raised only when an opposite record was listed; a restore
                // with no listed counterpart fires nothing.
                if (opposite != null)
                {
                    fireEvent(TroubleAction.remove, status.Description);
                }
            }
        }

        /// <summary>
        /// Linear scan of the active list that keeps the first matching Bellarel record and skips
        /// entries of other types. Returns null when nothing matches.
        /// </summary>
        private BellarelTroubleStatusInfo getOppositeElement(BellarelTroubleStatusInfo status)
        {
            BellarelTroubleStatusInfo opposite = null;
            foreach (ITroubleStatus el in active)
            {
                if (opposite == null)
                {
                    BellarelTroubleStatusInfo v = el as BellarelTroubleStatusInfo;
                    if (v != null)
                    {
                        if (v.IsCorrespondentOpposite(status))
                        {
                            opposite = v;
                        }
                    }
                }
            }
            return opposite;
        }
    }
}
