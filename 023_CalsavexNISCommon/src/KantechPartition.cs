using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class KantechPartition : Partition
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="KantechPartition"/> class.
        /// </summary>
        public KantechPartition() : base() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="KantechPartition"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="parentId">The parent identifier.</param>
        /// <param name="partitionNb">The partition nb.</param>
        public KantechPartition(string name, long parentId, int partitionNb) : base(name, parentId, partitionNb) { }

        /// <summary>
        /// Gets the possible orders.
        /// </summary>
        /// <value>The possible orders.</value>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            // Only arm and disarm are offered, and base orders are deliberately replaced rather
            // than extended.
            get { return new List<Order>() { new Order(OrderKind.arm), new Order(OrderKind.disarm) }; }
        }

        /// <summary>
        /// Gets the possible state.
        /// </summary>
        /// <value>The possible state.</value>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The list copies the base states so the removal does not affect the base
                // collection.
                List<State> list = new List<State>();
                list.AddRange(base.PossibleStates);
                // List.Remove drops only the first notReady, and does nothing if the base does not
                // include it.
                list.Remove(State.notReady);

                return list;
            }
        }

        /// <summary>
        /// Gets the possible log types.
        /// </summary>
        /// <value>The possible log types.</value>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // AlarmActivation comes first, followed by the base log types.
                List<LogType> list = new List<LogType>() { LogType.AlarmActivation };
                list.AddRange(base.PossibleLogTypes);

                return list;
            }
        }
    }
}
