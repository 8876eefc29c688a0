/*
 * Defines a loop element with a narrower set of states and log types than its base class, plus the
 * orders and outputs it supports. The state and log-type properties copy the inherited lists and
 * strip several entries; the order list holds four orders only when
 * CurrentLicenseSetting.IsPolonControling is true. DoCommand sends block, unblock, test-on and
 * test-off orders through private methods. Each method builds a packet from LoopNb and Nb and
 * routes it through TrySendPacket, which looks up the responsible Polon in the AppObjects
 * singleton. GenerateIO creates one output object per requested number.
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
    /// Because of XmlIgnore, the list properties are not written by XML serialization and are
    /// recomputed on every get.
    /// </summary>
    [Serializable]
    public class PolonSAL4001 : PolonLinearElement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PolonSAL4001"/> class.
        /// </summary>
        public PolonSAL4001()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PolonSAL4001"/> class.
        /// </summary>
        public PolonSAL4001(
            string name,
            int nb,
            long parentId,
            int loopNb)
            : base(name, nb, parentId, loopNb)
        {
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
                // connected and on lead the list; if the base also supplies them, duplicates
                // remain.
                var lst = new List<State>
                              {
                                  State.connected,
                                  State.on
                              };

                lst.AddRange(base.PossibleStates);

                // Three states are stripped. Each Remove drops only its first match and ignores a
                // missing value.
                lst.Remove(State.alarm);
                lst.Remove(State.techAlarm);
                lst.Remove(State.damageUnmask);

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
                // The base entries are copied first, so the eight removals below do not alter the
                // inherited sequence.
                lst.AddRange(base.PossibleLogTypes);

                lst.Remove(LogType._009_SAB_TroubleStart);
                lst.Remove(LogType._010_SAB_TroubleEnd);
                lst.Remove(LogType._008_EKSOrSALandUCSorSAB_DamageSensorUnmasking);
                lst.Remove(LogType._007_EKSOrSALandUCSorSAB_Unmasking);

                // Bus reset and termination log types are removed as well as the SAB and unmasking
                // ones, so this element reports fewer log types than the SAB elements.
                lst.Remove(LogType._024_Bus_Reset_Start);
                lst.Remove(LogType._025_Bus_Reset_End);

                lst.Remove(LogType._016_Termination_Start);
                lst.Remove(LogType._017_Termination_End);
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
                // An empty list, never null, is returned when control is not licensed.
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
            // The license flag is tested again here. Without it, or for an order kind other than
            // the four cases, the call returns without doing anything or logging.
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
            // LoopNb and Nb are the only element data placed in the packet.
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
            // FindDeviceId is given the full shared collection. If the object for the returned id
            // is not a Polon, the as cast makes polon null.
            var idT = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);
            var polon = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(idT) as Polon;
            // centNb keeps its default 0 only on the path where no Polon is found, and that path
            // sends nothing.
            var centNb = 0;
            if (polon != null)
            {
                // The first Polon's central number is used for the send, whichever Polon ends up
                // sending.
                centNb = polon.CentNb;

                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonLog, LogsType.Debug, "central to send " + polon.Name);

                // A transmission central sends the packet itself. Any other Polon hands it to the
                // one TransmisionId points at, after a single lookup and no check of that Polon's
                // flag.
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

        public AppObject[] GenerateIO(PolonSAL4001 polonObject, List<int> inputList, List<int> outputList)
        {
            var appObjects = new List<AppObject>();


            // A null or empty outputList yields an empty array.
            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    // Data comes from polonObject, not this instance. For element "S" and output
                    // 1, the name is "S/", the translated Output word, a space and "1". Each
                    // listed number, repeats included, becomes one output.
                    appObjects.Add(new PolonOutputSAL4001_4000(polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + output.ToString(), polonObject.Nb, polonObject.Id, polonObject.LoopNb, output, PolonIOType.SAB3006_4000_In));
                }
            }

            return appObjects.ToArray();
        }
    }
}
