/*
 * Describes one output element on a loop under a Polon central and sends its commands. The state
 * and log-type properties return copies of the base lists with entries removed for this output.
 * DoCommand acts only while the license setting has IsPolonControling set; it turns block,
 * unblock, test-on and test-off orders into packets addressed by LoopNb, Nb and OutNb.
 * TrySendPacket resolves the owning central and sends either through it or through the
 * transmission central it points to.
 */
namespace Calsavex.NIS.Common
{
    using Logs.Enum;
    using Utilities.Enums;
    using Utilities.Tools.Logs;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    public class PolonOutputSAW6006_4000 : PolonOutput,INotLicensed
    {
        #region Constructors
        public PolonOutputSAW6006_4000() : base()
        {

        }

        public PolonOutputSAW6006_4000(string name, int nb, long parentId, int loopNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, ioType)
        {
            // No output number is given here, so OutNb becomes 0 after the base constructor has
            // run.
            OutNb = 0;
        }

        public PolonOutputSAW6006_4000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, outNb, ioType)
        {

        }
        #endregion
        #region Public Properties

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var possibleStates = new List<State>();
                // A fresh list per read means the removals below cannot alter the base class's
                // states.
                possibleStates.AddRange(base.PossibleStates);

                // List.Remove removes one occurrence at most and returns false for an absent
                // value, so these calls never fail.
                possibleStates.Remove(State.damage);
                possibleStates.Remove(State.damageUnmask);
                possibleStates.Remove(State.techAlarm);

                return possibleStates;
            }
        }
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var possibleLogTypes = new List<LogType>();
                possibleLogTypes.AddRange(base.PossibleLogTypes);

                possibleLogTypes.Remove(LogType.manipulation);
                possibleLogTypes.Remove(LogType.manipulationOff);
                possibleLogTypes.Remove(LogType.sirenaFailureOn);
                possibleLogTypes.Remove(LogType.sirenaOutFailureOn);
                possibleLogTypes.Remove(LogType.wyjFailureOn);
                possibleLogTypes.Remove(LogType.wyjZFailureOff);

                return possibleLogTypes;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var possibleOrders = new List<Order>();
                // Either way the result is an empty list, because the branch only replaces it with
                // a new empty one, so no orders are listed.
                if (ClientSide.CurrentLicenseSetting.IsPolonControling)
                {
                    possibleOrders = new List<Order>();
                }
                return possibleOrders;
            }
        }


        #endregion


        #region Internal Methods
        internal override void DoCommand(Order order)
        {
            if (ClientSide.CurrentLicenseSetting.IsPolonControling)
            {
                // Each of these four kinds sends one packet; unmatched kinds do nothing.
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
        private void Block()
        {
            // The address is loop number, element number and output number; OutNb is 0 after the
            // short constructor.
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToBlock(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }
        private void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlock(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }
        private void TestOn()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToTestOn(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }
        private void TestOff()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToTestOff(LoopNb, Nb, OutNb);
            TrySendPacket(ppUnBlock);
        }
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            var CentId = this.FindDeviceId(AppObjects.Instance.Collection);
            Polon central = AppObjects.Instance.GetAppObjectById(CentId) as Polon;
            int centNb = 0;
            if (central != null)
            {
                // Captured from the owning central first, so a forwarded packet still names the
                // owning central's number.
                centNb = central.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation,
                    "central to send " + central.Name);


                // A non-transmission central routes the packet through the object whose id is
                // TransmisionId. Example: CentNb 4 and TransmisionId 12 lead to object 12 calling
                // TryToSendCommandFromChildren(packet, 4). Only one hop is followed; the second
                // central's own TransmissionCentral flag is not consulted.
                if (central.TransmissionCentral == false)
                {
                    long transCentId = central.TransmisionId;
                    central = AppObjects.Instance.GetAppObjectById(transCentId) as Polon;
                    if (central != null)
                    {

                        DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation,
                            "Transmission central to send " + central.Name);

                        central.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation
                                              , ("Transmission central null "));
                    }

                }
                else
                {
                    central.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }

            }
            else
            {
                // A missing owning central ends the send with a diagnostic entry only; the packet
                // is lost and the caller sees no error.
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation
                                      , ("central is null  "));
            }
        }
        #endregion
    }
}
