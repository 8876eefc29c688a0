using System;
using System.Collections.Generic;

using Quasaren.Common.Base.DataStream;

namespace Quasaren.Video
{
	/// <summary>
	/// Wrapper for frames retrieved by DataStreamFilter.
	/// </summary>
	public class FrameBuffer
	{
		DateTime timeFirstFrame;
		long counter;
		double fps;
		public double FPS
		{
			get { return fps; }
			set 
			{
				lock (buffer)
					fps = value; 
			}
		}

		public double CurrentFPS
		{
			get
			{
				double sec = TimeLength.TotalSeconds;
				int cn = Count;
				if (sec > 0)
					return (Count/sec);
				return 0;
			}
		}

		public double TotalFPS
		{
			get
			{
				lock (buffer)
				{
					if (LastAddedFrame == null) return 0;
					double sec = (LastAddedFrame.DataTimeStamp - timeFirstFrame).TotalSeconds;
					// Below half a second of timestamps the rate is too unsteady, so 0 is
					// returned. The result is capped at 60.
					if (sec > 0.5)
					{
						double value = counter / sec;
						if (value > 60) value = 60;
						return value;
					}
				}
				return 0;
			}
		}

		public TimeSpan RealTime { get { if (timeFirstFrame > DateTime.MinValue) { return CurrentTime - timeFirstFrame; } return TimeSpan.Zero; } }
		
		/// <summary>
		/// Add frame to buffer
		/// </summary>
		/// <param name="frame"></param>
		/// <returns></returns>
		public int AddFrame(DataFrame frame)
		{
			lock (buffer)
			{
				if (frame != null)
				{
					buffer.Enqueue(frame);
					lastItem = frame;
					// The first frame after a reset anchors the total rate. The counter keeps
					// growing when frames are dequeued and only restarts through ResetFPS or
					// Clear.
					if (counter < 1) timeFirstFrame = frame.DataTimeStamp;
					counter++;
				}
				return buffer.Count;
			}
		}

		public DataFrame LastAddedFrame { get { return lastItem; } }
		/// <summary>
		/// The queue is rebuilt without its tail, and lastItem moves to the new tail. If one frame
		/// or none was queued, the buffer ends up empty and lastItem becomes null.
		/// </summary>
		public void RemoveLastAddedFrame()
		{
			lock (buffer)
			{
				if (buffer.Count == 0)
				{
					lastItem = null;
					return;
				}
				var nb = new Queue<DataFrame>();
				while (buffer.Count > 0)
				{
					var f = buffer.Dequeue();
					if (buffer.Count > 0)
					{
						nb.Enqueue(f);
						if (buffer.Count == 1) lastItem = f;
					}
				}
				if (nb.Count == 0) lastItem = null;
				// The kept frames go back into the same queue, so the lock object stays the same.
				foreach (var item in nb) buffer.Enqueue(item);
			}
		}
		/// <summary>
		/// Get the data frame from the frame buffer.
		/// </summary>
		/// <returns>Null if buffer is empty.</returns>
		public DataFrame NextFrame()
		{
			lock (buffer)
			{
				if (buffer.Count > 0) return buffer.Dequeue();
			}
			return null;
		}

		/// <summary>
		/// Check if frame is available. There is an important point, that DataFrame is not a real frame.
		/// DataFrame.Data can be encoded(jpg, etc.), and encoding for example a single H.264 P-frame does not give you the frame.
		/// DataFrame can  maintain some addition data but thate are NOT frames and have to be used too.
		/// So, method does not guarentees to get a valid frames 
		/// </summary>
		public bool DataAvailable
		{
			get
			{
				lock (buffer)
				{
					if (buffer.Count > 0) return true;
					return false;
				}
			}
		}

		/// <summary>
		/// WARNING!!! You can use this but ONLY in non multithreaded environment.
		/// </summary>
		public DataFrame CurrentFrame
		{
			get
			{
				lock (buffer)
				{
					if (buffer.Count > 0) return buffer.Peek();
					return null;
				}
			}
		}

		public DateTime CurrentTime
		{
			get
			{
				DataFrame frame = CurrentFrame;
				if (frame != null) return frame.DataTimeStamp;
				return DateTime.MinValue;
			}
		}

		public TimeSpan TimeLength
		{
			get
			{
				lock (buffer)
				{
					// A set FPS takes priority. For example, 25 fps with 50 queued frames gives 50
					// * 40 ms = 2 s.
					if (fps > 0)
					{
						double ms = 1000.0 / fps;
						double len = (buffer.Count * ms);
						if (len > 0) return TimeSpan.FromMilliseconds(len);
					}
					else if (buffer.Count > 2)
					{
						// The span runs from the oldest queued frame to the last added one. It is
						// taken as an absolute value, so timestamps that arrive out of order still
						// give a positive length.
						TimeSpan tc = (lastItem.DataTimeStamp > buffer.Peek().DataTimeStamp) ? lastItem.DataTimeStamp - buffer.Peek().DataTimeStamp : buffer.Peek().DataTimeStamp-lastItem.DataTimeStamp;
						return tc;
					}
					// TimeSpan.MinValue is the marker for an unknown length. CurrentFPS treats it
					// as not positive and returns 0.
					return TimeSpan.MinValue;
				}
			}
		}

		public int Count
		{
			get { lock (buffer) { return buffer.Count; } }
		}

		// Empties buffer
		public void Clear() 
		{
			lock (buffer)
			{
				buffer.Clear();
				lastItem = null;
				ResetFPS();
			}
		}

		public void ResetFPS()
		{ lock (buffer) { timeFirstFrame = DateTime.MinValue; counter = 0; } }

		Queue<DataFrame> buffer = new Queue<DataFrame>(512);
		DataFrame lastItem = null;
		public override string ToString()
		{
			return string.Format("Count: {0}, TimeLenght: {1}ms", Count, (int)TimeLength.TotalMilliseconds);
		}

	}
}
