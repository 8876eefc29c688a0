/*
 * Defines a Polon loop input that drops the alarm state and alarm log types inherited from
 * PolonInput. Its PossibleOrders is empty whether or not control is licensed. DoCommand still
 * turns block, unblock, test-on and test-off orders into packets when the license permits Polon
 * control. Those packets use the general builders addressed by LoopNb, Nb and InpNb and go out
 * through the owning central or its transmission central. It also implements INotLicensed.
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
    public class PolonInputEKS : PolonInput, INotLicensed
    {
        public PolonInputEKS() { }
        /// <summary>
        /// Both constructors forward unchanged to PolonInput; the first leaves InpNb at 0.
        /// </summary>
        public PolonInputEKS(string name, int nb, long parentId, int loopNb, PolonIOType ioType) : base(name,nb,parentId,loopNb,ioType) { }
        public PolonInputEKS(string name, int nb, long parentId, int loopNb, int inpNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, inpNb, ioType) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The inherited states are copied, then alarm is removed; the base list is left
                // untouched.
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
                // Both alarm log types are removed from a copy of the inherited list.
                var posLogTypes = new List<LogType>();
                posLogTypes.AddRange(base.PossibleLogTypes);
                posLogTypes.Remove(LogType.PolonAlarm);
                posLogTypes.Remove(LogType.PolonAlarmOff);
                return posLogTypes;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // An empty list comes back whether the license check passes or fails, so this
                // property offers no orders at all.
                var possibleCommands = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    possibleCommands = new List<Order>();
                }
                return possibleCommands;
            }
        }

        /// <summary>
        /// Orders reaching here directly are handled only under the Polon-control license. Unknown
        /// kinds are ignored without any report.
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
        /// Uses the general block builder, not the control-input one, addressed by loop, element
        /// and input number.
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
        /// Looks up the owning central through FindDeviceId and the application object collection.
        /// When it is missing, only a log entry is written.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            var centId = this.FindDeviceId(AppObjects.Instance.Collection);
            var central = AppObjects.Instance.GetAppObjectById(centId) as Polon;
            var centNb = 0;
            if (central != null)
            {
                // The owner's central number travels with the packet even when another central
                // sends it.
                centNb = central.CentNb;
                Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DbgPolon,
                    new[] { "central to send " + central.Name });
                // A transmission central sends directly; any other central defers to the central
                // named by TransmisionId.
                if (central.TransmissionCentral)
                    central.TryToSendCommandFromChildren(ppUnBlock, centNb);
                else
                {
                    // The packet still carries the owner's number. If the transmission central is
                    // missing, the packet is dropped with a log entry.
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
