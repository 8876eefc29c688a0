/*
 * A Log record extended with the OperatorId that IOperator requires.
 */
using Logs.Enum;

namespace Logs
{
    public class OperatorLog : Log, IOperator
    {        
        public long OperatorId { get; set; }

        public OperatorLog() { }
    }
}
