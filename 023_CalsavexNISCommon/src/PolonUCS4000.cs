/*
 * Represents a loop element that offers only test orders but can still dispatch block and unblock,
 * and it builds its output objects in two ways. PossibleStates keeps every inherited state and
 * adds connected and on. PossibleLogTypes strips the bus reset, termination and earthing types.
 * DoCommand routes an order to a private method, and that method builds a packet from LoopNb and
 * Nb and gives it to TrySendPacket. TrySendPacket locates the responsible Polon in the AppObjects
 * singleton. One GenerateIO overload always makes outputs 1 to 3; the other makes one output per
 * listed number.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;
using Calsavex.NIS.Common.ClientSide;
using Utilities.Enums;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The list properties below carry XmlIgnore, so they are rebuilt on each get and left out of
    /// XML serialization.
    /// </summary>
    [Serializable]
    public class PolonUCS4000 : PolonLinearElement
    {
        public PolonUCS4000()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PolonUCS4000"/> class.
        /// </summary>
        public PolonUCS4000(
            string name,
            int nb,
            long parentId,
            int loopNb)
            : base(name, nb, parentId, loopNb)
        {
        }

        /// <summary>
        /// Tests the on.
        /// </summary>
        private void TestOn()
        {
            // Only LoopNb and Nb describe the element in the packet.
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
            // The shared collection goes to FindDeviceId. The as cast gives null when the object
            // for the returned id is not a Polon.
            var idT = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);
            var polon = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(idT) as Polon;
            // When no Polon is found, centNb stays 0, nothing is sent, and a debug log entry is
            // the only effect.
            var centNb = 0;
            if (polon != null)
            {
                // The central number comes from this first Polon and is passed unchanged, even if
                // another Polon sends the packet.
                centNb = polon.CentNb;

                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonLog, LogsType.Debug, "central to send " + polon.Name);

                // A Polon marked TransmissionCentral sends the packet itself. Otherwise one hop is
                // taken to the Polon named by TransmisionId, and that Polon's flag is not checked.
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
                // Unlike the other elements, nothing is removed afterwards, so every inherited
                // state, alarm included, stays and follows connected and on.
                var lst = new List<State>
                              {
                                  State.connected,
                                  State.on
                              };

                lst.AddRange(base.PossibleStates);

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
                // The copy lets the six removals below run without touching the base list. Each
                // Remove drops only the first match.
                lst.AddRange(base.PossibleLogTypes);

                lst.Remove(LogType._024_Bus_Reset_Start);
                lst.Remove(LogType._025_Bus_Reset_End);

                lst.Remove(LogType._016_Termination_Start);
                lst.Remove(LogType._017_Termination_End);

                lst.Remove(LogType._019_Earthing_Start);
                lst.Remove(LogType._020_Earthing_End);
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
                // Only the two test orders are offered, and only when the license grants control;
                // otherwise the list is empty, not null.
                var lst = new List<Order>();
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    lst = new List<Order>
                              {
                                  new Order(OrderKind.testOn),
                                  new Order(OrderKind.testOff)
                              };
                }

                return lst;
            }
        }

        internal override void DoCommand(Order order)
        {
            // The license is rechecked before any packet is built. Unlicensed calls and unlisted
            // order kinds return silently.
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    // Block and unblock are still carried out here if such an order arrives,
                    // although PossibleOrders lists only the test orders.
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

        #endregion

        public AppObject[] GenerateIO(PolonUCS4000 polonUCS4000Object)
        {
            var appObjects = new List<AppObject>();
            // Exactly three outputs are made, numbered j + 1, so j = 0, 1, 2 gives outputs 1, 2
            // and 3, whatever the element holds.
            for (int j = 0; j < 3; ++j)
            {
                // Output 2 on an element named "U" is named "U/" plus the translated Output word,
                // a space and "2".
                appObjects.Add(new PolonOutputUCS4000(polonUCS4000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + (j + 1).ToString(), polonUCS4000Object.Nb, polonUCS4000Object.Id, polonUCS4000Object.LoopNb, j + 1, PolonIOType.UCS7008));
            }
            return appObjects.ToArray();
        }

        public AppObject[] GenerateIO(PolonUCS4000 polonUCS4000Object, List<int> inputList, List<int> outputList)
        {
            var appObjects = new List<AppObject>();

            // With a null or empty outputList, the array is empty.
            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    // Each listed number, duplicates included, becomes one output built from the
                    // passed element's data.
                    appObjects.Add(new PolonOutputUCS4000(polonUCS4000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + output.ToString(), polonUCS4000Object.Nb, polonUCS4000Object.Id, polonUCS4000Object.LoopNb, output, PolonIOType.UCS7008));
                }
            }

            return appObjects.ToArray();
        }
    }
}
