using System.Collections.Generic;
using Quasaren.Common.Enums;


namespace Quasaren.Common.Base.Recorder
{
    /// <summary>
    /// One minute within day witch starts at XX:XX:00 and ends in XX:XX:59 (XX:XX is the actual hour nad min within day)
    /// </summary>
    public class DbMinInfo
    {
        private RecLog endMin = null;
        /// <summary>
        /// Get the frame position for this min
        /// </summary>
        public long PositionMinInfoFrame
        {
            get
            {
                // -1 means there is no finished minute frame: either no part is selected, or the
                // selected part is only a MinPart.
                if (endMin == null || endMin.LogType == LogInfoType.MinPart)
                {
                    return -1;
                }
                else
                {
                    return endMin.EndFilePosition;
                }
            }
        }
        /// <summary>
        /// Get the frame file index for this min
        /// </summary>
        public int FileIndexMinInfoFrame
        {
            get
            {
                // Same -1 rule as PositionMinInfoFrame.
                if (endMin == null || endMin.LogType == LogInfoType.MinPart)
                {
                    return -1;
                }
                else
                {
                    return endMin.EndFileIndex;
                }
            }
        }
        /// <summary>
        /// Set | get mode selection.
        /// </summary>
        public bool OverwritesMode
        {
            get { return overwritesMode; }
            set
            {
                overwritesMode = value;
                UpdateSelectedMode();
            }
        }
        /// <summary>
        /// Set | get RecLog parts
        /// </summary>
        public List<RecLog> Parts
        {
            // Only assigning a new list re-runs the selection. Adding to the returned list does
            // not update endMin.
            get { return parts; }
            set
            {
                parts = value;
                UpdateSelectedMode();
            }
        }
        /// <summary>
        /// Picks the part whose end marks this minute's frame. In normal mode it is the last
        /// non-overwrite part. In overwrite mode it is the last part, but only if that part is an
        /// overwrite part. Example: [A normal, B overwrite] gives A in normal mode and B in
        /// overwrite mode. [A overwrite, B normal] gives none in overwrite mode.
        /// </summary>
        private void UpdateSelectedMode()
        {
            if (parts != null && parts.Count > 0)
            {
                endMin = null;
                if (!overwritesMode)
                {
                    if (!parts[parts.Count - 1].IsOverwrite)
                        endMin = parts[parts.Count - 1];
                    else
                    {
                        for (int i = parts.Count - 1; i >= 0; i--)
                            if (!parts[i].IsOverwrite)
                            {
                                endMin = parts[i];
                                break;
                            }
                    }
                }
                else
                { 
                    if (parts[parts.Count - 1].IsOverwrite)
                        endMin = parts[parts.Count - 1];
                }
            }
            else endMin = null;
        }

        private List<RecLog> parts = new List<RecLog>();
        private bool overwritesMode = false;
        
        /// <summary>
        /// Check if second has record
        /// </summary>
        /// <param name="i">second number</param>
        /// <returns>true if exists</returns>
        public bool IsSecondExist(int i)
        {
            
            // Goes through the same flag test as the other checks, using Empty as the state, with
            // a part of the selected mode covering the second.
            return CheckState(i, DefaultStates.Empty);
        }
        /// <summary>
        /// Check state of second
        /// </summary>
        /// <param name="sec">second number</param>
        /// <returns>state of second</returns>
        public bool IsPanic(int sec)
        {
            return CheckState(sec, DefaultStates.Panic);
        }
        /// <summary>
        /// Check state of second
        /// </summary>
        /// <param name="sec">second number</param>
        /// <returns>state of second</returns>
        public bool IsMotion(int sec)
        {
            return CheckState(sec, DefaultStates.MotionDetect);
        }
        /// <summary>
        /// Check state of second
        /// </summary>
        /// <param name="sec">second number</param>
        /// <returns>state of second</returns>
        public bool IsThermalDetected(int sec)
        {
            return CheckState(sec, DefaultStates.ThermalDetected);
        }
        /// <summary>
        /// Check state of second
        /// </summary>
        /// <param name="sec">second number</param>
        /// <returns>state of second</returns>
        public bool IsAnalyticDetected(int sec)
        {
            return CheckState(sec, DefaultStates.AnalyticDetected);
        }
        /// <summary>
        /// Check state of second
        /// </summary>
        /// <param name="sec">second number</param>
        /// <returns>state of second</returns>
        public bool IsAlarm(int sec)
        {
            return CheckState(sec, DefaultStates.Alarm);
        }
        public bool IsComunicate(int sec)
        {
            return CheckState(sec, DefaultStates.Comunicate);
        }
        /// <summary>
        /// Check if State exist.
        /// </summary>
        /// <param name="second">second number</param>
        /// <param name="state">state to check</param>
        /// <returns>true if state exist</returns>
        private bool CheckState(int second, DefaultStates state)
        {
            int sec = second;

            // Seconds outside 0..59 and a null list give false.
            if (sec > -1 && sec < 60 && parts != null)
            {
                // The first part of the selected mode whose seconds cover sec decides the result,
                // and later overlapping parts are ignored. Only the Second fields are compared, so
                // parts are expected to lie inside this one minute.
                foreach (RecLog p in parts)
                {
                    if (p.IsOverwrite == OverwritesMode)
                        if (p.BeginTime.Second <= sec && (p.EndTime.Second >= sec))
                            return (p.RecordState & state) == state;
                }
            }

            return false;
        }
    }
}
