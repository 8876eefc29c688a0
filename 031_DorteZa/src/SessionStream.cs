/*
 * SessionStream is the base for live and playback streams. Subclasses supply GetNextFrame,
 * readiness and the message wrapper, while NextFrame counts the bytes and frames actually
 * delivered. TimestampDataRequest records the last client request and is refreshed by Alive or by
 * subclass play calls. Assigning StreamInfo raises StreamChanged; only outside code clears it,
 * through its public setter.
 */
using System;
using DorteZa.Command;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Net.NvRTP.Rtp;

namespace DorteZa
{
    public abstract class SessionStream
    {
        #region StreamInfo

        StreamDescribe streamInfo = null;
        long dataCounter = 0;
        int frameCounter = 0;
        #endregion

        public DateTime TimestampDataRequest { get; protected set; } = DateTime.Now;
        public abstract bool IsReady { get; }
        public SessionStream(ICamera cam) { Camera = cam; }
       
        public abstract Command.Command CreateDataMessage(string path, DataFrame df);
        /// <summary>
        /// RtpStream is the camera cast to IRtpMediaSource and is null for cameras that do not
        /// implement it, which is why subclasses call it with ?.
        /// </summary>
        protected IRtpMediaSource RtpStream { get { return Camera as IRtpMediaSource; } }

        // Ovaj flag postavlja se na true ukoliko se desila bitna izmjena u strukturama StreamInfoi ili VideoInfo
        bool streamChanged = false;
        public bool StreamChanged
        {
            get { return streamChanged; }
            set { streamChanged = value; }
        }

        public StreamDescribe StreamInfo
        {
            get
            {
                return streamInfo;
            }
            protected set
            {
                streamInfo = value;
                streamChanged = true;
            }
        }
        public int FrameCounter { get => frameCounter; }
        public long DataRead { get => dataCounter; }

        public ICamera Camera { get; private set; }

        public virtual string PathId { get; protected set; }
        public bool IsClosed { get; private set; }

        protected abstract DataFrame GetNextFrame();

        public DataFrame NextFrame()
        {
            DataFrame df = GetNextFrame();
            if(df != null)
            {
                // Only delivered frames are counted; a null result leaves both counters unchanged.
                dataCounter += df.Size;
                frameCounter++;
            }
            return df;

        }
        
        public void Alive()
        {
            TimestampDataRequest = DateTime.Now;
        }

        /// <summary>
        /// Subclasses release their own resources first and call this last to mark the stream
        /// closed.
        /// </summary>
        public virtual void Close()
        {
            IsClosed = true;
        }

    }
    
}
