/*
 * Extends the frame ring with playback bookkeeping: the last item added through the overridden
 * AddFrame and the wall-clock time of that add, plus a last shared item and a last key video frame
 * that other code sets. It can also insert synthetic empty control frames, either a placeholder
 * full frame or a flush marker, stamped with a given time.
 */
using System;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.NBuffer2
{
	public class NPlayableBuffer : NBuffer2
	{
		IDataItem lastSharedItem; 
		IDataItem lastAddFrame;
		public IDataItem lastKeyVideoFrame;
		public bool flushReq = false;
		public DateTime timeLastAddFrame;

		public NPlayableBuffer()
		{
		}

		public NPlayableBuffer(int size)
			:base(size)
		{
		}

		public override void ClearData()
		{
			base.ClearData();
		}

		public IDataItem LastSharedItem
		{
			get
			{
				return lastSharedItem;
			}
			set
			{
				lastSharedItem = value;
			}
		}

		public DateTime LastSharedItemStamp
		{
			get
			{
				if (LastSharedItem != null)
				{
					return LastSharedItem.DataTimeStamp;
				}
				return DateTime.MinValue;
			}
		}		

		/// <summary>
		/// Returns the last added item and hides the base class's int counter of the same name;
		/// code typed as NBuffer2 still sees the counter.
		/// </summary>
		public IDataItem LastAddFrame
		{
			get
			{
				return lastAddFrame;
			}
		}

		public bool LastSharedItemIsLastKeyVideoFrame() 
		{
			return ((lastKeyVideoFrame != null) && (lastKeyVideoFrame == lastSharedItem));
		}

		public bool IsNoFullFrameFromValideTime(DateTime playerTime)
		{
			if (LastFrameIsFullAndYoungerThanOneSecound())
			{
				// True only when the last full frame was added over a second ago and its stamp
				// differs from playerTime by more than two seconds in either direction.
				return Math.Abs((playerTime - lastAddFrame.DataTimeStamp).TotalSeconds) > 2;
			}
			return false;
		}

		private bool LastFrameIsFullAndYoungerThanOneSecound()
		{
			return (lastAddFrame != null) && (lastAddFrame.IsFullFrame && (timeLastAddFrame.AddSeconds(1) < DateTime.Now));
		}

		public override void AddFrame(IDataItem fram)
		{
			base.AddFrame (fram);
			lastAddFrame = fram;
			this.timeLastAddFrame = DateTime.Now;
		}

		public void AddFrameNoVideo(DateTime MinMaxDateTime)
		{
			DataFrame df = DataFrame.CreateEmptyDataFrame(
				new HeadFrame(){FrameType = FrameType.EmpityFullFrame, StreamType = StreamType.Control} ,MinMaxDateTime);
			// Calls base.AddFrame directly, so synthetic frames bypass the override and leave
			// lastAddFrame and timeLastAddFrame unchanged.
			base.AddFrame(df);
		}

		public void AddFrameFlushVideo(DateTime MinMaxDateTime)
		{
			// Clears the pending-flush flag before the flush marker is queued.
			this.flushReq = false;
			DataFrame df = DataFrame.CreateEmptyDataFrame(
				new HeadFrame(){FrameType = FrameType.FlushVideoBufferFrame,TimeStamp = MinMaxDateTime} ,MinMaxDateTime);
			base.AddFrame(df);
		}
	}
}
