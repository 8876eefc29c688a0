/*
 * Controller sensor input with an offset. It turns setOffset orders into an offset change on its
 * parent controller. Its possible orders offer one offset order, and its log types put high and
 * low alarms ahead of the base ones. New named sensors start with the same 20/25/30/35 thresholds
 * as the other analog inputs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4DsSensor : AnalogInput
    {
        public double Offset { get; set; }

        public LanControllerV4DsSensor()
        {
        }

        public LanControllerV4DsSensor (double multiplier)
        {
           SetCalculationOutputAlgorithmLK4 ( new LanControllerV4SimpleMultiplier ( multiplier ) );
        }

        public LanControllerV4DsSensor(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
            Min = 20;
            Low = 25;
            High = 30;
            Max = 35;
        }

        internal override void DoCommand(Order order)
        {
            // The parent is looked up by ParentId in the shared object registry; any other parent
            // type or order kind makes the call do nothing.
            AppObject parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
            if (parent is LanControllerV4 && order.Kind == OrderKind.setOffset)
            {
                (parent as LanControllerV4).ChangeOffsetValues(Nb, (order as OffsetOrder).Value);
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // A new list is built on each read, so a caller that changes the returned list
                // does not affect later reads.
                return new List<Order>()
                  {
                      new OffsetOrder(OrderKind.setOffset, -50, 50, 0)
                  };
            }
        }


        /// <summary>
        /// Jakie log'i alarmowe mozliwe sa do przypisania do zdarzen dla tego obiektu.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var logList = new List<LogType>()
                                  {
                                      LogType.AlarmHigh,
                                      LogType.AlarmLow
                                  };
                logList.AddRange(base.PossibleLogTypes);
                return logList;
            }
        }

    }
}
