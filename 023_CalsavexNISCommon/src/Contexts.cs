/*
 * Trigger contexts that carry either a log category together with the log that produced it, or a
 * user's idle state. LogCategoryContext takes its Id from the category, which LogCategoryCondition
 * compares, and keeps the log for type checks.
 */
using Logs.Enum;
using System;
using Calsavex.NIS.Common;


namespace Calsavex.NIS.Common
{
	[Serializable]
    public class LogCategoryContext : TriggerContext<LogCategory>
	{
        private Log _log;
		public LogCategoryContext(object source, Log l, LogCategory cat)
			: base(source, cat.Id, cat)
		{
            _log = l;
		}
        internal Log Log
        {
            get { return _log; }

        }
	}

    public class IdleContext : TriggerContext<bool>
    {
        public IdleContext(long id, bool val)
            : base(null, id, val) 
        {
        }

        /// <summary>
        /// Wheater user is idle or not
        /// </summary>
        public bool IdleState
        {
            get { return Value; }
        }
    }
}
