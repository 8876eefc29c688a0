/*
 * Caps playback reading on a device with a channel budget. Each registered reader costs 1 unit for
 * a division stream and mainStreamFactor units otherwise, and registration fails once the total
 * would pass MaxPlaybackChannels. Register, release and reset all hold the lock on the instance,
 * so count and the reader list change together.
 */
using System.Collections.Generic;
using Quasaren.Common.Interfaces.Devices.IP;

namespace Quasaren.Common.Playback
{

    public class PlaybackLimiter
    {
        int count;
        readonly int maxPlaybackChannels = 16;
        readonly int mainStreamFactor = 2;

        IDeviceIP device { get; set; }

        public System.DateTime TimeInit { get; set; }

        public int MaxPlaybackChannels
        {
        	get { return maxPlaybackChannels; }
        }

        List<IStreamReader> readers = new List<IStreamReader>();

        PlaybackLimiter()
        {

        }

        public PlaybackLimiter(IDeviceIP device, int _maxPlaybackChannels, int _mainstream_factor)
        {
            mainStreamFactor = _mainstream_factor;
            maxPlaybackChannels = _maxPlaybackChannels;
            this.device = device;
        }


        /// <summary>
        /// Example with 16 and 2: eight main-stream readers bring count to 16, so a ninth one, or
        /// even a division reader, returns false. Export readers and readers already listed return
        /// true without changing count.
        /// </summary>
        public bool RegisterReader(IStreamReader reader, bool IsExportReader = false)
        {
            lock (this)
            {
                if (IsExportReader)
                    return true;

                if (readers.IndexOf(reader) > -1)
                    return true;

                 int c = 1;
                if (!reader.ChannelLive.IsDivisionStream)
                    c = mainStreamFactor;

                if ((c + count) <= maxPlaybackChannels)
                {
                    count += c;
                    readers.Add(reader);
                    return true;
                }
            }

            return false;
        }

        public void ReleaseReader(IStreamReader reader)
        {
            lock(this)
            {
                int c = 1;
                if (!reader.ChannelLive.IsDivisionStream)
                    c = mainStreamFactor;

                // Count drops only when the reader was in the list, so a second release, or
                // releasing an export reader, leaves it untouched.
                if (readers.Remove(reader))
                    count -= c;
            }
        }

        public void ReleaseAll()
        {
            lock (this)
            {
                count = 0;
                readers.Clear();
            }
        }
    }
}
