/*
 * Describes an element on a Polon loop whose generated children are outputs only. It trims the
 * inherited state and log-type sets and offers block, unblock, test-on and test-off orders while
 * CurrentLicenseSetting.IsPolonControling is set. DoCommand builds a PolonPacket for LoopNb and
 * Nb. TrySendPacket routes it through the element's central or, for a non-transmission central,
 * through the central named by TransmisionId.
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

    [Serializable]
    public class PolonSAW6001_4000 : PolonLinearElement
    {
        public PolonSAW6001_4000()
        {
        }

        public PolonSAW6001_4000(string name, int nb, long parentId, int loopNb)
            : base(name, nb, parentId, loopNb)
        {
        }

        /// <summary>
        /// One output per outputList entry, in list order with repeats kept, each typed
        /// PolonIOType.NO rather than Output; a null outputList gives an empty array.
        /// </summary>
        public AppObject[] GenerateIO(PolonSAW6001_4000 polonObject, List<int> inputList, List<int> outputList)
        {
            var list = new List<AppObject>();

            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    list.Add(new PolonOutputSAW6001_4000($"{polonObject.Name}/{dictionary.Instance["Output"]} {output}", polonObject.Nb, polonObject.Id, polonObject.LoopNb, output, PolonIOType.NO));
                }
            }

            return list.ToArray();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Starts with connected and on, appends the base states and drops the first alarm
                // entry.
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
                // Removes only the alarm, mask-alarm, mask-restore and technological-alarm kinds,
                // so mask, unmask and damage-mask log types stay if the base provides them.
                var logTypes = new List<LogType>();

                logTypes.AddRange(base.PossibleLogTypes);

                logTypes.Remove(LogType.LogTypeElementAlarm);
                logTypes.Remove(LogType.LogTypeElementMaskAlarm);
                logTypes.Remove(LogType.LogTypeElementMaskRestore);
                logTypes.Remove(LogType.LogTypeElementTechnologicalAlarm);

                return logTypes;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Empty without the licence flag; with it, all four block, unblock and test
                // orders.
                var orders = new List<Order>();

                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order>{new Order(OrderKind.blockElement),
                    new Order(OrderKind.unblockElement),
                    new Order(OrderKind.testOn),
                    new Order(OrderKind.testOff), };
                }

                return orders;
            }
        }

        internal override void DoCommand(Order order)
        {
            // Runs only under the licence flag, and kinds outside the four cases do nothing.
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
            // Resolves the element's own central through FindDeviceId and the AppObjects
            // singleton; a missing or non-Polon result is only logged.
            var centralId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            var central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(centralId) as Polon;

            int nb = 0;

            if (central != null)
            {
                // The central number taken here is kept for the send, even when the transmission
                // central found through TransmisionId does the sending.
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
    }
}
