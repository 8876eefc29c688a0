/*
 * Represents one element on a Polon loop: it says which states, log types and orders apply to it
 * and turns accepted orders into packets. Each list property starts from the base class list and
 * adds or strips entries, and the order list is empty unless
 * CurrentLicenseSetting.IsPolonControling is true. DoCommand hands an order to one of four private
 * methods, and each of them builds a packet from LoopNb and Nb and passes it to TrySendPacket.
 * TrySendPacket finds this element's Polon in the shared AppObjects singleton and sends through
 * it, or through the Polon that its TransmisionId names.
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
    /// The three list properties are marked XmlIgnore, so XML serialization skips them, and each
    /// read builds a fresh list.
    /// </summary>
    [Serializable]
    public class PolonSAB3006_4000 : PolonLinearElement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PolonSAB3006_4000"/> class.
        /// </summary>
        public PolonSAB3006_4000()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PolonSAB3006_4000"/> class.
        /// </summary>
        public PolonSAB3006_4000(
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
        public AppObject[] GenerateIO(PolonSAB3006_4000 polonObject, List<int> inputList, List<int> outputList)
        {
            // Names and numbers come from polonObject, not from this instance, so the outputs
            // belong to whichever element the caller passes.
            var appObjects = new List<AppObject>();
            // A null or empty outputList gives an empty array.
            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    // For an element named "Z1" and output 3, the name is "Z1/", the translated
                    // word for Output, a space and "3". A number that appears twice in the list
                    // yields two outputs.
                    appObjects.Add(new PolonOutputSAB3006_4000(polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + output.ToString(), polonObject.Nb, polonObject.Id, polonObject.LoopNb, output, PolonIOType.SAB3006_4000_In));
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
                // connected and on come before the inherited states; if the base list also holds
                // one of them, it appears twice.
                var lst = new List<State>
                              {
                                  State.connected,
                                  State.on
                              };

                lst.AddRange(base.PossibleStates);
                // List.Remove takes out only the first alarm entry and does nothing if there is
                // none.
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

                // Copying into a new list means the removals below leave the base sequence itself
                // unchanged.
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
                // Without the license flag, callers get an empty list, never null.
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
            // The license is checked again here. An order that arrives while control is unlicensed
            // is dropped without a log entry, and so is any kind the switch does not list.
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
            // The packet addresses the element only by its loop number and element number.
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
            // FindDeviceId receives the whole shared collection. The as cast yields null when the
            // object found for the returned id is not a Polon.
            var idT = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);
            var polon = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(idT) as Polon;
            // Nothing is returned to the caller; when no Polon is found, the only effect is a
            // debug log entry.
            var centNb = 0;
            if(polon != null)
            {
                // The central number is read from this first Polon and is passed on unchanged,
                // even when a different Polon does the sending.
                centNb = polon.CentNb;

                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonLog, LogsType.Debug, "central to send " + polon.Name);

                // A Polon flagged TransmissionCentral sends the packet itself; otherwise the
                // packet goes one hop to the Polon its TransmisionId names, and that Polon's own
                // flag is not checked.
                if (polon.TransmissionCentral)
                {
                    polon.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
                else
                {
                    var id = polon.TransmisionId;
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
