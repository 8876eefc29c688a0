/*
 * Defines the base event that carries a VideoDetectionEventType, a fixed none event, and input and
 * output events for numbered contacts. EventType and the two states have protected setters, so
 * only constructors and subclasses set them. Both contact events parse their number through
 * VideoEventSimpleMaths, which turns a one-based number into a zero-based one.
 */
using System;


namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    [Serializable]
    public class NoneVideoDetectionEvent : IDetectionEvent
    {
        public VideoDetectionEventType EventType => VideoDetectionEventType.none;
    }

    [Serializable]
    public class VideoDetectionEvent : IDetectionEvent
    {
        public VideoDetectionEventType EventType { get; protected set; }

        public VideoDetectionEvent() { }

        public VideoDetectionEvent(VideoDetectionEventType eventType)
        {
            EventType = eventType;
        }
    }
    #region input/output
    [Serializable]
    public class InputVideoEvent : VideoDetectionEvent
    {
        public int Number { get; set; }

        public VideoDetectionState EventState { get; protected set; }

        public InputVideoEvent(VideoDetectionState onOrOff, string NumberAsString) : base(VideoDetectionEventType.In)
        {
            EventState = onOrOff;
            // For example, "3" gives 2, and an unparseable string gives the default 0, the same
            // result as "1".
            Number = VideoEventSimpleMaths.ConvertToIntWithDefault(NumberAsString, 0);
        }

        /// <summary>
        /// Maps true to On and false to Off, then delegates to the state constructor.
        /// </summary>
        public InputVideoEvent(bool IsOn, string NumberAsString) : this(IsOn ? VideoDetectionState.On : VideoDetectionState.Off, NumberAsString)
        {
        }
    }

    [Serializable]
    public class OutputVideoEvent : VideoDetectionEvent
    {
        public int Number;
        public VideoDetectionState EventState { get; protected set; }
        public OutputVideoEvent(VideoDetectionState onOrOff, string NumberAsString) : base(VideoDetectionEventType.Out)
        {
            EventState = onOrOff;
            Number = VideoEventSimpleMaths.ConvertToIntWithDefault(NumberAsString, 0);
        }
    }
    #endregion
}
