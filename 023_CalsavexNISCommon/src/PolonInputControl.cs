/*
 * Drives a control input on a Polon loop: it can be blocked, unblocked and switched into or out of
 * test when the current license allows Polon control. DoCommand picks a control-input packet
 * builder by order kind, and each builder addresses the input by LoopNb, Nb and InpNb.
 * TrySendPacket then hands the packet to the owning central, or to its transmission central when
 * the owning one does not transmit. The states and log types are those of PolonInput minus the
 * alarm entries.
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
    public class PolonInputControl : PolonInput
    {
        public PolonInputControl() { }
        public PolonInputControl(string name, int nb, long parentId, int loopNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, ioType) { }
        public PolonInputControl(string name, int nb, long parentId, int loopNb, int inpNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, inpNb, ioType) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            // Only block and unblock are offered, and only when licensed; otherwise an empty list
            // is returned, not null. DoCommand also handles testOn and testOff, which this list
            // does not include.
            get
            {
                var possibleCommands = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    possibleCommands = new List<Order>()
                        {
                            new Order(OrderKind.blockElement), new Order(OrderKind.unblockElement)
                        };
                }
                return possibleCommands;
            }
        }

        /// <summary>
        /// The order is dropped silently when the license does not allow Polon control, and also
        /// for any kind other than the four below.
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
        /// Each of the four actions builds a packet with the control-input builder for its action,
        /// addressed by loop, element number and input number, and passes it to TrySendPacket.
        /// </summary>
        private void Block()
        {
            var pp = PolonPacket.CreatePacketToBlockControlInput(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void UnBlock()
        {
            var pp = PolonPacket.CreatePacketToUnBlockControlInput(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void TestOn()
        {
            var pp = PolonPacket.CreatePacketToTestControlInput(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }

        private void TestOff()
        {
            var pp = PolonPacket.CreatePacketToTestOffControlInput(LoopNb, Nb, InpNb);
            TrySendPacket(pp);
        }


        /// <summary>
        /// FindDeviceId searches the application object collection for the central this input
        /// belongs to, and the result is cast to Polon. If no such central is found, only a
        /// diagnostic log entry is written and nothing is sent.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            var centId = this.FindDeviceId(AppObjects.Instance.Collection);
            var central = AppObjects.Instance.GetAppObjectById(centId) as Polon;
            var centNb = 0;
            if (central != null)
            {
                // The owning central's number is kept even when another central transmits, so the
                // packet still names the central that holds the input.
                centNb = central.CentNb;
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DbgPolon,
                    new[] { "central to send " + central.Name });
                // A central that is itself a transmission central sends directly.
                if (central.TransmissionCentral)
                    central.TryToSendCommandFromChildren(ppUnBlock, centNb);
                else
                {
                    // Otherwise the transmission central is looked up by TransmisionId and sends
                    // on the owner's behalf. For example, an owning central number 2 without
                    // transmission makes its transmission central send the packet with centNb 2.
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

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The base states are copied into a new list before alarm is removed, so the base
                // list is never changed. Remove deletes only the first occurrence.
                var possibleStates = new List<State>();
                possibleStates.AddRange(base.PossibleStates);
                possibleStates.Remove(State.alarm);
                return possibleStates;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Drops both alarm log types inherited from PolonInput, leaving damage, technical
                // alarm, block and radio-channel entries.
                var posLogTypes = new List<LogType>();
                posLogTypes.AddRange(base.PossibleLogTypes);
                posLogTypes.Remove(LogType.PolonAlarm);
                posLogTypes.Remove(LogType.PolonAlarmOff);
                return posLogTypes;
            }
        }
    }
}
