/*
 * Defines a Polon loop input that adds a test state and test log types to PolonInput. When the
 * license allows Polon control it offers block, unblock, test-on and test-off. Each order becomes
 * a packet from the general builders, addressed by LoopNb, Nb and InpNb, and is routed through the
 * owning central or its transmission central. It implements INotLicensed, and it has only the
 * constructor that takes an explicit input number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Newtonsoft.Json;
using Calsavex.NIS.Common.ClientSide;
using Utilities.Enums;

namespace Calsavex.NIS.Common 
{
    [Serializable]
    public class PolonInputEWK : PolonInput, INotLicensed
    {
        public PolonInputEWK() { }

        /// <summary>
        /// InpNb must be supplied, since no constructor here defaults it to 0.
        /// </summary>
        public PolonInputEWK(string name, int nb, long parentId, int loopNb, int inpNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, inpNb, ioType) { }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The test state comes before all inherited PolonInput states. The list is new on
                // every read.
                var possibleStates = new List<State>() { State.test };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Test onset and clearing log types come first, then the inherited ones.
                var posLogTypes = new List<LogType>()
                    {
                        LogType.PolonTest,
                        LogType.PolonTestOff
                    };
                posLogTypes.AddRange(base.PossibleLogTypes);
                return posLogTypes;
            }
        }

        [IgnorePropertyOnComparasion]
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // The four orders are offered only when the Polon-control license setting holds.
                // Otherwise the result is an empty list, never null.
                var possibleCommands = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    possibleCommands = new List<Order>()
                        {
                            new Order(OrderKind.blockElement), new Order(OrderKind.unblockElement),
                            new Order(OrderKind.testOn), new Order(OrderKind.testOff)
                        };
                }
                return possibleCommands;
            }
        }

        /// <summary>
        /// The license check is repeated here, so an order reaching this method without going
        /// through PossibleOrders is still ignored when unlicensed. Kinds other than the four
        /// listed do nothing.
        /// </summary>
        internal override void DoCommand(Order order)
        {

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

        /// <summary>
        /// The packet names the input by loop number, element number and input index, and
        /// TrySendPacket picks the central that sends it.
        /// </summary>
        private void Block()
        {
            var pp = PolonPacket.CreatePacketToBlock(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void UnBlock()
        {
            var pp = PolonPacket.CreatePacketToUnBlock(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }
        private void TestOn()
        {
            var pp = PolonPacket.CreatePacketToTestOn(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void TestOff()
        {
            var pp = PolonPacket.CreatePacketToTestOff(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }


        /// <summary>
        /// Resolves the central that owns this input from the application object collection. If
        /// none is found, the packet is not sent and a diagnostic entry is logged.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            var centId = this.FindDeviceId(AppObjects.Instance.Collection);
            var central = AppObjects.Instance.GetAppObjectById(centId) as Polon;
            var centNb = 0;
            if (central != null)
            {
                // The owner's central number is kept for sending even if another central
                // transmits.
                centNb = central.CentNb;
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DbgPolon,
                    new[] { "central to send " + central.Name });
                // A central marked as transmission central sends the packet itself.
                if (central.TransmissionCentral)
                    central.TryToSendCommandFromChildren(ppUnBlock, centNb);
                else
                {
                    // For example, a non-transmitting owner with number 3 makes the central with
                    // id TransmisionId send the packet with number 3. A missing transmission
                    // central only produces a log entry.
                    var transmissionCentId = central.TransmisionId;
                    central = AppObjects.Instance.GetAppObjectById(transmissionCentId) as Polon;
                    if (central != null)
                    {
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DbgPolon,
                            new[] { "Transmission central to send " + central.Name });
                        central.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                        Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DbgPolon,
                            new[] { "Transmission central null " });
                }
            }
            else
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DbgPolon,
                    new[] { "central is null  " });
        }
    }
}
