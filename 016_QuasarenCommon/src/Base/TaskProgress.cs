/*
 * Tracks a task's progress as a percentage clamped to 0–100, along with an info text, a state
 * text, an abort flag and an untyped parameter. Each non-null info assignment appends a line with
 * the text and the current percentage to History, so set ProgressValue before ProgressInfo to log
 * the new value.
 */
using System;
using System.Collections.Generic;
using Quasaren.Common.Interfaces;

namespace Quasaren.Common.Base
{
    public class TaskProgress : IProgress
    {
        private List<string> history = new List<string>();
        private double progress = 0;
        private string info;
        private string state;
        private bool abort = false;
        private object prm;

        public object Prm
        {
            get { return prm; }
            set { prm = value; }
        }
        
        public List<string> History
        {
            get { return history; }
        }

        public virtual double ProgressValue
        {
            get { return progress; }
            set
            {
                if (value < 0) value = 0;
                else if (value > 100) value = 100;

                progress = value;
            }
        }

        public virtual string ProgressInfo
        {
            get { return info; }
            set
            {
                info = value;
                if ( info != null)
                {
                    // The separator is the literal characters /t, not a tab; info "copy" at 42.5
                    // logs as "copy /t 42.5%".
                    history.Add(string.Format("{0} /t {1}%", info, progress.ToString("F1")));
                }
            }
        }
        /// <summary>
        /// Scales a 0–100 percentage into a sub-range; for example, 50 with range 40 gives 20.
        /// </summary>
        public static double CalculateProgress(double progress, int range)
        {
            return progress * range / 100;
        }

        public string ProgressState
        {
            get { return state; }
            set { state = value;}
        }
        /// <summary>
        /// Only a flag: setting it stops nothing here, and work must poll it.
        /// </summary>
        public bool Abort
        {
            get { return abort;}
            set{abort = value;}
        }
    }
}
