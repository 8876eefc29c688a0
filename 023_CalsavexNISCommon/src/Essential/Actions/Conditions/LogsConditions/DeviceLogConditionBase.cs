/*
 * Log conditions decide whether a device log event, passed in as an AppObjectEventContext,
 * satisfies a rule. TextReaderLogCondition matches reader maintenance logs whose description
 * contains a configured text. Each subclass also reports the log type it watches and defines value
 * equality through IEquatable.
 */
using System;
using System.Xml.Serialization;

using Logs.Enum;
namespace Calsavex.NIS.Common.Essential.Actions.Conditions.LogsConditions
{

    [Serializable]
    public abstract class DeviceLogConditionBase : IEquatable<DeviceLogConditionBase>
    {
        public abstract LogType ConnectedLogType { get; set; }
        public abstract bool ConditionIsFulfilled(AppObjectEventContext context);
        public abstract bool Equals(DeviceLogConditionBase obj);

    }

    [Serializable]
    public class TextReaderLogCondition : DeviceLogConditionBase
	{
        string expression = "";

        public string Expression
        {
            get
            {
                return this.expression;
            }
            set
            {
                this.expression = value;
            }
        }
        
        /// <summary>
        /// The type is fixed; the empty setter throws away any assigned value, so setting it,
        /// including during deserialization, never changes what the getter returns.
        /// </summary>
        public override LogType ConnectedLogType
        {
            get
            {
                return LogType.SystemLog_ReaderMaintainment;
            }
            set { }
        }

        public TextReaderLogCondition() { }

        public TextReaderLogCondition(string _expression)
        {
            this.Expression = _expression;
        }

        /// <summary>
        /// A null context gives false. Because Contains with an empty string is true, the default
        /// empty Expression matches every reader maintenance log. With Expression "door", a
        /// description "door jammed" matches, while a log of any other type never does.
        /// </summary>
        public override bool ConditionIsFulfilled(AppObjectEventContext context)
        {
            return
                context != null
                && context.Log.LType == LogType.SystemLog_ReaderMaintainment
                && context.Log.Description.Contains(this.expression);
        }

        /// <summary>
        /// Only the Expression text is compared, and an instance of another subclass is never
        /// equal.
        /// </summary>
        public override bool Equals(DeviceLogConditionBase obj)
        {
            var cond = obj as TextReaderLogCondition;
            return cond != null && cond.Expression == this.Expression;
        }
	}

}
