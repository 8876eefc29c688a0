/*
 * Holds trial-registration state and works out how many days of a fixed 30-day trial remain since
 * FirstRun; AllowRunTrial turns false once that count goes negative.
 */
using System;

namespace Quasaren.Common.Base
{
	[Serializable]
	public class Register
	{
		private int id = -1;
		private int trialDays = 30;
		private bool isActivation;
		private DateTime firstRun;

		public bool IsActivation { get { return isActivation; } set { isActivation = value; } }

		public int Id { get { return id; } set { id = value; } }

		public DateTime FirstRun { get { return firstRun; } set { firstRun = value; } }

		public int LeaveDays
		{
			get
			{
				long currDate = DateTime.Now.Ticks;
				long firstDate = firstRun.Ticks;

				// Elapsed whole days are truncated. For example, 31.5 days after FirstRun gives 31
				// and 30 - 31 = -1, so the trial is refused, while on day 30 the result is 0 and
				// still allowed.
				long span = currDate - firstDate;
				long spanSec = Convert.ToInt64(span / TimeSpan.TicksPerSecond);
				int leaveDays = Convert.ToInt32(spanSec / (60 * 60 * 24));

				return trialDays - leaveDays;
			}
		}

		public bool AllowRunTrial
		{
			get
			{
				if (LeaveDays < 0)
					return false;
				return true;
			}
		}
	}
}
