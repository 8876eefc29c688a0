/*
 * Represents one input on a Polon PZB 6000/4000 element, addressed by loop, element and input
 * numbers. It adds a test state and, when the license allows Polon control, block, unblock and
 * test orders. Each order becomes a PolonPacket built from LoopNb, Nb and InpNb. The packet is
 * sent through the central Polon found for this input, or through that central's transmission
 * central when it does not transmit itself.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Utilities.Tools.Logs;
using Utilities.Enums;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonInputPZB6000_4000 : PolonInput, INotLicensed
    {
        public PolonInputPZB6000_4000()
        {
        }

        public PolonInputPZB6000_4000(String name, int nb, long parentId, int loopNb, int inpNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, inpNb, ioType)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Test is listed ahead of the inherited states.
                List<State> possibleStates = new List<State> { State.test };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Empty unless the license enables Polon control, which is the same check
                // DoCommand makes.
                List<Order> possibleOrders = new List<Order>();
                if (ClientSide.CurrentLicenseSetting.IsPolonControling)
                {
                    possibleOrders = new List<Order> { new Order(OrderKind.blockElement), new Order(OrderKind.unblockElement), new Order(OrderKind.testOn), new Order(OrderKind.testOff) };
                }

                return possibleOrders;
            }
        }


        /// <summary>
        /// Orders are ignored when the license disallows control, and unknown kinds fall through to
        /// the empty default.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (ClientSide.CurrentLicenseSetting.IsPolonControling)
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
                    default:
                        break;
                }
            }
        }

        private void Block()
        {
            // Each packet is addressed by loop, element and input number, and TrySendPacket routes
            // it.
            PolonPacket pp = PolonPacket.CreatePacketToBlock(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void UnBlock()
        {
            PolonPacket pp = PolonPacket.CreatePacketToUnBlock(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void TestOn()
        {
            PolonPacket pp = PolonPacket.CreatePacketToTestOn(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void TestOff()
        {
            PolonPacket pp = PolonPacket.CreatePacketToTestOff(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        /// <summary>
        /// Resolves the central from FindDeviceId. The central number sent is always the found
        /// central's CentNb, even when the packet is forwarded through the transmission central. A
        /// missing object is only written to the debug log, so a failed send raises no error.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            long polonId = this.FindDeviceId(AppObjects.Instance.Collection);
            Polon poloncentral = AppObjects.Instance.GetAppObjectById(polonId) as Polon;
            int centNb = 0;
            if (poloncentral != null)
            {
                centNb = poloncentral.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.TroubleViewModel, LogsType.Debug, "central to send " + poloncentral.Name);
                // A central that transmits itself sends the packet directly; otherwise the packet
                // goes through the Polon whose id is TransmisionId.
                if (poloncentral.TransmissionCentral)
                {
                    poloncentral.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
                else
                {
                    long id = poloncentral.TransmisionId;
                    poloncentral = AppObjects.Instance.GetAppObjectById(id) as Polon;
                    if (poloncentral != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.TroubleViewModel, LogsType.Debug, "Transmission central to send " + poloncentral.Name);
                        poloncentral.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.TroubleViewModel, LogsType.Debug, "Transmission central null ");
                    }
                }
            }
            else
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.TroubleViewModel, LogsType.Debug, "central is null  ");
            }
        }

    }
}
