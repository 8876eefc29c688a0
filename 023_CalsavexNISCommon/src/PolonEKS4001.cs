/*
 * Describes one element on a Polon loop and how it is controlled. It narrows the state and
 * log-type sets inherited from PolonLinearElement and builds its input and output child objects.
 * Only while CurrentLicenseSetting.IsPolonControling is set does it offer block, unblock, test-on
 * and test-off orders. DoCommand turns such an order into a PolonPacket addressed by LoopNb and
 * Nb. TrySendPacket then looks up the element's central in the AppObjects singleton and sends
 * either through that central or through the central named by its TransmisionId.
 */
namespace Calsavex.NIS.Common
{
    using Logs.Enum;
    using Calsavex.NIS.Common.ClientSide;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Translation;
    using Utilities.Enums;
    using Utilities.Tools.Logs;
    using static Utilities.Enums.LogsType;

    /// <summary>
    /// The parameterless constructor serves XmlSerializer, and the computed properties below carry
    /// XmlIgnore so they stay out of the XML; the other constructor passes name, number, parent id
    /// and loop number to the base.
    /// </summary>
    [Serializable]
    public class PolonEKS4001 : PolonLinearElement
    {
        public PolonEKS4001()
        {
        }

        public PolonEKS4001(string name, int nb, long parentId, int loopNb)
            : base(name, nb, parentId, loopNb)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Puts connected and on first, then appends the base states and removes alarm.
                // List.Remove deletes only the first match, so if the base already lists connected
                // or on they appear twice, and if it lacks alarm nothing changes.
                var states = new List<State>
                {
                    State.connected,
                    State.on,
                };

                states.AddRange(base.PossibleStates);

                states.Remove(State.alarm);

                return states;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Copies the base log types into a new list, so the base list is untouched, then
                // strips the alarm, mask, mask-restore, damage-mask and technological-alarm kinds;
                // each Remove is a no-op when the kind is absent.
                var logTypes = new List<LogType>();

                logTypes.AddRange(base.PossibleLogTypes);

                logTypes.Remove(LogType.LogTypeElementAlarm);
                logTypes.Remove(LogType.LogTypeElementMaskAlarm);
                logTypes.Remove(LogType.LogTypeElementMaskRestore);
                logTypes.Remove(LogType.LogTypeElementTechnologicalAlarm);
                logTypes.Remove(LogType.LogTypeElementDamageMask);
                logTypes.Remove(LogType.LogTypeElementDamageUnMask);
                logTypes.Remove(LogType.LogTypeElementMask);
                logTypes.Remove(LogType.LogTypeElementUnmask);

                return logTypes;
            }
        }

        /// <summary>
        /// Builds the fixed layout of two inputs and one output from the passed element rather than
        /// from this instance. Each child takes the element's Nb, its Id as parent, its LoopNb and
        /// its own index, and a name such as '&lt;element name&gt;/&lt;translated Input&gt; 2'.
        /// </summary>
        public AppObject[] GenerateIO(PolonEKS4001 polonEKS4001Object)
        {
            var list = new List<AppObject>
            {
                new PolonInputEKS($"{polonEKS4001Object.Name}/{dictionary.Instance["Input"]} 1", polonEKS4001Object.Nb, polonEKS4001Object.Id, polonEKS4001Object.LoopNb, 1, PolonIOType.Input),
                new PolonInputEKS($"{polonEKS4001Object.Name}/{dictionary.Instance["Input"]} 2", polonEKS4001Object.Nb, polonEKS4001Object.Id, polonEKS4001Object.LoopNb, 2, PolonIOType.Input),
                new PolonOutputEKS($"{polonEKS4001Object.Name}/{dictionary.Instance["Output"]} 1", polonEKS4001Object.Nb, polonEKS4001Object.Id, polonEKS4001Object.LoopNb, 1, PolonIOType.Output),
            };

            return list.ToArray();
        }

        /// <summary>
        /// Builds children only for the listed indices. A null list is skipped, so two nulls give
        /// an empty array; inputs come first in list order, then outputs, and a repeated index
        /// makes a repeated child.
        /// </summary>
        public AppObject[] GenerateIO(PolonEKS4001 polonEKS4001Object, List<int> inputList, List<int> outputList)
        {
            var list = new List<AppObject>();
            if (inputList != null)
            {
                foreach (var input in inputList)
                {
                    list.Add(new PolonInputEKS($"{polonEKS4001Object.Name}/{dictionary.Instance["Input"]} {input}", polonEKS4001Object.Nb, polonEKS4001Object.Id, polonEKS4001Object.LoopNb, input, PolonIOType.Input));
                }
            }

            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    list.Add(new PolonOutputEKS($"{polonEKS4001Object.Name}/{dictionary.Instance["Output"]} {output}", polonEKS4001Object.Nb, polonEKS4001Object.Id, polonEKS4001Object.LoopNb, output, PolonIOType.Output));
                }
            }

            return list.ToArray();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Stays empty without the licence flag, so the element then offers no orders at
                // all.
                var orders = new List<Order>();

                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order>
                    {
                        new Order(OrderKind.blockElement),
                        new Order(OrderKind.unblockElement),
                        new Order(OrderKind.testOn),
                        new Order(OrderKind.testOff),
                    };
                }

                return orders;
            }
        }

        internal override void DoCommand(Order order)
        {
            // The same flag as in PossibleOrders gates execution, so an order arriving without it
            // is ignored; kinds other than the four cases below also fall through with no effect.
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        Block();
                        break;
                    case OrderKind.unblockElement:
                        UnBlock();
                        break;
                    case OrderKind.testOn:
                        TestOn();
                        break;
                    case OrderKind.testOff:
                        TestOff();
                        break;
                }
            }
        }

        private void TestOn()
        {
            var pp = PolonPacket.CreatePacketToTestOnEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(pp);
        }

        private void TestOff()
        {
            var pp = PolonPacket.CreatePacketToTestOffEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(pp);
        }

        private void Block()
        {
            var pp = PolonPacket.CreatePacketToBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(pp);
        }

        private void UnBlock()
        {
            var pp = PolonPacket.CreatePacketToUnBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);

            TrySendPacket(pp);
        }

        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            // Finds the id of the element's own central with FindDeviceId over the whole
            // AppObjects collection, then fetches that object; if it is missing or not a Polon,
            // only a trace log is written and the packet is not sent.
            var centralId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            var central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(centralId) as Polon;

            int nb = 0;

            if (central != null)
            {
                // nb is read from the element's own central and stays the value passed even when
                // the packet is sent through the transmission central below.
                nb = central.CentNb;

                DiagnosticLogTools.Instance.AddLog(LogSectionType.LogSectionExternSoft, LogsTypeTrace, $"central to send {central.Name}");

                // A transmission central sends the packet itself; otherwise the central with id
                // TransmisionId is looked up and used, and a miss there is only logged.
                if (central.TransmissionCentral)
                {
                    central.TryToSendCommandFromChildren(ppUnBlock, nb);
                }
                else
                {
                    var transmisionId = central.TransmisionId;

                    central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(transmisionId) as Polon;

                    if (central != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.LogSectionExternSoft, LogsTypeTrace, $"Transmission central to send {central.Name}");
                        central.TryToSendCommandFromChildren(ppUnBlock, nb);
                    }
                    else
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.LogSectionExternSoft, LogsTypeTrace, "Transmission central null ");
                    }
                }
            }
            else
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.LogSectionExternSoft, LogsTypeTrace, "central is null  ");
            }
        }
    }
}
