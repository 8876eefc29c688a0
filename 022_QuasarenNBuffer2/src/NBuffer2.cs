/*
 * Keeps the most recent frames in a fixed ring of IDataItem slots, where frame number n lives in
 * slot n % size. Writers either store whole items through AddFrame or fill existing slots in place
 * through the byte-array AddFrame or UseDataItem, and each path advances the shared lastAddFrame
 * counter and signals waiters. Readers pass a frame number and receive a NextFrame value that
 * either advances by one or jumps to the newest frame when the request has been overwritten or is
 * invalid. itemFirst and itemLast track the oldest and newest stored items so TimeRange can report
 * the time they span.
 */
using System;
using System.Drawing;
using System.Threading;

using System.Collections;
using Quasaren.NBuffer2;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.NBuffer2
{
	public class NBuffer2 : INBuffer2, IDisposable
	{
		public const int BUFF_SIZE = 50;
		/// <summary>
		/// Auto-reset, so each add releases at most one thread blocked in WaitForFrame.
		/// </summary>
		private AutoResetEvent reset;

		private int bufforSize;
		private IDataItem[] buffor;
		private IDataItem itemFirst;
		private IDataItem itemLast;

		public NBuffer2():this(BUFF_SIZE)
		{
		}

		private int firstFrame = -1;
		private int lastAddFrame = -1;

		private int lastAddFullFrame;
		private int lastGetFrame = 0;

		private int fCnt = 0;
		private DateTime dt = DateTime.MinValue;

		public NBuffer2(int size) 
		{
			this.BufforSize = size;
			reset = new AutoResetEvent(false);
		}

		public void Clear()
		{
			lock(this)
			{
				// Clear also resets the counters to 0, while ClearData below keeps them so
				// numbering continues after the slots are emptied.
				for (int i = 0; i < this.Buffor.Length; i++)
				{
					this.Buffor[i] = null;
				}
				this.lastAddFrame = 0;
				this.lastGetFrame = 0;
				this.lastGetStamp = 0;
				this.firstFrame = 0;
				itemFirst = null;
				itemLast = null;
			}
		}

		public void ClearStamp()
		{
			// Zeroing stamps leaves items in place, but GetFrame(int, ref int, bool) then treats
			// those slots as unavailable and sends readers to the newest frame.
			IEnumerator ien = this.buffor.GetEnumerator();

			while (ien.MoveNext())
			{
				if (ien.Current != null)
				{
					IDataItem item = ien.Current as IDataItem;
					if (item != null)
					{
						item.Stamp = 0L;
					}
				}
			}
		}

		public virtual void  ClearData()
		{
			lock(this)
			{
				for (int i = 0; i < this.Buffor.Length; i++)
				{
					this.Buffor[i] = null;
				}

				this.firstFrame = 0;
				itemFirst = null;
				itemLast = null;
			}
		}

		public int BufforSize
		{
			get
			{
				return this.bufforSize;
			} 
			set
			{
				lock(this)
				{
					// Any new size replaces the array with an empty one and drops every stored
					// item, while the frame counters keep their values.
					if (this.bufforSize == value)
					{
						return ;
					}

					this.bufforSize = value;
					this.buffor = new IDataItem[this.bufforSize];
				}
			}
		}

		public IDataItem[] Buffor
		{
			get
			{
				return this.buffor;
			} 
			set
			{
				this.buffor = value;
			}
		}

		public int FirstFrame
		{
			get
			{
				return this.firstFrame;
			}
		}

		public int LastAddFrame
		{
			get
			{
				lock (this)
				{
					return this.lastAddFrame;
				}
			}
		}

		public int LastAddFullFrame
		{
			get
			{
				return this.lastAddFullFrame;
			}
		}

		public void WaitForFrame(uint nrFrame)
		{
			// Blocks until the next add whenever the counter has not passed nrFrame; a set signal
			// left by an earlier add returns at once.
			if (lastAddFrame <= nrFrame)
			{
				reset.WaitOne();
			}
		}

		public virtual void AddFrame(IDataItem fram)
		{
			lock (this)
			{
				// The counter is advanced before storing, so starting from -1 the first frame
				// becomes number 0 and lands in slot 0.
				this.lastAddFrame ++;
				AddFrameNoIncrement(fram);
				reset.Set();
				// Trace with size 50: the first add sets firstFrame to 0, the second to 1, and it
				// then stays at 1 until frame 51, where 51 - 1 >= 50 resets it to 51.
				if (this.firstFrame < 1)
				{
					this.firstFrame = this.lastAddFrame;
				}
				else if (this.lastAddFrame - this.firstFrame >= this.bufforSize)
				{
					this.firstFrame = this.lastAddFrame;
				}			

			}
		}

		public void AddFrameNoIncrement(IDataItem fram)
		{
			// Writes at the current counter without advancing it, so callers other than AddFrame
			// must move the counter themselves.
			int l = this.lastAddFrame;
			int indexP = l % this.bufforSize;
			this.buffor[indexP] = fram;
			this.buffor[indexP].NrFrame = l;
			if (this.buffor[indexP].IsFullFrame)
			{
				this.lastAddFullFrame = l;
			}

			itemLast = fram;
			// The slot after the newest holds the oldest surviving frame once the ring has
			// wrapped; before that it is empty and itemFirst keeps the first item ever added.
			IDataItem one = buffor[(l + 1) % bufforSize];
			if (one != null)
			{
				itemFirst = one;
			}
			else if (itemFirst == null)
			{
				itemFirst = fram;
			}
		}

		public void AddFrame(ref byte[] buff, int size)
		{
			lock (this)
			{
				int indexP = this.lastAddFrame % this.bufforSize;
				// Reuses the item already in the slot, so the slot must have been filled earlier,
				// and its Buff must be at least buff.Length long or CopyTo throws.
				this.buffor[indexP].Size = size;
				this.buffor[indexP].NrFrame = this.lastAddFrame;
				this.buffor[indexP].Stamp = DateTime.Now.ToBinary();
				buff.CopyTo(this.buffor[indexP].Buff , 0);

				if (this.buffor[indexP].IsFullFrame)
				{
					this.lastAddFullFrame = this.lastAddFrame;
				}

				// Unlike AddFrame(IDataItem), this path increments after writing, so the counter
				// then points one past the newest frame.
				this.lastAddFrame ++;
				reset.Set();

			}
		}

		public IDataItem UseDataItem()
		{
			// Hands out the slot at the counter for in-place filling and advances the counter; the
			// NoIncrement variant plus IncrementLastAddFrame does the same in two steps.
			int indexP = this.lastAddFrame % this.bufforSize;
			this.lastAddFrame ++;
			return this.buffor[indexP];
		}

		public IDataItem UseDataItemNoIncrement()
		{
			int indexP = this.lastAddFrame % this.bufforSize;
			return this.buffor[indexP];
		}

		public void IncrementLastAddFrame()
		{			
			this.lastAddFrame ++;
		}

		public IDataItem GetFrame(int nrFrame, ref int NextFrame, bool test)
		{
			int lastF = 0;
			lock (this)
			{
				// Only the counter read is locked; the slot itself is read later without the lock.
				lastF = this.lastAddFrame;
			}

			if (nrFrame < 0)
			{
				NextFrame = lastF;
				return null;
			}

			// If the request is one ring or more behind the newest frame, its slot has been
			// overwritten, so the reader is moved to the newest frame.
			if (Math.Abs(nrFrame - lastF) >= bufforSize)
			{
				NextFrame = lastF;				
				return null;//encoderul scrie peste si secventa este pierduta

			}

			// A frame not yet written leaves NextFrame at the request so the reader can retry the
			// same number.
			if (nrFrame > lastF )
			{
				NextFrame = nrFrame;
				return null;
			}

			this.lastGetFrame = nrFrame;
			int indexP = nrFrame % this.bufforSize;
			IDataItem item = this.buffor[indexP];
			
			if (item == null)
			{
				NextFrame = lastF;				
				return null;
			}

			if (item.Stamp == 0)
			{
				NextFrame = lastF;				
				return null;
			}

			// Success advances the reader by exactly one frame.
			NextFrame = nrFrame + 1;
			return item;
		}

		public IDataItem GetLastFullFrame(int nrFrame)
		{
			// Returns null when the caller asks for a frame beyond the newest full frame;
			// otherwise it returns that full frame and moves lastGetFrame to it.
			if (this.lastAddFullFrame < nrFrame)
			{
				return null;
			}

			int indexP = this.lastAddFullFrame % this.bufforSize;
			IDataItem item = this.buffor[indexP];
			this.lastGetFrame = this.lastAddFullFrame;
			return item;
		}

		public IDataItem GetLastFrame()
		{
			if (this.lastAddFrame < 0)
			{
				return null;
			}
			// After AddFrame(IDataItem) the counter is the newest frame's number, so this is its
			// slot; a negative counter means nothing was added.
			int indexP = this.lastAddFrame % this.bufforSize;
			IDataItem item = this.buffor[indexP];			
			this.lastGetFrame = this.lastAddFrame;
			return item;
		}

		public IDataItem GetFirstFrame()
		{
			int indexP = 0 % this.bufforSize;
			this.lastGetFrame = 0;
			IDataItem item = this.buffor[indexP];
			if (item != null)
			{
				// Slot 0 is returned only while it still holds frame 0, that is before the ring
				// wraps.
				if (item.NrFrame == 0)
				{
					return item;
				}
			}
			return null;
		}


		private long lastGetStamp = 0;

		public long LastGetStamp
		{
			get
			{
				return this.lastGetStamp;
			} 
			set
			{
				this.lastGetStamp = value;
			}
		}

		public  byte[] GetFrame(int nrFrame, ref int NextFrame, int Nop)
		{
			if (nrFrame < 0)
			{
				NextFrame = this.lastAddFrame;
				return null;
			}

			// Only frames at least two behind the counter are served: with lastAddFrame 10, frame
			// 9 returns null and frame 8 is returned.
			if (this.lastAddFrame <= (nrFrame + 1))
			{
				// A request more than one ring ahead of the counter is moved back to the counter.
				if (nrFrame > (this.lastAddFrame + bufforSize))
				{
					NextFrame = this.lastAddFrame;
				}
				return null;
			}

			if (this.lastAddFrame - nrFrame >= bufforSize)
			{
				NextFrame = this.lastAddFrame;
				return null;
			}

			if (nrFrame > (this.lastAddFrame - 2))
			{
				return null;
			}

			int i = nrFrame % bufforSize;
			this.lastGetFrame = nrFrame;
			int indexP = i;
			// Records the served frame's stamp for LastGetStamp.
			this.lastGetStamp = this.buffor[indexP].Stamp;
			NextFrame = nrFrame + 1;
			if (indexP == 0)
			{
				t = 9;
			}
			return this.buffor[indexP].Buff;
		}

		int t;

		public byte[] GetFrame( int nrFrame , ref int sizeF)
		{
			if (this.lastAddFrame <= nrFrame)
			{
				return null;
			}

			this.lastGetFrame = nrFrame;
			if (nrFrame < 0)
			{
				return null;
			}

			int indexP = nrFrame % this.bufforSize;
			// sizeF gives the valid length, since Buff can be longer than the frame stored in it.
			sizeF = this.buffor[indexP].Size;
			return this.buffor[indexP].Buff;
		}

		public int TotalSize
		{
			get
			{
				int t = 0 ;
				for (int i = 0; i < bufforSize ; i ++)
				{
					// TotalSize sums used lengths, whereas TotalBuffSize below sums allocated
					// lengths, both over non-empty slots.
					t += (this.buffor[i] != null ? this.buffor[i].Size : 0);
				}
				return t;
			}
		}

		public int TotalBuffSize
		{
			get
			{
				int t = 0 ;
				for (int i = 0; i < bufforSize ; i ++)
				{
					t += (this.buffor[i] != null ? this.buffor[i].BuffSize : 0);
				}
				return t;
			}
		}

		public double IsFreeProcent()
		{
			//aprox
			int lp = this.lastAddFrame % this.bufforSize;
			int lg = this.lastGetFrame % this.bufforSize;

			// Approximates free space from slot positions: size 50, writer slot 40 and reader slot
			// 10 give (10 - 40) * 100 / 50 = -60, then 100 - 60 = 40; equal slots give 0, which
			// becomes 100.
			double dif = lg - lp;
			int buffsz = this.bufforSize;

			double pr = dif *100/ buffsz;

			if (pr <= 0)
			{
				pr = 100 + pr ;
			}

			return pr;
		}

		public double IsFreeProcent(int nrFrame)
		{
			//aprox
			int dif = this.lastAddFrame - nrFrame;

			if (dif < 0)
			{
				return 100;
			}

			if (dif > this.bufforSize)
			{
				return 0;
			}

			// Free share is what the reader's lag leaves: lastAddFrame 30, nrFrame 20 and size 50
			// give 100 - 10 * 100.0 / 50 = 80.
			return 100 - dif * 100.0 / bufforSize;
		}

		public TimeSpan TimeRange
		{
			get
			{
				lock (this)
				{
					// Gives zero when either end is missing or the stamps are not in increasing
					// order.
					if (itemFirst != null && itemLast != null && itemLast.DataTimeStamp > itemFirst.DataTimeStamp )
					{
						TimeSpan ts = itemLast.DataTimeStamp - itemFirst.DataTimeStamp;
						return ts;
					}
					else
					{
						return new TimeSpan(0);
					}
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			lock(this)
			{
				if (disposing)
				{
					// The foreach casts every slot to IDisposable, so each stored item must
					// implement it; empty slots arrive as null and are skipped.
					foreach (IDisposable item in this.buffor)
					{
						item?.Dispose();
					}
					GC.SuppressFinalize(this);
				}
			}
		}
	}
	

}
