/*
 * Describes one output element on a loop under a Polon central and sends its commands. Its state
 * list is the base list without test, and its log-type list is the base list without normalPower
 * and lowPower. Block and unblock orders are listed only while IsPolonControling is set in the
 * license setting, and DoCommand checks the same flag before building any packet from LoopNb, Nb
 * and OutNb. TrySendPacket delivers the packet through the owning central or through the
 * transmission central it names.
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
    public class PolonOutputUCS6000 : PolonOutput,INotLicensed
    {
        #region Constructors
        public PolonOutputUCS6000() : base()
        {

        }

        public PolonOutputUCS6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, ioType)
        {
            // The short constructor has no output number, so OutNb is forced to 0 after the base
            // constructor runs.
            OutNb = 0;
        }

        public PolonOutputUCS6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, outNb, ioType)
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
                // A new list is made on each read, so removing test here does not affect the base
                // class's states.
                possibleStates.AddRange(base.PossibleStates);

                possibleStates.Remove(State.test);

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

                // Remove returns false without error when a log type is absent, and it removes
                // only its first occurrence.
                possibleLogTypes.Remove(LogType.normalPower);
                possibleLogTypes.Remove(LogType.lowPower);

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
                // The list stays empty unless IsPolonControling is set; then block and unblock
                // orders are created anew on each read.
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


                // Each of the four matched kinds sends one packet; other kinds are ignored.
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
            // Loop, element and output number address the packet; OutNb is 0 when the short
            // constructor was used.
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
                // Read from the owning central before the variable may switch to a transmission
                // central, so the packet keeps the owning central's number.
                centNb = central.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation,
                    "central to send " + central.Name);


                // Without the transmission flag, the packet goes through the object with id
                // TransmisionId. Example: CentNb 6 and TransmisionId 15 mean object 15 calls
                // TryToSendCommandFromChildren(packet, 6). Only one hop is taken.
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
                // If no owning central resolves, only a diagnostic entry is written and the packet
                // is dropped.
                DiagnosticLogTools.Instance.AddLog(LogSectionType.Polon, LogsType.DiagnosticInformation
                                      , ("central is null  "));
            }
        }
        #endregion
    }
}
