/*
 * Models one output element on a Polon loop. It narrows the states and log types it inherits from
 * PolonOutput and can turn block, unblock, test-on and test-off orders into packets.
 * PossibleOrders returns an empty list for either value of the client license flag
 * IsPolonControling. DoCommand still acts on those four kinds when the flag is on and such an
 * order arrives. Each handler builds a packet from LoopNb, Nb and OutNb, and TrySendPacket sends
 * it through the owning Polon central or through the transmission central that central names.
 * Lookup failures end in a diagnostic log line only.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Utilities;
using Utilities.Enums;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The computed lists below carry XmlIgnore, so XML serialization skips them and they are
    /// rebuilt from the base members on every read.
    /// </summary>
    [Serializable]
    public class PolonOutputSAB6006_4000 : PolonOutput, INotLicensed
    {
        #region Constructor

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to recreate the object; it
        /// only runs the base parameterless constructor.
        /// </summary>
        public PolonOutputSAB6006_4000()
        {

        }

        public PolonOutputSAB6006_4000(string name, int nb, long parentId, int loopNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, ioType)
        {
            // Runs after the base constructor, so it overrides any output number the base set;
            // later packets address output 0 of element Nb.
            OutNb = 0;
        }

        /// <summary>
        /// Hands an explicit output number to the base, so packets target that output instead of 0.
        /// </summary>
        public PolonOutputSAB6006_4000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType) : base(name, nb, parentId, loopNb, outNb, ioType)
        {

        }

        #endregion

        #region Property

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // A new list is built on every get, so removals never touch the base collection
                // and callers may change the result freely.
                var st = new List<State>();
                st.AddRange(base.PossibleStates);

                // List.Remove drops only the first match and ignores absent values, so these calls
                // succeed even if a state is missing.
                st.Remove(State.damage);
                st.Remove(State.damageUnmask);
                st.Remove(State.techAlarm);

                return st;
            }
        }


        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Same copy-then-remove pattern as PossibleStates: technical alarm, not-confirmed
                // alarm and output lock and unlock log types, with their resets, leave the
                // inherited set.
                var sl = new List<LogType>();

                sl.AddRange(base.PossibleLogTypes);

                sl.Remove(LogType.rstTechAlarm);
                sl.Remove(LogType.techAlarm);
                sl.Remove(LogType.rstAlarmNotConf);
                sl.Remove(LogType.alarmNotConf);

                sl.Remove(LogType.outlock);
                sl.Remove(LogType.outUnlock);

                return sl;
            }
        }
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> allFuncs = new List<Order>();
                // Both branches yield an empty list, so this getter offers no orders for either
                // value of the flag.
                if (Common.ClientSide.CurrentLicenseSetting.IsPolonControling)
                {
                    allFuncs = new List<Order>();
                }
                return allFuncs;
            }
        }

        #endregion

        #region Methods

        internal override void DoCommand(Order order)
        {
            // The flag is checked here too, so an order arriving while it is off is dropped with
            // no packet and no log entry.
            if (Common.ClientSide.CurrentLicenseSetting.IsPolonControling)
            {
                // There is no default branch, so any other order kind is ignored.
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
            PolonPacket pp;


            // The packet is addressed by loop number, element number on the loop and output
            // number; an OutNb of 0 from the shorter constructor is passed through unchanged.
            pp = PolonPacket.CreatePacketToBlock(
                    LoopNb,
                    Nb,
                    OutNb
                );

            TrySendPacket(pp);
        }
        private void UnBlock()
        {
            PolonPacket pp;


            pp = PolonPacket.CreatePacketToUnBlock(
                    LoopNb,
                    Nb,
                    OutNb
                );

            TrySendPacket(pp);
        }
        private void TestOn()
        {
            PolonPacket pp;


            pp = PolonPacket.CreatePacketToTestOn(
                    LoopNb,
                    Nb,
                    OutNb
                );

            TrySendPacket(pp);
        }
        private void TestOff()
        {
            PolonPacket pp;


            pp = PolonPacket.CreatePacketToTestOff(
                    LoopNb,
                    Nb,
                    OutNb
                );

            TrySendPacket(pp);
        }


        /// <summary>
        /// Routes any of the four packet kinds; it returns nothing, so a caller cannot tell whether
        /// the packet left, and each lookup failure is visible only in the diagnostic log.
        /// </summary>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            // The id from FindDeviceId is resolved to an object; the as-cast gives null when the
            // id matches nothing or an object that is not a Polon.
            long polonId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            Polon myCentral = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(polonId) as Polon;
            // Set once from the owning central and never replaced, so the packet keeps that
            // central's number even when it is relayed.
            int centNb = 0;
            if (myCentral != null)
            {
                centNb = myCentral.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.degub, LogsType.diagnostic, "central to send " + myCentral.Name);
                if (myCentral.TransmissionCentral)// If there is a messaging central, then we send the team to it
                {
                    myCentral.TryToSendCommandFromChildren(ppUnBlock, centNb);
                }
                else // send through another transmission central
                {
                    // Example: the owning central has CentNb 3 and is not a transmission central,
                    // and its TransmisionId names central B; B receives the packet with centNb 3.
                    long transmissionCentralId = myCentral.TransmisionId;
                    myCentral = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(transmissionCentralId) as Polon;
                    if (myCentral != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.degub, LogsType.diagnostic,
                              "Transmission central to send " + myCentral.Name);
                        myCentral.TryToSendCommandFromChildren(ppUnBlock, centNb);
                    }
                    else
                    {
                        // The relay id resolved to nothing, so the packet is dropped after this
                        // log line.
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.degub, LogsType.diagnostic,
                            "Transmission central null ");
                    }
                }
            }
            else
            {
                // No owning central was found, so the packet is dropped and only this log line
                // records it.
                DiagnosticLogTools.Instance.AddLog(LogSectionType.degub, LogsType.diagnostic, "central is null  ");
            }


        }

        #endregion
    }
}
