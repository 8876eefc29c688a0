/*
 * Defines the concrete analytics events. Each stores its payload in the inherited Data property
 * and exposes it through a typed property whose getter casts with as. Constructors that take a
 * payload fix the AnalysisType, and the abnormality and LPR events may then overwrite it with a
 * more specific code. A typed getter yields null when Data holds another type, and the ToString
 * overrides then return null.
 */
using System;

using Quasaren.Common.VssCommon.VideoEvents.Data;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    #region statistics
    [Serializable]
    public class RegionStatisticsEvent : VideoAnalyticDetectionEventWithData
    {
        public AreaObjectCounters Counters
        {
            get => Data as AreaObjectCounters;
            set => Data = value;
        }

        /// <summary>
        /// Fixes the kind to CountingByArea (18) even without counters; Counters stays null until
        /// it is assigned.
        /// </summary>
        public RegionStatisticsEvent() : base(AnalysisType.CountingByArea) { }

        public override string ToString() => Counters?.ToString(); 
    }

    [Serializable]
    public class ObjectsCountingEvent : VideoAnalyticDetectionEventWithData
    {
        public AreaObjectCounters Counters
        {
            get => Data as AreaObjectCounters;
            set => Data = value;
        }

        /// <summary>
        /// Works like the region event but uses ObjectsCounting (19); both carry AreaObjectCounters
        /// payloads.
        /// </summary>
        public ObjectsCountingEvent() : base(AnalysisType.ObjectsCounting) { }

        public override string ToString() => Counters?.ToString(); 
    }
    #endregion

    #region face
    [Serializable]
    public class FaceAnalyticDetectionEventEvent : VideoAnalyticDetectionEventWithData
    {
        public ImageEventData FaceData
        {
            get => Data as ImageEventData;
            set => Data = value;
        }

        /// <summary>
        /// Chains to the parameterless bases, so AnalysisType stays Motion and EventType stays
        /// none.
        /// </summary>
        public FaceAnalyticDetectionEventEvent() { }
        public FaceAnalyticDetectionEventEvent(ImageEventData frame) : base(AnalysisType.FaceDetection)
        {
            FaceData = frame;
        }
        public override string ToString() => FaceData?.ToString();
    }
    [Serializable]
    public class ThermalFaceVideoDetectionEvent : VideoAnalyticDetectionEventWithData
    {
        public FaceEventData FaceData
        {
            get => Data as FaceEventData;
            set => Data = value;
        }

        /// <summary>
        /// This is the only constructor. It sets the kind to ThermalFaceDetection (24), and the
        /// payload is FaceEventData rather than the ImageEventData of the face event above.
        /// </summary>
        public ThermalFaceVideoDetectionEvent(FaceEventData frame) : base(AnalysisType.ThermalFaceDetection)
        {
            FaceData = frame;
        }
    }
    #endregion

    #region area of interest
    [Serializable]
    public class AoiEntryEvent : VideoAnalyticDetectionEventWithData
    {
        public AoiData AoiEntry
        {
            get => Data as AoiData;
            set => Data = value;
        }

        public AoiEntryEvent() { }
        /// <summary>
        /// Entry uses RegionEntrance (51); AoiLeaveEvent mirrors it with RegionExit (52).
        /// </summary>
        public AoiEntryEvent(AoiData frame) : base(AnalysisType.RegionEntrance)
        {
            AoiEntry = frame;
        }

        public override string ToString()
        {
            return AoiEntry?.ToString();
        }
    }
    [Serializable]
    public class AoiLeaveEvent : VideoAnalyticDetectionEventWithData
    {
        public AoiData AoiLeave
        {
            get => Data as AoiData;
            set => Data = value;
        }

        public AoiLeaveEvent(AoiData frame) : base(AnalysisType.RegionExit)
        {
            AoiLeave = frame;
        }
        public AoiLeaveEvent() { }
        public override string ToString()
        {
            return AoiLeave?.ToString();
        }
    }
    #endregion
    [Serializable]
    public class VideoAbnormalityDetectionEvent : VideoAnalyticDetectionEventWithData
    {
        public Quasaren.VssCommon.VideoEvents.Data.VideoAbnormalityData Abnormality
        {
            get => Data as Quasaren.VssCommon.VideoEvents.Data.VideoAbnormalityData;
            set => Data = value;
        }

        public VideoAbnormalityDetectionEvent() { }
        /// <summary>
        /// Starts as VideoAbnormality (100) and then refines the kind from frame.Type, so
        /// ColorAbnormal gives 103; a null frame throws at the switch.
        /// </summary>
        public VideoAbnormalityDetectionEvent(Quasaren.VssCommon.VideoEvents.Data.VideoAbnormalityData frame) : base(AnalysisType.VideoAbnormality)
        {
            // Each named VideoAbnormalityType has a case, so 100 remains only for values outside
            // that enum.
            switch (frame.Type)
            {
                case Quasaren.VssCommon.VideoEvents.Data.VideoAbnormalityType.ClarityAbnormal:
                    AnalysisType = AnalysisType.ClarityAbnormal;
                    break;
                case Quasaren.VssCommon.VideoEvents.Data.VideoAbnormalityType.ColorAbnormal:
                    AnalysisType = AnalysisType.ColorAbnormal;
                    break;
                case Quasaren.VssCommon.VideoEvents.Data.VideoAbnormalityType.SceneChange:
                    AnalysisType = AnalysisType.SceneChange;
                    break;
            }
            Abnormality = frame;
        }
        /// <summary>
        /// Produces an On-state event that copies the refined AnalysisType, for example SceneChange
        /// (101).
        /// </summary>
        [Obsolete("Trytkowo")]
        public SimpleAnalysisDetection GetSimpleDetection() =>
            new SimpleAnalysisDetection(AnalysisType, SimpleDetectionEventType.On);
    }
    [Serializable]
    public class LprVideoDetectionEvent :  VideoAnalyticDetectionEventWithData
    {
        public PlateData PlateData
        {
            get => Data as PlateData;
            set => Data = value;
        }

        /// <summary>
        /// The parameterless constructor still sets Lpr (131), unlike the face, area and
        /// abnormality events.
        /// </summary>
        public LprVideoDetectionEvent() : base(AnalysisType.Lpr) { }
        public LprVideoDetectionEvent(PlateData frame) : base(AnalysisType.Lpr)
        {
            PlateData = frame;
        }

        /// <summary>
        /// Builds an Lpr event, then the initializer overwrites AnalysisType with Lpr6500 (130);
        /// EventType stays Analysis.
        /// </summary>
        public static LprVideoDetectionEvent CreateLpr6500Event(PlateData frame)
        {
            var lpr_Motion = new LprVideoDetectionEvent(frame) { AnalysisType = AnalysisType.Lpr6500 };
            return lpr_Motion;
        }
    }
    [Serializable]
    public class ThermalVideoDetectionEvent : VideoAnalyticDetectionEventWithData
    {
        public ThermalWithAreas Thermal
        {
            get => Data as ThermalWithAreas;
            set => Data = value;
        }

        /// <summary>
        /// The caller picks the kind, for example TemperatureAlarm (133); assigning Data directly
        /// is the same as setting Thermal.
        /// </summary>
        public ThermalVideoDetectionEvent(AnalysisType type, ThermalWithAreas frame) : base(type)
        {
            Data = frame;
        }
    }
}
