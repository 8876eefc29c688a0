/*
 * Abstract base holding the fields all log subtypes share; only subclasses can construct it.
 */
using Logs.Enum;
using System;

namespace Logs
{
    public abstract class Log
    {
        public Int64 Id { get; set; }
        public LogType LType { get; set; }
        public string Description { get; set; }
        public bool IsAlarm { get; set; }
        public DateTime RegisterDate { get; set; }

        protected Log()
        {
        }
    }
}
