using System;

namespace Quasaren.Common.Base
{
    /// <summary>
    /// Recording times of one stream around an event, in seconds: PreAlarm before it and
    /// PostAlarm after it.
    /// </summary>
    [Serializable]
    public class StreamRecordingSettings
    {
        public int PreAlarm { get; set; }
        public int PostAlarm { get; set; }

        public StreamRecordingSettings()
        {
        }

        public StreamRecordingSettings(int preAlarm, int postAlarm)
        {
            PreAlarm = preAlarm;
            PostAlarm = postAlarm;
        }
    }
}
