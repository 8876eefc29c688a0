using System;
using System.IO;
using Quasaren.Save;

namespace Quasaren.Common
{
    /// <summary>
    /// Limits of playback, read from PlaybackSetup.xml in the configuration folder; without the
    /// file the defaults below apply.
    /// </summary>
    [Serializable]
    public class PlaybackSetup
    {
        public static PlaybackSetup CONFIG = SaveClass.LoadFromXML<PlaybackSetup>(Path.Combine(SaveClass.ConfigurationDirectory, "PlaybackSetup.xml")) ?? new PlaybackSetup();

        /// <summary>
        /// Fastest playback speed.
        /// </summary>
        public int MaxSpeed { get; set; } = 16;

        /// <summary>
        /// Up to this speed all frames are played; faster, key frames only.
        /// </summary>
        public int FullStreamForSpeed { get; set; } = 2;

        /// <summary>
        /// Up to this many cameras at once all frames are played.
        /// </summary>
        public int FullStreamForCount { get; set; } = 4;

        public int MaxCountForFastPlayback { get; set; } = 4;
        public int MaxPlaybackCount { get; set; } = 16;

        /// <summary>
        /// From this speed on the playback runs in key-frame (F1) mode.
        /// </summary>
        public int F1ModeFromSpeed { get; set; } = 4;

        /// <summary>
        /// From this many cameras on the playback runs in key-frame mode.
        /// </summary>
        public int FromCountGet { get; set; } = 9;

        public double[] AvailableSpeeds { get; set; } = { 0.25, 0.5, 1, 2, 4, 8, 16 };
    }

    public enum PlaybackSetupField
    {
        MaxSpeed,
        FullStreamForSpeed,
        FullStreamForCount,
        MaxCountForFastPlayback,
        MaxPlaybackCount,
        F1ModeFromSpeed,
        FromCountGet
    }
}
