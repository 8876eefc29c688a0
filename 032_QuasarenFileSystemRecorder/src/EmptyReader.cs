/*
 * Implements IReader with no data behind it. Every frame, header and list query returns a fixed
 * empty result: -1, null, an empty string, false or DateTime.MinValue. The fill, initialize and
 * release methods do nothing. The setters of IsInitialize, OneDay, Secound and OverwriteReading
 * discard their values, so reading those properties back still gives the fixed result.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common.Base.Recorder;
using Quasaren.FileSystem.Recorder;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.NBuffer;

namespace Quasaren.FileSystem.Recorder
{
    public class EmptyReader : IReader
    {

        public string ActiveFileName
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// -1 stands for no position, matching the empty ActiveFileName.
        /// </summary>
        public long ActivePosition
        {
            get
            {
                return -1;
            }
        }
        /// <summary>
        /// Returns -1 to report that no day was filled, and leaves SharedDay untouched.
        /// </summary>
        public int FillDay(DateTime date, ref Day SharedDay, bool onlyCache)
        {
            return -1;
        }

       

        public void FillMin(ref Sec[] secounds, int min, int hour)
        {
           
        }

        /// <summary>
        /// Every frame-fetching overload that returns int gives -1 and leaves its ref arguments
        /// unchanged. The overloads returning IDataItem or byte[] return null.
        /// </summary>
        public int GetNextFrame(ref byte[] tab, ref long stamp)
        {
            return -1;
        }

        public int GetNextFrame(ref IDataItem item, DateTime minDateTime)
        {
            return -1;
        }

        public int GetNextFullFrame(ref IDataItem item)
        {
            return -1;
        }

        public int GetPrevFrame(ref IDataItem item)
        {
            return -1;
        }

        public int GetPrevFullFrame(ref IDataItem item)
        {
            return -1;
        }

        /// <summary>
        /// Always false, and the setter ignores its value, so this reader never reports itself as
        /// initialized.
        /// </summary>
        public bool IsInitialize
        {
            get
            {
               return false;
            }
            set
            {
              
            }
        }

        public void Initialize(DateTime selectDay, int hour, int min, int sec)
        {
           
        }

        public Day OneDay
        {
            get
            {
                return null;
            }
            set
            { }
        }

        public Sec[] Secound
        {
            get{ return null;}
            set{}
        }

        /// <summary>
        /// DateTime.MinValue is the no-time result here. GetTimeNearFrame and the two header-time
        /// methods return it as well.
        /// </summary>
        public DateTime LastStamp
        {
            get {return DateTime.MinValue; }
        }

        public void Release()
        {
            
        }

        public IDataItem GetNextFrame(DateTime minDateTime)
        {
            return null;
        }

        public IDataItem GetPrevFullFrame()
        {
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null before iterating.
        /// </summary>
        public List<DateTimeAndCount> GetDatesAvaiableList()
        {
            return null;
        }

        public byte[] GetNetworkNextFrame()
        {
            return null;
        }

        public byte[] GetNetworkNextFullFrame()
        {
            return null;
        }

        public bool IsRemoteReader
        {
            get { return false; }
        }


        public void FillMin(ref ISecInfoFrame[] secounds, DateTime time)
        {

        }

        public IDataItem GetNextFullVideo(DateTime minDateTime)
        {
            return null;
        }

        public IDataItem GetPrevFullFrame(DateTime timeMax)
        {
            return null;
        }

        public DateTime GetTimeNearFrame(DateTime time)
        {
            return DateTime.MinValue;
        }

        public bool OverwriteReading
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// The only member that keeps a value: it starts as false and returns whatever was last
        /// assigned.
        /// </summary>
        public bool IsLimitConnectionsExceeded { get => isLimitConnectionsExceeded; set => isLimitConnectionsExceeded = value; }
        private bool isLimitConnectionsExceeded = false;

        public object GetChecksumFromFileHeader(string path)
        {
            return null;
        }

        /// <summary>
        /// Returns false, since there is no further stream to move to.
        /// </summary>
        public bool SetNextStream()
        {
            return false;
        }

        public DateTime GetBeginTimeFromFileHeader(string path)
        {
            return DateTime.MinValue;
        }

        public DateTime GetEndTimeFromFileHeader(string path)
        {
            return DateTime.MinValue;
        }
    }
}
