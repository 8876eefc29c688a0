/*
 * Mutable holder pairing a frame Header with its data item, a full-video flag and a seek offset in
 * a file.
 */
namespace Quasaren.FileSystem.Recorder
{
	public class RawFrame
	{
		private Header header;
		private Quasaren.Common.Interfaces.NBuffer.IDataItem data;
		private bool bisFullVideo;
		/// <summary>
		/// Starts at -1, so an unassigned position differs from offset zero.
		/// </summary>
		private long positionInFile = -1;//Seek position in file

		public RawFrame()
		{
		}

        public long PositionInFile
        {
            get { return positionInFile; }
            set { positionInFile = value; }
        }

        public Header Header
        {
            get { return header; }
            set { header = value; }
        }

        public Quasaren.Common.Interfaces.NBuffer.IDataItem Data
        {
            get { return data; }
            set { data = value; }
        }

        public bool IsFullVideo
        {
            get { return bisFullVideo; }
            // The internal setter lets only this assembly change the flag.
            internal set { bisFullVideo = value; }
        }
    }
}
