/*
 * Defines a detector that offers only bypass and unbypass orders and forwards them by detector
 * number to its parent object when that parent implements IByPassCommand. It reports the base
 * states unchanged and the base log types plus alarm_set, minus area_masked.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DetectorDSC4020A : DSCDetector
    {

        public DetectorDSC4020A()
        {
        }

        public DetectorDSC4020A(string name, long parentId, int detectorNb) : base(name, parentId, detectorNb)
        {
        }

        #region get set
        #region OrderOrders
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                {
                    new Order(OrderKind.bypass),
                    new Order(OrderKind.unbypass),
                };
            }
        }

        internal override void DoCommand(Order order)
        {
            // A missing parent, or one without IByPassCommand, turns the order into a no-op, as do
            // order kinds other than the two listed.
            var parent = AppObjects.Instance.GetAppObjectById(ParentId);
            if (parent is IByPassCommand)
            {
                switch (order.Kind)
                {
                    case OrderKind.bypass:
                        ((IByPassCommand) parent).ByPassDetector(DetectorNb);
                        break;
                    case OrderKind.unbypass:
                        ((IByPassCommand) parent).UnByPassDetector(DetectorNb);
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion
        [XmlIgnore]

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // A new list is returned on each read, so callers can change it without affecting
                // the base.
                var l = new List<State>();
                l.AddRange(base.PossibleStates);
                return l;
            }
        }
        [XmlIgnore]

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // alarm_set is placed first; Remove deletes only the first area_masked entry.
                var l = new List<LogType>() 
                {
                   LogType.alarm_set,
                };
                l.AddRange(base.PossibleLogTypes);
                l.Remove(LogType.area_masked);
                return l;
            }
        }
        #endregion
    }
}
