/*
 * Describes one Polon loop element: the states, log types and orders it supports, the output
 * objects it creates, and how it sends commands. The three list properties copy the base class
 * lists and then adjust them; orders are offered only when CurrentLicenseSetting.IsPolonControling
 * is set. An accepted order goes through DoCommand to Block, UnBlock, TestOn or TestOff. Each of
 * these builds a packet from LoopNb and Nb and gives it to TrySendPacket. TrySendPacket resolves
 * the owning Polon through the shared AppObjects singleton and, if needed, forwards the packet to
 * the Polon named by TransmisionId.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Logs.Enum;
using Calsavex.NIS.Common.ClientSide;
using Utilities.Enums;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The list properties carry XmlIgnore, so they are rebuilt on every read instead of being
    /// stored with the element.
    /// </summary>
    [Serializable]
    public class PolonSAB6006_4000 : PolonLinearElement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PolonSAB6006_4000"/> class.
        /// </summary>
        public PolonSAB6006_4000()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PolonSAB6006_4000"/> class.
        /// </summary>
        public PolonSAB6006_4000(
            string name,
            int nb,
            long parentId,
            int loopNb)
            : base(name, nb, parentId, loopNb)
        {
        }

        /// <summary>
        /// Generates the io.
        /// </summary>
        /// <returns>App objects array</returns>
        public AppObject[] GenerateIO(PolonSAB6006_4000 polonObject, List<int> inputList, List<int> outputList)
        {
            // Every output takes its name, Nb, Id and LoopNb from polonObject rather than from
            // this instance.
            var appObjects = new List<AppObject>();
            // When outputList is null or empty, the result is a zero-length array.
            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    // Output 5 on an element named "A" is named "A/" plus the translated Output
                    // word, a space and "5". Repeated numbers are not filtered, so each one gives
                    // its own output.
                    appObjects.Add(new PolonOutputSAB6006_4000(polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + output.ToString(), polonObject.Nb, polonObject.Id, polonObject.LoopNb, output, PolonIOType.SAB3006_4000_In));
                }
            }

            return appObjects.ToArray();
        }

        #region OverrideMethods

        /// <summary>
        /// Gets the possible states.
        /// </summary>
        /// <value>The possible states.</value>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The two extra states go first; any copy of them in the base list is kept as a
                // second entry.
                var lst = new List<State>
                              {
                                  State.connected,
                                  State.on
                              };

                lst.AddRange(base.PossibleStates);
                // Only the first alarm entry is removed, and no error is raised if alarm is
                // missing.
                lst.Remove(State.alarm);
                return lst;
            }
        }

        /// <summary>
        /// Gets the possible log types.
        /// </summary>
        /// <value>The possible log types.</value>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var lst = new List<LogType>();

                // Working on a copy keeps the base list intact while the four SAB and unmasking
                // log types are removed.
                lst.AddRange(base.PossibleLogTypes);
                lst.Remove(LogType._007_EKSOrSALandUCSorSAB_Unmasking);
                lst.Remove(LogType._008_EKSOrSALandUCSorSAB_DamageSensorUnmasking);
                lst.Remove(LogType._009_SAB_TroubleStart);
                lst.Remove(LogType._010_SAB_TroubleEnd);
                return lst;
            }
        }

        /// <summary>
        /// Gets the possible orders.
        /// </summary>
        /// <value>The possible orders.</value>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // An unlicensed caller receives an empty list rather than null.
                var lst = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    lst = new List<Order>
                              {
                                  new Order(OrderKind.blockElement),
                                  new Order(OrderKind.unblockElement),
                                  new Order(OrderKind.testOn),
                                  new Order(OrderKind.testOff)
                              };
                }

                return lst;
            }
        }

        internal override void DoCommand(Order order)
        {
            // Control is rechecked at execution time. Orders arriving without it, and order kinds
            // outside these four cases, are ignored silently.
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        {
                            Block();
                            break;
                        }
                    case OrderKind.unblockElement:
                        {
                            UnBlock();
                            break;
                        }
                    case OrderKind.testOn:
                        {
                            TestOn();
                            break;
                        }
                    case OrderKind.testOff:
                        {
                            TestOff();
                            break;
                        }
                    default:
                        {
                            return;
                        }
                }
            }
        }
        /// <summary>
        /// Tests the on.
        /// </summary>
        private void TestOn()
        {
            // The element is identified to the packet only by LoopNb and Nb.
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToTestOnEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// Tests the off.
        /// </summary>
        private void TestOff()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToTestOffEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// Blocks this instance.
        /// </summary>
        private void Block()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// Uns the block.
        /// </summary>
        private void UnBlock()
        {
            PolonPacket ppUnBlock = PolonPacket.CreatePacketToUnBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(ppUnBlock);
        }

        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            // The shared collection is searched by FindDeviceId. The as cast turns the object
            // found for that id into null if it is not a Polon.
            var idT = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);
            var polon = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(idT) as Polon;
            // The default 0 is never sent: the only path that leaves it unset skips sending and
            // only logs.
            var centNb = 0;
            if (polon != null)
            {
                // This central number is kept for the send even when the packet is routed through
                // another Polon.
                centNb = polon.CentNb;

                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonLog, LogsType.Debug, "central to send " + polon.Name);

                // Only a Polon with TransmissionCentral set sends directly. Otherwise one hop is
                // taken to the Polon given by TransmisionId, without checking that Polon's flag.
                if (polon.TransmissionCentral)
                {
                    polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
                else
                {
                    long id = polon.TransmisionId;
                    polon = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id) as Polon;
                    if (polon != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonLog, LogsType.Debug, "Transmission central to send " + polon.Name);

                        polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonLog, LogsType.Debug, "Transmission central null ");
                    }
                }
            }
            else
            {
                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonLog, LogsType.Debug, "central is null  ");
            }
        }

        #endregion
    }
}
