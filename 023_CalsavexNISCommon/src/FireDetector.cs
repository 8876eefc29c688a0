/*
 * Models a fire detector addressed by a loop number and a detector number, adding the alarm state
 * and short/open input log types to those of its base. Block, unblock and the two test commands
 * become packets built from the pair (LoopNb, Nb), which are handed to a Polon central for
 * sending. When the license setting's IsPolonControling flag is off, no orders are offered and
 * DoCommand does nothing. Sending first finds the owning device and uses it directly if it is a
 * transmission central; otherwise it forwards through the central named by its TransmisionId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using Logs.Enum;
using Utilities.Enums;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireDetector : SystemElem
    {
        /// <summary>
        /// Detector number within its loop; together with LoopNb it addresses the detector in every
        /// packet built below.
        /// </summary>
        public int Nb { get; set; }
        public int LoopNb { get; set; }

        public FireDetector() { }

        public FireDetector(string name, int nb, long parentId, int loopNb)
            : base(name, parentId)
        {
            Nb = nb;
            LoopNb = loopNb;
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Detector-specific states come first, then everything the base type declares; a
                // new list is built on each read.
                List<State> states = new List<State> { State.alarm };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> states = new List<LogType>
                {
                    LogType.InputShort,
                    LogType.InputOpen
                };
                states.AddRange(base.PossibleLogTypes);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get {
                List<Order> orders = new List<Order>();
                // Without licensed Polon control the empty list is returned, so the element offers
                // no orders at all.
                if (CurrentLicenseSetting.IsPolonControling)
                    orders = new List<Order>
                    {
                        new Order(OrderKind.blockElement),
                        new Order(OrderKind.unblockElement)
                    };
                return orders;
            } 
        }

        internal override void DoCommand(Order order)
        {
            // Acts on four order kinds, including testOn and testOff, which PossibleOrders does
            // not list; any other kind is ignored.
            if(CurrentLicenseSetting.IsPolonControling)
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

        void Block()
        {
            PolonPacket ppBlock = PolonPacket.CreatePacketToBlock(LoopNb, Nb);
            TrySendPacket(ppBlock);
        }

        void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlock(LoopNb, Nb);
            TrySendPacket(ppUnBlock);
        }

        void TestOn()
        {
            PolonPacket ppTest = PolonPacket.CreatePacketToTest(LoopNb, Nb);
            TrySendPacket(ppTest);
        }

        void TestOff()
        {
            PolonPacket ppTest = PolonPacket.CreatePacketToTestOff(LoopNb, Nb);
            TrySendPacket(ppTest);
        }

        void TrySendPacket(PolonPacket ppUnBlock)
        {
            // Resolves the owning device from the shared AppObjects collection; only a Polon
            // instance is used, and anything else leaves centralAppObj null and ends in a debug
            // log.
            long polonId = this.FindDeviceId(AppObjects.Instance.Collection);
            Polon centralAppObj = AppObjects.Instance.GetAppObjectById(polonId) as Polon;
            int centNb = 0;
            if (centralAppObj != null)
            {
                // The central number comes from the detector's own central and is kept even when
                // the packet is relayed through another central below.
                centNb = centralAppObj.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Debug, $"central to send {centralAppObj.Name}");
                if (centralAppObj.TransmissionCentral)
                {
                    centralAppObj.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
                else
                {
                    // TransmisionId names the central that relays packets for this one; if it does
                    // not resolve to a Polon, nothing is sent.
                    long parentId = centralAppObj.TransmisionId;
                    centralAppObj = AppObjects.Instance.GetAppObjectById(parentId) as Polon;
                    if (centralAppObj != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Debug, $"Transmission central to send {centralAppObj.Name}");
                        centralAppObj.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Debug, $"Transmission central null ");
                }
            }
            else
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.Debug, $"central is null  ");
        }
    }
}
