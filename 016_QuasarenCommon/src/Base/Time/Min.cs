using System;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.Time
{
    /// <summary>
    /// Structure for one minut, contains informations about seconds in him. 
    /// </summary>
    [Serializable]
    public class Min
    {
        /// <summary>
        /// Count of written sec...
        /// </summary>
        int secInfoCnt;
        /// <summary>
        /// Informations aboute one second.
        /// </summary>
        MinSecDetail seconds;
        /// <summary>
        /// Is min updated?
        /// </summary>
        bool isWritedUpdated;
        /// <summary>
        /// Count of control states ALARM in seconds.
        /// </summary>
        int countAlarm = 0;
        /// <summary>
        /// count of control states MotionDetect in seconds.
        /// </summary>
        int countMotionDetection = 0;
        /// <summary>
        /// Index of file with directory info about time.
        /// </summary>
        int fileIndex = -1;
        /// <summary>
        /// Position in indexfile.
        /// </summary>
        long position = -1;
        /// <summary>
        /// Index of file next min.
        /// </summary>
        int nextMinFileIndex = -1;
        /// <summary>
        /// Position in file for next min.
        /// </summary>
        long nextMinPosition = -1;

        /// <summary>
        /// Init min.
        /// </summary>
        public Min()
        {
        }

        /// <summary>
        /// Seconds in one Min.
        /// </summary>
        public MinSecDetail Seconds
        {
            get { return seconds; }
            set
            {
                // Assigning the seconds recounts the written entries at once. Null leaves the
                // count at zero.
                seconds = value;
                RefreshState();
            }
        }

        /// <summary>
        /// Update states. 
        /// </summary>
        public void UpdateState()
        {
            // Only marks the cached count stale. The recount happens on the next IsWrited read.
            isWritedUpdated = false;
        }

        /// <summary>
        /// Refresh info about if him is seted.
        /// </summary>
        private void RefreshState()
        {
            // Marks the count fresh before recounting, so IsWrited skips the recount until
            // UpdateState is called again.
            isWritedUpdated = true;
            secInfoCnt = 0;
            if (seconds != null)
            {
                secInfoCnt = 0;
                // Expects the seconds to be indexable from 0 to 59. Only entries with Writed set
                // are counted, so a minute with no writes gives zero.
                for (int i = 0; i < 60; i++)
                {
                    if (seconds[i].Writed)
                        secInfoCnt++;
                }
            }
        }

        /// <summary>
        /// Schedule state of the min.
        /// </summary>
        public DefaultStates ScheduleState
        {
            get
            {
                DefaultStates state = DefaultStates.Empty;
                if (seconds != null)
                {
                    // Starts from the flags the seconds report. Exactly one more flag is added
                    // below.
                    state = seconds.GetStates;
                };
                // Alarm and motion together take the combined flag rather than both single ones.
                // Record is added only when both counts are zero.
                if (countAlarm > 0 && countMotionDetection > 0)
                {
                    state |= DefaultStates.AlarmAndMotionDetect;
                }
                else if (countMotionDetection > 0)
                {
                    state |= DefaultStates.MotionDetect;
                }
                else if (countAlarm > 0)
                {
                    state |= DefaultStates.Alarm;
                }
                else
                {
                    state |= DefaultStates.Record;
                }
                return state;
            }
        }

        /// <summary>
        /// Count alarms
        /// </summary>
        public int CountAlarm
        {
            get { return countAlarm; }
            set
            {
                countAlarm = value;
            }
        }

        /// <summary>
        /// Count motion defection
        /// </summary>
        public int CountMotionDetection
        {
            get { return countMotionDetection; }
            set
            {
                countMotionDetection = value;
            }
        }

        /// <summary>
        /// Index of file.
        /// </summary>
        public int FileIndex
        {
            get { return fileIndex;}
            set {fileIndex = value;}
        }

        /// <summary>
        /// Position of file.
        /// </summary>
        public long Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Index of next file. 
        /// </summary>
        public int NextMinFileIndex 
        {
            get { return nextMinFileIndex; }
            set { nextMinFileIndex = value; }
        }

        /// <summary>
        /// Next position in file...
        /// </summary>
        public long NextMinPosition
        {
            get { return nextMinPosition; }
            set { nextMinPosition = value; }
        }


        /// <summary>
        /// Return if min is writed.
        /// </summary>
        public bool IsWrited
        {
            get
            {
                // Recounts only when UpdateState has marked the count stale.
                if (!isWritedUpdated)
                    RefreshState();
                if (secInfoCnt > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Clear index.
        /// </summary>
        public void Clear()
        {
            // Resets only this minute's own location. The next-minute links and both counters are
            // kept.
            fileIndex = -1;
            position = -1;
        }

        /// <summary>
        /// Return index of first second.
        /// </summary>
        /// <returns></returns>
        public int GetIndexFirstSecond()
        {
            if (seconds != null)
            {
                for (int i = 0; i < 60; i++)
                    if (seconds[i].Writed)
                        return i;
            }
            // -1 when there are no seconds or none of them is written. The last-second search
            // returns the same.
            return -1;
        }

        /// <summary>
        /// Return index of last second.
        /// </summary>
        /// <returns></returns>
        public int GetIndexLastSecond()
        {
            if (seconds != null)
            {
                for (int i = 59; i >= 0; i--)
                    if (seconds[i].Writed)
                        return i;
            }
            return -1;
        }

        /// <summary>
        /// We want min all..
        /// </summary>
        public bool ContainAllSeconds
        {
            // Uses the count from the last refresh without refreshing it first. 59 or 60 written
            // seconds count as all.
            get { return secInfoCnt > 58;} 
        }
    }
}
