/*
 * Truncates DateTime values to a chosen unit and compares them at that unit. It also packs
 * per-second recording flags for one minute into 60 bytes. Each MinSecDetail byte is read through
 * a SecDetail struct whose properties map single bits to flags, and GetStates merges all seconds
 * into one DefaultStates set. A SecDetail is a copy, so changes reach the array only when written
 * back through the indexer or SetSecond.
 */
using System;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.Time
{
    /// <summary>
    /// 收集与时间有关的通常处理
    /// </summary>
    public class Date
    {
        #region -- ClipTo --
        /// <summary>
        /// Each ClipTo method builds a new DateTime from the kept components, so smaller units
        /// become zero and Kind becomes Unspecified; for example 13:45:30.250 clipped to the hour
        /// gives 13:00:00.000.
        /// </summary>
        public static DateTime ClipToYear(DateTime dt) 
        {
            return new DateTime(dt.Year, 1, 1, 0, 0, 0);
        }
        public static DateTime ClipToMonth(DateTime dt) 
        {
            return new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
        }
        public static DateTime ClipToDay(DateTime dt) 
        {
            return new DateTime(dt.Year, dt.Month,dt.Day, 0, 0, 0);
        }
        public static DateTime ClipToHour(DateTime dt) 
        {
            return new DateTime(dt.Year, dt.Month, dt.Day,dt.Hour, 0, 0);
        }
        public static DateTime ClipToMinute(DateTime dt) 
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
        }
        public static DateTime ClipToSecond(DateTime dt) 
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0);
        }
        public static DateTime ClipToMillisecond(DateTime dt) 
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }
        #endregion
        /// <summary>
        /// Two times match when they fall on the same calendar day: 00:10 and 23:50 of one day are
        /// equal, while 23:59 and 00:01 of the next day are not, though only two minutes apart.
        /// </summary>
        public static bool EqualsToDays(DateTime time1, DateTime time2)
        {
            return ClipToDay(time1) == ClipToDay(time2);
        }

        public static bool EqualsToHours(DateTime time1, DateTime time2)
        {
            return ClipToHour(time1) == ClipToHour(time2);
        }

        public static bool EqualsToMinutes(DateTime time1, DateTime time2)
        {
            return ClipToMinute(time1) == ClipToMinute(time2);
        }

        public static bool EqualsToSeconds(DateTime time1, DateTime time2)
        {
            return ClipToSecond(time1) == ClipToSecond(time2);
        }
    }

    [Serializable]
    public class MinSecDetail
    {
        /// <summary>
        /// Wraps one byte in which bits 0 to 7 each hold one flag.
        /// </summary>
        public struct SecDetail
        {
            private byte s;

            public SecDetail(byte sec)
            {
                s = sec;
            }
            /// <summary>
            /// Clears bit n with the mask or, then ORs in and, which is zeroed when val is false;
            /// for n = 2, and is 0x04 and or is 0xFB.
            /// </summary>
            void SetBit(byte n, bool val)
            {
                byte and = (byte)(1 << n);
                byte or = (byte)~and;
                if (!val)
                    and = 0;
                s = (byte)(((byte)(s & or)) | and);
            }
            bool GetBit(byte n)
            {
                // The shift binds tighter than the &, so bit n is moved to the lowest position
                // before masking.
                return Convert.ToBoolean(s >> n & 1);
            }
            public bool Writed { set { SetBit(0, value); } get { return GetBit(0); } }
            public bool Motion { set { SetBit(1, value); } get { return GetBit(1); } }
            public bool Alarm { set { SetBit(2, value); } get { return GetBit(2); } }
            public bool Panic { set { SetBit(3, value); } get { return GetBit(3); } }
			public bool SlowRecord { set { SetBit(4, value); } get { return GetBit(4); } }
            public bool Comunicate { set { SetBit(5, value); } get { return GetBit(5); } }
			public bool ThermalDetected { set { SetBit(6, value); } get { return GetBit(6); } }
			public Boolean AnalyticDetected { set { SetBit(7, value); } get { return GetBit(7); } }
			
			public byte ToByte()
            {
                return s;
            }

            /// <summary>
            /// Maps each set bit to its DefaultStates flag; when Alarm and Motion are both set,
            /// AlarmAndMotionDetect is added alongside the two separate flags.
            /// </summary>
            public DefaultStates GetRecordState()
            {
                DefaultStates states = DefaultStates.Empty;

                if (Panic)
                    states |= DefaultStates.Panic;
                if (Alarm && Motion)
                    states |= DefaultStates.AlarmAndMotionDetect;
                if (Alarm)
                    states |= DefaultStates.Alarm;
                if (Motion)
                    states |= DefaultStates.MotionDetect;
                if (Comunicate)
                    states |= DefaultStates.Comunicate;
                if (Writed)
                    states |= DefaultStates.Record;
                if (SlowRecord)
                    states |= DefaultStates.RecordSlow;
                if (ThermalDetected)
                    states |= DefaultStates.ThermalDetected;
                if (AnalyticDetected)
                    states |= DefaultStates.AnalyticDetected;

                return states;
            }
            /// <summary>
            /// Only sets bits for flags present in states and never clears any, so the byte ends up
            /// as the union of its old flags and the given ones.
            /// </summary>
            public void SetRecordStates(DefaultStates states)
            {
                if (IsStateIn(DefaultStates.Alarm, states))
                    Alarm = true;
                if (IsStateIn(DefaultStates.MotionDetect, states))
                    Motion = true;
                if (IsStateIn(DefaultStates.Comunicate, states))
                    Comunicate = true;
                if (IsStateIn(DefaultStates.Panic, states))
                    Panic = true;
                if (IsStateIn(DefaultStates.Record, states))
                    Writed = true;
                if (IsStateIn(DefaultStates.RecordSlow, states))
                    SlowRecord = true;
                if (IsStateIn(DefaultStates.ThermalDetected, states))
                    ThermalDetected = true;
                if (IsStateIn(DefaultStates.AnalyticDetected, states))
                    AnalyticDetected = true;

            }

            /// <summary>
            /// True when every flag in state is also present in states, so a combined state needs
            /// all of its parts.
            /// </summary>
            static public bool IsStateIn(DefaultStates state, DefaultStates states)
            {
                if ((state & states) == state)
                    return true;
                else
                    return false;
            }

            public override string ToString()
            {
                return GetRecordState().ToString();
            }
        }
        private byte[] seconds = new byte[60];

        /// <summary>
        /// The getter wraps a copy of the byte in a new SecDetail, and the setter stores the
        /// struct's byte; neither checks the index, so out-of-range values throw.
        /// </summary>
        public SecDetail this[int index]
        {
            set
            {
                seconds[index] = value.ToByte();
            }
            get
            {
                return new SecDetail(seconds[index]);
            }
        }

        #region -- Get/Set --
        public byte[] Seconds
        {
            get { return seconds; }
            set { seconds = value; }
        }

        /// <summary>
        /// ORs the states of seconds 0 to 59 together and counts the seconds marked RecordSlow;
        /// RecordSlow is then dropped unless at least three seconds carry it, so two slow seconds
        /// report none while three keep it.
        /// </summary>
        public DefaultStates GetStates
        {
            get
            {
                DefaultStates states = DefaultStates.Empty;
                int v = 0; 
                if (seconds != null)
                {
                    for (int i = 0; i < 60; i++)
                    {
                        DefaultStates s = this[i].GetRecordState();
                        states |= s;
                        if (SecDetail.IsStateIn(DefaultStates.RecordSlow, s))
                            v++;

                    }
                }
                if (v < 3)
                    states &= ~(DefaultStates.RecordSlow);
                return states;
            }
        }
        #endregion

        #region -- Set --
        /// <summary>
        /// Indexes outside 0 to 59 are ignored silently, unlike the indexer.
        /// </summary>
        public void SetSecond(SecDetail sec, int index)
        {
            if(index > -1 && index<60)
                seconds[index] = sec.ToByte();
        }

        /// <summary>
        /// Sets bit 0, the Writed flag, in each of the 60 bytes and leaves the other flags
        /// unchanged.
        /// </summary>
        public void SetIsWrited()
        {
            for (int i = 0; i < 60; i++)
            {
                seconds[i] |= 1;
            }
        }
       
        #endregion
    }
}
