/*
 * Describes an eight-output element on a Polon loop. It trims the inherited state and log-type
 * sets and offers only test-on and test-off orders while CurrentLicenseSetting.IsPolonControling
 * is set. DoCommand builds a PolonPacket for LoopNb and Nb, and TrySendPacket routes it through
 * the element's central or its transmission central. GenerateIO builds output children, either a
 * fixed set of eight or one per configured index.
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
    /// The parameterless constructor serves XmlSerializer, and the other forwards name, number,
    /// parent id and loop number to the base.
    /// </summary>
    [Serializable]
    public class PolonEWS4001 : PolonLinearElement
    {
        public PolonEWS4001()
        {
        }

        public PolonEWS4001(string name, int nb, long parentId, int loopNb)
            : base(name, nb, parentId, loopNb)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Empty without the licence flag; with it, only the two test orders.
                var orders = new List<Order>();

                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order>
                    {
                        new Order(OrderKind.testOn),
                        new Order(OrderKind.testOff),
                    };
                }

                return orders;
            }
        }

        internal override void DoCommand(Order order)
        {
            // Gated by the same licence flag. Block, unblock and the two test kinds each build
            // their packet and call TrySendPacket, and other kinds are ignored.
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
            // Looks up the element's own central via FindDeviceId; if it is missing or not a
            // Polon, only a trace log is written and nothing is sent.
            var centralId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            var central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(centralId) as Polon;

            int nb = 0;

            if (central != null)
            {
                // This number from the element's own central is still the one passed when a
                // transmission central does the sending.
                nb = central.CentNb;

                DiagnosticLogTools.Instance.AddLog(LogSectionType.LogSectionExternSoft, LogsTypeTrace, $"central to send {central.Name}");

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

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Starts with connected and on, appends the base states, then removes the first
                // alarm, techAlarm, damageUnmask and bypass entries; a copy of connected or on
                // coming from the base would remain.
                var states = new List<State>
                {
                    State.connected,
                    State.on,
                };

                states.AddRange(base.PossibleStates);

                states.Remove(State.alarm);
                states.Remove(State.techAlarm);
                states.Remove(State.damageUnmask);
                states.Remove(State.bypass);

                return states;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Copies the base log types and removes twelve kinds, covering alarm, mask,
                // damage, restore, sabotage and approval entries; absent kinds are skipped.
                var logTypes = new List<LogType>();

                logTypes.AddRange(base.PossibleLogTypes);

                logTypes.Remove(LogType.LogTypeElementAlarm);
                logTypes.Remove(LogType.LogTypeElementMaskAlarm);
                logTypes.Remove(LogType.LogTypeElementMaskRestore);
                logTypes.Remove(LogType.LogTypeElementTechnologicalAlarm);
                logTypes.Remove(LogType.LogTypeElementDamageMask);
                logTypes.Remove(LogType.LogTypeElementDamageUnMask);
                logTypes.Remove(LogType.LogTypeElementSpecialRestore);
                logTypes.Remove(LogType.LogTypeElementFaultRestore);
                logTypes.Remove(LogType.LogTypeElementMask);
                logTypes.Remove(LogType.LogTypeElementUnmask);
                logTypes.Remove(LogType.LogTypeElementSabotage);
                logTypes.Remove(LogType.LogTypeElementApproval);

                return logTypes;
            }
        }

        /// <summary>
        /// Always eight outputs numbered 1 to 8, built from the passed element; i + 1 turns the
        /// 0-based loop index into the output number and name suffix.
        /// </summary>
        public AppObject[] GenerateIO(PolonEWS4001 polonEWS4001Object)
        {
            var list = new List<AppObject>();

            for (int i = 0; i < 8; i++)
            {
                list.Add(new PolonOutputEWS($"{polonEWS4001Object.Name}/{dictionary.Instance["Output"]} {(i + 1).ToString()}", polonEWS4001Object.Nb, polonEWS4001Object.Id, polonEWS4001Object.LoopNb, i + 1, PolonIOType.Output));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Builds one output per entry of outputList, in list order with repeats kept; a null
        /// outputList gives an empty array.
        /// </summary>
        public AppObject[] GenerateIO(PolonEWS4001 polonEWS4001Object, List<int> inputList, List<int> outputList)
        {
            var list = new List<AppObject>();

            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    list.Add(new PolonOutputEWS($"{polonEWS4001Object.Name}/{dictionary.Instance["Output"]} {output}", polonEWS4001Object.Nb, polonEWS4001Object.Id, polonEWS4001Object.LoopNb, output, PolonIOType.Output));
                }
            }

            return list.ToArray();
        }
    }
}
