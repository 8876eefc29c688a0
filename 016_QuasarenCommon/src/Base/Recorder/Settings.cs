using System;
using System.Linq;

namespace Quasaren.Common.Base.Recorder
{
    [Serializable]
    /// <summary>
    /// All settings available for CalnetecRecorder
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Fixed file size in bytes. GetCount divides by the same literal, so the two must change
        /// together.
        /// </summary>
        private const int size = 50000000;
        private int deleteAfter = 0;
        private System.DateTime toRecordFrame;
        private RiscConnection riscConnections;
        private bool overwriting;
        private int filesWrited;

        /// <summary>
        /// Construct settings.
        /// </summary>
        public Settings()
        {
        }

        public string CameraIp = ""; // DEFAULT EMPTY IP IF IP VALUE ARE NOT SET
        public int CameraNr = -1;


        private int count = 0;

        /// <summary>
        /// Get and set count of files.
        /// </summary>
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        /// <summary>
        /// Get static value size.
        /// </summary>
        public int Size
        {
            get { return size; }
        }

        /// <summary>
        /// Get and set DeleteAfter (Value of days)
        /// </summary>
        public int DeleteAfter
        {
            get { return deleteAfter; }
            set { deleteAfter = value; }
        }

        /// <summary>
        /// Calculate space
        /// </summary>
        public double Space
        {
            get
            {
                // Total bytes, for example 40 files give 2,000,000,000.
                double spaceD = System.Convert.ToDouble(count) * System.Convert.ToDouble(size);
                return spaceD;
            }
        }

        public double SpaceGB
        {
            get
            {
                // The divisor is 2^30, so this is in binary gigabytes: 40 files come to about
                // 1.86.
                double gb = (this.Space / 1073741824.0);

                return gb;
            }
        }


        /// <summary>
        /// Get count
        /// </summary>
        /// <param name="newSpace">space need to fit</param>
        /// <returns>number of files</returns>
        public static int GetCount(double newSpace)
        {
            // Rounds up to whole files. Convert.ToInt32 rounds to nearest even, so the increment
            // covers the cases where it rounded down. Examples: 120,000,000 gives 2.4, then 2,
            // then 3 files. 175,000,000 gives 3.5, which rounds to 4 and needs no increment.
            // Results beyond the int range throw OverflowException.
            double newCount = newSpace / 50000000.000;

            int IntCount = System.Convert.ToInt32(newCount);
            if (IntCount < newCount)
            {
                IntCount++;
            }

            return IntCount;
        }

        private long lastPosition = 0;

        /// <summary>
        /// Get and set last frame(block) position.
        /// </summary>
        public long LastPosition
        {
            get
            {
                // A negative stored position reads as 0, and the getter also writes the clamp
                // back. LastFileIndex follows the same rule.
                if (lastPosition < 0)
                    lastPosition = 0;
                return lastPosition;
            }
            set { lastPosition = value; }
        }

        private string lastFileName = "";
        /// <summary>
        /// Get and set last frame(block) file name .
        /// </summary>
        public string LastFileName
        {
            get { return lastFileName; }
            set { lastFileName = value; }
        }

        private int lastFileIndex = 0;
        /// <summary>
        /// Get and set last frame(block) file position.
        /// </summary>
        public int LastFileIndex
        {
            get
            {
                if (lastFileIndex < 0)
                    lastFileIndex = 0;
                return lastFileIndex;
            }
            set { lastFileIndex = value; }
        }

        private bool allowWriter = true;
        /// <summary>
        /// Get allow write information (always allowed).
        /// </summary>
        public bool AllowWriter
        {
            // Always true. The setter discards its value, so a stored value has no effect.
            get { return true; }
            set { }
        }

        private int beforeDataLenght = 0;
        /// <summary>
        /// Get and set how long should recorder store data when some event occures.
        /// </summary>
        public int BeforeDataLenght
        {
            get { return beforeDataLenght; }
            set { beforeDataLenght = value; }
        }


