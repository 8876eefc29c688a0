/*
 * Holds one media frame as a reusable byte buffer together with its used length, a binary-encoded
 * timestamp, its sequence number and several state flags. The frame type is read from the byte at
 * offset 14 of the buffer, and the frame-kind properties all classify the item from that single
 * byte. The buffer can grow when Size is raised but never shrinks.
 */
using System;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Enums;

namespace Quasaren.NBuffer2
{
	public class DataItem : IDataItem
	{
		private byte[] buff = null;
		private int size = 0;
		private long stamp = 0;
		private bool isRec = false;
		private int nrFrame = -1;

		public DataItem()
		{
			// Starts at 5 bytes, which is too short for the offset-14 type byte, so every
			// frame-kind property returns false until the buffer is grown or replaced.
			this.buff = new byte[5];	
		}

		public byte[] Buff
		{
			get
			{
				return this.buff;
			} 
			set
			{
				this.buff = value;
			}
		}

		public int Size
		{
			get
			{
				return this.size;
			} 
			set
			{
				// Values above 250000 are silently ignored, leaving both size and buffer
				// unchanged.
				if (value > 250000)
				{
					return;
				}
				this.size = value;
				// Grows to exactly the requested size and never shrinks, so BuffSize can exceed
				// Size when the item is reused for a smaller frame.
				if (this.size > this.buff.Length)
				{
					Array.Resize<byte>(ref this.buff, this.size);
				}
			}
		}

		public long Stamp
		{
			get
			{
				return this.stamp;
			} 
			set
			{
				this.stamp = value;
			}
		}

		public DateTime DataTimeStamp
		{
			get
			{
				try
				{
				// Stamp is expected to hold DateTime.ToBinary output; a value FromBinary rejects
				// yields DateTime.MinValue instead of throwing.
				return DateTime.FromBinary(this.stamp);
				}
				catch
				{}
				return DateTime.MinValue;
			}
			set
			{
				this.stamp = value.ToBinary();
			}
		}

		public int BuffSize
		{
			get
			{
				return this.buff.Length;
			} 
		}

		public int NrFrame
		{
			get
			{
				return this.nrFrame;
			} 
			set
			{
				this.nrFrame = value;
			}
		}

		public bool IsFullFrame
		{
			get
			{
				if (this.buff.Length > 14 )
				{
					FrameType ft = (FrameType)this.buff[14];
					if ((ft == FrameType.DT_3P_A_E) || (ft == FrameType.VIDEO_3P_A_KEY))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPcmFrame
		{
			get
			{
				if ((this.buff.Length > 14)  && (this.buff[14]== (byte)FrameType.AUDIO_PCM))
				{
					return true;
				}
				return false;
			}
		}

		public bool IsVideoFrame
		{
			get
			{
				// Any type byte with the high bit clear, for example 0x05, counts as video; 0x85
				// does not.
				if ((this.buff.Length > 14) && ((this.buff[14] & 0x80) == 0))
				{
					return true;
				}
				return false;
			}
		}

		public bool IsMotionDetectedFrame
		{
			get
			{
				if ((this.buff.Length > 14) && (this.buff[14] == (byte)FrameType.MOTION_DETECTED))
				{
					return true;
				}
				return false;
			}
		}

		public bool IsControlFrame
		{
			get
			{
				if ((this.buff.Length > 14) && (FrameTypeConst.GetStreamType((FrameType)this.buff[14]) == StreamType.Control))
				{
					return true;
				}
				return false;
			}
		}

		public bool IsRec
		{
			get
			{
				return this.isRec;
			} 
			set
			{
				this.isRec = value;
			}
		}

		public bool IsInPanic { get; set; }

		public bool IsInMotion { get; set; }

		public bool IsInThermalDetection { get; set; }

		public bool IsInAnalyticDetection { get; set; }

		public bool IsInAlarm { get; set; }

		public bool IsInComunicate { get; set; }

		public uint FrameId { get; }

		public bool IsVirtualKeyFrame {get;}
	}
}
