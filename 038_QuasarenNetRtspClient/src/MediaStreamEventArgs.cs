/*
 * Event data for media stream events; it records the given track's stream type, or Unknown when
 * the track is null.
 */
using System;


namespace Quasaren.Net.RtspClient
{
    public class MediaStreamEventArgs : EventArgs
    {
        #region Data
        private TrackType streamType = TrackType.Unknown;
        #endregion
        
        public MediaStreamEventArgs(RtspTrack track)
        {
                        
            if (track != null)
                streamType = track.StreamType;
        }
    }
    public delegate void MediaStreamEventHandler(object sender, MediaStreamEventArgs e);
}
