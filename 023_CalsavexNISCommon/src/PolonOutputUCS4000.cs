/*
 * Describes one output element on a loop under a Polon central, with narrower states and log types
 * than its base, and sends commands for it. The list properties copy the base lists and remove the
 * test, bypass and damage states and the power, producer and manipulation log types. While
 * IsPolonControling is set in the license setting, block and unblock orders are listed. DoCommand
 * builds packets from LoopNb, Nb and OutNb, and TrySendPacket routes them through the owning
 * central or its transmission central.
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
    public class PolonOutputUCS4000 : PolonOutput, INotLicensed
    {
        #region Constructors
        public PolonOutputUCS4000():base()
        {

        }

        public PolonOutputUCS4000(string name,int nb, long parentId, int loopNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, ioType)
        {
            // With no output number passed, OutNb is set to 0 after the base constructor,
            // replacing any value it set.
            OutNb = 0;
        }

        public PolonOutputUCS4000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, outNb, ioType)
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
                // Each read copies the base states into a new list, so the removals never reach
                // the base set.
                possibleStates.AddRange(base.PossibleStates);

                // Remove drops only the first match and returns false if the state is absent, so a
                // base list without test, bypass or damage is returned as is.
                possibleStates.Remove(State.test);
                possibleStates.Remove(State.bypass);
                possibleStates.Remove(State.damage);                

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

                // The same copy-and-remove pattern applies here; the six removed log types are
                // never reported for this output.
                possibleLogTypes.Remove(LogType.normalPower);
                possibleLogTypes.Remove(LogType.lowPower);
                possibleLogTypes.Remove(LogType.producerDisconnected);
                possibleLogTypes.Remove(LogType.producerConnected);
                possibleLogTypes.Remove(LogType.manipulation);
                possibleLogTypes.Remove(LogType.manipulationOff);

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
                // Without IsPolonControling this stays empty. With it, a new list holding block
                // and unblock orders is built on every read.
                if (ClientSide.CurrentLicenseSetting.IsPolonControling)
                {
                    possibleOrders = new List<Order>
                {
                    new Order(OrderKind.blockElement),
                    new Order(OrderKind.unblockElement)
                };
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
                // Four kinds are dispatched, each sending one packet; any other kind matches no
                // case and does nothing.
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
            // The packet is addressed by loop, element and output number, with OutNb 0 after the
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
                // Taken from the owning central before central can be reassigned, so a forwarded
                // packet still carries this number.
                centNb = central.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation,
                    "central to send " + central.Name);


                // A non-transmission central forwards through the object named by TransmisionId.
                // Example: CentNb 3 and TransmisionId 10 make object 10 call
                // TryToSendCommandFromChildren(packet, 3). Only one hop is made; the second
                // central is not checked for its own TransmissionCentral flag.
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
                // Without an owning central the packet is discarded after a diagnostic entry;
                // nothing is thrown.
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation
                                      , ("central is null  "));
            }
        }
        #endregion
    }
}
