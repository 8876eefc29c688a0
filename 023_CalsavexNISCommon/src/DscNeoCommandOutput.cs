/*
 * Represents a command output on a DSC NEO panel that can be turned on, off or switched. DoCommand
 * resolves the parent DSCNEO object by ParentId through the AppObjects singleton. It then forwards
 * the output number, partition and activation type to that object's SetOutput.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using Logs.Enum;
using Calsavex.NIS.Common.Entities;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DscNeoCommandOutput : SystemElem, ICommandOutput
    {
        /// <summary>
        /// A new list is built on each read, with the two command-output log types first and then
        /// the base types.
        /// </summary>
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>
                        {
                                LogType.COActivated,
                                LogType.COSwitced
                        };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        public DscNeoCommandOutput()
        {
        }

        public override string DisplayName
        {
            // Shows the name and the output number, for example "Siren | 3".
            get { return Name + " | " + commandOutputNb.ToString(); }
        }

        public int commandOutputNb { get; set; }
        public int PartitionNb { get; set; }

        public DscNeoCommandOutput(string name, int partition, int number, long parentID)
                : base(name, parentID)
        {
            commandOutputNb = number;
            PartitionNb = partition;
        }

        #region IOutput Members

        /// <summary>
        /// XmlIgnore keeps this computed list out of XML serialization, and each read returns new
        /// Order instances.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                        {
                                new Order(OrderKind.turnOn), 
                                new Order(OrderKind.turnOff),
                                new Order(OrderKind.Switch)
                        };
            }
        }

        internal override void DoCommand(Order order)
        {
            // If ParentId does not resolve to a DSCNEO object, the command is dropped without any
            // effect.
            var dscneo = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as DSCNEO;
            if (dscneo != null)
            {
                // Each supported order kind maps one-to-one to an OutputActivationType, and any
                // other kind does nothing.
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        dscneo.SetOutput(commandOutputNb,PartitionNb, OutputActivationType.Active);
                        break;

                    case OrderKind.turnOff:
                        dscneo.SetOutput(commandOutputNb,PartitionNb,OutputActivationType.Deactive);
                        break;
                    case OrderKind.Switch:
                        dscneo.SetOutput(commandOutputNb,PartitionNb,OutputActivationType.Switch);
                        break;
                    default:
                        break;
                }
            }
        }


        #endregion
    }
}
