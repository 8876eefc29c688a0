/*
 * Carries two public flags set in the constructor: whether playback is enabled and whether remote
 * playback is enabled.
 */
#region USING

using System;

#endregion USING

namespace Quasaren.Common.Base.Events
{
	public class PlaybackEventArgs : EventArgs
	{
		#region properties

		public bool playbackEnabled;

		public bool remotePlaybackEnabled;

		#endregion properties

		#region constructor/destructor

		public PlaybackEventArgs(bool playbackEnabled, bool remotePlaybackEnabled)
		{
			this.playbackEnabled = playbackEnabled;
			this.remotePlaybackEnabled = remotePlaybackEnabled;
		}

		#endregion constructor/destructor
	}
}
