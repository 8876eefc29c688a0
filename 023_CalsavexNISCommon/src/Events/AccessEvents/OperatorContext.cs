/*
 * Access at a device credited to an operator, who is looked up in torlaren's Users by id.
 * LongDescription and ToLog read Operator directly, so both expect that lookup to have found a
 * user.
 */
using Calsavex.NIS.Common.Essential.Logs.AccessLogs;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Linq;
using Translation;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.Events.AccessEvents
{
    [Serializable]
    public class OperatorContext : AccessContext
    {
        public OperatorContext(ITorlaren torlaren, long deviceId, bool isDenied, long operatorId)
            : base(torlaren, deviceId, isDenied)
        {
            Operator = torlaren.Users.Get(operatorId);
        }

        public OperatorContext(ITorlaren torlaren, OperatorAccessLog log)
            : base(torlaren, log)
        {
            Operator = torlaren.Users.Get(log.OperatorId);
        }

        public override AccessLog ToLog()
        {
            // The device id comes from the last path entry, as in the other contexts.
            return new OperatorAccessLog(Path.Last().Id, IsDenied, Operator.Id);
        }

        public override string LongDescription
        {
            get
            {
                return dictionary.Instance["Operator"] + ": " + Operator.DisplayName;
            }
        }
    }
}
