using Quasaren.Common.Base.DataStream;
using System;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Live statistics for a channel: stamps of the last events, bandwidth figures and frame
    /// counts.
    /// </summary>
    public interface ICameraStats
    {
        /// <summary>
        /// Stamp uaktualniany w dzard
        /// </summary>
        DateTime TimeStampLastPlayStart { get; set; }

        /// <summary>
        /// Stamp uaktualniany w dzard
        /// </summary>
        DateTime TimeStampLastStopPlaying { get; set; }

        /// <summary>
        /// Stamp uaktualniany w dzard
        /// </summary>
        DateTime TimeStampLastMotion { get; set; }

        /// <summary>
        /// Stamp uaktualniany w dzard
        /// </summary>
        DateTime TimeStampLastComunicate { get; set; }

        /// <summary>
        /// Stamp uaktualniany w dzard
        /// </summary>
        DateTime TimeStampLastFrameRecorded { get; set; }
        /// <summary>
        /// Compare it with the stored stamp to spot changed settings.
        /// </summary>
        DateTime TimeStampSettingsChanged { get; }

        ///////////////////////////////////////////
        /// Wyliczane bit-rate
        ///////////////////////////////////////////
        int BandwidthVideo { get; }

        /// <summary>
        /// Current bandwidth split by data kind; Bandwidth is the total.
        /// </summary>
        int BandwidthAudio { get; }

        int BandwidthEvents { get; }

        int BandwidthUnknown { get; }

        int Bandwidth { get; }

        /// <summary>
        /// Averaged forms of the figures above.
        /// </summary>
        int BandwidthVideoAverage { get; }

        int BandwidthAudioAverage { get; }

        int BandwidthEventsAverage { get; }

        int BandwidthUnknownAverage { get; }

        int BandwidthAverage { get; }

        ///////////////////////////////////////////
        //Informacja o klatkach
        ///////////////////////////////////////////
        int VideoFPS { get; set; }
        /// <summary>
        /// Averaged frame rates for video and audio.
        /// </summary>
        double VideoFPSAverage { get; }

        double AudioFPSAverage { get; }

        /// <summary>
        /// Frames of all kinds per second.
        /// </summary>
        int TotalFPS { get; set; }

        /// <summary>
        /// GOP is the key frame interval; VirtualGOP is kept beside it.
        /// </summary>
        int GOP { get; }
        int VirtualGOP { get; }

        /// <summary>
        /// Zwraca bufor w ms
        /// </summary>
        double Buffer { get; }      

        /// <summary>
        /// Headers of the last video and audio frames, with codec and size.
        /// </summary>
        HeadFrameVideo VideoInfo { get; }
        HeadFrameAudio AudioInfo { get; }
    }
}