        private System.DateTime fromRecordFrame = DateTime.MinValue;
        /// <summary>
        /// Get and set when recording of the frames should be continued from.
        /// </summary>
        public System.DateTime FromRecordFrame
        {
            get { return fromRecordFrame; }
            set { fromRecordFrame = value; }
        }

        /// <summary>
        /// Get and set when recording of the frames should be stopped at.
        /// </summary>
        public System.DateTime ToRecordFrame
        {
            get { return toRecordFrame; }
            set { toRecordFrame = value; }
        }

        /// <summary>
        /// Get recording time range.
        /// </summary>
        public System.TimeSpan TimeRange
        {
            get
            {
                DateTime start = FromRecordFrame;
                DateTime stop = ToRecordFrame;
                // TimeSpan.MinValue is returned when either bound is unset or stop is not after
                // start. Callers must test for it, not for zero.
                if (stop > start)
                {
                    if (stop != DateTime.MinValue && start != DateTime.MinValue)
                    {
                        return stop - start;
                    }
                }
                return TimeSpan.MinValue;



            }
        }

        /// <summary>
        /// LastFileName must not be null here.
        /// </summary>
        public override string ToString()
        {
            string retVal = "";

            retVal += "AllowWriter=" + AllowWriter.ToString() + "; ";
            retVal += "Count=" + Count.ToString() + "; ";
            retVal += "Size=" + Size.ToString() + "; ";
            retVal += "LastPosition=" + LastPosition.ToString() + "; ";
            retVal += "LastFileNamer=" + LastFileName.ToString() + "; ";
            retVal += "LastFileIndex=" + LastFileIndex.ToString() + "; ";

            return retVal;
        }

        private int minUsingIndex = 0;
        /// <summary>
        /// Get and set min using inndex
        /// </summary>
        public int MinUsingIndex
        {
            get { return minUsingIndex; }
            set { minUsingIndex = value; }
        }

        /// <summary>
        /// Get and set RiscConections
        /// </summary>
        public RiscConnection RiscConnections
        {
            get { return riscConnections; }
            set { riscConnections = value; }

        }

        /// <summary>
        /// Get usage
        /// </summary>
        public double UsagePercent
        {
            get
            {
                // The result is a fraction from 0 to 1: 0 with no files and 1 while overwriting.
                // Otherwise it is (FilesWrited + LastPosition/Size)/Count, capped at 1. Example:
                // Count 10, FilesWrited 3 and LastPosition 25,000,000 give 3.5/10 = 0.35.
                if (Count > 0)
                {
                    if (overwriting)
                        return 1;
                    else
                    {
                        double lastFile = ((double)LastPosition) / ((double)Size);
                        double percent = ((FilesWrited + lastFile) / (Count));
                        if (percent > 1)
                            return 1;
                        else return percent;
                    }
                }
                else return 0;
            }
        }

        /// <summary>
        /// Get and set Overwriting
        /// </summary>
        public bool Overwriting
        {
            get { return overwriting; }
            set { overwriting = value; }
        }


        /// <summary>
        /// Get and set how many files has been fully created, nr of new files created.
        /// </summary>
        public int FilesWrited
        {
            get
            {
                return filesWrited;
            }
            set
            {
                // Negative counts are stored as 0.
                if (value < 0)
                    filesWrited = 0;
                else
                    filesWrited = value;
            }
        }

        private int lastCheckSum = 0;
        /// <summary>
        /// Get and set the last check sum, used to verify genuine file.
        /// </summary>
        public int LastCheckSum
        {
            get { return lastCheckSum; }
            set { lastCheckSum = value; }
        }

        private DateTime startFileTime = DateTime.MinValue;
        /// <summary>
        /// Get and set start file time.
        /// </summary>
        public DateTime StartFileTime
        {
            get { return startFileTime; }
            set { startFileTime = value; }
        }

        private DateTime stopFileTime = DateTime.MinValue;
        /// <summary>
        /// Get and set Stop File Time
        /// </summary>
        public DateTime StopFileTime
        {
            get { return stopFileTime; }
            set { stopFileTime = value; }
        }
    }
}
