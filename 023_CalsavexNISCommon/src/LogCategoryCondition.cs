/*
 * A trigger condition that matches log entries of one category and, optionally, one log type.
 * CanUseContext accepts only LogCategoryContext values whose Id equals CategoryId. A null LType
 * accepts any type; otherwise it must equal the log's LType. SetContext marks the condition
 * active. Equals requires both category and type to match.
 */
using System;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
	[Serializable]
    public class LogCategoryCondition : TriggerConditionBase
    {
		public LogCategoryCondition()
		{
		}

		public long CategoryId { get; set; }

        public Logs.Enum.LogType? LType { get; set; }

		public LogCategoryCondition(long category, Logs.Enum.LogType? l)
		{
			CategoryId = category;
            LType = l;
		}

		public override bool CanUseContext(TriggerContextBase triggerContext)
		{
			var context = triggerContext as LogCategoryContext;

			if (context == null)
				return false;

            if (context.Id == CategoryId)
            {
                return LType.HasValue ? LType == context.Log.LType : true;
            }

            return false;
		}

		public override bool Equals(ConditionToken other)
		{
			if (other == null)
				return false;

			if (!(other is LogCategoryCondition))
				return false;

			var v = (LogCategoryCondition)other;

			return CategoryId == v.CategoryId && LType == v.LType;
		}

		public override void SetContext(TriggerContextBase triggerContext)
		{
			Active = true;
		}
	}
}
