/*
 * Describes a Polon loop element that offers numbered outputs and four control orders under a
 * license flag. GenerateIO creates one output object per requested output number, bound to this
 * element's identity. The Possible getters start from the PolonLinearElement lists and drop
 * alarm-related entries. DoCommand dispatches block, unblock, test on and test off to packet
 * builders, and TrySendPacket routes each packet through the owning or the transmission central.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Logs.Enum;
using Utilities.Tools.Logs;
using Utilities.Enums;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonSAW3001_4000 : PolonLinearElement
    {

        public PolonSAW3001_4000()
            : base()
        {

        }

        public PolonSAW3001_4000(string name, int nb, long parentId, int loopNb):
            base(name, nb, parentId, loopNb)
        {

        }

        /// <summary>
        /// Builds PolonOutputSAW3001_4000 objects in the order of outputList, each sharing
        /// polonObject's Nb, Id and LoopNb; a null or empty list returns an empty array, and a
        /// repeated number repeats the output.
        /// </summary>
        public AppObject[] GenerateIO(PolonSAW3001_4000 polonObject, List<int> inputList, List<int> outputList)
        {

            List<AppObject> lstIO = new List<AppObject>();
           
            if (outputList != null)
            {
                foreach (int output in outputList)
                {
                   // With element name Zone2, output 1 and Output translated as Output, the object
                   // is named Zone2/Output 1.
                   lstIO.Add(new PolonOutputSAW3001_4000(polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + output.ToString(), polonObject.Nb, polonObject.Id, polonObject.LoopNb, output, PolonIOType.output));
                }
            }

            return lstIO.ToArray();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> possibleStates = new List<State>() { State.connected, State.on };
                possibleStates.AddRange(base.PossibleStates);

                // Remove clears only the first alarm entry and is a no-op if there is none;
                // connected and on are not deduplicated against the base states.
                possibleStates.Remove(State.alarm);

                return possibleStates;
            }
        }

        /// <summary>
        /// The base types are copied into a new list, so removing entries here leaves the inherited
        /// list unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> possibleLogTypes = new List<LogType>();
                possibleLogTypes.AddRange(base.PossibleLogTypes);

                // Removal order does not matter: each call drops one occurrence and is ignored
                // when the type is absent.
                possibleLogTypes.Remove(LogType.AlarmZonNvAlarm);
                possibleLogTypes.Remove(LogType.AlarmZonPrimaryAlarm);
                possibleLogTypes.Remove(LogType.AlarmZoneLossConnect);
                possibleLogTypes.Remove(LogType.AlarmZonePowerDown);

                return possibleLogTypes;
            }
        }


        /// <summary>
        /// Off-license, this yields an empty list rather than null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> possibleOrders = new List<Order>();

                if (CurrentLicenseSetting.IsPolonControling)
                {
                    possibleOrders = new List<Order>() {
                                                     new Order(OrderKind.blockElement),
                                                     new Order(OrderKind.unblockElement),
                                                     new Order(OrderKind.testOn),
                                                     new Order(OrderKind.testOff)
                                                      };
                }

                return possibleOrders;
            }
        }

        /// <summary>
        /// Reads the license flag again, so an order is refused once the flag is off even if it was
        /// offered before. Unlisted kinds are ignored silently.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        this.Block();
                        break;
                    case OrderKind.unblockElement:
                        this.UnBlock();
                        break;
                    case OrderKind.testOn:
                        this.TestOn();
                        break;
                    case OrderKind.testOff:
                        this.TestOff();
                        break;
                }
            }
        }

        /// <summary>
        /// All four command methods key their packets on LoopNb and Nb, so those must identify the
        /// element on its loop.
        /// </summary>
        private void TestOn()
        {
            PolonPacket ppTestOn = PolonPacket.CreatePacketToTestOnEKSOrSALorUCSorSABSAW(this.LoopNb, this.Nb);

            TrySendPacket(ppTestOn);
        }

        private void TestOff()
        {
            PolonPacket ppTestOff = PolonPacket.CreatePacketToTestOffEKSOrSALorUCSorSABSAW(this.LoopNb, this.Nb);

            TrySendPacket(ppTestOff);
        }

        private void Block()
        {
            PolonPacket ppBlock = PolonPacket.CreatePacketToBlockEKSOrSALorUCSorSABSAW(this.LoopNb, this.Nb);

            TrySendPacket(ppBlock);
        }


        private void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlockEKSOrSALorUCSorSABSAW(this.LoopNb, this.Nb);

            TrySendPacket(ppUnBlock);
        }


        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            long parentId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            Polon central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(parentId) as Polon;

            // CentNb of the owning central is kept as the layer after redirection: owner CentNb 1
            // with a TransmisionId pointing elsewhere still sends on layer 1.
            int layerNumber = 0;
            if (central != null)
            {
                layerNumber = central.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonParsing, LogsType.FullInformation, "central to send " + central.Name);
                if (central.TransmissionCentral == true)
                {
                    central.TryToSendCommandFromChildren(ppUnBlock, layerNumber);
                }
                else
                {
                    // If the owner does not transmit itself, its TransmisionId names the sender; a
                    // failed lookup or cast only writes a log line and the packet is dropped.
                    long polonId = central.TransmisionId;

                    central = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(polonId) as Polon;

                    if (central != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonParsing, LogsType.FullInformation, "Transmission central to send " + central.Name);
                        central.TryToSendCommandFromChildren(ppUnBlock, layerNumber);
                    }
                    else
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonParsing, LogsType.FullInformation, "Transmission central null ");
                    }
                }
            }
            else
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonParsing, LogsType.FullInformation, "central is null  ");
            }
        }
    }
}
