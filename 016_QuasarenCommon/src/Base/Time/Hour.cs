using System;

namespace Quasaren.Common.Base.Time
{
    /// <summary>
    /// One hour within day witch starts at XX:00:00 and ends in XX:59:59 (XX is the actual hour within day)
    /// </summary>
    [Serializable]
    public class Hour
    {
        /// <summary>
        /// Minutes spots
        /// </summary>
        public Min[] minuts;
        /// <summary>
        /// Null unless assigned. HasMultirecords is true for any non-null value, even an empty
        /// array.
        /// </summary>
        private Min[] minutesOverwrite;

        /// <summary>
        /// Hour construktor
        /// </summary>
        public Hour()
        {
            // 60 minute slots, each null until filled.
            minuts = new Min[60];
        }

        public Min[] MinutesOverwrite
        {
            get { return minutesOverwrite; }
            set { minutesOverwrite = value; }
        }

        public bool HasMultirecords
        {
            get
            {
                if (minutesOverwrite != null)
                    return true;
                else return false;
            }
        }

        /// <summary>
        /// ischeck if Hours has recordings
        /// </summary>
        public bool IsWrited
        {
            get
            {
                for (int i = 0; i < minuts.Length; i++)
                {
                    if (minuts[i] != null)
                    {
                        if (minuts[i].IsWrited == true)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// clear hour (remove minstuts spots)
        /// </summary>
        public void Clear()
        {
            // Clears existing minutes in place and leaves MinutesOverwrite untouched.
            for (int i = 0; i < minuts.Length; i++)
            {
                if (minuts[i] != null)
                {
                    minuts[i].Clear();

                }
            }
        }
    }
}
