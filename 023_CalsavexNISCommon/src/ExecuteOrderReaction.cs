/*
 * Sends one Order to each application object in a list of ids, one after another on the calling
 * thread. The order is stamped with the triggering source once, before the loop. Desc shows only
 * the translated order name, not the targets.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ExecuteOrderReaction : CommandReaction
    {
        public List<long> AppObjectsIds { get; set; }
        public Order OrderToExecute { get; set; }

        public ExecuteOrderReaction()
        {
        }

        public ExecuteOrderReaction(List<long> appObjectsIds, Order orderToExecute)
        {
            AppObjectsIds = appObjectsIds;
            OrderToExecute = orderToExecute;
        }

        public override void Execute(object source)
        {
            // The same Order instance is used for every id, so each DoCommand call sees the same
            // source.
            OrderToExecute.SetSource(source);
            foreach (long currentId in AppObjectsIds)
            {
                // Ids are handled in list order with a 50 ms pause after each. For example, 10 ids
                // keep this thread busy for at least half a second.
                AppObjects.Instance.DoCommand(OrderToExecute, currentId);
                Thread.Sleep(50);	// zeby nie zaklesc w petli gdy nie znajdzie device'a w AppObject (pomimo tego, ze jest w zbiorze DefOfOperator Set)
            }
        }

        public override string Desc
        {
            get
            {
                var order = string.Empty;

                if (OrderToExecute != null)
                {
                    order += Translation.dictionary.Instance[OrderToExecute.ToString()];
                }

                return Translation.dictionary.Instance["ExecuteOrder"] + ": " + order;
            }
        }
    }
}
