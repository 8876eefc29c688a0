using System.Collections.Generic;
using System;

namespace Quasaren.Common.Base.Motion
{
	/// <summary>
	/// Mask lists
	/// </summary>
	[Serializable]
	public class MaskList 
	{
		/// <summary>
		/// Holds at most one mask per camera id as far as lookups go: both lookups return the first
		/// match.
		/// </summary>
		private List<Mask> lmask;

		public MaskList()
		{
			lmask = new List<Mask>();
		}

		/// <summary>
		/// Getter and setter for the mask list
		/// </summary>
		public List<Mask> Lmask
		{
			get { return lmask; }
			set { lmask = value; }
		}

		/// <summary>
		/// Checks if mask for specified camera id exists on the list
		/// </summary>
		/// <param name="id">camera id</param>
		/// <returns>true if exists</returns>
		public bool IsMaskExist(long id)
		{
			foreach (Mask m in lmask)
				if (m.CameraId == id)
					return true;

			return false;
		}

		public Mask GetMaskById(long id)
		{
			foreach (Mask m in lmask)
				if (m.CameraId == id)
					return m;

			return null;
		}

		/// <summary>
		/// Cleans list of the Mask instances with no rectangles(no mask data)
		/// </summary>
		public void CleanEmptyMasks()
		{
			// Removals are gathered first because the list cannot be changed while foreach runs
			// over it.
			List<Mask> listToClean = new List<Mask>();

			foreach (Mask m in lmask)
				if (m.RectangleList == null || m.RectangleList.Count == 0)
					listToClean.Add(m);

			foreach (Mask m in listToClean)
				lmask.Remove(m);
		}
	}
}
