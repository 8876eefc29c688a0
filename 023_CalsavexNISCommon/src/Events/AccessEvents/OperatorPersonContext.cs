/*
 * Person access at a device performed on behalf of an operator. PersonContext resolves the person
 * and card, and each constructor then looks the operator up in torlaren's Users. The operator is
 * treated as optional: without one the description is empty and ToLog writes 0 for its id.
 */
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Essential.Logs.AccessLogs;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Translation;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.Events.AccessEvents
{
    [Serializable]
    public class OperatorPersonContext : PersonContext
    {
        public OperatorPersonContext(ITorlaren torlaren, long deviceId, bool isDenied, long personId, long cardId, long cardNumber, long cardPin, long operatorId)
            : base(torlaren, deviceId, isDenied, personId, cardId, cardNumber, cardPin)
        {
            Operator = torlaren.Users.Get(operatorId);
        }

        public OperatorPersonContext(ITorlaren torlaren, List<AppObject> path, bool isDenied, long personId, long cardId, long cardNumber, long cardPin, long operatorId)
            : base(torlaren, path, isDenied, personId, cardId, cardNumber, cardPin)
        {
            Operator = torlaren.Users.Get(operatorId);
        }

        public OperatorPersonContext(ITorlaren torlaren, OperatorPersonAccessLog log)
            : base(torlaren, log)
        {
            Operator = torlaren.Users.Get(log.OperatorId);
        }

        public override string LongDescription
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // With no operator the builder stays empty, so the description is an empty string.
                if (Operator != null)
                {
                    sb.Append(dictionary.Instance["Operator"]);
                    sb.Append(": ");
                    sb.Append(Operator.DisplayName);
                }
                return sb.ToString();
            }
        }

        public override AccessLog ToLog()
        {
            // Unlike the operator, CompositePerson and CompositeCard are read without a null
            // check, so this method needs both to have been found.
            return new OperatorPersonAccessLog(Path.Last().Id, IsDenied, CompositePerson.Id, CompositeCard.Id,
                CardNumber, CardPin, Operator != null ? Operator.Id : 0);
        }
    }
}
