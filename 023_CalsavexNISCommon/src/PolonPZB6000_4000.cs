/*
 * Models one element of a linear device as an application object: it builds its input and output
 * child objects, narrows the states, log types and orders offered by the base element, and turns
 * accepted orders into block or unblock packets. GenerateIO turns lists of channel numbers into
 * named output and input objects. DoCommand runs only while
 * CurrentLicenseSetting.IsPolonControling is true and hands the built packet to TrySendPacket.
 * TrySendPacket finds the central through the shared AppObjects singleton and routes the packet
 * either straight through that central or through its transmission central.
 */
using Seldelor.Utilities;
using Logs.Enum;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Utilities.Enums;
using Utilities.ExtensionMethods;
using Utilities.Tools.Logs;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// this class represents a polon - PZB - 6000/4000
    /// </summary>
    [Serializable]
    public class PolonPZB6000_4000 : PolonLinearElement
    {

        /// <summary>
        /// Parameterless constructor, as the XmlSerializer that the class's XmlIgnore attributes
        /// point to needs one to create instances.
        /// </summary>
        public PolonPZB6000_4000()
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="PolonPZB6000_4000"/> class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="nb"></param>
        /// <param name="parentId"></param>
        /// <param name="loopNb"></param>
        public PolonPZB6000_4000(string name, int nb, long parentId, int loopNb) : base(name, nb, parentId, loopNb) { }

        #region Logic
        /// <summary>
        /// function that genetate a list of appobjects:input,output
        /// </summary>
        /// <param name="polonObject"></param>
        /// <param name="inputList"></param>
        /// <param name="outputList"></param>
        /// <returns></returns>
        public AppObject[] GenerateIO(PolonPZB6000_4000 polonObject, List<int> inputList, List<int> outputList)
        {
            // Outputs are appended before inputs, so callers get all outputs first, each group in
            // list order. A null list adds nothing, and two null lists give an empty array.
            var result = new List<AppObject>();
            //adding output
            if (outputList != null)
            {
                foreach (var item in outputList)
                {
                    // Names come from the passed polonObject, not from this instance. For example,
                    // Name "PZB1" and output 3 give "PZB1/" plus the translated "Output" label
                    // plus " 3".
                    result.Add(new PolonOutputPZB6000_4000(polonObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + item, polonObject.Nb, polonObject.Id, polonObject.LoopNb, item, PolonIOType.output));
                }
            }
            //adding input
            if (inputList != null)
            {
                foreach (var item in inputList)
                {
                    result.Add(new PolonInputPZB6000_4000(polonObject.Name + "/" + Translation.dictionary.Instance["Input"] + " " + item, polonObject.Nb, polonObject.Id, polonObject.LoopNb, item, PolonIOType.zoneLocalOrUCS));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Computed on every read and kept out of XML, so the result always follows the current
        /// base list.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Starts with connected and on, appends the base states, then drops the listed
                // ones. List.Remove drops only the first match, so the explicit "on" is the one
                // removed, and any copy supplied by the base list stays.
                var result = new List<State>() { State.connected, State.on };
                result.AddRange(base.PossibleStates);
                result.Remove(State.alarm);
                result.Remove(State.techAlarm);
                result.Remove(State.bypass);
                result.Remove(State.test);
                result.Remove(State.on);
                result.Remove(State.damageUnmask);
                return result;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Base log types minus twelve kinds. Any kind the base does not supply is skipped
                // by Remove without error.
                var result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);
                result.Remove(LogType.summerOrWinterTime);
                result.Remove(LogType.tooHighRange);
                result.Remove(LogType.newInProcessingOfTheAlarm);
                result.Remove(LogType.commandAccepted);
                result.Remove(LogType.commandCancelled);
                result.Remove(LogType.commandRefused);
                result.Remove(LogType.noActionInAcceptableTime);
                result.Remove(LogType.tooHighRangeCauseByTheBatch);
                result.Remove(LogType.elementIsRunning);
                result.Remove(LogType.elementIsStopped);
                result.Remove(LogType.bypassRestored);
                result.Remove(LogType.positiveReport);
                return result;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var result = new List<Order>();

                // Without the control license the list stays empty, so no orders are offered at
                // all.
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    result = new List<Order>() { new Order(OrderKind.blockElement), new Order(OrderKind.unblockElement) };
                }
                return result;
            }
        }

        /// <summary>
        /// executing the order
        /// </summary>
        /// <param name="order">ORDER</param>
        internal override void DoCommand(Order order)
        {
            // The same license gate as PossibleOrders. Any order kind other than block or unblock
            // is silently ignored.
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
                }
            }
        }

        /// <summary>
        /// execute command: block
        /// </summary>
        private void Block()
        {
            var ppUnBlock = PolonPacket.CreatePacketToBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(ppUnBlock);
        }

        /// <summary>
        /// execute command: unblok UCS-6000/EKS/SAB...
        /// </summary>
        private void UnBlock()
        {
            var ppUnBlock = PolonPacket.CreatePacketToUnBlockEKSOrSALorUCSorSABSAW(LoopNb, Nb);
            TrySendPacket(ppUnBlock);
        }
        /// <summary>
        /// sending poloning packet
        /// </summary>
        /// <param name="ppUnBlock"></param>
        private void TrySendPacket(PolonPacket ppUnBlock)
        {
            // Finds the id of the device that owns this element from the shared object collection.
            // The packet must go through that object to reach the hardware.
            var centralId = this.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);

            var centralObj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(centralId) as Polon;
            // Read from the first central before centralObj is reassigned, so a relayed packet
            // still carries the owning central's number.
            int CentNb = 0;
            if (centralObj != null)
            {
                CentNb = centralObj.CentNb;
                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "central to send " + centralObj.Name);
                // A central marked as a transmission central sends the packet itself. Otherwise
                // the packet is relayed through the object named by its TransmisionId.
                if (centralObj.TransmissionCentral == true)
                {
                    centralObj.TryToSendCommandFromChildren(ppUnBlock, CentNb);
                }
                else
                {
                    var transmissionId = centralObj.TransmisionId;
                    centralObj = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(transmissionId) as Polon;
                    if (centralObj != null)
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "Transmission central to send " + centralObj.Name);
                        centralObj.TryToSendCommandFromChildren(ppUnBlock, CentNb);
                    }
                    else
                    {
                        DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "Transmission central null ");
                    }
                }
            }
            else
            {
                // Each failure path only writes a diagnostic log entry. Nothing is thrown and
                // nothing is retried, so the caller cannot tell that the command was not sent.
                DiagnosticLogTools.Instance.AddLog(LogSectionType.PolonEngine, LogsType.DIAGNOSTIC, "central is null  ");
            }
        }
        #endregion
    }
}
