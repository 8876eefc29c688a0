using System;

namespace Quasaren.Common.Base.Time
{
    /// <summary>
    /// Informations about one second.
    /// </summary>
    public class Sec
    {
        
        /// <summary>
        /// Value return if something in second exist.
        /// </summary>
        bool isWrited = false;
        /// <summary>
        /// Indicate state motionDetection.
        /// </summary>
        bool isMotionDetection = false;
        /// <summary>
        /// Position for data.
        /// </summary>
        long position = -1;
        /// <summary>
        /// File index.
        /// </summary>
        int fileIndex = -1;

        /// <summary>
        /// Left at this default, StampDateTime still decodes it with FromBinary rather than
        /// reporting that no time was set.
        /// </summary>
        long stamp = 999999999999;



        /// <summary>
        /// Standard init.
        /// </summary>
        public Sec()
        {
        }

        /// <summary>
        /// Return if Second is writed.
        /// </summary>
        public bool IsWrited
        {
            get { return isWrited; }
            set { isWrited = value; }
        }

        /// <summary>
        /// Second is motion detection..
        /// </summary>
        public bool IsMotionDetection
        {
            get { return isMotionDetection;}
            set { isMotionDetection = value;}
        }

        /// <summary>
        /// Position in file..
        /// </summary>
        public long Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Index of file.
        /// </summary>
        public int FileIndex
        {
            get { return fileIndex; }
            set { fileIndex = value; }
        }

        /// <summary>
        /// Holds the time in the binary form that DateTime.ToBinary produces, because StampDateTime
        /// reads it back with FromBinary.
        /// </summary>
        public long Stamp
        {
            get { return stamp; }
            set { stamp = value; }
        }

        public DateTime StampDateTime
        {
            get { return DateTime.FromBinary(stamp); }
        }
    }
}
