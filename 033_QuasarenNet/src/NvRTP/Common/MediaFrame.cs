/*
 * Pairs a received RtpFrame with its codec and an optional header byte array, and classifies the
 * frame as audio or video by codec ranges. The timestamp comes from the wrapped frame. Disposing
 * the MediaFrame also disposes that frame, so the MediaFrame owns it.
 */
using System;

using Quasaren.Net.NvRTP.Rtp;

namespace Quasaren.Net.NvRTP.Common
{
	public class MediaFrame : IDisposable
	{
		protected byte[] header;
		protected Codec codec;
		protected RtpFrame frame;

		private bool errorFrame = false;

		public MediaFrame(Codec codec, RtpFrame frame)
		{
			this.codec = codec;
			this.frame = frame;
		}

		public byte[] Header
		{
			get { return header; }
			set { header = value; }
		}

		public Codec Codec
		{
			get { return codec; }
		}

		public RtpFrame Frame { get { return frame; } }
		/// <summary>
		/// Reads through Frame, so it throws NullReferenceException if the object was built with a
		/// null frame.
		/// </summary>
		public uint Timestamp { get { return Frame.Timestamp; } }

		public bool IsErrorFrame { get { return errorFrame; } set { errorFrame = value; } }
		/// <summary>
		/// Relies on Codec enum order: Pcmu..Aac444_1ChannelADTS count as audio.
		/// </summary>
		public bool IsAudio { get { return ((this.codec < Codec.Pcmu) || (this.codec > Codec.Aac444_1ChannelADTS)) ? false : true; } }
		/// <summary>
		/// Video means RawVideo..H264 in enum order. Reordering Codec changes both checks.
		/// </summary>
		public bool IsVideo { get { return ((this.codec > Codec.H264) || (this.codec < Codec.RawVideo)) ? false : true; } }

		/// <summary>
		/// Creates or overwrites the file at path. It returns false for a null frame or any
		/// exception while creating or writing. The finally block closes the stream whether or not
		/// the write failed.
		/// </summary>
		public static bool WriteFrame(string path, byte[] frame)
		{
			if (frame == null)
				return false;

			System.IO.FileStream fs = null;
			try
			{
				fs = System.IO.File.Create(path);
				fs.Write(frame, 0, frame.Length);
			}
			catch
			{
				return false;
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}

			return true;
		}

		public override string ToString()
		{
			if (Frame != null)
				return string.Format("Codec: {2}, Timestamp: {0}, Complete: {1}", Frame.Timestamp, Frame.FrameComplete, codec);
			else
				return base.ToString();
		}


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The wrapped RtpFrame is disposed only on the disposing path, that is, through
            // Dispose().
            if (disposing)
            {
                if (this.Frame != null)
                    this.Frame.Dispose();
            }
        }
    }
}
