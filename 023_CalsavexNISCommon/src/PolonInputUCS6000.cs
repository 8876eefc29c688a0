/*
 * Defines a Polon loop input tied to a zone number. It keeps the alarm state and alarm log types
 * of PolonInput but removes bypass, technical-alarm and damage states and all block,
 * technical-alarm and damage log types. When licensed it still offers block, unblock, test-on and
 * test-off. Each order becomes a general packet addressed by LoopNb, Nb and InpNb and is sent
 * through the owning central or its transmission central. It implements INotLicensed.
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
    public class PolonInputUCS6000 : PolonInput , INotLicensed
    {
        /// <summary>
        /// Zone number set by the constructors. The packet builders here do not use it.
        /// </summary>
        public int ZoneNb { get; set; }

        public PolonInputUCS6000() { }

        /// <summary>
        /// Leaves InpNb at 0 through the PolonInput constructor and only adds the zone number.
        /// </summary>
        public PolonInputUCS6000(string name, int nb, long parentId, int loopNb,  int zoneNb, PolonIOType ioType) 
            : base(name, nb, parentId, loopNb,  ioType)
        {
            ZoneNb = zoneNb;
        }
        /// <summary>
        /// Same as above, with an explicit input index passed through to PolonInput.
        /// </summary>
        public PolonInputUCS6000(string name, int nb, long parentId, int loopNb, int inpNb, int zoneNb, PolonIOType ioType)
            : base(name, nb, parentId, loopNb, inpNb, ioType)
        {
            ZoneNb = zoneNb;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Starts from a copy of the inherited states, so PolonInput's list is not changed.
                // After the removals, alarm and the base Input states remain.
                var possibleStates = new List<State>();
                possibleStates.AddRange(base.PossibleStates);
                possibleStates.Remove(State.bypass);
                possibleStates.Remove(State.techAlarm);
                possibleStates.Remove(State.damage);
                possibleStates.Remove(State.damageUnmask);
                return possibleStates;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Of PolonInput's additions, only the alarm pair and the radio-channel pair
                // survive these removals. Remove drops the first match of each.
                var posLogTypes = new List<LogType>();
                posLogTypes.AddRange(base.PossibleLogTypes);
                posLogTypes.Remove(LogType.PolonBlock);
                posLogTypes.Remove(LogType.PolonUnblock);
                posLogTypes.Remove(LogType.PolonTechAlarm);
                posLogTypes.Remove(LogType.PolonTechAlarmOff);
                posLogTypes.Remove(LogType.PolonDamage);
                posLogTypes.Remove(LogType.PolonDamageOff);
                posLogTypes.Remove(LogType.PolonDamageUnmask);
                posLogTypes.Remove(LogType.PolonDamageOffUnmask);
                return posLogTypes;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // An empty list is returned when the license check fails, so callers can iterate
                // it without a null check.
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
        /// Orders are acted on only under the Polon-control license, and the order kind picks the
        /// action. Any other kind is ignored without feedback.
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
        /// Each action builds its packet with the general builder, addressed by loop, element and
        /// input number; ZoneNb is not part of the address.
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
        /// Finds the owning central through FindDeviceId over the application object collection.
        /// When none is found, only a diagnostic entry is written and nothing is sent.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            var centId = this.FindDeviceId(AppObjects.Instance.Collection);
            var central = AppObjects.Instance.GetAppObjectById(centId) as Polon;
            var centNb = 0;
            if (central != null)
            {
                // This number identifies the owning central in the send call, even when the
                // transmission central does the sending.
                centNb = central.CentNb;
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DbgPolon,
                    new[] { "central to send " + central.Name });
                // Transmission centrals send their own children's packets directly.
                if (central.TransmissionCentral)
                    central.TryToSendCommandFromChildren(ppUnBlock, centNb);
                else
                {
                    // A non-transmitting central defers to the central with id TransmisionId,
                    // passing the owner's number along. If that lookup fails, the packet is
                    // dropped and the failure is logged.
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
