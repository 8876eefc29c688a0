/*
 * Describes an eight-input element on a Polon loop. It trims the inherited state and log-type sets
 * and offers only test-on and test-off orders while CurrentLicenseSetting.IsPolonControling is
 * set. DoCommand turns block, unblock and test orders into PolonPackets, which TrySendPacket
 * routes through the element's central or that central's transmission central. GenerateIO creates
 * eight numbered inputs. GenerateIOWithZones creates inputs from configured index lists and
 * appends the name of the zone each one maps to when such a zone is found.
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
    public class PolonEWK4001 : PolonLinearElement
    {
        public PolonEWK4001()
        {
        }

        public PolonEWK4001(string name, int nb, long parentId, int loopNb)
            : base(name, nb, parentId, loopNb)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Adds connected ahead of the base states, with no on state, and removes the first
                // bypass entry if the base has one.
                var states = new List<State>();

                states.Add(State.connected);
                states.AddRange(base.PossibleStates);
                states.Remove(State.bypass);

                return states;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Copies the base log types and removes twelve kinds, among them alarm, mask,
                // damage-mask, fault-restore, special-restore, sabotage and approval; Remove skips
                // any kind the base lacks.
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

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Only test on and test off are offered, and only under the licence flag;
                // otherwise the list is empty.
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
            // Runs only under the licence flag. Each of the four handled kinds builds a packet for
            // LoopNb and Nb and passes it to TrySendPacket, and any other kind does nothing.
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
            // Resolves the element's central through FindDeviceId and the AppObjects singleton; a
            // missing or non-Polon result is only logged and the packet is not sent.
            var centralId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            var central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(centralId) as Polon;

            int nb = 0;

            if (central != null)
            {
                // This CentNb from the element's own central is kept even when the packet leaves
                // through the transmission central.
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

        /// <summary>
        /// Always makes exactly eight inputs from the passed element, not from this instance; i
        /// runs 0 to 7, so i + 1 gives both the name suffix and the input number 1 to 8.
        /// </summary>
        public AppObject[] GenerateIO(PolonEWK4001 polonEWK4001Object)
        {
            var list = new List<AppObject>();

            for (int i = 0; i < 8; i++)
            {
                list.Add(new PolonInputEWK($"{polonEWK4001Object.Name}/{dictionary.Instance["Input"]} {(i + 1).ToString()}", polonEWK4001Object.Nb, polonEWK4001Object.Id, polonEWK4001Object.LoopNb, i + 1, PolonIOType.Input));
            }

            return list.ToArray();
        }

        /// <summary>
        /// inputList and outputList are read as parallel lists: outputList[i] holds the zone number
        /// for input inputList[i], and -1 means no zone. If either list is null the result is
        /// empty. outputList must be at least as long as inputList or the indexing throws
        /// ArgumentOutOfRangeException, and extra outputList entries are not visited.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEWK4001 polonEWK4001Object, List<int> inputList, List<int> outputList)
        {
            var list = new List<AppObject>();

            if (inputList != null && outputList != null)
            {
                for (int i = 0; i < inputList.Count; i++)
                {
                    if (outputList[i] == -1)
                    {
                        list.Add(new PolonInputEWK($"{polonEWK4001Object.Name}/{dictionary.Instance["Input"]} {inputList[i]}", polonEWK4001Object.Nb, polonEWK4001Object.Id, polonEWK4001Object.LoopNb, inputList[i], PolonIOType.Input));
                    }
                    else
                    {
                        if (zones != null)
                        {
                            // Takes the first PolonZone whose Nb equals the paired value, skipping
                            // other object types. For example, inputList [3], outputList [5] and a
                            // zone with Nb 5 named Hall give the name '<element name>/<translated
                            // Input> 3 - Hall'.
                            var findzone = zones.Cast<AppObject>().Where<AppObject>(ao => ao is PolonZone && (ao as PolonZone)?.Nb == outputList[i])?.FirstOrDefault();
                            if (findzone != null)
                            {
                                list.Add(new PolonInputEWK($"{polonEWK4001Object.Name}/{dictionary.Instance["Input"]} {inputList[i]} - {findzone.Name}", polonEWK4001Object.Nb, polonEWK4001Object.Id, polonEWK4001Object.LoopNb, inputList[i], PolonIOType.Input));
                            }
                            else
                            {
                                // With no matching zone, as with a null zones list below, the
                                // input keeps the same plain name used for -1.
                                list.Add(new PolonInputEWK($"{polonEWK4001Object.Name}/{dictionary.Instance["Input"]} {inputList[i]}", polonEWK4001Object.Nb, polonEWK4001Object.Id, polonEWK4001Object.LoopNb, inputList[i], PolonIOType.Input));
                            }
                        }
                        else
                        {
                            list.Add(new PolonInputEWK($"{polonEWK4001Object.Name}/{dictionary.Instance["Input"]} {inputList[i]}", polonEWK4001Object.Nb, polonEWK4001Object.Id, polonEWK4001Object.LoopNb, inputList[i], PolonIOType.Input));
                        }
                    }
                }
            }

            return list.ToArray();
        }
    }
}
