/*
 * Models a fire zone on a Polon panel. It reports alarm on top of the SystemElem states and, when
 * the current license allows Polon control, accepts block, unblock, test-on and test-off orders.
 * DoCommand turns each order into an action that is routed one of two ways. If AppObjects finds a
 * Polon6000 panel for the zone, the matching Polon6000Zone supplies the Modbus slave id and
 * register address. Otherwise, a PolonPacket built from Nb is sent through TrySendPacket to the
 * zone's Polon central or to its transmission central.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;




using Utilities;
using Utilities.Enums;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common {
    /// <summary>
    /// Зона Polon-FLERTA
    /// </summary>
    [Serializable()]
    public class PolonZone : SystemElem, INotLicensed {
        public int Nb { get; set; }

        public PolonZone() { }

        /// <summary>
        /// Nb is the zone number that the packet path places into the PolonPacket commands.
        /// </summary>
        public PolonZone(string name, int nb, long parentId) : base(name, parentId) {
            this.Nb = nb;
        }

        [XmlIgnore()]
        [IgnorePropertyOnComparasion()]
        public override IEnumerable<State> PossibleStates {
            get {
                var states = new List<State>() { State.alarm };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        /// <summary>
        /// Lists the state combinations the zone can show: no state, connected only, and connected
        /// with alarm.
        /// </summary>
        public override IEnumerable<List<State>> GetPossiblePairState() {
            yield return new List<State>();
            yield return new List<State>()
            {
                State.connected
            };
            yield return new List<State>()
            {
                State.connected,
                State.alarm
            };
        }

        /// <summary>
        /// Only the connected-with-alarm combination is returned.
        /// </summary>
        public IEnumerable<List<State>> GetIcoState() {
            yield return new List<State>() { State.connected, State.alarm };
        }

        [XmlIgnore()]
        [IgnorePropertyOnComparasion()]
        public override IEnumerable<Order> PossibleOrders {
            get {
                List<Order> orders = new List<Order>();
                // Without the license flag, the list is empty, so no orders are offered. DoCommand
                // checks the same flag again before acting.
                if(ClientSide.CurrentLicenseSetting.IsPolonControling) {
                    orders = new List<Order> {
                        new Order(OrderKind.blockElement),
                        new Order(OrderKind.unblockElement),
                        new Order(OrderKind.testOn),
                        new Order(OrderKind.testOff)
                    };
                }
                return orders;
            }
        }

        internal override void DoCommand(Order order) {
            if(ClientSide.CurrentLicenseSetting.IsPolonControling) {
                // Order kinds other than the four below are ignored.
                switch(order.Kind) {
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

        private void Block() {
            // Block, UnBlock, TestOn and TestOff share one pattern. If a Polon6000 panel is found
            // but no Polon6000Zone has this Id, nothing is sent and nothing is logged.
            var d = AppObjects.Instance.FindPolon6000(this);
            Polon6000Zone polonZone;
            if(d != null) {
                polonZone = AppObjects.Instance.GetPolon6000ZoneById(Id);
                if(polonZone != null) {
                    d.Block(polonZone.SlaveUnitId, polonZone.RegisterAddress);

                }
            } else {
                // Without a Polon6000 panel, the command goes out as a packet keyed by the zone
                // number.
                var ppUnBan = PolonPacket.CreatePacketToBlockZone(Nb);
                TrySendPacket(ppUnBan);
            }
        }

        private void UnBlock() {
            var d = AppObjects.Instance.FindPolon6000(this);
            Polon6000Zone polonZone;
            if(d != null) {
                polonZone = AppObjects.Instance.GetPolon6000ZoneById(Id);
                if(polonZone != null) {
                    d.Unblock(polonZone.SlaveUnitId, polonZone.RegisterAddress);
                }
            } else {
                var ppUnBan = PolonPacket.CreatePacketToUnBlockZone(Nb);
                TrySendPacket(ppUnBan);
            }
        }

        private void TestOn() {
            var d = AppObjects.Instance.FindPolon6000(this);
            Polon6000Zone polonZone;
            if(d != null) {
                polonZone = AppObjects.Instance.GetPolon6000ZoneById(Id);
                if(polonZone != null) {
                    d.TestOn(polonZone.SlaveUnitId, polonZone.RegisterAddress);
                }
            } else {
                var ppUnBan = PolonPacket.CreatePacketToTestOnZone(Nb);
                TrySendPacket(ppUnBan);
            }
        }

        private void TestOff() {
            var d = AppObjects.Instance.FindPolon6000(this);
            Polon6000Zone polonZone;
            if(d != null) {
                polonZone = AppObjects.Instance.GetPolon6000ZoneById(Id);
                if(polonZone != null) {
                    d.TestOff(polonZone.SlaveUnitId, polonZone.RegisterAddress);
                }
            } else {
                var ppUnBan = PolonPacket.CreatePacketToTestOffZone(Nb);
                TrySendPacket(ppUnBan);
            }
        }

        private void TrySendPacket(PolonPacket ppUnBlock) {
            // Resolves the zone's central from the whole object collection. A missing central is
            // only written to the diagnostic log.
            var foundedParentId = this.FindDeviceId(AppObjects.Instance.Collection);
            var polon = AppObjects.Instance.GetAppObjectById(foundedParentId) as Polon;
            int centralNumber = 0;
            if(polon != null) {
                // The central number always comes from the zone's own central, even when the
                // packet is handed to a transmission central below.
                centralNumber = polon.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.polon, LogsType.DeviceComs, new string[] { "central to send " + polon.Name });
                // A central marked TransmissionCentral sends the packet itself. Any other central
                // forwards it to the Polon whose Id is TransmisionId, and a missing one is only
                // logged.
                if(polon.TransmissionCentral) {
                    polon.TryToSendCommandFromChildren(ppUnBlock, centralNumber);
                } else {
                    var transmisionId = polon.TransmisionId;
                    polon = AppObjects.Instance.GetAppObjectById(transmisionId) as Polon;
                    if(polon != null) {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.polon, LogsType.DeviceComs, new string[] { "Transmission central to send " + polon.Name });
                        polon.TryToSendCommandFromChildren(ppUnBlock, centralNumber);
                    } else {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.polon, LogsType.DeviceComs, new string[] { "Transmission central null " });
                    }
                }
            } else {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.polon, LogsType.DeviceComs, new string[] { "central is null  " });
            }
        }
    }
}
