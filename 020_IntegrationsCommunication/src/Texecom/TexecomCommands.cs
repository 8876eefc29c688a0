/*
 * Wraps each panel command in one call on the shared connection. Every public method builds the
 * request bytes with SimpleProtocol and a label for the details string. It also picks a priority
 * queue, sets an expected reply length and writes a parser lambda, then hands all of them, with
 * ignoreResult and callback unchanged, to tc.GetRequestResult<T>. Commands that only need an
 * acknowledgement pass length 0 with GetBasicReplyStatus and return bool. Read commands pass a
 * fixed or computed length and a parser over the significant reply bytes. The only shared state is
 * the connection tc, whose ControlPanel sizes three of the reads.
 */
using System.Collections.Generic;

namespace IntegrationsCommunication.Texecom
{
    public class TexecomCommands
    {
        /// <summary>
        /// The connection every request goes through. Its ControlPanel also sizes the
        /// zone-information, partition-status and event-log replies.
        /// </summary>
        private TexecomConnection tc;

        /// <summary>
        /// Internal, so only this assembly creates instances. Each one stays bound to the single
        /// connection it is given here.
        /// </summary>
        internal TexecomCommands(TexecomConnection texecomConnection)
        {
            tc = texecomConnection;
        }

        /// <summary>
        /// Sends the password and returns only the acknowledgement outcome. No reply payload is
        /// parsed, so the expected length is 0 and the parser ignores its bytes.
        /// </summary>
        public bool RequestAccessControlPanel(
            string udlPassword,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.RequestAccessControlPanel(udlPassword);
            // The label masks the password with one asterisk per character. A 4-character password
            // appears as "RequestAccessControlPanel (****)", so its text never enters the details
            // string.
            string details = $"RequestAccessControlPanel ({new string('*', udlPassword.Length)})";
            PriorityQueue priorityQueue = PriorityQueue.IndependentCommand;
            int expectedBytesLength = 0;

            // Typed as Func<byte[], object>, unlike the list readers below. Delegate variance lets
            // a Func returning a reference type convert to one returning object, but not one
            // returning a value type such as bool, int or DateTime. The value-returning methods
            // therefore declare object.
            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// Reads the states of a run of consecutive zones. startZone and numberOfZones go into the
        /// request and are also captured by the parser lambda alongside the reply bytes.
        /// </summary>
        public List<ZoneStatus> ReadZoneStatus(
            int startZone,
            int numberOfZones,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadZoneStatus(startZone, numberOfZones);
            string details = $"ReadZoneStatus ({startZone}, {numberOfZones})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            // Two reply bytes per zone: asking for 4 zones expects 8 bytes. Asking for 0 zones
            // gives 0, the same value the acknowledge-only commands pass.
            int expectedBytesLength = numberOfZones * 2;

            System.Func<byte[], List<ZoneStatus>> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetZoneStatus(significantBytes, startZone, numberOfZones);
            };

            return tc.GetRequestResult<List<ZoneStatus>>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public List<ZoneInformation> QueryZone(
            int startZone,
            int numberOfZones,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.QueryZone(startZone, numberOfZones);
            string details = $"QueryZone ({startZone}, {numberOfZones})";
            PriorityQueue priorityQueue = PriorityQueue.IndependentCommand;
            // Unlike ReadZoneStatus, the size per zone is not fixed here. It is computed from the
            // panel model held by the connection, so a default ControlPanel with zero counts
            // changes the expected length.
            int expectedBytesLength = SimpleProtocol.GetExpectedReplyBytesLengthForZoneInformationList(tc.ControlPanel, numberOfZones);

            System.Func<byte[], List<ZoneInformation>> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetZoneInformation(significantBytes, startZone, numberOfZones);
            };

            return tc.GetRequestResult<List<ZoneInformation>>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// Bypass and unbypass differ only in the request builder and the label. Both expect only
        /// an acknowledgement and return its bool outcome.
        /// </summary>
        public bool BypassZone(
            int zoneNumber,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.BypassZone(zoneNumber);
            string details = $"BypassZone ({zoneNumber})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public bool UnbypassZone(
            int zoneNumber,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.UnbypassZone(zoneNumber);
            string details = $"UnbypassZone ({zoneNumber})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// The whole list goes into one request. The label joins the numbers with spaces, so
        /// partitions 1 and 3 are logged as "ArmPartitions (1 3)".
        /// </summary>
        public bool ArmPartitions(
            List<int> partitionsToArm,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ArmPartitions(partitionsToArm);
            string details = $"ArmPartitions ({string.Join(" ", partitionsToArm)})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// Same shape as ArmPartitions with the part-arm request builder; the bool reports only the
        /// acknowledgement.
        /// </summary>
        public bool PartArmPartitions(
            List<int> partitionsToPartArm,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.PartArmPartitions(partitionsToPartArm);
            string details = $"PartArmPartitions ({string.Join(" ", partitionsToPartArm)})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// Disarm follows the same pattern under the same priority queue as arming.
        /// </summary>
        public bool DisarmPartitions(
            List<int> partitionsToDisarm,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.DisarmPartitions(partitionsToDisarm);
            string details = $"DisarmPartitions ({string.Join(" ", partitionsToDisarm)})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// An empty list yields the label "ResetPartitions ()", since string.Join of no items is an
        /// empty string.
        /// </summary>
        public bool ResetPartitions(
            List<int> partitionsToReset,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ResetPartitions(partitionsToReset);
            string details = $"ResetPartitions ({string.Join(" ", partitionsToReset)})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public SystemStatus ReadSystemOutputStatus(
            int startBlock,
            int numberOfBlocks,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadSystemOutputStatus(startBlock, numberOfBlocks);
            string details = $"ReadSystemOutputStatus ({startBlock}, {numberOfBlocks})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            // One reply byte per requested block, so 4 blocks expect 4 bytes. numberOfBlocks is
            // not passed to the parser, which works from startBlock and the bytes it receives.
            int expectedBytesLength = numberOfBlocks;

            System.Func<byte[], SystemStatus> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetSystemStatus(significantBytes, startBlock);
            };

            return tc.GetRequestResult<SystemStatus>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public PartitionStatus ReadPartitionOutputStatus(
            int startFlag,
            int numberOfFlags,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadPartitionOutputStatus(startFlag, numberOfFlags);
            string details = $"ReadPartitionOutputStatus ({startFlag}, {numberOfFlags})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            // The reply size for partition flags depends on the panel model as well as on
            // numberOfFlags.
            int expectedBytesLength = SimpleProtocol.GetExpectedReplyBytesLengthForPartitionStatus(tc.ControlPanel, numberOfFlags);

            System.Func<byte[], PartitionStatus> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetPartitionStatus(significantBytes, startFlag, numberOfFlags);
            };

            return tc.GetRequestResult<PartitionStatus>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// The keys come after the two optional parameters. A caller passing keys positionally must
        /// first supply ignoreResult and callback.
        /// </summary>
        public bool SendKeyPress(
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null,
            params TexecomKeyData[] keysPressed)
        {
            byte[] requestBytes = SimpleProtocol.SendKeyPress(keysPressed);
            // Each key is rendered through its ToString and separated by spaces in the label.
            string details = $"SendKeyPress ({string.Join(" ", keysPressed)})";
            PriorityQueue priorityQueue = PriorityQueue.FastAccess;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public string[] ReadLCDDisplay(
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadLCDDisplay();
            string details = $"ReadLCDDisplay ()";
            PriorityQueue priorityQueue = PriorityQueue.FastAccess;
            // A fixed 32-byte reply, parsed into a string array.
            int expectedBytesLength = 32;

            System.Func<byte[], string[]> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetLCDDisplay(significantBytes);
            };

            return tc.GetRequestResult<string[]>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public int ReadCurrentLogPointer(
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadCurrentLogPointer();
            string details = $"ReadCurrentlogPointer ()";
            PriorityQueue priorityQueue = PriorityQueue.IndependentCommand;
            // Two reply bytes, converted by the parser into the int returned here.
            int expectedBytesLength = 2;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetLogPointer(significantBytes);
            };

            return tc.GetRequestResult<int>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public EventLogData ReadLogEventsAsData(
            int logAddress,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadLogEventAsData(logAddress);
            string details = $"ReadLogEventsAsData ({logAddress})";
            PriorityQueue priorityQueue = PriorityQueue.FastAccess;
            // Both the expected length and the parser depend on tc.ControlPanel.
            int expectedBytesLength = SimpleProtocol.GetExpectedReplyBytesForEventLogData(tc.ControlPanel);

            System.Func<byte[], EventLogData> getResultFunc = (significantBytes) =>
            {
                // The lambda captures tc rather than the panel object, so ControlPanel is read
                // when the reply is parsed, not when the request is built.
                return TexecomResultFuncs.GetLogAsData(significantBytes, logAddress, tc.ControlPanel);
            };

            return tc.GetRequestResult<EventLogData>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public string ReadLogEventsAsText(
            int logAddress,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadLogEventAsText(logAddress);
            string details = $"ReadLogEventsAsText ({logAddress})";
            PriorityQueue priorityQueue = PriorityQueue.FastAccess;
            // The only negative expected length in this class. The data form of the same read
            // computes its length from the panel instead.
            int expectedBytesLength = -1;

            System.Func<byte[], string> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetLogAsText(significantBytes);
            };

            return tc.GetRequestResult<string>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public OutputStatus ReadCurrentOutputStatus(
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadCurrentOutputStatus();
            string details = $"ReadCurrentOutputStatus ()";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            // The current output status is a fixed 2-byte reply.
            int expectedBytesLength = 2;

            System.Func<byte[], OutputStatus> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetOutputStatus(significantBytes);
            };

            return tc.GetRequestResult<OutputStatus>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// The single valueToSet goes with the whole output list in one request. Outputs 1 and 2
        /// set to true are logged as "SetPCControlledOutputs (1 2, True)".
        /// </summary>
        public bool SetPCControlledOutputs(
            List<int> outputsNumber,
            bool valueToSet,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.SetPCControlledOutputs(outputsNumber, valueToSet);
            string details = $"SetPCControlledOutputs ({string.Join(" ", outputsNumber)}, {valueToSet})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// Same pattern as SetPCControlledOutputs, with the X10 request builder.
        /// </summary>
        public bool SetX10Outputs(
            List<int> outputsNumber,
            bool valueToSet,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.SetX10Outputs(outputsNumber, valueToSet);
            string details = $"SetX10Outputs ({string.Join(" ", outputsNumber)}, {valueToSet})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public PanelIdentification ReadPanelIdentification(
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadPanelIdentification();
            string details = $"ReadPanelIdentification ()";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            // Identification is read as a fixed 32-byte reply.
            int expectedBytesLength = 32;

            System.Func<byte[], PanelIdentification> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetPanelIdentification(significantBytes);
            };

            return tc.GetRequestResult<PanelIdentification>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        /// <summary>
        /// Only year, month, day, hour and minute are forwarded. A time of 14:30:59 sets the panel
        /// to 14:30, with the seconds dropped rather than rounded.
        /// </summary>
        public bool SetPanelTimeAndDate(
            System.DateTime dt,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            return SetPanelTimeAndDate(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, ignoreResult, callback);
        }

        public bool SetPanelTimeAndDate(
            int year,
            int month,
            int day,
            int hours,
            int minutes,
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            // The builder takes day, month, year in that order, the reverse of this method's
            // parameters. Arguments must be reordered when calling it.
            byte[] requestBytes = SimpleProtocol.SetPanelTimeAndDate(day, month, year, hours, minutes);
            string details = $"SetPanelTimeAndDate ({year}, {month}, {day}, {hours}, {minutes})";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            int expectedBytesLength = 0;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetBasicReplyStatus();
            };

            return tc.GetRequestResult<bool>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public System.DateTime ReadPanelTimeAndDate(
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadPanelTimeAndDate();
            string details = $"ReadPanelTimeAndDate ()";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            // Time and date come back as a 5-byte reply.
            int expectedBytesLength = 5;

            System.Func<byte[], object> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetPanelTimeAndDate(significantBytes);
            };

            return tc.GetRequestResult<System.DateTime>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }

        public Voltages ReadVoltages(
            bool ignoreResult = false,
            System.Action<TexecomRequestReplyResultAndStatus> callback = null)
        {
            byte[] requestBytes = SimpleProtocol.ReadVoltages();
            string details = $"ReadVoltages ()";
            PriorityQueue priorityQueue = PriorityQueue.IceAlarm;
            // Voltages also expect a fixed 5-byte reply.
            int expectedBytesLength = 5;

            System.Func<byte[], Voltages> getResultFunc = (significantBytes) =>
            {
                return TexecomResultFuncs.GetVoltages(significantBytes);
            };

            return tc.GetRequestResult<Voltages>(requestBytes, priorityQueue, ignoreResult, callback, expectedBytesLength, details, getResultFunc);
        }
    }
}
