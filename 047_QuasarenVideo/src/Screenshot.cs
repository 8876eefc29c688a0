/*
 * Holds one captured bitmap with its capture time, camera and output format, plus flags for
 * whether a snapshot is requested and whether it has been saved. Setting Timestamp regenerates
 * Filename from the time and camera name, so Camera must be set before Timestamp or Filename
 * becomes null. Dispose releases the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;


using Quasaren.Common.Interfaces;
using Seldelor.Utilities.IO;

namespace Quasaren.Video
{
	/// <summary>
	/// Screenshorts class
	/// </summary>
	public class Screenshot : IDisposable
	{

		bool isSaved = false;
		bool bSnapshotReqest = true;
		string filename;

		Bitmap image;
		DateTime timestamp;
		CamParams camera;
		ImageFormat fileFormat = ImageFormat.Bmp;

		public bool SnapshotReqest { get { return bSnapshotReqest; } set { bSnapshotReqest = value; } }
		public bool IsSaved { get { return isSaved; } set { isSaved = value; } }
		public Bitmap Image { get { return image; } set { image = value; } }
		public DateTime Timestamp
		{
			get { return timestamp; }
			set
			{
				timestamp = value;
				Filename = GenerateFilename();
			}
		}
		public CamParams Camera { get { return camera; } set { camera = value; } }
		public ImageFormat FileFormat { get { return fileFormat; } set { fileFormat = value; } }
		public string Filename { get { return filename; } set { filename = value; } }

		public string GenerateFilename()
		{
			if (camera == null || camera.Icamera == null) return null;
			else
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				// The millisecond-precision stamp comes first, so names sort by capture time.
				sb.Append(timestamp.ToString("yyyyMMddHHmmssfff_"));
				// Icamera is cast to IQuasarenObject only to read its Name.
				sb.Append(((IQuasarenObject)camera.Icamera).Name);

				// Trim removes these characters only at the start and end, not inside the name.
				string strFilename = sb.ToString().Trim(new char[] { '.', ',', ';', '*', ':' });
				strFilename = IOConverter.GetSafeFileName(strFilename);
				return strFilename;
			}
		}

		public void Dispose()
		{
			if (image != null)
			{
				image.Dispose();
				image = null;
			}
		}



	}
}
