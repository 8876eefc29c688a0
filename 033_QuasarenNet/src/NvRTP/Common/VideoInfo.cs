/*
 * Holds a mutable width and height pair and builds a new System.Drawing Size from them on each
 * Resolution read.
 */
using System.Drawing;

namespace Quasaren.Net.NvRTP.Common
{
	public class VideoInfo
	{
		private int width;
		private int height;

		public VideoInfo(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int Width {get {return width;} set{width = value;}}
		public int Height {get {return height;} set{height = value;}}
		public Size Resolution { get { return new Size(width, height); } }
	}
}
