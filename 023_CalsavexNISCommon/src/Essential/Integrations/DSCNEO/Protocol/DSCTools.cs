/*
 * Translates between raw serial frames and typed frame objects for an alarm panel link, and turns
 * decoded panel messages into state changes on an IDSCNEO sink. Incoming bytes are unescaped by
 * remove7DFrame and tested by checkIfFrameIsUncrypted. Plain frames are parsed by
 * createFrameFromPanel; other frames go to createEncryptedFrameFromPanel when a session key is
 * present. ProcessFrame then dispatches on the HighCmd/LowCmd pair to one parser per message kind.
 * Outgoing requests are built as FrameDSCPc objects by the send helpers, turned into escaped,
 * checksummed bytes by createFrame or encrypted by sendEncryptedFrame, and paired with their
 * expected replies by getPossibleResponseForCmd. Many payload fields use the length-prefixed
 * big-endian number format read by getVariableData and getNumber.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Numerics;
    using System.Security.Cryptography;
    using System.Text;
    using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
    using Utilities;
    using Utilities.ExtensionMethods;
    using Utilities.StaticClasses;

    /// <summary>
    /// Holds no per-instance state. Apart from three instance helpers (checkIfHasPrefixFrame,
    /// checkIfHasSuffixFrame and getRequestAccessHelperFromPanelFrame), its members are static, so
    /// callers use it through the class name.
    /// </summary>
    public class DSCTools
    {
        /// <summary>
        /// Start-of-frame marker. Inside a frame body add7DToFrame escapes this value as 0x7d 0x01,
        /// so a literal 0x7e in the received stream marks where a frame begins.
        /// </summary>
        public static readonly byte prefixFrame = 0x7e;

        /// <summary>
        /// End-of-frame marker, escaped inside a body as 0x7d 0x02. Checks on received frames
        /// expect it as the last byte after unescaping.
        /// </summary>
        public static readonly byte suffixFrame = 0x7f;
        
        /// <summary>
        /// Extracts the 12-byte identifier that is sent in front of a frame's start marker. It
        /// scans for the first 0x7e at position 12 or later that has a 0x7f somewhere after it, and
        /// decodes the 12 bytes just before that 0x7e as UTF-8. Example: 12 identifier bytes
        /// followed by 7e 04 01 01 c c 7f yields the text of bytes 0 to 11. A 0x7e before position
        /// 12 is passed over. Null input, or no prefix/suffix pair, returns an empty string.
        /// </summary>
        public static string GetIIN(byte[] data)
        {
            const int iinLength = 12;
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] == prefixFrame)
                    {
                        int index = i;
                        // A prefix at index i can have a full identifier in front of it only when
                        // at least 12 bytes precede it; this also keeps the copy below from
                        // starting at a negative index.
                        if (i >= iinLength)
                        {
                            // The suffix only has to exist somewhere after the prefix; its
                            // position is not compared with the frame's length field here.
                            for (int j = i; j < data.Length; j++)
                            {
                                if (data[j] == suffixFrame)
                                {
                                    byte[] iinArray = new byte[iinLength];
                                    // Copies exactly the 12 bytes that end just before the prefix.
                                    Array.Copy(data, index - iinLength, iinArray, 0, iinArray.Length);
                                    var encoding = Encoding.UTF8;
                                    return encoding.GetString(iinArray);
                                }
                            }
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Decides whether a received frame is plain rather than encrypted by checking that its
        /// length field is consistent. The byte after the prefix must count exactly the bytes up to
        /// the suffix. Trace for 7e 04 s r c c 7f: the length sits at index 1 and takes one byte,
        /// so counting starts at 2, and 4 + 2 = 6 is exactly where 0x7f sits, so the frame is
        /// plain. An encrypted body starts with ciphertext, so it passes only if that byte happens
        /// to line up the same way.
        /// </summary>
        private static bool checkIfFrameIsUncrypted(byte[] readedFrame)
        {
            // The length is checked against the unescaped copy, because escape pairs inside the
            // body would shift every position after them.
            var frameWithout7D = remove7DFrame(readedFrame);
            if (frameWithout7D[frameWithout7D.Length - 1] == suffixFrame)
            {
                int startIndex = -1;
                // The frame may start directly with the prefix, or carry the 12-byte identifier
                // first with the prefix at index 12. Any other start is treated as not plain.
                if (readedFrame[0] == prefixFrame)
                {
                    startIndex = 0;
                }
                else if (readedFrame.Length >= 13)
                {
                    // Index 12 is where the prefix sits when the 12-byte identifier comes first;
                    // the length guard above keeps this read inside the array.
                    if (readedFrame[12] == prefixFrame)
                    {
                        startIndex = 12;
                    }
                }

                if (startIndex >= 0)
                {

                    // Steps from the prefix to the length field. getArrayOfLenght leaves
                    // startIndex on the last length byte, so the following +1 lands on the first
                    // counted byte.
                    startIndex = startIndex + 1;
                    var dscLenghtArray = getArrayOfLenght(frameWithout7D, ref startIndex);
                    startIndex = startIndex + 1;
                    // The length counts the two sequence bytes, the command, the data and the two
                    // checksum bytes. Adding the index where that region starts therefore gives
                    // the index where the suffix must be.
                    var length = dscLenght(dscLenghtArray) + startIndex;
                    // Guards the index so that a length field larger than the frame reports false
                    // instead of reading past the end.
                    if (length <= frameWithout7D.Length - 1)
                    {
                        // The computed position must hold the suffix itself. A length that stops
                        // short of the real end fails here as well.
                        if (frameWithout7D[length] == suffixFrame)
                        {
                            return true;
                        }
                    }
                    
                }
            }

            return false;
        }

        /// <summary>
        /// Turns one received raw frame into a FrameDSCPanel. Plain frames are returned directly
        /// only for open session, simple ACK, request access and the 05/02 command response. Any
        /// other plaintext, and anything failing the plain test, goes to decryption with the PC
        /// session key. Without a usable key the result is null and an unknown-frame message is
        /// logged. The decryption path can also yield null when createEncryptedFrameFromPanel finds
        /// no start marker or end marker.
        /// </summary>
        public static FrameDSCPanel ConvertByteToFrameDSCPanel(byte[] readedFrame, SessionKey sessionKey)
        {
            if (checkIfFrameIsUncrypted(readedFrame))
            {
                var frameDSCPanel = createFrameFromPanel(readedFrame);
                // The order matters: a plaintext frame of some other kind is not returned here but
                // falls through to the decryption branch below.
                if (checkIfFrameIsOpenSession(frameDSCPanel) ||
                    checkIfFrameIsSimpleAck(frameDSCPanel) ||
                    checkIfFrameIsRequestAccess(frameDSCPanel) ||
                    ((frameDSCPanel.HighCmd == 5 && frameDSCPanel.LowCmd == 2)))
                {
                    return frameDSCPanel;
                }
            }

            // Both the key holder and its PcSessionKey must be set. The ?. turns a buffer that
            // createEncryptedFrameFromPanel cannot frame into a null result instead of an
            // exception.
            if (sessionKey != null && sessionKey.PcSessionKey!=null)
            {
                // Decrypted content is carried inside EncryptedFramePanel; only its frameDSCPanel
                // is handed back to the caller.
                var result = createEncryptedFrameFromPanel(readedFrame, sessionKey.PcSessionKey)?.frameDSCPanel;
                DisplayEngine.WriteLog("read ACK request access response decrypted");
                return result;
            }
            

            DisplayEngine.WriteLog("nie odczytano pakietu ponieważ jest nieznany");
            return null;
        }

        /// <summary>
        /// Central dispatcher for frames already decoded from the panel. Each HighCmd/LowCmd pair
        /// is routed to one parser, which logs the content and, for the kinds that change state,
        /// calls into dscNeo. Several branches also raise dscNeo.needToSendDetailInfo, and that
        /// flag is read outside this class, so keep those assignments when moving branches.
        /// Encapsulated frames (06/23) come back here once per inner packet, so a parser added here
        /// also handles the same packet kind arriving inside an encapsulation.
        /// </summary>
        public static void ProcessFrame(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            DisplayEngine.WriteLog("+++++++++++++++++++++++++++++++++++++++++++++++");
            // Event buffer notification: parsed into a DSCEvent and fired on dscNeo through
            // ProcessPanelEventBufferNotification.
            if (frame.HighCmd == 0x01 && frame.LowCmd == 0x10)
            {
                DisplayEngine.WriteLog("ProcessPanelEventBufferNotification");
                ProcessPanelEventBufferNotification(frame, dscNeo);
            }
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x00)
            {
                DisplayEngine.WriteLog("ProcessSiaCidMessage");
                ProcessSiaCidMessage(frame, dscNeo);
            }
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x01)
            {
                DisplayEngine.WriteLog("ProcessTextNotification");
                ProcessTextNotification(frame, dscNeo);
            }
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x10)
            {
                // Here the flag is raised before the parser runs; in the other flag-raising
                // branches it is raised after, so there it stays unset when the parser throws on a
                // malformed payload.
                dscNeo.needToSendDetailInfo = true;
                DisplayEngine.WriteLog("ProcessLifeStyleZone");
                ProcessLifeStyleZone(frame, dscNeo);
            }
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x20)
            {
                DisplayEngine.WriteLog("ProcessTimeDateBroadCast");
                ProcessTimeDateBroadCast(frame, dscNeo);
            }
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x23)
            {
                DisplayEngine.WriteLog("Chime Broadcast");
                ProcessChimeBroadcast(frame);
            }
           
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x30)
            {
                DisplayEngine.WriteLog("ProcessExitDelayNotification");
                ProcessExitDelayNotification(frame, dscNeo);
                dscNeo.needToSendDetailInfo = true;
            }
           
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x31)
            {
                DisplayEngine.WriteLog("ProcessEntryDelayNotification");
                ProcessEntryDelayNotification(frame, dscNeo);
            }
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x32)
            {
                DisplayEngine.WriteLog("ProcessArmingDisarmingNotification");
                ProcessArmingDisarmingNotification(frame, dscNeo);
                dscNeo.needToSendDetailInfo = true;
            }
           
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x33)
            {
                DisplayEngine.WriteLog("ProcessArmingPreAlertNotification");
                ProcessArmingPreAlertNotification(frame);
                dscNeo.needToSendDetailInfo = true;
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x36)
            {
                DisplayEngine.WriteLog("Access Code Length");
                ProcessAccessCodeLength(frame);
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x38)
            {
                DisplayEngine.WriteLog("ProcessPartition Quick Exit Notification ");
                ProcessPartitionQuickExitNotification(frame);
                dscNeo.needToSendDetailInfo = true;
            }

            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x39)
            {
                DisplayEngine.WriteLog("Partition Ready Status Notification ");
                ProcessPartitionReadyStatusNotification(frame, dscNeo);
                dscNeo.needToSendDetailInfo = true;
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x3a)
            {
                DisplayEngine.WriteLog("System Test Notifications ");
                ProcessSystemTestNotifications(frame);
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x3b)
            {
                DisplayEngine.WriteLog(" Partition Audible Bell Notifications");
                ProcessPartitionAudibleBellNotifications(frame);
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x3c)
            {
                DisplayEngine.WriteLog("ProcessPartitionAlarmMemoryNotifications");
                ProcessPartitionAlarmMemoryNotifications(frame);
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x3d)
            {
                DisplayEngine.WriteLog("Miscellaneous Pre-Alert Notifications ");
                ProcessMiscellaneousPreAlertNotifications(frame);
                dscNeo.needToSendDetailInfo = true;
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x3f)
            {
                // Recognised but not parsed: only the label is logged, so the frame does not fall
                // through to the unknown branch at the end.
                DisplayEngine.WriteLog("Partition Trouble Status Notification");
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x42)
            {
                DisplayEngine.WriteLog(" Partition-based General Activity Notification ");
                ProcessPartitionBasedGeneralActivityNotification(frame);
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x44)
            {
                DisplayEngine.WriteLog("  Command Output Activation Extended  ");
                ProcessCommandOutputActivationExtended(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x02 && frame.LowCmd == 0x50)
            {
                DisplayEngine.WriteLog("User Configuration Change Notification ");
                ProcessUserConfigurationChangeNotification(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x00)
            {
                DisplayEngine.WriteLog("ProcessPoll");
                ProcessPoll(frame);
            }
            
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x0C)
            {
                DisplayEngine.WriteLog("ProcessTXandRXBufferSizes");
                ProcessTXandRXBufferSizes(frame);
            }
            
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x0D)
            {
                DisplayEngine.WriteLog("ProcessSoftwareVersion");
                ProcessSoftwareVersion(frame);
            }
            
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x13)
            {
                DisplayEngine.WriteLog("System Capabilities");
                ProcessSystemCapabilities(frame);
            }
           
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x14)
            {
                DisplayEngine.WriteLog("Panel Status");
                ProcessPanelStatus(frame);
            }
            
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x23)
            {
                DisplayEngine.WriteLog("Encapsulated Command for Multiple Packets ");

                // Recurses through ProcessEncapsulatedCommandforMultiplePackets, which calls
                // ProcessFrame again for each inner packet.
                ProcessEncapsulatedCommandforMultiplePackets(frame, dscNeo);
            }

            
            else if (frame.HighCmd == 0x07 && frame.LowCmd == 0x02)
            {
                DisplayEngine.WriteLog("ProcessPanelProgrammingLeadInOut");
                ProcessPanelProgrammingLeadInOut(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x07 && frame.LowCmd == 0x70)
            {
                DisplayEngine.WriteLog("Zone Assignment Configuration ");
                ProcessZoneAssignmentConfiguration(frame);
            }
            
            else if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71)
            {
                DisplayEngine.WriteLog("Configuration broadcast");
                ProcessConfigurationBroadcast(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x07 && frame.LowCmd == 0x72)
            {
                DisplayEngine.WriteLog("Partition Assignment Configuration ");
                ProcessPartitionAssignmentConfiguration(frame);
            }
            
            else if (frame.HighCmd == 0x07 && frame.LowCmd == 0x73)
            {
                DisplayEngine.WriteLog("Virtual Zone to Zone Assignment Configuration  ");
                ProcessVirtualZoneToZoneAssignmentConfiguration(frame);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x11)
            {
                DisplayEngine.WriteLog("  Zone Status ");
                ProcessZoneStatus(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x12)
            {
                DisplayEngine.WriteLog("Partition Status");
                ProcessPartitionStatus(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x13)
            {
                DisplayEngine.WriteLog(" Zone Bypass Status ");
                ProcessZoneBypassStatus(frame);
                dscNeo.needToSendDetailInfo = true;
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x15)
            {
                DisplayEngine.WriteLog(" Alarm Memory Information ");
                ProcessAlarmMemoryInformation(frame);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x17)
            {
                DisplayEngine.WriteLog(" Trouble Detail ");
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x19)
            {
                DisplayEngine.WriteLog("Door Chime Status");
                ProcessDoorChimeStatus(frame);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x20)
            {
                DisplayEngine.WriteLog("Single Zone Bypass Status  ");
                ProcessSingleZoneBypassStatus(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x22)
            {
                DisplayEngine.WriteLog("System Trouble Status – New ");
                ProcessSystemTroubleStatusNew(frame);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x23)
            {
                DisplayEngine.WriteLog("Trouble Detail Notification");
                dscNeo.needToSendDetailInfo = true;
                ProcessTroubleDetailNotification(frame, dscNeo);
            }
            
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x40)
            {
                DisplayEngine.WriteLog("ProcessZoneAlarmStatus");
                ProcessZoneAlarmStatus(frame, dscNeo);
            }
           
            else if (frame.HighCmd == 0x08 && frame.LowCmd == 0x41)
            {
                DisplayEngine.WriteLog(" Miscellaneous(Non - Zone) Alarm Status");
                MiscellaneousNonZoneAlarmStatus(frame);
            }
            
            else if (frame.HighCmd == 0x41 && frame.LowCmd == 0x00)
            {
                DisplayEngine.WriteLog("Event Buffer Information ");
                ProcessEventBufferInformation(frame);
            }
            
            else if (frame.HighCmd == 0x41 && frame.LowCmd == 0x01)
            {
                DisplayEngine.WriteLog("Event Buffer Read Response ");
                // The raw payload is logged before parsing, so the bytes are on record even when
                // the parser fails part-way through a malformed buffer.
                DisplayEngine.WriteLog(DisplayTool.getStingValueFromArray(frame.Data));
                ProcessEventBufferReadResponse(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x31)
            {
                DisplayEngine.WriteLog("Process Time and Date user read ");
                ProcessTimeandDateUserRead(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x32)
            {
                DisplayEngine.WriteLog("Process  Late To Open Control   ");
                ProcessLateToOpenControl(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x33)
            {
                DisplayEngine.WriteLog("Process  Response Late To Open Time   ");
                ProcessResponseLateToOpenTime(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x35)
            {
                DisplayEngine.WriteLog("Process  Bypass Zones Read ");
                ProcessBypassZonesRead(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x36)
            {
                DisplayEngine.WriteLog("Process Response Command  Access Codes Read");
                ProcessReadAccessCodes(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x37)
            {
                DisplayEngine.WriteLog("Process Response Command  Access Codes Attributes  Read");
                ProcessReadAccessCodesAttributes(frame);
            }
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x38)
            {
                DisplayEngine.WriteLog("Process Response  Access Codes Partition Assignments ");
                ProcessReadAccessCodesPartitionAssignments(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x39)
            {
                DisplayEngine.WriteLog("Process Response  Access Codes Partition Assignments ");
                ProcessReadAutoArmTime(frame);
            }
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x3C)
            {
                DisplayEngine.WriteLog("Process User Code Configuration ");
                ProcessReadUserCodeConf(frame);
            }
            
            else if (frame.HighCmd == 0x47 && frame.LowCmd == 0x61)
            {
                DisplayEngine.WriteLog("Process Event Reporting Configuration Read");
                ProcessEventReportingConfigurationRead(frame);
            }
            
            else if (frame.HighCmd == 0x05 && frame.LowCmd == 0x01)
            {
                DisplayEngine.WriteLog("Process ERROR ! ");
                ProcessCommandError(frame);
            }
            else if (frame.HighCmd == 0x05 && frame.LowCmd == 0x02)
            {
                // The response code is logged in full first; a non-zero first data byte is then
                // flagged, because zero is the success code in processCommandResponse's table.
                processCommandResponse(frame);
                if(frame.Data != null && frame.Data.Length > 0 && frame.Data[0] != 0)
                {
                    DisplayEngine.WriteLog("Process ERROR ! ");
                }
            }
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x0A)
            {
                // Session setup frames (open session 06/0A and request access 06/0E) are only
                // logged here; ConvertByteToFrameDSCPanel is where they are recognised as
                // plaintext.
                DisplayEngine.WriteLog("OPEN SESSION");
            }
            else if (frame.HighCmd == 0x06 && frame.LowCmd == 0x0E)
            {
                DisplayEngine.WriteLog("Request access");
            }
            else if (frame.SimpleACK)
            {
                DisplayEngine.WriteLog("simple ack");
            }
            else
            {
                // Unknown command pairs log both bytes, in decimal, after a fixed message, and
                // nothing else happens to the frame.
                DisplayEngine.WriteLog("nie ma takiej ramki");
                DisplayEngine.WriteLog("dopisać " + frame.HighCmd.ToString() + " " + frame.LowCmd.ToString());
            }

        }

        /// <summary>
        /// Handles the reply to a system trouble request. A 08/22 frame lists the troubles
        /// currently present. A 05/02 response with code 0 or 0x1A is taken as no troubles, and
        /// then every system-module trouble type in the fixed list is restored. Any other frame is
        /// written to the log file and ignored.
        /// </summary>
        internal static void ProcessRepsonseForSystemTroubleStatus(FrameDSCPanel frameDSCPanel, IDSCNEO dscNeo)
        {
            if (checkIfFrameIsSystemTroubleStatus(frameDSCPanel))
            {
                processSystemTroubleStatus(frameDSCPanel, dscNeo);
            }
            else if(checkIfFrameIsPositiveResponseOnSystemTrouble(frameDSCPanel))
            {
                removeAllSystemTroubleOnSystemModule(dscNeo);
            }
            else
            {
                LogsTools.AddLogToFile("dsc neo Unexpected value");
            }
        }

        /// <summary>
        /// Sends a TroubleRestore with trouble number 0 on ModuleType.System for each of the eleven
        /// listed types. Types that are not in this list keep whatever state they had.
        /// </summary>
        private static void removeAllSystemTroubleOnSystemModule(IDSCNEO dscNeo)
        {
            List<TroubleType> possibleTroubles = new List<TroubleType>()
            {
                TroubleType.FailureToCommunicate,
                TroubleType.TLMTelephoneLineMonitoringTrouble,
                TroubleType.DeviceACTrouble,
                TroubleType.BellTrouble,
                TroubleType.RFJamTrouble,
                TroubleType.ModuleAUXTrouble,
                TroubleType.Time_DateTrouble,
                TroubleType.ModuleLowBatteryTrouble,
                TroubleType.ModuleBatteryMissingTrouble,
                TroubleType.ModuleBatteryChargerTrouble,
                TroubleType.SmokeTrouble
            };

            foreach (var trouble in possibleTroubles)
            {
                dscNeo.executeTrouble(new TroubleStatusInfo(TroubleStatus.TroubleRestore, trouble, 0, ModuleType.System));
            }
        }

        /// <summary>
        /// Parses a trouble status payload made of repeated records: a length-prefixed device
        /// number, one plain byte with the count of trouble entries, then that many length-prefixed
        /// trouble numbers. Example: 01 00 02 01 30 01 35 is device 0 with troubles 0x30 and 0x35.
        /// Only records whose device maps to ModuleType.System raise a Trouble on dscNeo. Records
        /// for other devices are still read, so that the position stays right for the next record,
        /// and are then dropped.
        /// </summary>
        private static void processSystemTroubleStatus(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                while (index < data.Length)
                {
                    // getNumber joins the field bytes big-endian, so a two-byte device field 01 10
                    // is read as 272.
                    var number = getNumber(getVariableData(ref index, data));

                    var device = getEnumDeviceModuleTypeByNumber(number);
                    // The entry count is a plain byte, unlike the length-prefixed numbers around
                    // it, so the index steps over it by hand.
                    var numberTroubleTypes = data[index];
                    index++;
                    List<int> troublesNumber = new List<int>();
                    for (byte i = 0; i < numberTroubleTypes; i++)
                    {
                        var troubleNumber = getNumber(getVariableData(ref index, data));
                        troublesNumber.Add(troubleNumber);
                    }

                    foreach (var troubleNb in troublesNumber)
                    {
                        var trouble = getEnumDeviceTroubleTypeByNumber(troubleNb);
                        // Only the System module case acts; a trouble for any other module type
                        // falls out of the switch without effect.
                        switch (device)
                        {
                            case ModuleType.System:
                                dscNeo.executeTrouble(new TroubleStatusInfo(TroubleStatus.Trouble, trouble, 0,
                                    device));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True for a 05/02 response whose first data byte is 0 or 0x1A. A null frame, another
        /// command pair or an empty payload gives false.
        /// </summary>
        private static bool checkIfFrameIsPositiveResponseOnSystemTrouble(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                if (frame.HighCmd == 5 && frame.LowCmd == 2 && frame.Data != null && frame.Data.Length >= 1)
                {
                    if (frame.Data[0] == 0 || frame.Data[0] == 0x1a)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Matches on the command pair alone; the payload is not inspected.
        /// </summary>
        internal static bool checkIfFrameIsSystemTroubleStatus(FrameDSCPanel frameDSCPanel)
        {
            if (frameDSCPanel.HighCmd == 8 && frameDSCPanel.LowCmd == 0x22)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps an outgoing PC frame to the replies the caller should wait for, as CheckFrame
        /// patterns. Control and write commands expect only the 05/02 command response with the
        /// same app sequence number. Read requests expect that response plus the data frame,
        /// matched by command pair, and for label reads also by leading data bytes. A poll accepts
        /// any frame. Commands not listed return null, so a new outgoing command needs its own
        /// entry here before its replies can be matched.
        /// </summary>
        internal static CheckFrame[] getPossibleResponseForCmd(FrameDSCPc frame)
        {
            if (frame.HighCmd == 6 && frame.LowCmd == 0)
            {
                // A poll is satisfied by whatever frame arrives next; the empty FrameBaseDsc only
                // serves as a placeholder for CheckIfExists.
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(), CheckFrame.CheckIfExists);
                return new [] {checkFrame};
            }
            // 09/00, 09/01 and 09/02 are the arm, disarm and output commands built further down;
            // each expects only the command response.
            if (frame.HighCmd == 0x09 && frame.LowCmd == 0)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            if (frame.HighCmd == 0x09 && frame.LowCmd == 0x01)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            if (frame.HighCmd == 0x09 && frame.LowCmd == 0x02)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            // 07/04 and 07/01 are the enter and exit configuration mode commands built by
            // sendEnterConfigurationMode and sendExitConfigurationMode.
            if (frame.HighCmd == 7 && frame.LowCmd == 4)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            if (frame.HighCmd == 7 && frame.LowCmd == 01)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            // Access code reads 07/36, 07/37, 07/38 and 07/3C are answered twice: a command
            // response carrying the request's app sequence, and a data frame whose HighCmd is 0x47
            // with the same LowCmd. That data frame is matched on its command pair alone.
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x36)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 0x02, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x47, 0x36), CheckFrame.CheckHiLowCmd);
                return new [] { checkFrame1,checkFrame2};
            }
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x37)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 0x02, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x47, 0x37), CheckFrame.CheckHiLowCmd);
                return new [] { checkFrame1,checkFrame2};
            }
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x38)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 0x02, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x47, 0x38), CheckFrame.CheckHiLowCmd);
                return new [] { checkFrame1,checkFrame2};
            }
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x3c)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 0x02, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x47, 0x3C), CheckFrame.CheckHiLowCmd);
                return new [] { checkFrame1,checkFrame2};
            }
            // Writes: 07/41 time and date, 07/46 to 07/48 access code, attributes and partition
            // mask, 07/4A zone bypass, 07/50 user label. Each expects only the command response.
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x41)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x46)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x47)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x48)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x4A)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x50)
            {
                CheckFrame checkFrame = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq), CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] {checkFrame};
            }
            
            // 08/00 is a request wrapper: its first two data bytes name the command the panel
            // should send back, and the expected data frame carries that pair. This branch covers
            // the two-byte request built by sendSystemCapabilitiesCmdRequest.
            if (frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length ==2)
            {
                if (frame.Data[0] == 0x06 && frame.Data[1] == 0x13)
                {
                    CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                        CheckFrame.CheckHiLowCmdAndAppSeq);
                    CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x06, 0x13), CheckFrame.CheckHiLowCmd);
                    return new [] { checkFrame1,checkFrame2};
                }
            }
            // Configuration broadcast requests carry 07 71 01 and a type byte. The reply is
            // recognised by command 07/71 and by a payload starting 01 and the same type, which
            // keeps zone labels (D1), partition labels (D3), user labels (D9) and zone definitions
            // (80) apart.
            if ((frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length >= 4 &&  frame.Data[0] == 0x07 && frame.Data[1] == 0x71) && frame.Data[2] == 0x01 && frame.Data[3] == 0xd1)
            {
                    CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                        CheckFrame.CheckHiLowCmdAndAppSeq);
                    CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x07, 0x71,data:new byte[]{1,0xd1}), CheckFrame.CheckHiLowCmdAndPaternData);
                    return new [] { checkFrame1,checkFrame2};
            }
            if ((frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length >= 4 &&  frame.Data[0] == 0x07 && frame.Data[1] == 0x71) && frame.Data[2] == 0x01 && frame.Data[3] == 0xd3)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x07, 0x71,data:new byte[]{1,0xd3}), CheckFrame.CheckHiLowCmdAndPaternData);
                return new [] { checkFrame1,checkFrame2};
            }
            if ((frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length >= 4 &&  frame.Data[0] == 0x07 && frame.Data[1] == 0x71) && frame.Data[2] == 0x01 && frame.Data[3] == 0xd9)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x07, 0x71,data:new byte[]{1,0xd9}), CheckFrame.CheckHiLowCmdAndPaternData);
                return new [] { checkFrame1,checkFrame2};
            }

            if ((frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length >= 4 &&  frame.Data[0] == 0x07 && frame.Data[1] == 0x71) && frame.Data[2] == 0x01 && frame.Data[3] == 0x80)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x07, 0x71,data:new byte[]{1,0x80}), CheckFrame.CheckHiLowCmdAndPaternData);
                return new [] { checkFrame1,checkFrame2};
            }
            // Partition assignment requests are exactly two bytes; zone assignment requests are
            // exactly four (07 70 and a one-byte partition field). The exact length tests keep
            // these two cases from matching each other's requests.
            if (frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length == 2)
            {
                if (frame.Data[0] == 0x07 && frame.Data[1] == 0x72)
                {
                    CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                        CheckFrame.CheckHiLowCmdAndAppSeq);
                    CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x07, 0x72), CheckFrame.CheckHiLowCmd);
                    return new [] { checkFrame1,checkFrame2};
                }
            }
            if (frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length == 4)
            {
                if (frame.Data[0] == 0x07 && frame.Data[1] == 0x70)
                {
                    CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                        CheckFrame.CheckHiLowCmdAndAppSeq);
                    CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x07, 0x70), CheckFrame.CheckHiLowCmd);
                    return new [] { checkFrame1,checkFrame2};
                }
            }

            // Zone status, partition status and system trouble requests carry extra parameter
            // bytes after the wrapped command, so only a minimum length is required.
            if (frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length >= 2)
            {
                if (frame.Data[0] == 0x08 && frame.Data[1] == 0x11)
                {
                    CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                        CheckFrame.CheckHiLowCmdAndAppSeq);
                    CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x08, 0x11), CheckFrame.CheckHiLowCmd);
                    return new [] { checkFrame1,checkFrame2};
                }
            }
            if (frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length >= 2)
            {
                if (frame.Data[0] == 0x08 && frame.Data[1] == 0x12)
                {
                    CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                        CheckFrame.CheckHiLowCmdAndAppSeq);
                    CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x08, 0x12), CheckFrame.CheckHiLowCmd);
                    return new [] { checkFrame1,checkFrame2};
                }
            }
            if (frame.HighCmd == 0x08 && frame.LowCmd == 0x00 && frame.Data.Length >= 2)
            {
                if (frame.Data[0] == 0x08 && frame.Data[1] == 0x22)
                {
                    CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                        CheckFrame.CheckHiLowCmdAndAppSeq);
                    CheckFrame checkFrame2 = new CheckFrame(new FrameBaseDsc(0x08, 0x22), CheckFrame.CheckHiLowCmd);
                    return new [] { checkFrame1,checkFrame2};
                }
            }
            // 07/62 writes the event reporting configuration; only the command response is
            // expected.
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x62)
            {
                CheckFrame checkFrame1 = new CheckFrame(new FrameBaseDsc(0x05, 2, frame.AppSeq),
                    CheckFrame.CheckHiLowCmdAndAppSeq);
                return new [] { checkFrame1};
            }
            // Null means this code has no reply pattern for the command.
            return null;
        }

        /// <summary>
        /// Reports whether every slot of a reply list was filled. A single null entry makes it
        /// false; an empty list gives true.
        /// </summary>
        private static bool checkIfBlockFunctionHasResponse(List<FrameDSCPanel> response)
        {
            bool check = true;
            foreach (var res in response)
            {
                if (res == null)
                {
                    check = false;
                    break;
                }
            }

            return check;
        }

        /// <summary>
        /// Reads the result code of a 05/02 response to a user edit. The payload must be exactly
        /// one byte, and that byte must be a defined EditPersonResult value. Otherwise, and for
        /// null frames or other command pairs, the result is Other.
        /// </summary>
        public static EditPersonResult checkEditPersonResponseResult(FrameBaseDsc frame)
        {
            EditPersonResult result = EditPersonResult.Other;
            if (frame != null && frame.HighCmd == 0x05 && frame.LowCmd == 0x02)
            {
                if (frame.Data.Length == 1)
                {
                    if (Enum.IsDefined(typeof(EditPersonResult), (int)frame.Data[0]))
                    {
                        result = (EditPersonResult) frame.Data[0];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Succeeds only when exactly one reply arrived and it is non-null; the frame's own result
        /// is then decoded by DscResult.checkFrame&lt;T&gt;. Any other count, or a missing reply,
        /// gives DscResult.noResponse.
        /// </summary>
        internal static DscResult checkIfResponseHasOneOkResult<T>(List<FrameDSCPanel> response) where T : struct, IConvertible
        {
            if (checkIfBlockFunctionHasResponse(response) && response.Count == 1)
            {
                return DscResult.checkFrame<T>(response[0]);
            }

            return DscResult.noResponse;
        }
        /// <summary>
        /// For three-step exchanges such as enter mode, write, exit: all three replies must be
        /// present. The first one whose decoded result is non-zero is returned, so an error in an
        /// early step is reported ahead of later ones. Three zero results give okResult.
        /// </summary>
        internal static DscResult checkIfResponseHas3OkResult<T>(List<FrameDSCPanel> response) where T : struct, IConvertible
        {
            if (checkIfBlockFunctionHasResponse(response) && response.Count == 3)
            {
                var res0 = DscResult.checkFrame<T>(response[0]);
                var res1 = DscResult.checkFrame<T>(response[1]);
                var res2 = DscResult.checkFrame<T>(response[2]);
                if ((int)res0.result != 0)
                {
                    return res0;
                }
                else if ((int)res1.result != 0)
                {
                    return res1;
                }
                else if ((int)res2.result != 0)
                {
                    return res2;
                }
                else
                {
                    return DscResult.okResult;
                }
            }

            return DscResult.noResponse;
        }

        /// <summary>
        /// True for the 06/23 wrapper that bundles several panel packets into one frame.
        /// </summary>
        public static bool checkIfFrameIsEncapsulatedCmd(FrameBaseDsc frame)
        {
            if (frame.HighCmd == 0x06 && frame.LowCmd == 0x23)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pairs a reply with a sent command. The result depends only on the two app sequence
        /// numbers: both must be non-null and equal.
        /// </summary>
        internal static bool CheckIfCmdIsResponseOnCmd(byte sendHiCmd, byte sendlowCmd, byte? sendAppSeq, byte receiveHiCmd,
            byte receiveLowCmd, byte? receiveAppSeq)
        {
            if (sendAppSeq != null && receiveAppSeq != null)
            {
                if (sendAppSeq == receiveAppSeq)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Logs which user properties changed and which user ranges are affected, then hands the
        /// whole frame to dscNeo.updateUser. The payload is a flag byte (bit 0 code, 1 attributes,
        /// 2 partition assignment, 3 proximity tag), a length-prefixed count, and that many pairs
        /// of length-prefixed from/to user numbers. GetRangeOfUserConfiguration0250 reads the same
        /// layout to expand the ranges. updateUser is called even when the frame has no data.
        /// </summary>
        private static void ProcessUserConfigurationChangeNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var event1 = data[index];
                if (event1.IsBitSet(0))
                {
                    DisplayEngine.WriteLog("Code");
                }

                if (event1.IsBitSet(1))
                {
                    DisplayEngine.WriteLog("Attributes");
                }

                if (event1.IsBitSet(2))
                {
                    DisplayEngine.WriteLog("Partition Assignment");
                }

                if (event1.IsBitSet(3))
                {
                    DisplayEngine.WriteLog("Proximity Tag Assignment");
                }

                index++;
                // The change count is itself length-prefixed, so the bytes 01 05 mean five from/to
                // pairs follow.
                var numberOfChanges = (getNumber(getVariableData(ref index, data)));
                DisplayEngine.WriteLog("uSER CHANGE");
                for (int i = 0; i < numberOfChanges; i++)
                {
                    var from = getVariableData(ref index, data);
                    DisplayEngine.WriteLog("FROM:" + getNumber(from));
                    var to = getVariableData(ref index, data);
                    DisplayEngine.WriteLog("To:" + getNumber(to));
                }
            }

            dscNeo.updateUser(frame);
        }

        /// <summary>
        /// Logs a non-zone alarm status: a length-prefixed partition number followed by two-byte
        /// entries. Each entry is an alarm type, named by getAlarmType, and a flag byte whose bit 0
        /// means active (1) or restored (0). The loop runs until the payload is used up.
        /// </summary>
        private static void MiscellaneousNonZoneAlarmStatus(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var partition = getVariableData(ref index, data);
                DisplayEngine.WriteLog("Partition: " + getNumber(partition));
                while (index < data.Length)
                {
                    var type = data[index];
                    var typeName = getAlarmType(type);
                    DisplayEngine.WriteLog("Alarm type " + typeName);
                    index++;
                    // Only bit 0 decides active; the other bits of the flag byte are ignored.
                    var activeOrRestore = (data[index] & 0x1) == 1;
                    DisplayEngine.WriteLog("Is Active " + activeOrRestore);
                    index++;
                }
            }
        }

        /// <summary>
        /// Joins two bytes into a 16-bit value, high byte first: 0x01 and 0x2C give 300.
        /// </summary>
        private static int getHiLowNumber(byte highByte, byte lowByte)
        {
            return (highByte << 8) | lowByte;
        }


        /// <summary>
        /// Logs the events in an event buffer read response; only buffer id 0x02 is parsed. After
        /// the id come a two-byte event index and a two-byte event count. Then come the events: a
        /// four-byte packed time, a flag byte, a two-byte event id, and the optional fields that
        /// the flags switch on. Nothing is forwarded to other objects; the output is log lines
        /// only.
        /// </summary>
        private static void ProcessEventBufferReadResponse(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var bufferId = data[index];
                DisplayEngine.WriteLog("bufferId " + bufferId.ToString("x2"));
                if (bufferId == 0x02)
                {
                    index++;
                    var hiEventIndex = data[index];
                    DisplayEngine.WriteLog("hiEventNumber " + hiEventIndex.ToString("x2"));
                    index++;
                    var lowEventIndex = data[index];
                    DisplayEngine.WriteLog("lowEventNumber " + lowEventIndex.ToString("x2"));
                    index++;
                    var hiEventNumber = data[index];
                    DisplayEngine.WriteLog("hiNumberOfEvent " + hiEventNumber.ToString("x2"));
                    index++;
                    var lowEventNumber = data[index];
                    DisplayEngine.WriteLog("lowNumberOfEvent " + lowEventNumber.ToString("x2"));
                    index++;
                    // The top bit of the high count byte is masked off before joining, so the
                    // bytes 0x80 0x05 yield a count of 5.
                    var eventNumber = getHiLowNumber((byte) (hiEventNumber & 0x7f), lowEventNumber);
                    DisplayEngine.WriteLog("numberOfEvent " + eventNumber.ToString("x2"));
                    for (int i = 0; i < eventNumber; i++)
                    {
                        byte[] timeDateArray = new byte[4];
                        Array.Copy(data, index, timeDateArray, 0, timeDateArray.Length);
                        index = index + timeDateArray.Length;
                        // The time uses the same packed layout as the time broadcast; the decoded
                        // value is only logged.
                        ProcessTimeDateArray(timeDateArray);
                        var flags = data[index];
                        index++;
                        DisplayEngine.WriteLog("flags " + flags.ToString("x2"));
                        FlagEvent flagEvent = new FlagEvent(flags);
                        var eventIdHi = data[index];
                        DisplayEngine.WriteLog("eventIdHi " + eventIdHi.ToString("x2"));
                        index++;
                        var eventIdLow = data[index];
                        var eventId = getHiLowNumber(eventIdHi, eventIdLow);

                        // Event ids 1 to 5 only choose the log label here; further down, id 2 also
                        // decides whether extended data is shown as ASCII text.
                        if (eventId == 1)
                        {
                            DisplayEngine.WriteLog("==============Sia text ");
                        }
                        else if (eventId == 2)
                        {
                            DisplayEngine.WriteLog("==============CID text ");
                        }
                        else if (eventId == 3)
                        {
                            DisplayEngine.WriteLog("==============Real time zone status ");
                        }
                        else if (eventId == 4)
                        {
                            DisplayEngine.WriteLog("==============Panel Events");
                        }
                        else if (eventId == 5)
                        {
                            DisplayEngine.WriteLog("==============Miscellaneous events");
                        }
                        else
                        {
                            DisplayEngine.WriteLog("==============Other");
                        }

                        DisplayEngine.WriteLog("eventIdLow " + eventIdLow.ToString("x2"));
                        index++;

                        // The optional fields must be read in this order: event index, second
                        // event id, its index, partition, length, extended data. Each one advances
                        // index, so a field's position depends on which earlier flags were set.
                        if (flagEvent.EventIndexFieldUsed)
                        {
                            var eventIndexHi = data[index];
                            DisplayEngine.WriteLog("eventIndexHi " + eventIndexHi.ToString("x2"));
                            index++;
                            var eventIndexLow = data[index];
                            DisplayEngine.WriteLog("eventIndexLow " + eventIndexLow.ToString("x2"));
                            index++;
                        }

                        if (flagEvent.EventId2FieldUsed)
                        {
                            // The second event id is length-prefixed, so it moves index by one
                            // plus its length.
                            var dataEvent2 = getVariableData(ref index, data);
                            DisplayEngine.WriteLog("eventId2 " + getNumber(dataEvent2).ToString("x2"));
                            DisplayEngine.WriteLog("*********************************************************");
                        }

                        if (flagEvent.EventId2IndexFieldUsed)
                        {
                            var eventIndex2Hi = data[index];
                            DisplayEngine.WriteLog("eventIndex2Hi " + eventIndex2Hi.ToString("x2"));
                            index++;
                            var eventIndex2Low = data[index];
                            DisplayEngine.WriteLog("eventIndex2Low " + eventIndex2Low.ToString("x2"));
                            index++;
                        }

                        if (flagEvent.PartitionFieldUsed)
                        {
                            var partition = getVariableData(ref index, data);
                            DisplayEngine.WriteLog("partition " + getNumber(partition).ToString());
                        }

                        // The length byte is consumed whenever its flag is set, but the bytes it
                        // counts are skipped only when extended data is also flagged.
                        if (flagEvent.LengthFieldUsed)
                        {
                            var length = data[index];
                            index++;
                            DisplayEngine.WriteLog("length " + length.ToString());
                            if (flagEvent.ExtendedDataUsed)
                            {
                                byte[] extendedData = new byte[length];
                                Array.Copy(data, index, extendedData, 0, extendedData.Length);
                                index = index + extendedData.Length;
                                DisplayEngine.WriteLog("description " + DisplayTool.getStingValueFromArray(extendedData));
                                if (eventId == 2)
                                {
                                    string text = Encoding.ASCII.GetString(extendedData);
                                    DisplayEngine.WriteLog(text);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards each trouble record in the payload to dscNeo.executeTrouble. A record is three
        /// length-prefixed numbers (device, trouble type, trouble number) and one status byte.
        /// Device and type numbers not defined in their enums become Unknown. The loop runs until
        /// the payload is used up, so several troubles can arrive in one notification.
        /// </summary>
        private static void ProcessTroubleDetailNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                while (index < data.Length)
                {
                    var deviceNormalNumber = getVariableData(ref index, data);
                    DisplayEngine.WriteLog("DEVICE: " + getDeviceModuleTypeByNumber(getNumber(deviceNormalNumber)));
                    var troubleTypeNumber = getVariableData(ref index, data);
                    DisplayEngine.WriteLog("Type: " + getTroubleTypes(getNumber(troubleTypeNumber)));
                    var troubleNumber = getVariableData(ref index, data);
                    DisplayEngine.WriteLog("Number: + " + getNumber(troubleNumber).ToString());

                    var restoreValue = data[index];
                    index++;

                    var moduleType = getEnumDeviceModuleTypeByNumber(getNumber(deviceNormalNumber));
                    var troubleType = getEnumDeviceTroubleTypeByNumber(getNumber(troubleTypeNumber));
                    var number = getNumber(troubleNumber);
                    // The status byte is cast straight to TroubleStatus without an IsDefined
                    // check, so the panel's values must line up with that enum's numbers.
                    var troubleEvent = (TroubleStatus)restoreValue;
                    dscNeo.executeTrouble(new TroubleStatusInfo(troubleEvent, troubleType, number, moduleType));
                }
            }
        }

        /// <summary>
        /// Log text for a trouble type number; unlisted numbers give "unknown". Its only caller is
        /// the log line in ProcessTroubleDetailNotification. The enum mapping used for state
        /// changes is getEnumDeviceTroubleTypeByNumber.
        /// </summary>
        private static string getTroubleTypes(int number)
        {
            switch (number)
            {
                case 0: return "No troubles";
                case 1: return "Device Tamper";
                case 2: return "Device Fault";
                case 3: return "Device Low Battery";
                case 4: return "Device Delinquency";
                case 5: return "Failure to Communicate";
                case 6: return "GSIP Receiver Trouble";
                case 7: return "All Receiver Not Available Status";
                case 8: return "All Receiver Supervision Trouble";
                case 9: return "Device AC Trouble";
                case 10: return "Device Low Sensitivity";
                case 11: return "Device Internal Fault";
                case 12: return "RF Device Not Networked";
                //System Trouble
                case 0x20: return "Overview of System Troubles(Level 1)";
                case 0x21: return "Service Request Troubles";
                case 0x22: return "Communications Troubles";
                case 0x30: return "Bell Trouble";
                case 0x35: return "RF Jam Trouble";
                case 0x37: return "Fire Trouble";
                case 0x38: return "CO Trouble";
                case 0x39: return "Ground Fault";
                case 0x3a: return "Output Fault";
                case 0x3b: return "TLM (Telephone Line Monitoring) Trouble";
                case 0x3c: return "Printer Offline";
                case 0x3f: return "Time/Date Trouble";
                case 0x40: return "Configuration Trouble";
                case 0x50: return "SIM Lock Trouble";
                case 0x55: return "GSM Trouble";
                case 0x60: return "Ethernet Trouble";
                case 0x80: return "Module Supervisory Trouble";
                case 0x81: return "Module Tamper";
                case 0x84: return "Module AC Trouble";
                case 0x86: return "Module Low Battery Trouble";
                case 0x87: return "Module Battery Missing Trouble";
                case 0x88: return "Module Battery Charger Trouble";
                case 0x8a: return "Module Bus Low Voltage Trouble";
                case 0x8c: return "Module AUX Trouble";
                case 0x8d: return "Firmware Upgrade Fault";
                case 0x8e: return "Default Code";
                case 0x8f: return "Duplicated Code";
                case 0x90: return "Gas Trouble";
                case 0x91: return "Heat Trouble";
                case 0x92: return "Freeze Trouble";
                case 0x93: return "Probe Trouble";
                case 0x94: return "Smoke Trouble";
                case 0x95: return "Radio SIM Failure";
                case 0x96: return "Module Battery Disconnected";
                case 0x97: return "Radio Low Signal Trouble";
                case 0x98: return "GSM Network";
                case 0x99: return "IP remote Server";
                case 0x9A: return "Low Input Voltage";
                case 0x9b: return "Output low";
                default: return "unknown";
                    
            }
        }

        /// <summary>
        /// Casts a trouble number to TroubleType only when the enum defines it. A number from the
        /// panel that the enum lacks becomes TroubleType.Unknown instead of an undeclared enum
        /// value.
        /// </summary>
        private static TroubleType getEnumDeviceTroubleTypeByNumber(int number)
        {
            var result = TroubleType.Unknown;
            if (Enum.IsDefined(typeof(TroubleType), number))
            {
                result = (TroubleType) number;
            }

            return result;
        }

        /// <summary>
        /// Log text for a device or module number; unlisted numbers give "Unknown". The state path
        /// uses getEnumDeviceModuleTypeByNumber instead.
        /// </summary>
        private static string getDeviceModuleTypeByNumber(int number)
        {
            switch (number)
            {
                case 0x00:
                    return "System";
                case 0x01:
                    return "Zone Device";
                case 0x02:
                    return "Keypad Device";
                case 0x03:
                    return "Siren Device / Indoor Siren Device";
                case 0x04:
                    return "FOB Device";
                case 0x05:
                    return "Proximity Tag Device";
                case 0x06:
                    return "Repeater Device";
                case 0x10:
                    return "AML Module";
                case 0x11:
                    return "I/O Expander Module";
                case 0x12:
                    return "Zone Expander Module";
                case 0x13:
                    return "Wireless Transreceiver Module";
                case 0x14:
                    return "Power Supply Module";
                case 0x15:
                    return "High Current Output Module";
                case 0x16:
                    return "Output Expander Module";
                case 0x17:
                    return "Printer Module";
                case 0x18:
                    return "Hardwired Keypad Module";
                case 0x19:
                    return "Audio Alarm Verification Module";
                case 0x1A:
                    return "Voice Dialer Module";
                case 0x1B:
                    return "Modem Module";
                case 0x1C:
                    return "Alternate Communicator Module";
                case 0x20:
                    return "Wireless Keypad";
                case 0x21:
                    return "Wireless Handheld Keypad";
                case 0x22:
                    return "Wireless PGM";
                case 0x23:
                    return "Indoor Wireless Siren";
                case 0x24:
                    return "Outdoor Wireless Siren";
                case 0x25:
                    return "Wireless key FOB";
                case 0x26:
                    return "Proximity Tag";
                case 0x27:
                    return "Wired Keypad";
                case 0x28:
                    return "Outdoor Siren Device";
                case 0xF0:
                    return "All Modules including Panel";
                case 0xF1:
                    return "Interface Module";
                case 0xF2:
                    return "IP Communicator Module";
                default:
                    return "Unknown";
            }
        }
        /// <summary>
        /// Same guarded cast as for trouble types, into ModuleType with Unknown as the fallback.
        /// </summary>
        private static ModuleType getEnumDeviceModuleTypeByNumber(int number)
        {
            var result = ModuleType.Unknown;
            if (Enum.IsDefined(typeof(ModuleType), number))
            {
                result = (ModuleType) number;
            }

            return result;
        }

        /// <summary>
        /// Returns every user number named by a 02/50 user change notification, expanding each
        /// from/to pair into an inclusive range: 3..5 adds 3, 4 and 5. Pairs with from greater than
        /// to add nothing, and overlapping ranges add duplicates. A null frame, or a frame of
        /// another command pair, gives an empty list. The leading flag byte is read past but not
        /// used.
        /// </summary>
        public static List<int> GetRangeOfUserConfiguration0250(FrameDSCPanel frame)
        {
            List<int> result = new List<int>();
            if (frame != null && frame.HighCmd == 0x02 && frame.LowCmd == 0x50)
            {
                var data = frame.Data;
                int index = 0;
                var mask = data[index];
                index++;
                var numberOfChanges = getNumber(getVariableData(ref index, data));
                for (int i = 0; i < numberOfChanges; i++)
                {
                    var from = getVariableData(ref index, data);
                    DisplayEngine.WriteLog("FROM:" + getNumber(from));
                    var to = getVariableData(ref index, data);
                    DisplayEngine.WriteLog("To:" + getNumber(to));
                    var fromNb = getNumber(from);
                    var toNb = getNumber(to);
                    if (fromNb <= toNb)
                    {
                        // Enumerable.Range takes a start and a count, hence toNb - fromNb + 1 to
                        // include both ends.
                        result.AddRange(Enumerable.Range(fromNb, toNb - fromNb + 1).ToArray());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A configuration broadcast payload begins 01 and a type byte. Only type 0xD9, the user
        /// label broadcast requested by sendConfigurationBroadcastUserLabels, is passed on to
        /// dscNeo.updateUser.
        /// </summary>
        private static void ProcessConfigurationBroadcast(FrameDSCPanel frame, IDSCNEO dscneo)
        {
            if (frame.Data != null && frame.Data.Length >= 2)
            {
                if (frame.Data[1] == 0xD9)
                {
                    dscneo.updateUser(frame);
                }
            }
        }

        /// <summary>
        /// Logs the chime value per partition. The payload is a length byte, a partition bitmask of
        /// that length, then one value byte for each set bit in mask order. Mask 05 names
        /// partitions 1 and 3, so two value bytes follow.
        /// </summary>
        private static void ProcessChimeBroadcast(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                var data = frame.Data;
                int index = 0;
                var length = data[index];
                index++;
                byte[] partitionMask = new byte[length];
                Array.Copy(data, index, partitionMask, 0, partitionMask.Length);
                index = index + length;
                var setPartitions = getSetBit(partitionMask);
                foreach (var partition in setPartitions)
                {
                    var val = data[index];
                    index++;
                    DisplayEngine.WriteLog("nr partition " + partition.ToString());
                    DisplayEngine.WriteLog("val " + val.ToString());
                }
            }
        }
        
        /// <summary>
        /// Reports an output switched by a command. The payload is a length byte with that many
        /// bytes, which are skipped, then a length-prefixed output field, then a state byte where 0
        /// means off and 1 means on. Only a one-byte output field is handled, and that byte is used
        /// directly as the output number. Other state values change nothing.
        /// </summary>
        private static void ProcessCommandOutputActivationExtended(FrameDSCPanel frame, IDSCNEO dscneo)
        {
            if(frame.Data != null)
            {
                int index = 0;
                var data = frame.Data;
                var length = data[index];
                index++;
                byte[] otherCodeActivate = new byte[length];
                Array.Copy(data, index, otherCodeActivate, 0, otherCodeActivate.Length);
                index = index + length;
                var mask = getVariableData(ref index, data);
                var onOrOff = data[index];
                // A multi-byte output field is not forwarded.
                if (mask.Length == 1)
                {
                    var number = mask[0];
                    if (onOrOff == 0)
                    {
                        dscneo.changeState(new OutputChangeStatePackage(number, false, OutputStatus.on));
                    }
                    else if (onOrOff == 1)
                    {
                        dscneo.changeState(new OutputChangeStatePackage(number, true, OutputStatus.on));
                    }
                }
            }
        }
        
        private static void ProcessEventBufferInformation(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                int index = 0;
                var data = frame.Data;
                var bufferId = data[index];
                index++;
                var hiEventIndex = data[index];
                index++;
                var lowEventIndex = data[index];
                index++;
                var hiEventNumber = data[index];
                index++;
                var lowEventNumber = data[index];
                index++;
                var flags = data[index];
            }
        }

        private static void ProcessSystemTestNotifications(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var partitionNB = getVariableData(ref index, data);
                var trouble = data[index];
                index++;
                var digit = data[index];
            }
        }

        /// <summary>
        /// Logs one activity entry starting at index: an event type byte followed by its activity
        /// byte. index is left on the last byte read, not past it, because the caller's loop adds
        /// one before the next entry. Most types have one activity byte; 0x0A and 0x0B read two. An
        /// unknown type leaves index on the type byte. Example: entries 01 01 04 00 log Power
        /// save/Awake, then Label Broadcast/Start.
        /// </summary>
        private static void getPartitionBasedGeneralActivityNotification(ref int index, byte[] data)
        {
            // The entry is parsed only when the type byte and at least one byte after it exist.
            if (index < data.Length && index + 1 < data.Length)
            {
                var eventType = data[index];
                if (eventType == 0x01)
                {
                    DisplayEngine.WriteLog("Power save");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("Sleep");
                    }
                    else if (activityType == 0x01)
                    {
                        DisplayEngine.WriteLog("Awake");
                    }
                }
                else if (eventType == 0x02)
                {
                    DisplayEngine.WriteLog(" Device Enrolment ");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("Allowed ");
                    }
                    else if (activityType == 0x01)
                    {
                        DisplayEngine.WriteLog("Not Allowed");
                    }
                }
                else if (eventType == 0x03)
                {
                    DisplayEngine.WriteLog("Prox. Tag");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("Prox. Tag Swiped");
                    }
                    else if (activityType == 0x01)
                    {
                        DisplayEngine.WriteLog("Invalid Prox. Tag ");
                    }
                    else if (activityType == 0x02)
                    {
                        DisplayEngine.WriteLog("Invalid Prox. Tag ");
                    }
                }
                else if (eventType == 0x04)
                {
                    DisplayEngine.WriteLog("Label Broadcast");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("Start");
                    }
                    else if (activityType == 0x01)
                    {
                        DisplayEngine.WriteLog("Complete");
                    }
                }
                else if (eventType == 0x05)
                {
                    DisplayEngine.WriteLog("Master Event");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("Communication cancelled");
                    }
                    else if (activityType == 0x01)
                    {
                        DisplayEngine.WriteLog("Partition Failed To Arm ");
                    }
                }
                else if (eventType == 0x06)
                {
                    DisplayEngine.WriteLog("SMS");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("New SMS Received");
                    }
                }

                else if (eventType == 0x07)
                {
                    DisplayEngine.WriteLog("Call");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("No Call In Progress");
                    }
                    else if (activityType == 0x01)
                    {
                        DisplayEngine.WriteLog("Call In Progress");
                    }
                }
                else if (eventType == 0x08)
                {
                    DisplayEngine.WriteLog("Panel Absent");
                    index++;
                    var type = data[index];
                    if (type == 0)
                    {
                        DisplayEngine.WriteLog("Configuration Label 1 ");
                    }
                    else if (type == 1)
                    {
                        DisplayEngine.WriteLog("Configuration Label 2 ");
                    }
                }

                else if (eventType == 0x09)
                {
                    DisplayEngine.WriteLog("Arming Failure");
                    index++;
                    var activityType = data[index];
                    if (activityType == 0x00)
                    {
                        DisplayEngine.WriteLog("Interconnection ");
                    }
                    else if (activityType == 0x01)
                    {
                        DisplayEngine.WriteLog("Internal Siren ");
                    }
                    else if (activityType == 0x02)
                    {
                        DisplayEngine.WriteLog("External Siren");
                    }
                    else if (activityType == 0x03)
                    {
                        DisplayEngine.WriteLog("Communication");
                    }
                    else if (activityType == 0x04)
                    {
                        DisplayEngine.WriteLog("No action");
                    }
                    else if (activityType == 0x05)
                    {
                        DisplayEngine.WriteLog("Forceable");
                    }
                    else if (activityType == 0x06)
                    {
                        DisplayEngine.WriteLog("Already armed ");
                    }
                    else if (activityType == 0x07)
                    {
                        DisplayEngine.WriteLog("Already Disarmed");
                    }
                }
                else if (eventType == 0x0A)
                {
                    DisplayEngine.WriteLog("Page Change");
                    index++;
                    byte[] pageNumber = new byte[2];
                    pageNumber[0] = data[index];
                    index++;
                    pageNumber[1] = data[index];
                }
                else if (eventType == 0x0B)
                {
                    DisplayEngine.WriteLog("Request other PIN or keys");
                    index++;
                    byte[] keyNumber = new byte[2];
                    keyNumber[0] = data[index];
                    index++;
                    keyNumber[1] = data[index];
                }
                else if (eventType == 0x0C)
                {
                    DisplayEngine.WriteLog("Non configuration mode");
                    index++;
                    var type = data[index];
                    if (type == 0)
                    {
                        DisplayEngine.WriteLog("Entered ");
                    }
                    else if (type == 1)
                    {
                        DisplayEngine.WriteLog("Exited ");
                    }
                }
                else if (eventType == 0x0D)
                {
                    DisplayEngine.WriteLog("System lockout");
                    index++;
                    var type = data[index];
                    if (type == 0)
                    {
                        DisplayEngine.WriteLog("Active");
                    }
                    else if (type == 1)
                    {
                        DisplayEngine.WriteLog("Inactive");
                    }
                }
                else if (eventType == 0x0E)
                {
                    DisplayEngine.WriteLog("Access code");
                    index++;
                    var type = data[index];
                    if (type == 0)
                    {
                        DisplayEngine.WriteLog("Required");
                    }
                    else if (type == 1)
                    {
                        DisplayEngine.WriteLog("Not required");
                    }
                }
                else if (eventType == 0x0F)
                {
                    DisplayEngine.WriteLog("Remote Reset");
                    index++;
                    var type = data[index];
                    if (type == 0)
                    {
                        DisplayEngine.WriteLog("Activate ");
                    }
                    else if (type == 1)
                    {
                        DisplayEngine.WriteLog("Activate and send code ");
                    }
                    else if (type == 2)
                    {
                        DisplayEngine.WriteLog("Deactivate");
                    }
                }
                else if (eventType == 0x10)
                {
                    DisplayEngine.WriteLog("Interactive Service");
                    index++;
                    var type = data[index];
                    if (type == 0)
                    {
                        DisplayEngine.WriteLog("Entered");
                    }
                    else if (type == 1)
                    {
                        DisplayEngine.WriteLog("Exited");
                    }
                }
                else if (eventType == 0x11)
                {
                    DisplayEngine.WriteLog("DLS Window notification ");
                    index++;
                    var type = data[index];
                    if (type == 0)
                    {
                        DisplayEngine.WriteLog("Disabled ");
                    }
                    else if (type == 1)
                    {
                        DisplayEngine.WriteLog("Enabled ");
                    }
                }
                else if (eventType == 0x12)
                {
                    DisplayEngine.WriteLog("Engineer’s Reset");
                    index++;
                    var type = data[index];
                    if (type == 0x00)
                    {
                        DisplayEngine.WriteLog("Disabled ");
                    }
                    else if (type == 0x01)
                    {
                        DisplayEngine.WriteLog("Enabled ");
                    }
                }
                else if (eventType == 0x13)
                {
                    DisplayEngine.WriteLog(" System Warning ");
                    index++;
                    var type = data[index];
                    if (type == 0x00)
                    {
                        DisplayEngine.WriteLog("Low Temperature Warning Active  ");
                    }
                    else if (type == 0x01)
                    {
                        DisplayEngine.WriteLog("Low Temperature Warning Inactive");
                    }
                    else if (type == 0x02)
                    {
                        DisplayEngine.WriteLog("High Temperature Warning Active");
                    }
                    else if (type == 0x03)
                    {
                        DisplayEngine.WriteLog("High Temperature Warning Inactive");
                    }
                }
            }
        }

        /// <summary>
        /// Reads a length-prefixed partition number, then walks the remaining bytes as activity
        /// entries.
        /// </summary>
        private static void ProcessPartitionBasedGeneralActivityNotification(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var partitionNumber = getVariableData(ref index, data);
                // The loop's own increment steps past the last byte each entry consumed, which is
                // why the helper leaves index on that byte.
                for (; index < data.Length; index++)
                {
                    getPartitionBasedGeneralActivityNotification(ref index, data);
                }
            }
        }

        private static void ProcessSystemTroubleStatusNew(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                int index = 0;
                var data = frame.Data;
                var diagnosticCode = data[index];
                index++;
                var type = data[index];
            }
        }

        private static void ProcessAlarmMemoryInformation(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var partition = getVariableData(ref index, data);
            }
        }

        /// <summary>
        /// Sends one PartitionChangeStatePackage per partition set in the leading bitmask. The
        /// layout is the mask length, the mask, a per-partition status length, then one status
        /// block of that length for each set bit in mask order. In byte 0, bit 0 says armed; bits 1
        /// to 7 mean different things for armed and disarmed partitions, hence the two detail sets.
        /// Bytes 1 and 2, when present, carry general flags.
        /// </summary>
        private static void ProcessPartitionStatus(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var lenBitMask = data[index];
                index++;
                byte[] bitMask = new byte[lenBitMask];
                Array.Copy(data, index, bitMask, 0, bitMask.Length);
                index = index + lenBitMask;
                var lenPartition = data[index];
                index++;
                // Partitions come out in ascending order, matching the order of the status blocks
                // that follow.
                var partitions = getSetBit(bitMask);
                foreach (var partition in partitions)
                {
                    byte[] status = new byte[lenPartition];
                    Array.Copy(data, index, status, 0, status.Length);
                    index = index + status.Length;
                    DisplayEngine.WriteLog("nr partition " + partition.ToString());
                    DisplayEngine.WriteLog("val " + DisplayTool.getStingValueFromArray(status));
                    DetailPartitionStatus privateStatus = new DetailPartitionStatus();
                    // Set because every status block carries the armed bit; the packages built in
                    // ProcessZoneAlarmStatus do not set it.
                    privateStatus.needUpdateArmedState = true;
                    privateStatus.isPartitionArmed = status[0].IsBitSet(0);
                    if (privateStatus.isPartitionArmed)
                    {
                        privateStatus.UpdateArmedDetail(DetailArmed.stayArmed, status[0].IsBitSet(1));
                        privateStatus.UpdateArmedDetail(DetailArmed.awayArmed, status[0].IsBitSet(2));
                        privateStatus.UpdateArmedDetail(DetailArmed.nightArmed, status[0].IsBitSet(3));
                        privateStatus.UpdateArmedDetail(DetailArmed.armedwithnoentryDelay, status[0].IsBitSet(4));
                        privateStatus.UpdateArmedDetail(DetailArmed.exitDelayInProgress, status[0].IsBitSet(5));
                        privateStatus.UpdateArmedDetail(DetailArmed.EntryDelayInProgress, status[0].IsBitSet(6));
                        privateStatus.UpdateArmedDetail(DetailArmed.QuickExitIsInProgress, status[0].IsBitSet(7));
                    }
                    else
                    {
                        privateStatus.UpdateDisarmDetail(DetailDisarmed.ReadyToArm, status[0].IsBitSet(1));
                        privateStatus.UpdateDisarmDetail(DetailDisarmed.ReadyToForceArm, status[0].IsBitSet(2));
                        privateStatus.UpdateDisarmDetail(DetailDisarmed.NotReady, status[0].IsBitSet(3));
                        privateStatus.UpdateDisarmDetail(DetailDisarmed.WalkTestMode, status[0].IsBitSet(4));
                    }
                    // Shorter status blocks are accepted. The general flags in bytes 1 and 2 are
                    // applied only when the block reaches that length.
                    if (status.Length >= 2)
                    {
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.InAlarm, status[1].IsBitSet(0));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.TroublesPresent, status[1].IsBitSet(1));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.ZonesBypass,
                            status[1].IsBitSet(2));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.InProgramingMode,
                            status[1].IsBitSet(3));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.AlarmsInMemory, status[1].IsBitSet(4));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.DoorChimeEnabled,
                            status[1].IsBitSet(5));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.AudibleBell, status[1].IsBitSet(6));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.AudibleBuzzerAlarm,
                            status[1].IsBitSet(7));
                    }

                    if (status.Length >= 3)
                    {
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.FirePreAlertInProgress,
                            status[2].IsBitSet(0));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.FireAlarm, status[2].IsBitSet(1));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.COAlarm, status[2].IsBitSet(2));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.KeypadBlank, status[2].IsBitSet(3));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.ReadyLedON, status[2].IsBitSet(4));
                        privateStatus.UpdateGeneralStatus(GeneralStatusPartition.TroublesMemory,
                            status[2].IsBitSet(5));
                    }

                    PartitionChangeStatePackage packag =
                        new PartitionChangeStatePackage(partition, privateStatus);
                    dscNeo.changeState(packag);
                }
            }
        }

        /// <summary>
        /// Lists the 1-based positions of set bits, least significant bit of each byte first and
        /// bytes in order. Example: 05 01 gives 1, 3 and 9. getSetBitMaskFormat yields the same
        /// numbers lazily.
        /// </summary>
        private static List<int> getSetBit(byte[] bitMask)
        {
            List<int> result = new List<int>();
            int index = 1;
            for (int i = 0; i < bitMask.Length; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if (bitMask[i].IsBitSet(j))
                    {
                        result.Add(index);
                    }

                    index++;
                }
            }

            return result;
        }

        /// <summary>
        /// Forwards the state bits of a run of zones to dscNeo. The layout is a length-prefixed
        /// first zone number, a length-prefixed zone count, a byte with the per-zone block length,
        /// then one block per zone. Both numbers must fit one byte or nothing is sent. Each zone
        /// produces eight changes from byte 0 and four from byte 1 when the block is long enough;
        /// clear bits are sent too. Example: first zone 5, count 2, block length 2 updates zones 5
        /// and 6.
        /// </summary>
        private static void ProcessZoneStatus(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var zoneLabel = getVariableData(ref index, data);
                var zoneLength = getVariableData(ref index, data);
                var eventLength = data[index];
                if (zoneLabel.Length == 1 && zoneLength.Length == 1)
                {
                    var from = zoneLabel[0];
                    var numberOfZone = zoneLength[0];
                    // The block-length byte is stepped over only here, inside the one-byte case.
                    index++;
                    for (int i = 0; i < numberOfZone; i++)
                    {
                        var zoneNumber = from + i;
                        byte[] eventArray = new byte[eventLength];
                        Array.Copy(data, index, eventArray, 0, eventArray.Length);
                        index = index + eventArray.Length;
                        // Every bit is reported whether set or clear, so each listed zone gets its
                        // whole state refreshed rather than only the flags that turned on.
                        if (eventArray.Length >= 1)
                        {
                            var isOpen = eventArray[0].IsBitSet(0);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isOpen, ZoneStatus.Open));
                            var isTamper = eventArray[0].IsBitSet(1);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isTamper, ZoneStatus.Tamper));
                            var isFault = eventArray[0].IsBitSet(2);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isFault, ZoneStatus.Fault));
                            var isLowBattery = eventArray[0].IsBitSet(3);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isLowBattery,
                                ZoneStatus.LowBattery));
                            var isDelinquency = eventArray[0].IsBitSet(4);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isDelinquency,
                                ZoneStatus.Delinquency));
                            var isAlarm = eventArray[0].IsBitSet(5);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isAlarm, ZoneStatus.Alarm));
                            var isAlarmInMemory = eventArray[0].IsBitSet(6);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isAlarmInMemory,
                                ZoneStatus.AlarmInMemory));
                            var isBypass = eventArray[0].IsBitSet(7);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isBypass,
                                ZoneStatus.Bypassed));
                        }

                        if (eventArray.Length >= 2)
                        {
                            var testMode = eventArray[1].IsBitSet(0);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, testMode, ZoneStatus.TestMode));
                            var isChimeEnabled = eventArray[1].IsBitSet(1);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isChimeEnabled,
                                ZoneStatus.ChimeEnabled));
                            var isChimeActive = eventArray[1].IsBitSet(2);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isChimeActive,
                                ZoneStatus.ChimeActive));
                            var isMasked = eventArray[1].IsBitSet(3);
                            dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, isMasked, ZoneStatus.Masked));
                        }
                    }
                }
            }
        }

        private static void ProcessVirtualZoneToZoneAssignmentConfiguration(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var zoneNB = getVariableData(ref index, data);
            }
        }

        

        /// <summary>
        /// Stores partition labels from a 07/71 broadcast of type 0xD3. After the type come
        /// length-prefixed from, to and entry-length fields. The labels follow back to back, each
        /// entry-length bytes of big-endian UTF-16, numbered from the from value upward. The data
        /// decides the label count, not the to value: the loop stops when less than a whole entry
        /// remains or index reaches the last byte. Example: from 1, entry length 4 and 8 label
        /// bytes store partitions 1 and 2, two characters each.
        /// </summary>
        public static void ProcessPartitionLabelNamesConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71)
                {
                    var data = frame.Data;
                    int index = 0;
                    var responseType = getVariableData(ref index, data);
                    if (responseType!=null && responseType.Length==1)
                    {
                        if (responseType[0] == 0xd3)
                        {
                            var from = getVariableData(ref index, data);
                            var to = getVariableData(ref index, data);
                            var entryLength = getVariableData(ref index, data);
                            var toNumber = getNumber(to);
                            var fromNumber = getNumber(from);
                            var lenghtOfEntry = getNumber(entryLength);
                            var count = 0;
                            // The three conditions stop the loop on a zero entry length, on a lone
                            // trailing byte, and on an incomplete last entry.
                            while (lenghtOfEntry > 0 && index < data.Length - 1 && index + lenghtOfEntry <= data.Length)
                            {
                                var currentIndex = fromNumber + count;
                                count++;
                                byte[] label = new byte[lenghtOfEntry];
                                Array.Copy(data, index, label, 0, label.Length);
                                index = index + lenghtOfEntry;
                                // Labels are decoded as big-endian UTF-16, the same encoding
                                // sendWriteUserName uses when writing a name.
                                configuration.UpdatePartitionName(currentIndex, System.Text.Encoding.BigEndianUnicode.GetString(label));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as the partition label reader, for type 0xD9, storing user labels through
        /// UpdateUserLabel.
        /// </summary>
        public static void ProcessUserLabelNamesConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71)
                {
                    var data = frame.Data;
                    int index = 0;
                    var responseType = getVariableData(ref index, data);
                    if (responseType!=null && responseType.Length==1)
                    {
                        if (responseType[0] == 0xd9)
                        {
                            var from = getVariableData(ref index, data);
                            var to = getVariableData(ref index, data);
                            var entryLength = getVariableData(ref index, data);
                            var toNumber = getNumber(to);
                            var fromNumber = getNumber(from);
                            var lenghtOfEntry = getNumber(entryLength);
                            var count = 0;
                            while (lenghtOfEntry > 0 && index < data.Length - 1 && index + lenghtOfEntry <= data.Length)
                            {
                                var currentIndex = fromNumber + count;
                                count++;
                                byte[] label = new byte[lenghtOfEntry];
                                Array.Copy(data, index, label, 0, label.Length);
                                index = index + lenghtOfEntry;
                                configuration.UpdateUserLabel(currentIndex, System.Text.Encoding.BigEndianUnicode.GetString(label));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same layout again for type 0xD1, storing zone names through UpdateZoneName.
        /// </summary>
        public static void ProcessZoneLabelNamesConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71)
                {
                    var data = frame.Data;
                    int index = 0;
                    var responseType = getVariableData(ref index, data);
                    if (responseType!=null && responseType.Length==1)
                    {
                        if (responseType[0] == 0xd1)
                        {
                            var from = getVariableData(ref index, data);
                            var to = getVariableData(ref index, data);
                            var entryLength = getVariableData(ref index, data);
                            var toNumber = getNumber(to);
                            var fromNumber = getNumber(from);
                            var lenghtOfEntry = getNumber(entryLength);
                            var count = 0;
                            while (lenghtOfEntry > 0 && index < data.Length - 1 && index + lenghtOfEntry <= data.Length)
                            {
                                var currentIndex = fromNumber + count;
                                count++;
                                byte[] label = new byte[lenghtOfEntry];
                                Array.Copy(data, index, label, 0, label.Length);
                                index = index + lenghtOfEntry;
                                configuration.UpdateZoneName(currentIndex, System.Text.Encoding.BigEndianUnicode.GetString(label));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores zone types from a 07/71 broadcast of type 0x80, one byte per zone; any other
        /// entry length is only logged.
        /// </summary>
        public static void ProcessZoneDefinitionConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71)
                {
                    var data = frame.Data;
                    int index = 0;
                    var responseType = getVariableData(ref index, data);
                    if (responseType!=null && responseType.Length==1)
                    {
                        if (responseType[0] == 0x80)
                        {
                            var from = getVariableData(ref index, data);
                            var to = getVariableData(ref index, data);
                            var entryLength = getVariableData(ref index, data);
                            var toNumber = getNumber(to);
                            var fromNumber = getNumber(from);
                            if (getNumber(entryLength) == 1)
                            {
                                var count = 0;
                                var currentIndex = fromNumber + count;
                                // The bound is tested against the zone written in the previous
                                // pass. With from 1 and to 3, the loop writes zones 1, 2 and 3. It
                                // also stops when the data runs out.
                                while (currentIndex < toNumber && index < data.Length)
                                {
                                    currentIndex = fromNumber + count;
                                    count++;
                                    ZoneType zoneType = ZoneType.NullZone;
                                    // A byte that is not a defined ZoneType is stored as NullZone
                                    // instead of an undeclared enum value.
                                    if (Enum.IsDefined(typeof(ZoneType), (int) frame.Data[index]))
                                    {
                                        zoneType = (ZoneType) frame.Data[index];
                                    }

                                    index++;
                                    configuration.UpdateType(currentIndex, zoneType);
                                }
                            }
                            else
                            {
                                DisplayEngine.WriteLog("nieznany format danych");
                            }
                        }
                    }
                }
            }
        }

        private static void ProcessEventReportingConfigurationRead(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                var format = data[0];
                var filterportion = data[1];
                var length = data[2];
                byte[] eventMask = new byte[length];
                Array.Copy(data, 3, eventMask, 0, eventMask.Length);
            }
        }

        /// <summary>
        /// Records which zones belong to a partition. The payload is a length-prefixed partition
        /// number, then a bitmask filling the rest, where bit n (1-based, low bit first) stands for
        /// zone n.
        /// </summary>
        public static void ProcessZoneAssignmentConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var partition = getVariableData(ref index, data);
                var bitMask = new byte[data.Length - index];
                Array.Copy(data, index, bitMask, 0, bitMask.Length);
                var partitionNumber = getNumber(partition);
                // Each set bit becomes one UpdateZoneAssigment call; clear bits send nothing, so
                // an earlier assignment is not removed here.
                foreach (var bit in getSetBitMaskFormat(bitMask))
                {
                    configuration.UpdateZoneAssigment(partitionNumber, bit);
                }
            }
        }

        private static void ProcessZoneAssignmentConfiguration(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var partition = getVariableData(ref index, data);
                var bitMask = new byte[data.Length - index];
                Array.Copy(data, index, bitMask, 0, bitMask.Length);
            }
        }

        /// <summary>
        /// Unwraps a 06/23 frame into its inner packets through EncapsulatedCmdForMultiplePackets.
        /// Any other frame comes back as a one-item list, so callers can treat both cases alike.
        /// </summary>
        public static List<FrameDSCPanel> getEncapsulatedCommandforMultiplePackets(FrameDSCPanel frame)
        {
            if (frame.HighCmd == 0x06 && frame.LowCmd == 0x23)
            {
                EncapsulatedCmdForMultiplePackets encapsulatedCmdForMultiplePackets = new EncapsulatedCmdForMultiplePackets(frame);
                return encapsulatedCmdForMultiplePackets.Packets;
            }

            return new List<FrameDSCPanel>() {frame};
        }

        /// <summary>
        /// Logs each inner packet's bytes and dispatches it through ProcessFrame; a nested 06/23
        /// packet recurses again.
        /// </summary>
        private static void ProcessEncapsulatedCommandforMultiplePackets(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            EncapsulatedCmdForMultiplePackets encapsulatedCmdForMultiplePackets =
                new EncapsulatedCmdForMultiplePackets(frame);
            foreach (var packet in encapsulatedCmdForMultiplePackets.Packets)
            {
                DisplayEngine.WriteLog(DisplayTool.getStingValueFromArray(packet.GetFrame()));
                ProcessFrame(packet, dscNeo);
            }
        }

        /// <summary>
        /// Classifies an encapsulated reply by counting the inner packets outside the set accepted
        /// by checkIfSimpleAckIsOk. None gives simpleAck, exactly one gives customCmd, and two or
        /// more give encapsulatedCmd. An encapsulation with no packets counts as simpleAck.
        /// </summary>
        public static EncapsulateResponseKind getEncapsulatedResponse(EncapsulatedCmdForMultiplePackets encalupsated)
        {
            var isSimpleAck = true;
            var numberOfOther = 0;
            foreach (var frame in encalupsated.Packets)
            {
                // The counter only rises for packets outside the accepted set, so a mix of
                // accepted packets and one other still yields customCmd.
                if (!checkIfSimpleAckIsOk(frame))
                {
                    isSimpleAck = false;
                    numberOfOther++;
                }
            }

            if (isSimpleAck)
            {
                return EncapsulateResponseKind.simpleAck;
            }
            else if (numberOfOther == 1)
            {
                return EncapsulateResponseKind.customCmd;
            }

            return EncapsulateResponseKind.encapsulatedCmd;
        }


        /// <summary>
        /// Lists the inner packet kinds that count toward simpleAck: every LowCmd under HighCmd 2,
        /// 5 and 8; LowCmd 0x10 to 0x12 under 1; 0x02 under 4; 0x00, 0x0D and 0x14 under 6; and
        /// 0x02 plus 0x70 to 0x75 under 7. Anything else counts as another command.
        /// </summary>
        private static bool checkIfSimpleAckIsOk(FrameDSCPanel frame)
        {
            bool result = false;
            if (frame.HighCmd == 1)
            {
                if (frame.LowCmd == 0x10 || frame.LowCmd == 0x11 || frame.LowCmd == 0x12)
                {
                    result = true;
                }
            }
            else if (frame.HighCmd == 2)
            {
                result = true;
            }
            else if (frame.HighCmd == 4)
            {
                if (frame.LowCmd == 2)
                {
                    result = true;
                }
            }
            else if (frame.HighCmd == 5)
            {
                result = true;
            }
            else if (frame.HighCmd == 6)
            {
                if (frame.LowCmd == 0 || frame.LowCmd == 0x0d || frame.LowCmd == 0x14)
                {
                    result = true;
                }
            }
            else if (frame.HighCmd == 7)
            {
                if (frame.LowCmd == 0x02 || frame.LowCmd == 0x70 || frame.LowCmd == 0x71 || frame.LowCmd == 0x72 ||
                    frame.LowCmd == 0x73 || frame.LowCmd == 0x74 || frame.LowCmd == 0x75)
                {
                    result = true;
                }
            }
            else if (frame.HighCmd == 8)
            {
                result = true;
            }
            

            return result;
        }
        
        /// <summary>
        /// Forwards one zone's bypass state: a length-prefixed zone number, then a byte where
        /// exactly 0x01 means bypassed.
        /// </summary>
        private static void ProcessSingleZoneBypassStatus(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var zoneLabel = getVariableData(ref index, data);
                // Any value other than 0x01 is reported as not bypassed.
                var onOff = data[index] == 0x01;
                var zoneNumber = getNumber(zoneLabel);
                dscNeo.changeState(new ZoneChangeStatePackage(zoneNumber, onOff, ZoneStatus.Bypassed));
            }
        }

        private static void ProcessZoneBypassStatus(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var zoneIndex = getVariableData(ref index, data);

                if (zoneIndex[0] == 0)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        var j = 0;
                        for (; i < 8; i++)
                        {
                            if (data[index].IsBitSet(j))
                            {
                                DisplayEngine.WriteLog("index: " + index.ToString() + " j: " + j.ToString());
                            }
                        }

                        index++;
                    }
                }
            }
        }

        private static void ProcessReadUserCodeConf(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int dataIndex = 0;
                var from = getVariableData(ref dataIndex, data);
                var to = getVariableData(ref dataIndex, data);
                var length = data[dataIndex];
                dataIndex++;
                while (length > 0 && dataIndex + length <= data.Length)
                {
                    byte[] array = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        array[i] = data[dataIndex];
                        dataIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Logs an hour and minute per weekday after a length-prefixed partition number. The seven
        /// pairs run Sunday to Saturday through WeekDays values 0 to 6.
        /// </summary>
        private static void ProcessReadAutoArmTime(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int dataIndex = 0;
                var partition = getVariableData(ref dataIndex, data);
                for (int i = 0; i < 7; i++)
                {
                    var hour = data[dataIndex];
                    dataIndex++;
                    var minute = data[dataIndex];
                    dataIndex++;
                    DisplayEngine.WriteLog(((WeekDays) i).ToString() + " hour " + hour.ToString() + " minute " + minute.ToString());
                }
            }
        }
        
        private static void ProcessReadAccessCodesPartitionAssignments(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int dataIndex = 0;
                var from = getVariableData(ref dataIndex, data);
                var to = getVariableData(ref dataIndex, data);
                var length = data[dataIndex];
                dataIndex++;
                while (length > 0 && dataIndex + length <= data.Length)
                {
                    byte[] array = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        array[i] = data[dataIndex];
                        dataIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the per-user entries of a 47/3C response. The layout is a length-prefixed first
        /// user number, a length-prefixed second number that is skipped, an entry-length byte, then
        /// entries back to back; entry k goes to user from + k. Example: from 5, entry length 2 and
        /// six entry bytes update users 5, 6 and 7.
        /// </summary>
        public static void ProcessIfUserHasCodeAndProximityTag(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x47 && frame.LowCmd == 0x3C)
                {
                    var data = frame.Data;
                    int dataIndex = 0;
                    var from = getNumber(getVariableData(ref dataIndex, data));
                    var to = getVariableData(ref dataIndex, data);
                    var length = data[dataIndex];
                    dataIndex++;
                    var count = 0;
                    // A zero entry length stores nothing, and a trailing partial entry is left
                    // unread.
                    while (length > 0 && dataIndex + length <= data.Length)
                    {
                        var personIndex = from + count;
                        byte[] array = new byte[length];
                        for (int i = 0; i < length; i++)
                        {
                            array[i] = data[dataIndex];
                            dataIndex++;
                        }
                        configuration.UpdateUserIfCodeOrProximityTagIsAssigned(personIndex, array);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Same entry layout as the 47/3C reader, storing the partition assignment entries of a
        /// 47/38 response through UpdateUserCodePartitionAssignments.
        /// </summary>
        public static void ProcessUserCodePartitionAssignments(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x47 && frame.LowCmd == 0x38)
                {
                    var data = frame.Data;
                    int dataIndex = 0;
                    var from = getNumber(getVariableData(ref dataIndex, data));
                    var to = getVariableData(ref dataIndex, data);
                    var length = data[dataIndex];
                    dataIndex++;
                    var count = 0;
                    while (length > 0 && dataIndex + length <= data.Length)
                    {
                        var personIndex = from + count;
                        byte[] array = new byte[length];
                        for (int i = 0; i < length; i++)
                        {
                            array[i] = data[dataIndex];
                            dataIndex++;
                        }
                        configuration.UpdateUserCodePartitionAssignments(personIndex, array);
                        count++;
                    }
                }
            }
        }
        
        /// <summary>
        /// Same entry layout, storing the attribute entries of a 47/37 response through
        /// UpdateUserCodeAttributes.
        /// </summary>
        public static void ProcessUserCodeAttributesConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x47 && frame.LowCmd == 0x37)
                {
                    var data = frame.Data;
                    int dataIndex = 0;
                    var personNb = getNumber(getVariableData(ref dataIndex, data));
                    var to = getVariableData(ref dataIndex, data);
                    var length = data[dataIndex];
                    dataIndex++;
                    var count = 0;
                    while (length > 0 && dataIndex + length <= data.Length)
                    {
                        var index = personNb + count;
                        byte[] array = new byte[length];
                        for (int i = 0; i < length; i++)
                        {
                            array[i] = data[dataIndex];
                            dataIndex++;
                        }
                        configuration.UpdateUserCodeAttributes(index, array);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Same entry layout, storing the access code entries of a 47/36 response through
        /// UpdateUserCode.
        /// </summary>
        public static void ProcessUserCodeConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x47 && frame.LowCmd == 0x36)
                {
                    var data = frame.Data;
                    int dataIndex = 0;
                    var personNb = getNumber(getVariableData(ref dataIndex, data));
                    var to = getVariableData(ref dataIndex, data);
                    var length = data[dataIndex];
                    dataIndex++;
                    var count = 0;
                    while (length > 0 && dataIndex + length <= data.Length)
                    {
                        var index = personNb + count;
                        byte[] array = new byte[length];
                        for (int i = 0; i < length; i++)
                        {
                            array[i] = data[dataIndex];
                            dataIndex++;
                        }
                        configuration.UpdateUserCode(index, array);
                        count++;
                    }
                }
            }
        }

        private static void ProcessReadAccessCodesAttributes(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int dataIndex = 0;
                var from = getVariableData(ref dataIndex, data);
                var to = getVariableData(ref dataIndex, data);
                var length = data[dataIndex];
                dataIndex++;
                while (length > 0 && dataIndex + length <= data.Length)
                {
                    byte[] array = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        array[i] = data[dataIndex];
                        dataIndex++;
                    }
                }
            }
        }

        private static void ProcessBypassZonesRead(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                int index = 0;
                var data = frame.Data;
                var partition = getVariableData(ref index, data);
                for (int i = 0; i < 16; i++)
                {
                    var json = data[index];
                    index++;
                }

                for (int i = 0; i < 16; i++)
                {
                    var read = data[index];
                    index++;
                }
            }
        }

        /// <summary>
        /// Same layout as ProcessReadAutoArmTime: a length-prefixed partition, then seven
        /// hour/minute pairs from Sunday on, logged only.
        /// </summary>
        private static void ProcessResponseLateToOpenTime(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var partitionNb = getVariableData(ref index, data);
                for (int i = 0; i < 7; i++)
                {
                    var hour = data[index];
                    index++;
                    var minute = data[index];
                    index++;
                    DisplayEngine.WriteLog(((WeekDays) i).ToString() + " hour " + hour.ToString() + " minute " + minute.ToString());
                }
            }
        }

        /// <summary>
        /// Marks assigned partitions: data[0] is the mask length and the mask follows. Each set
        /// bit, counted from 1 with the low bit first, is passed to SetPartitionAssigment. Mask 03
        /// marks partitions 1 and 2.
        /// </summary>
        public static void ProcessPartitionAssignmentConfiguration(FrameDSCPanel frame, SystemConfiguration configuration)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                byte[] array = new byte[data[0]];
                Array.Copy(data, 1, array, 0, array.Length);
                foreach (var set in getSetBitMaskFormat(array))
                {
                    configuration.SetPartitionAssigment(set);
                }

            }
        }
        private static void ProcessPartitionAssignmentConfiguration(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                byte[] array = new byte[data[0]];
                Array.Copy(data, 1, array, 0, array.Length);
                processBitMaskFormat(array);
            }
        }

        private static void ProcessLateToOpenControl(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                processBitMaskFormat(frame.Data);
            }
        }

        /// <summary>
        /// Lazy version of getSetBit: positions are produced only as the caller enumerates, so the
        /// mask array must stay unchanged until enumeration ends.
        /// </summary>
        public static IEnumerable<int> getSetBitMaskFormat(byte[] data)
        {
            int index = 1;
            foreach (var b in data)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (b.IsBitSet(i))
                    {
                        yield return index;
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Logs every bit of the mask, set or clear, with its 1-based position.
        /// </summary>
        private static void processBitMaskFormat(byte[] data)
        {
            int index = 1;
            foreach (var b in data)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (b.IsBitSet(i))
                    {
                        DisplayEngine.WriteLog("Index is set " + index.ToString());
                    }
                    else
                    {
                        DisplayEngine.WriteLog("Partition is not  set " + index.ToString());
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Accepts exactly four bytes, the packed time format read by ProcessTimeDateArray.
        /// </summary>
        private static void ProcessTimeandDateUserRead(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                if (data.Length == 4)
                {
                    ProcessTimeDateArray(data);
                }
            }
        }

        private static void ProcessReadAccessCodes(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var from = getVariableData(ref index, data);
                var to = getVariableData(ref index, data);
                var length = data[index];
                index++;
                while (length > 0 && index + length <= data.Length)
                {
                    byte[] array = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        array[i] = data[index];
                        index++;
                    }
                }
            }
        }

        private static void ProcessMiscellaneousPreAlertNotifications(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                var data = frame.Data;
                int index = 0;
                var panelSeq = getVariableData(ref index, data);
                var preAlert = data[index];
                index++;
                var eventType = data[index];
                index++;
                var partition = getVariableData(ref index, data);
            }
        }

        private static void ProcessPartitionQuickExitNotification(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                var data = frame.Data;
                int index = 0;
                var panelSeq = getVariableData(ref index, data);
                var partition = data[index];
                index++;
                var exitActivityType = getVariableData(ref index, data);
            }
        }

        private static void ProcessArmingPreAlertNotification(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                if (frame.Data.Length >= 4)
                {
                    var data = frame.Data;
                    int index = 0;
                    var panelSeq = getVariableData(ref index, data);
                    var partition = data[index];
                    index++;
                    var armingTypeGroup = data[index];
                    index++;
                    var armigTypeData = getVariableData(ref index, data);
                }
            }
        }

        private static void ProcessEntryDelayNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame.Data != null && frame.Data.Length >= 4)
            {
                var data = frame.Data;
                int index = 0;
                var panelSeq = getVariableData(ref index, data);
                var partition = data[index];
                index++;
                var enteryDelay = getVariableData(ref index, data);
            }
        }

        private static void ProcessAccessCodeLength(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                if (frame.Data.Length == 1)
                {
                    var data = frame.Data;
                    int index = 0;
                    var accessCodeLength = data[index];
                }
            }
        }

        /// <summary>
        /// Logs a partition ready status. The payload is a length byte and that many bytes, then a
        /// type byte: 1 means ready to arm, 2 ready to force arm and 3 not ready. Other values log
        /// as reserved or other.
        /// </summary>
        private static void ProcessPartitionReadyStatusNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            var data = frame.Data;
            int index = 0;
            var numberlength = data[index];
            index++;
            byte[] array = new byte[numberlength];
            Array.Copy(data, index, array, 0, array.Length);
            index = index + numberlength;
            var type = data[index];
            DetailPartitionStatus privateStatus = new DetailPartitionStatus();
            privateStatus.isPartitionArmed = false;
            switch (type)
            {
                case 0x00:
                    DisplayEngine.WriteLog("reserved");
                    break;
                case 0x01:
                    DisplayEngine.WriteLog("ready to arm");
                    break;
                case 0x02:
                    DisplayEngine.WriteLog("ready to force arm");
                    break;
                case 0x03:
                    DisplayEngine.WriteLog("not ready to arm");
                    break;
                default:
                    DisplayEngine.WriteLog("other");
                    break;
            }
        }

        private static void ProcessPoll(FrameDSCPanel frame)
        {
            DisplayEngine.WriteLog("Potrzeba wysłać potwierdzenie na komendzie poll");
        }

        /// <summary>
        /// Logs the result code in the first data byte of a 05/02 response. 0 is success and the
        /// other listed codes are failure reasons; unlisted codes log as Other.
        /// </summary>
        private static void processCommandResponse(FrameDSCPanel frame)
        {
            if (frame.Data.Length >= 1)
            {
                var responseNumber = frame.Data[0];
                DisplayEngine.WriteLog("response Code " + responseNumber.ToString());
                switch (responseNumber)
                {
                    case 0x00:
                        DisplayEngine.WriteLog("Success");
                        break;
                    case 0x10:
                        DisplayEngine.WriteLog("Not in correct Programing Mode");
                        break;
                    case 0x11:
                        DisplayEngine.WriteLog("Invalid access code");
                        break;
                    case 0x12:
                        DisplayEngine.WriteLog("Access code is required");
                        break;
                    case 0x13:
                        DisplayEngine.WriteLog("system/partition is busy");
                        break;
                    case 0x14:
                        DisplayEngine.WriteLog("Invalid partition");
                        break;
                    case 0x17:
                        DisplayEngine.WriteLog("Function Not Available ");
                        break;

                    case 0x18:
                        DisplayEngine.WriteLog("Internal Error (For example, memory access failure)");
                        break;

                    case 0x19:
                        DisplayEngine.WriteLog("Command Timed Out ");
                        break;

                    case 0x1A:
                        DisplayEngine.WriteLog("No troubles present for requested type ");
                        break;

                    case 0x1b:
                        DisplayEngine.WriteLog("No requested alarms found ");
                        break;

                    case 0x1c:
                        DisplayEngine.WriteLog("Invalid Device/Module ");
                        break;

                    case 0x1d:
                        DisplayEngine.WriteLog("Invalid Trouble Type ");
                        break;

                    case 0x1e:
                        DisplayEngine.WriteLog("Prog Tag is required ");
                        break;

                    case 0x1f:
                        DisplayEngine.WriteLog("Prog Tag is required  ");
                        break;

                    case 0x20:
                        DisplayEngine.WriteLog("Data Size Exceeds Tx Buffer Limits ");
                        break;

                    case 0x21:
                        DisplayEngine.WriteLog("No active Session ");
                        break;

                    case 0x22:
                        DisplayEngine.WriteLog("Wrong session ID ");
                        break;

                    default:
                        DisplayEngine.WriteLog("Other ");
                        break;
                }
            }
        }

        /// <summary>
        /// Logs the error code held in the third data byte of a 05/01 frame. Payloads shorter than
        /// three bytes log nothing.
        /// </summary>
        private static void ProcessCommandError(FrameDSCPanel frame)
        {
            if (frame.Data.Length >= 3)
            {
                var errorCode = frame.Data[2];
                switch (errorCode)
                {
                    case 0x01:
                        DisplayEngine.WriteLog("Command Length wrong ");
                        break;
                    case 0x02:
                        DisplayEngine.WriteLog("Unknown/Unsupported command ");
                        break;
                    case 0x03:
                        DisplayEngine.WriteLog("Wrong sequence number ");
                        break;
                    case 0x04:
                        DisplayEngine.WriteLog("Panel is Not Responsive ");
                        break;

                    case 0x05:
                        DisplayEngine.WriteLog("Invalid Pass Through Command ");
                        break;

                    case 0x06:
                        DisplayEngine.WriteLog("Invalid Destination ");
                        break;

                    case 0x07:
                        DisplayEngine.WriteLog("Invalid or Inactive Session");
                        break;

                    case 0x08:
                        DisplayEngine.WriteLog("Insufficient Buffer Size ");
                        break;

                    case 0x09:
                        DisplayEngine.WriteLog("System is Locked Out ");
                        break;

                    case 0x0A:
                        DisplayEngine.WriteLog(
                            "Unknown/Unsupported sub command (used by wrapper commands which do not have App Seq #) ");
                        break;

                    case 0x0B:
                        DisplayEngine.WriteLog("Power up Shunt in Effect ");
                        break;

                    default:
                        DisplayEngine.WriteLog("other error");
                        break;
                }
            }
        }

        private static void ProcessDoorChimeStatus(FrameDSCPanel frame)
        {
            processBitMask(frame.Data);
        }

        private static void processBitMask(byte[] data)
        {
            int index = 0;
            foreach (var b in data)
            {
                for (int i = 0; i < 8; i++)
                {
                    var valueOrb = (b >> i) & 1;
                    if (valueOrb == 1)
                    {
                        DisplayEngine.WriteLog(string.Format("wartość j = {0}, i = {1}", index.ToString(), i.ToString()));
                    }
                }
            }
        }

        private static void ProcessPanelStatus(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                if (frame.Data.Length == 3)
                {
                    var data = frame.Data;
                    var panelState = data[0];
                    byte[] codeLength = new byte[] {data[1], data[2]};
                }
            }
        }

        /// <summary>
        /// Reads one length-prefixed field at index and moves index past it. Example: bytes 02 01
        /// 2C at index 0 return 01 2C and leave index at 3; getNumber then gives 300. A length byte
        /// of 0 returns an empty array and advances by one. A length reaching past the end makes
        /// Array.Copy throw.
        /// </summary>
        public static byte[] getVariableData(ref int index, byte[] data)
        {
            var lenght = data[index];
            byte[] lenghtData = new byte[lenght];
            index = index + 1;
            Array.Copy(data, index, lenghtData, 0, lenghtData.Length);
            index = index + lenght;
            return lenghtData;
        }

        /// <summary>
        /// True when frame is non-null and carries exactly this command pair.
        /// </summary>
        public static bool CheckCmd(FrameBaseDsc frame, byte highCmd, byte lowCmd)
        {
            if (frame != null && frame.HighCmd == highCmd && frame.LowCmd == lowCmd)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Interprets a reply to a command. The expected command pair means Success. A 05/02
        /// response maps its first data byte to CommandResult when that value is defined. Anything
        /// else, including null, is Unknown.
        /// </summary>
        public static CommandResult checkCmdResult(FrameBaseDsc frame, byte highCmd, byte lowCmd)
        {
            CommandResult result = CommandResult.Unknown;
            if (frame != null)
            {
                if (frame.HighCmd == highCmd && frame.LowCmd == lowCmd)
                {
                    result = CommandResult.Success;
                }
                else if (frame.HighCmd == 0x05 && frame.LowCmd == 0x02)
                {
                    if (Enum.IsDefined(typeof(CommandResult), (int) frame.Data[0]))
                    {
                        result = (CommandResult) frame.Data[0];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the 06/13 capabilities reply (19 is 0x13): six length-prefixed numbers in the
        /// order partitions, zones, persons, devices, outputs and LengthOfUser. Frames of another
        /// kind, or without data, give null.
        /// </summary>
        public static SystemCapabilities GetSystemCapabilities(FrameBaseDsc frame)
        {
            if (frame.Data != null)
            {
                if (frame.HighCmd == 0x06 && frame.LowCmd == 19)
                {
                    var data = frame.Data;
                    int index = 0;
                    var numberOfPartition = getVariableData(ref index, data);
                    var numberOfZone = getVariableData(ref index, data);
                    var numberOfPerson = getVariableData(ref index, data);
                    var numberOfDevice = getVariableData(ref index, data);
                    var numberOfOutput = getVariableData(ref index, data);
                    var LengthOfUser = getVariableData(ref index, data);

                    return new SystemCapabilities(getNumber(numberOfPartition), getNumber(numberOfZone),
                        getNumber(numberOfPerson), getNumber(numberOfDevice),
                        getNumber(numberOfOutput), getNumber(LengthOfUser));
                }
            }

            return null;
        }

        private static void ProcessSystemCapabilities(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                var data = frame.Data;
                int index = 0;
                var numberOfPartition = getVariableData(ref index, data);
                var numberOfZone = getVariableData(ref index, data);
                var numberOfPerson = getVariableData(ref index, data);
                var numberOfDevice = getVariableData(ref index, data);
                var numberOfOutput = getVariableData(ref index, data);
                var LengthOfUser = getVariableData(ref index, data);
            }
        }

        private static void ProcessTXandRXBufferSizes(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                if (frame.Data.Length == 4)
                {
                    var data = frame.Data;
                    byte[] txFinal = new byte[] {data[0], data[1]};
                    byte[] rxFinal = new byte[] {data[2], data[3]};
                }
            }
        }

        private static void ProcessSoftwareVersion(FrameDSCPanel frame)
        {
            if (frame.Data != null)
            {
                if (frame.Data.Length == 11)
                {
                    var data = frame.Data;
                    var deviceCode1 = data[0];
                    var deviceCode2 = data[1];
                    var deviceCode3 = data[2];
                    var protocolRevNr = data[3];
                    byte[] appVersion = new byte[] {data[4], data[5]};
                    byte[] supportVersion = new byte[] {data[6], data[7]};
                    var manufacturerCode = data[8];
                    var prodSubCode = data[9];
                    var soft_err = data[10];
                }
            }
        }

        /// <summary>
        /// Checks that response starts with the expected identifier bytes; the response may be
        /// longer. An empty expected array matches any non-null response, and a null argument gives
        /// false.
        /// </summary>
        public static bool checkIfIntegrationIdentificationNUmberIsOk(byte[] response,
            byte[] integrationIdentificationNUmber)
            {
            if (response != null && integrationIdentificationNUmber != null)
            {
                if (response.Count() >= integrationIdentificationNUmber.Count())
                {
                    for (int i = 0; i < integrationIdentificationNUmber.Count(); i++)
                    {
                        if (integrationIdentificationNUmber[i] != response[i])
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        internal static void ProcessLifeStyleZone(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame != null)
            {
                if (frame.Data.Length >= 1)
                {
                    var data = frame.Data;
                    int index = 0;
                    var lenghtBitMask = data[index];
                    byte[] bitMask = new byte[lenghtBitMask];
                    index++;
                    Array.Copy(data, index, bitMask, 0, bitMask.Length);
                    index = index + lenghtBitMask;
                    var lifeStyleZone = data[index];
                    var lifeStyleZoneNB = getNumber(bitMask);
                }
            }
        }

        /// <summary>
        /// Logs an event message: the first byte selects the format, and the remaining bytes are
        /// logged both as hex and as ASCII text. Payloads under two bytes are skipped.
        /// </summary>
        internal static void ProcessSiaCidMessage(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame != null)
            {
                if (frame.Data.Length >= 2)
                {
                    var data = frame.Data;
                    int index = 0;
                    var whichFormat = data[index];
                    index++;
                    byte[] array = new byte[data.Length - 1];
                    Array.Copy(data, 1, array, 0, array.Length);
                    var text = Encoding.ASCII.GetString(array);
                    DisplayEngine.WriteLog("EVENT Array: " + DisplayTool.getStingValueFromArray(array));
                    DisplayEngine.WriteLog("Event text: " + text);
                    if (whichFormat != 0x00)
                    {
                        var format = CIDFormat.createCiDFormat(array);
                    }

                    byte[] arraySIA = new byte[data.Length - 1];
                    Array.Copy(data, 1, arraySIA, 0, arraySIA.Length);
                    var str = Encoding.ASCII.GetString(arraySIA);
                    DisplayEngine.WriteLog("&&& SIA: " + DisplayTool.getStingValueFromArray(arraySIA));
                    DisplayEngine.WriteLog("&&& SIA: " + str);
                }
            }
        }

        internal static void ProcessPartitionAlarmMemoryNotifications(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                if (frame.Data.Length >= 2)
                {
                    var data = new byte[] {0x01, 0x01, 0x01};
                    int index = 0;
                    var length = data[index];
                    index++;
                    byte[] bitMask = new byte[length];
                    Array.Copy(data, index, bitMask, 0, bitMask.Length);
                    index = index + length;
                    var status = data[index];
                }
            }
        }

        /// <summary>
        /// Applies zone alarm states. The payload is a length-prefixed partition, a length-prefixed
        /// zone count, then per zone a length-prefixed zone number, an alarm type byte and a flag
        /// byte. Only active entries cause updates, each setting the zone's Alarm state and the
        /// partition's InAlarm flag. Restored entries are read, and their type logged, but do not
        /// clear those flags here. Payloads under four bytes are ignored.
        /// </summary>
        internal static void ProcessZoneAlarmStatus(FrameDSCPanel frame, IDSCNEO dscneo)
        {
            if (frame != null)
            {
                if (frame.Data.Length >= 4)
                {
                    var data = frame.Data;
                    int index = 0;
                    var partition = getVariableData(ref index, data);
                    var numberOfZone = getNumber(getVariableData(ref index, data));
                    for (int i = 0; i < numberOfZone; i++)
                    {
                        var zoneNumber = getVariableData(ref index, data);
                        var alarmType = data[index];
                        index++;
                        var name = getAlarmType(alarmType);
                        // Bit 0 of the flag byte decides active; the other bits are ignored.
                        var active = (data[index] & 0x1) == 1;
                        index++;
                        if (active)
                        {
                            var zoneNb = getNumber(zoneNumber);
                            dscneo.changeState(
                                new ZoneChangeStatePackage(getNumber(zoneNumber), active, ZoneStatus.Alarm));

                            // A fresh status object carries only the InAlarm flag, so this package
                            // does not change the partition's armed details.
                            DetailPartitionStatus privateStatus = new DetailPartitionStatus();
                            privateStatus.UpdateGeneralStatus(GeneralStatusPartition.InAlarm, true);
                            dscneo.changeState(new PartitionChangeStatePackage(
                                getNumber(partition), privateStatus));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Log text for an alarm type byte. It also writes the text to the log itself, so each call
        /// adds a log line even when the caller only keeps the returned string.
        /// </summary>
        private static string getAlarmType(byte b)
        {
            string response = "Unkown";
            switch (b)
            {
                case 0x00:
                    response = "Unknown Alarm";
                    break;
                case 0x01:
                    response = "Burglary Alarm";
                    break;
                case 0x02:
                    response = "24 Hr Supervisory Alarm";
                    break;
                case 0x03:
                    response = "Fire Alarm";
                    break;
                case 0x04:
                    response = "Fire Supervisory Alarm";
                    break;
                case 0x05:
                    response = "CO Alarm";
                    break;
                case 0x06:
                    response = "Gas Alarm";
                    break;
                case 0x07:
                    response = "High Temperature Alarm";
                    break;
                case 0x08:
                    response = "Low Temperature Alarm";
                    break;
                case 0x09:
                    response = "Medical Alarm";
                    break;
                case 0x0A:
                    response = "Panic Alarm";
                    break;
                case 0x0B:
                    response = "Waterflow Alarm";
                    break;
                case 0x0C:
                    response = "Water Leakage Alarm";
                    break;
                case 0x0D:
                    response = "Pendant Alarm";
                    break;
                case 0x0E:
                    response = "Tamper Alarm";
                    break;
                case 0x0F:
                    response = "RF Jam Alarm";
                    break;
                case 0x10:
                    response = "Hardware Fault Alarm";
                    break;
                case 0x11:
                    response = "Duress Alarm";
                    break;
                case 0x12:
                    response = "Personal Emergency Alarm";
                    break;
                case 0x13:
                    response = "HoldUp Alarm";
                    break;
                case 0x14:
                    response = "Sprinkler Alarm";
                    break;
                case 0x15:
                    response = "Quick Bypass Alarm";
                    break;
                case 0x16:
                    response = "Burglary Alarm not verified";
                    break;
                case 0x17:
                    response = "Hold up Alarm not verified";
                    break;
                case 0x18:
                    response = "High Temperature Warning";
                    break;
                case 0x19:
                    response = "Low Temperature Warning";
                    break;
                case 0xFF:
                    response = "General Alarm";
                    break;
                default:
                    response = "Unknown";
                    break;
            }

            DisplayEngine.WriteLog(response);
            return response;
        }

        /// <summary>
        /// Logs a text notification: a format byte, a length byte, and the text. Only format 2 is
        /// decoded, as ASCII; the other known formats log just their name. Payloads under four
        /// bytes are skipped.
        /// </summary>
        internal static void ProcessTextNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            DisplayEngine.WriteLog("Process Text Notification");
            if (frame != null)
            {
                if (frame.Data.Length >= 4)
                {
                    var data = frame.Data;
                    int index = 0;
                    var format = data[index];
                    DisplayEngine.WriteLog("Format: " + format.ToString());
                    index++;
                    // The text length comes from the second byte, not from the payload size.
                    byte[] array = new byte[data[index]];
                    index++;
                    Array.Copy(data, index, array, 0, array.Length);
                    if (format == 0 /*hex*/)
                    {
                        DisplayEngine.WriteLog("hexadecimal");
                    }
                    else if (format == 1 /*Binary Coded Decimal*/)
                    {
                        DisplayEngine.WriteLog("binary code decimal");
                    }
                    else if (format == 2 /*ascii*/)
                    {
                        DisplayEngine.WriteLog("ascii");
                        string value = Encoding.ASCII.GetString(array);
                        DisplayEngine.WriteLog(value);
                    }
                    else if (format == 3 /*utf-16*/)
                    {
                        DisplayEngine.WriteLog("Unicode Utf 16");
                    }
                    else if (format == 4 /*win1252*/)
                    {
                        DisplayEngine.WriteLog("win1252");
                    }
                }
            }
        }

        internal static void ProcessExitDelayNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame != null)
            {
                if (frame != null && frame.Data.Length >= 4)
                {
                    var data = frame.Data;
                    int index = 0;
                    var panelSeq = getVariableData(ref index, data);
                    var partition = data[index];
                    index++;
                    var exitDelay = getNumber(getVariableData(ref index, data));
                }
            }
        }

        internal static void ProcessArmingDisarmingNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame != null)
            {
                if (frame != null && frame.Data.Length >= 4)
                {
                    var data = frame.Data;
                    int index = 0;
                    var panelSeq = getNumber(getVariableData(ref index, data));
                    var armingType = data[index];
                    index++;
                    var partition = data[index];
                    index++;
                    var dataArmingType = getVariableData(ref index, data);
                    var armingTypeDesc = getArmingDisarmingTypeDescription(armingType);
                    DetailPartitionStatus privateStatus = new DetailPartitionStatus();
                    if (armingType == 0) // disarm
                    {
                        privateStatus.isPartitionArmed = false;
                    }
                    else
                    {
                        privateStatus.isPartitionArmed = true;
                        switch (armingType)
                        {
                            case 1: //stay arm
                            case 7: //stay arm with no entry delay
                                break;
                            case 2: //away arm
                            case 8: //away arm with no entry delay
                                break;
                            case 3: //arm with no entry delay
                            case 4: //night arm
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Log text for an arming type byte; 0x0A and values above 0x12 fall through to Unknown.
        /// </summary>
        private static string getArmingDisarmingTypeDescription(byte b)
        {
            switch (b)
            {
                case 0x00:
                    return "Disarm";
                case 0x01:
                    return "Stay arm";
                case 0x02:
                    return "Away arm";
                case 0x03:
                    return "Arm with No entry delay";
                case 0x04:
                    return "Night arm";
                case 0x05:
                    return "Quick Arms";
                case 0x06:
                    return "User Arm";
                case 0x07:
                    return "Stay Arm with No Entry Delay";
                case 0x08:
                    return "Away Arm with No Entry Delay";
                case 0x09:
                    return "Night Arm with No Entry Delay";
                case 0x0B:
                    return "Global Stay Arm";
                case 0x0C:
                    return "Global Away Arm";
                case 0x0D:
                    return "Customized Arming Mode A";
                case 0x0E:
                    return "Customized Arming Mode B";
                case 0x0F:
                    return "Customized Arming Mode C";
                case 0x10:
                    return "Customized Arming Mode D";
                case 0x11:
                    return "Instant Stay Arm";
                case 0x12:
                    return "Arming Hidden";
            }

            return "Unknown";
        }

        /// <summary>
        /// Instance helper: true when response has 0x7e at index. A null array, or an index at or
        /// past the end, gives false.
        /// </summary>
        private bool checkIfHasPrefixFrame(byte[] response, int index)
        {
            if (response != null && response.Count() > index)
            {
                if (response[index] == DSCTools.prefixFrame)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Instance helper: true when the last byte of response is 0x7f; null gives false.
        /// </summary>
        private bool checkIfHasSuffixFrame(byte[] response)
        {
            if (response != null)
            {
                var index = response.Count() - 1;
                if (response[index] == DSCTools.suffixFrame)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the length field for a frame body, adding 2 for the checksum bytes that follow
        /// it. Values under 128 take one byte. Larger ones take two, high byte first, with bit 7
        /// set as the marker getArrayOfLenght looks for. Example: a 298-byte body gives 300 =
        /// 0x12C, encoded 81 2C; a 6-byte body gives 08.
        /// </summary>
        public static byte[] getLenghtOfPacket(byte[] data)
        {
            var lenght = data.Length + 2;
            if (lenght < 128)
            {
                return new byte[] {(byte) lenght};
            }

            var low = (byte) (lenght & 0xff);
            // Masking with 0x7f keeps 15 bits of length, so values up to 32767 can be encoded.
            var high = (byte) ((lenght >> 8) & 0x7f | 0x80);
            return new byte[] {high, low};
        }

        /// <summary>
        /// Same encoding as getLenghtOfPacket but for the array's own length, without the checksum
        /// allowance: 127 bytes give 7F, 128 give 80 80.
        /// </summary>
        public static byte[] getLenghArray(byte[] data)
        {
            var lenght = data.Length;
            if (lenght < 128)
            {
                return new byte[] {(byte) lenght};
            }

            var low = (byte) (lenght & 0xff);
            var high = (byte) ((lenght >> 8) & 0x7f | 0x80);
            return new byte[] {high, low};
        }

        /// <summary>
        /// Escapes the three reserved byte values so a body cannot contain a frame marker: 7e
        /// becomes 7d 01, 7f becomes 7d 02 and 7d becomes 7d 00. Example: 12 7e 7d becomes 12 7d 01
        /// 7d 00. remove7DFrame reverses it.
        /// </summary>
        private static byte[] add7DToFrame(byte[] data)
        {
            List<byte> result = new List<byte>();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0x7e)
                {
                    result.Add(0x7d);
                    result.Add(0x01);
                }
                else if (data[i] == 0x7f)
                {
                    result.Add(0x7d);
                    result.Add(0x02);
                }
                else if (data[i] == 0x7d)
                {
                    result.Add(0x7d);
                    result.Add(0x00);
                }
                else
                {
                    result.Add(data[i]);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Undoes add7DToFrame. A 7d followed by 00, 01 or 02 becomes 7d, 7e or 7f, and both bytes
        /// are consumed. A 7d followed by any other byte is copied unchanged, and the next byte is
        /// handled on its own. Unescaped 7e and 7f pass through untouched, so a whole frame with
        /// its markers can be passed in.
        /// </summary>
        public static byte[] remove7DFrame(byte[] data)
        {
            List<byte> result = new List<byte>();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0x7d)
                {
                    // Only these three follow-up values form an escape pair; the i++ below skips
                    // the second byte of the pair.
                    if (data[i + 1] == 0x00 || data[i + 1] == 0x01 || data[i + 1] == 0x02)
                    {
                        if (data[i + 1] == 0x01)
                        {
                            result.Add(0x7e);
                        }
                        else if (data[i + 1] == 0x02)
                        {
                            result.Add(0x7f);
                        }
                        else if (data[i + 1] == 0x00)
                        {
                            result.Add(0x7d);
                        }

                        i++;
                        continue;
                    }
                }

                result.Add(data[i]);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the unescaped bytes between the start marker and the final byte, for a frame
        /// with the 12-byte identifier in front. It copies from index 13 and drops 14 bytes in all:
        /// the 12 identifier bytes, the marker and the last byte.
        /// </summary>
        public static byte[] getOnlyData(byte[] data)
        {
            var frame1 = remove7DFrame(data);
            var iin = new byte[12];
            Array.Copy(data, iin, 12);

            // Frames without the marker at index 12 give null.
            if (frame1[12] == DSCTools.prefixFrame)
            {
                byte[] onlyDataArray = new byte[frame1.Length - 14];
                Array.Copy(frame1, 13, onlyDataArray, 0, onlyDataArray.Length);
                return onlyDataArray;
            }

            return null;
        }

        /// <summary>
        /// Locates the encrypted frame inside a received buffer and wraps it for decryption. After
        /// unescaping, the last byte must be 7f and the start marker must be at 0 or at 12. The
        /// bytes from the marker to the end, both markers included, go to EncryptedFramePanel with
        /// the session key, the identifier and the raw input. When the marker is at 0, the
        /// identifier passed is a new 12-byte array with nothing copied into it. Otherwise null is
        /// returned.
        /// </summary>
        public static EncryptedFramePanel createEncryptedFrameFromPanel(byte[] data, byte[] sessionKey)
        {
            var frame1 = remove7DFrame(data);
            var iin = new byte[12];
            if (frame1[frame1.Length - 1] == 0x7F)
            {
                int startIndex = -1;
                // Position 0 is tested before 12, so a buffer starting with the marker is never
                // read as carrying an identifier.
                if (frame1[0] == 0x7e)
                {
                    startIndex = 0;
                }
                else if (frame1[12] == 0x7e)
                {
                    startIndex = 12;
                    Array.Copy(data, iin, 12);
                }

                if (startIndex >= 0)
                {
                    byte[] array = new byte[frame1.Length - startIndex];
                    Array.Copy(frame1, startIndex, array, 0, array.Length);
                    return new EncryptedFramePanel(array, sessionKey, iin, data);
                }
            }

            return null;
        }

        /// <summary>
        /// Decodes a one- or two-byte length field. One byte is the value itself. With two, bit 7
        /// of the first is the marker and is dropped, so 81 2C gives 300. Any other size is logged
        /// and read as 0.
        /// </summary>
        public static int dscLenght(byte[] data)
        {
            if (data.Length == 1)
            {
                return data[0];
            }
            else if (data.Length == 2)
            {
                return ((data[0] & 0x7F) << 8) | data[1];
            }
            else
            {
                DisplayEngine.WriteLog("krytyczny błąd wkradł się w twoje rozwiązanie!!!");
            }

            return 0;
        }

        /// <summary>
        /// Parses a plaintext panel frame into FrameDSCPanel. After the marker (at 0, or at 12
        /// after the identifier) come the length field, the sequence byte and the remote sequence
        /// byte; a one-byte length of 4 means a simple ACK and nothing more. Otherwise the command
        /// pair follows, and the data runs up to the two checksum bytes and the end marker. For
        /// 05/02, 06/0A and 06/0E the first data byte becomes the app sequence. Trace: 7e 08 01 02
        /// 05 02 03 00 c c 7f gives app sequence 3 and data 00.
        /// </summary>
        public static FrameDSCPanel createFrameFromPanel(byte[] data)
        {
            var frame1 = remove7DFrame(data);
            byte[] array = new byte[12];
            int startIndex = -1;
            if (frame1[0] == 0x7e)
            {
                startIndex = 1;
            }
            else if (frame1.Length >= 13)
            {
                if (frame1[12] == 0x7e)
                {
                    // The identifier is copied from the raw input, before unescaping, while the
                    // marker test uses the unescaped copy.
                    Array.Copy(data, array, 12);
                    startIndex = 13;
                }
            }

            if (startIndex >= 0)
            {
                var dscLenghtArray = getArrayOfLenght(frame1, ref startIndex);
                startIndex++;
                var sequence = frame1[startIndex];
                startIndex++;
                var remoteSequence = frame1[startIndex];
                // Length 4 is the two sequence bytes plus the two checksum bytes, so no command
                // pair exists to read.
                if (dscLenghtArray.Count() == 1 && dscLenghtArray[0] == 0x04)
                {
                    return new FrameDSCPanel(array, dscLenghtArray, sequence, remoteSequence, true);
                }

                startIndex++;
                var HighCmd = frame1[startIndex];
                startIndex++;
                var LowCmd = frame1[startIndex];
                startIndex++;

                // Bytes left from the first data byte to the end. Three of them are the checksum
                // pair and the end marker, hence a data array of lenght - 3. A remainder of 1 or
                // less gives null.
                int lenght = frame1.Count() - startIndex;
                if (lenght > 1)
                {
                    byte[] data1 = new byte[lenght - 3];
                    Array.Copy(frame1, startIndex, data1, 0, data1.Length);
                    byte? appSeq = null;
                    // For these three kinds the app sequence is split off, so Data starts at the
                    // byte after it.
                    if ((HighCmd == 5 && LowCmd == 2) || (HighCmd == 6 && LowCmd == 10) ||
                        (HighCmd == 6 && LowCmd == 14))
                    {
                        appSeq = data1[0];
                        byte[] data2 = new byte[data1.Length - 1];
                        Array.Copy(data1, 1, data2, 0, data2.Length);
                        appSeq = data1[0];
                        return new FrameDSCPanel(array, dscLenghtArray, sequence, remoteSequence, HighCmd, LowCmd, appSeq,
                            data2);
                    }


                    return new FrameDSCPanel(array, dscLenghtArray, sequence, remoteSequence, HighCmd, LowCmd,
                        appSeq, data1);
                }
            }

            return null;
        }

        /// <summary>
        /// Parses a frame built on the PC side, the counterpart of createFrame, with no identifier
        /// in front. The layout matches createFrameFromPanel, but only 05/02 and 06/0E have their
        /// first data byte split off as the app sequence. Other commands keep that byte in the data
        /// and get a null AppSeq. The trace used for the panel parser gives app sequence 3 and data
        /// 00 here too.
        /// </summary>
        public static FrameDSCPc createFrameFromPC(byte[] data)
        {
            var frame1 = remove7DFrame(data);
            if (frame1[0] == 0x7e)
            {
                var position = 1;
                var dscLenghtArray = getArrayOfLenght(frame1, ref position);
                position++;
                var sequence = frame1[position];
                position++;
                var remoteSequence = frame1[position];

                // A one-byte length of 4 means a simple ACK carrying only the two sequence
                // numbers.
                if (dscLenghtArray.Count() == 1 && dscLenghtArray[0] == 0x04)
                {
                    return new FrameDSCPc(sequence, remoteSequence);
                }

                position++;
                var HighCmd = frame1[position];
                position++;
                var LowCmd = frame1[position];
                position++;
                int lenght = frame1.Count() - position;
                if (lenght > 1)
                {
                    if ((HighCmd == 5 && LowCmd == 2) || (HighCmd == 6 && LowCmd == 14))
                    {
                        // One byte of the remainder is the app sequence, so the data is one byte
                        // shorter than in the plain branch.
                        lenght = lenght - 1;
                        byte? appSeq = null;
                        byte[] data1 = new byte[lenght - 3];
                        appSeq = frame1[position];
                        position++;
                        Array.Copy(frame1, position, data1, 0, data1.Length);
                        return new FrameDSCPc(sequence, remoteSequence, HighCmd, LowCmd, appSeq, data1);
                    }
                    else
                    {
                        byte[] data1 = new byte[lenght - 3];
                        Array.Copy(frame1, position, data1, 0, data1.Length);
                        return new FrameDSCPc(sequence, remoteSequence, HighCmd, LowCmd, null, data1);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the raw length field at position: one byte, or two when bit 7 of the first is
        /// set. In the two-byte case position is advanced to the second byte. position is left on
        /// the last length byte, so callers step once more to reach the sequence byte.
        /// </summary>
        public static byte[] getArrayOfLenght(byte[] packet, ref int position)
        {
            var value = packet[position];
            if (value.IsBitSet(7))
            {
                position++;
                return new byte[] {value, packet[position]};
            }

            return new byte[] {value};
        }

        /// <summary>
        /// Recognises an open session frame by command 06/0A and its payload. After one leading
        /// byte and two two-byte fields, the next two bytes must be 02 and a value of at least
        /// 0x11. Data shorter than seven bytes makes Array.Copy throw.
        /// </summary>
        public static bool checkIfFrameIsOpenSession(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                if (frame.HighCmd == 0x06 && frame.LowCmd == 0x0A)
                {
                    if (frame.Data != null)
                    {
                        var data = frame.Data;
                        int index = 0;
                        var appSeq = data[index];
                        index++;
                        byte[] unknow = new byte[2];
                        Array.Copy(data, index, unknow, 0, unknow.Length);
                        index = index + unknow.Length;
                        byte[] lenghts = new byte[2];
                        Array.Copy(data, index, lenghts, 0, lenghts.Length);
                        index = index + lenghts.Length;
                        byte[] protocole = new byte[2];
                        Array.Copy(data, index, protocole, 0, protocole.Length);
                        index = index + protocole.Length;
                        if (protocole[0] == 0x2 && protocole[1] >= 0x11)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An open session counts as started by the panel when both its sequence numbers are zero.
        /// </summary>
        public static bool checkIfFrameIsOpenSessionInitiatedByPanel(FrameDSCPanel frame)
        {
            if (checkIfFrameIsOpenSession(frame))
            {
                if ((frame.SequenceNumber == 0) && (frame.RemoteSequenceNumber == 0))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Builds a 05/02 command response with one zero data byte, the success code, echoing the
        /// app sequence of the command being acknowledged. This overload sets the link sequence
        /// numbers explicitly.
        /// </summary>
        public static FrameDSCPc SendACKCommandResponse(byte seqPc, byte remoteSeqPc, byte commandSeq)
        {
            return new FrameDSCPc(seqPc, remoteSeqPc, 0x05, 0x02, commandSeq, new byte[1]);
        }

        /// <summary>
        /// Same response without link sequence numbers. The trailing false is the needAppSeq
        /// argument of the constructor that sendCustomCmd also uses, and the app sequence value is
        /// passed directly.
        /// </summary>
        public static FrameDSCPc SendACKCommandResponse(byte commandSeq)
        {
            return new FrameDSCPc(0x05, 0x02, commandSeq, new byte[1], false);
        }

        /// <summary>
        /// Builds the unframed body. It holds the length field, sequence, remote sequence, then
        /// (unless simpleACK) the command pair, the optional app sequence and the data, and finally
        /// the two checksum bytes. No markers and no escaping are added. Example: seq 1, rseq 2,
        /// 05/02, app sequence 3 and data 00 give 08 01 02 05 02 03 00 and the checksum, the layout
        /// checkIfResponseIsPositive tests. A null data array is allowed.
        /// </summary>
        public static byte[] concateDataFrame(byte seq, byte rseg, byte highCmd, byte lowCmd, byte[] data,
            bool simpleACK = false, byte? appSeq = null)
        {
            List<byte> frame = new List<byte>();
            frame.Add(seq);
            frame.Add(rseg);
            if (!simpleACK)
            {
                frame.Add(highCmd);
                frame.Add(lowCmd);
                if (appSeq != null)
                {
                    frame.Add(appSeq.Value);
                }

                if (data != null)
                {
                    frame.AddRange(data);
                }
            }

            // The length is computed from the body alone, without the length field itself;
            // getLenghtOfPacket adds 2 for the checksum.
            byte[] lenght = getLenghtOfPacket(frame.ToArray());
            List<byte> frameWithIIn = new List<byte>();
            frameWithIIn.AddRange(lenght);
            frameWithIIn.AddRange(frame.ToArray());

            // The checksum covers the length field and everything after it. Its two bytes are
            // appended in the reverse of the order ComputeChecksumBytes returns them.
            var crc = new Crc16Ccitt(InitialCrcValue.NonZero1);
            var b = crc.ComputeChecksumBytes(frameWithIIn.ToArray());
            frameWithIIn.Add(b[1]);
            frameWithIIn.Add(b[0]);
            return frameWithIIn.ToArray();
        }
        /// <summary>
        /// Same body as concateDataFrame, then escaped with add7DToFrame and wrapped in 7e ... 7f,
        /// ready to write to the link. data may be null only when simpleACK is set, because
        /// List.AddRange rejects null. A simple ACK body holds just seq and rseq, giving length 04.
        /// </summary>
        public static byte[] createFrame(byte seq, byte rseg, byte highCmd, byte lowCmd, byte[] data,
            bool simpleACK = false, byte? appSeq = null)
        {
            List<byte> frame = new List<byte>();
            frame.Add(seq);
            frame.Add(rseg);
            if (!simpleACK)
            {
                frame.Add(highCmd);
                frame.Add(lowCmd);
                if (appSeq != null)
                {
                    frame.Add(appSeq.Value);
                }

                frame.AddRange(data);
            }

            byte[] lenght = getLenghtOfPacket(frame.ToArray());
            List<byte> frameWithIIn = new List<byte>();
            frameWithIIn.AddRange(lenght);
            frameWithIIn.AddRange(frame.ToArray());
            var crc = new Crc16Ccitt(InitialCrcValue.NonZero1);
            var b = crc.ComputeChecksumBytes(frameWithIIn.ToArray());
            frameWithIIn.Add(b[1]);
            frameWithIIn.Add(b[0]);
            // Escaping runs after the checksum, so the checksum is computed over unescaped bytes,
            // and any reserved value inside the checksum is escaped as well.
            List<byte> finalPacket = new List<byte> {prefixFrame};
            var final2 = add7DToFrame(frameWithIIn.ToArray());
            finalPacket.AddRange(final2);
            finalPacket.Add(suffixFrame);
            return finalPacket.ToArray();
        }

        /// <summary>
        /// A simple ACK is a one-byte length of 4 (two sequence bytes plus two checksum bytes)
        /// together with the SimpleACK flag that the frame parsers set.
        /// </summary>
        public static bool checkIfFrameIsSimpleAck(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                if (frame.BytesToFollow.Count() == 1 && frame.BytesToFollow[0] == 0x04 && frame.SimpleACK)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Open session request 06/0A with the given app sequence and a fixed payload. The final
        /// true is needAppSeq.
        /// </summary>
        public static FrameDSCPc sendOpenSesion(byte appSeq)
        {
            return new FrameDSCPc(0x06, 0x0A, appSeq,
                new byte[]
                {
                    0x8F,
                    0x00, 0x00, 0x01, 0x00, 0x02, 0x17,
                    0x10, 0x00, 0x10, 0x00, 0x00, 0x01, 0x01
                }, true);
        }

        /// <summary>
        /// Poll request 06/00 without an app sequence; getPossibleResponseForCmd accepts any frame
        /// as its reply.
        /// </summary>
        public static FrameDSCPc sendPollCmd()
        {
            return sendCustomCmd(0x06, 0x00, false, null);
        }

        /// <summary>
        /// End session request 06/0B; its payload repeats the command pair.
        /// </summary>
        public static FrameDSCPc sendEndSession()
        {
            return sendCustomCmd(0x06, 0x0B, true, new byte[] {0x06, 0x0B});
        }

        public static FrameDSCPc sendGetEventBufferInformation(byte bufferId)
        {
            return sendCustomCmd(0x01, 0x02, true, new byte[] {0x02});
        }

        /// <summary>
        /// Requests on the 08/00 wrapper put the wanted reply command in the first two data bytes;
        /// here it is 06/0C, whose reply ProcessTXandRXBufferSizes handles. The helpers below
        /// follow the same pattern for other reply commands.
        /// </summary>
        public static FrameDSCPc sendInformTXandRXbufferSizes()
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[] {0x06, 0x0C});
        }

        public static FrameDSCPc sendSoftwareVersionCmdRequest()
        {
            return sendCustomCmd(0x08, 0x00, false, new byte[] {0x06, 0x0D});
        }

        public static FrameDSCPc sendSystemCapabilitiesCmdRequest()
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[] {0x06, 0x13});
        }

        public static FrameDSCPc sendPartitionAssignmentConfigurationCmdRequest()
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[] {0x07, 0x72});
        }

        public static FrameDSCPc sendZoneAssignmentConfigurationCmdRequest(int partiton)
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[] {0x07, 0x70, 0x01, (byte) partiton});
        }

        public static FrameDSCPc sendPanelStatusCmdRequest()
        {
            return sendCustomCmd(0x08, 0x00, false, new byte[] {0x06, 0x14});
        }

        public static FrameDSCPc sendGlobalStatusCmdRequest()
        {
            return sendCustomCmd(0x08, 0x00, false, new byte[] {0x08, 0x10});
        }

        public static FrameDSCPc sendAccessCodeLengthNotification()
        {
            return sendCustomCmd(0x08, 0x00, false, new byte[] {0x02, 0x36});
        }

        public static FrameDSCPc sendLifeStyle()
        {
            return sendCustomCmd(0x08, 0x00, false, new byte[] {0x02, 0x0A});
        }

        /// <summary>
        /// Common constructor for PC commands. No link sequence numbers or app sequence value are
        /// given here, and needAppSeq is passed through to FrameDSCPc.
        /// </summary>
        public static FrameDSCPc sendCustomCmd(byte highCmd, byte lowCmd, bool needAppSeq, byte[] data)
        {
            return new FrameDSCPc(highCmd, lowCmd, null, data, needAppSeq);
        }

        /// <summary>
        /// Decodes the one-byte 05/02 result of an arm command into ArmResult. Undefined values,
        /// other command pairs, other lengths and null give Other.
        /// </summary>
        public static ArmResult checkArmingResult(FrameBaseDsc frame)
        {
            ArmResult result = ArmResult.Other;
            if (frame != null && frame.HighCmd == 0x05 && frame.LowCmd == 0x02)
            {
                if (frame.Data.Length == 1)
                {
                    if (Enum.IsDefined(typeof(ArmResult), (int) frame.Data[0]))
                    {
                        result = (ArmResult) frame.Data[0];
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Same decoding for a disarm command into DisarmResult, with Other as the fallback.
        /// </summary>
        public static DisarmResult checkDisarmingResult(FrameBaseDsc frame)
        {
            DisarmResult result = DisarmResult.Other;
            if (frame != null && frame.HighCmd == 0x05 && frame.LowCmd == 0x02)
            {
                if (frame.Data.Length == 1)
                {
                    if (Enum.IsDefined(typeof(DisarmResult), (int) frame.Data[0]))
                    {
                        result = (DisarmResult) frame.Data[0];
                    }
                }
            }

            return result;
        }

        public static bool checkIfFrameIsRequestAccess(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                if (frame.HighCmd == 0x06 && frame.LowCmd == 0x0E)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A positive response here is any 05/02 with the matching app sequence; the result code in
        /// the data is not examined.
        /// </summary>
        public static bool checkIfFrameIsPositiveResponse(FrameDSCPanel frame, byte appSeq)
        {
            if (frame != null)
            {
                if (frame.HighCmd == 0x05 && frame.LowCmd == 0x02)
                {
                    if (frame.AppSeq == appSeq)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tests an unframed, unescaped reply laid out as concateDataFrame builds it: length 08,
        /// two sequence bytes, 05 02, the app sequence and result 00. The array must hold at least
        /// seven bytes.
        /// </summary>
        public static bool checkIfResponseIsPositive(byte[] array, byte appSeq)
        {
            if (array[0] == 0x08 && array[3] == 0x05 && array[4] == 0x02 && array[5] == appSeq && array[6] == 0x00)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses colon-separated hex pairs: "0A:FF" gives 0A FF. A part that is not hex makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public static byte[] getByteArray(string hexString)
        {
            return hexString.Split(':').Select(x => (byte) Convert.ToInt32(x, 16)).ToArray();
        }

        /// <summary>
        /// Simple ACK carrying only the two sequence numbers.
        /// </summary>
        public static FrameDSCPc sendSimpleACK(byte seq, byte rseq)
        {
            return new FrameDSCPc(seq, rseq);
        }

        public static void ProcessPartitionAudibleBellNotifications(FrameDSCPanel frame)
        {
            if (frame != null)
            {
                var data = frame.Data;
                int index = 0;
                var panelSeq = getVariableData(ref index, data);
                var partitionNb = data[index];
                index++;
                var action = data[index];
                index++;
                var activityType = getVariableData(ref index, data);
            }
        }

        /// <summary>
        /// Packs a time into a four-byte format, most significant bit first: 5 bits hour, 6 minute,
        /// 6 second, 6 year, 4 month, 5 day, 32 bits in all. Each field is masked to its width
        /// first. Example: hour 13 and minute 45 (101101) give first byte 13&lt;&lt;3 | 101 = 0x6D,
        /// and the minute's low bits 101 open the second byte as 0xA0. ProcessTimeDateArray unpacks
        /// the same layout.
        /// </summary>
        public static byte[] setDateTimeFormat(byte hour, byte minute, byte second, byte year, byte month, byte day)
        {
            var hourLeftShift = (hour & 0x1F) << 3;

            var minuteLeftShift = (minute & 0x38) >> 3;
            var minuteRightShift = (minute & 0x7) << 5;

            var secondLeftShift = (second & 0x3e) >> 1;
            var secondRight = (second & 0x01) << 7;

            var yearLeftMask = (year & 0x3f) << 1;

            var monthRightMask = (month & 0x08) >> 3;
            var monthLeftMask = (month & 0x07) << 5;

            var dayMask = day & 0x1f;

            byte firstByte = (byte) (hourLeftShift | minuteLeftShift);
            byte secondByte = (byte) (minuteRightShift | secondLeftShift);
            byte thirdByte = (byte) (secondRight | yearLeftMask | monthRightMask);
            byte fourthByte = (byte) (monthLeftMask | dayMask);
            return new[] {firstByte, secondByte, thirdByte, fourthByte};
        }

        /// <summary>
        /// Packs the time exactly as setDateTimeFormat does and sends it as a 07/41 write with
        /// explicit sequence numbers and app sequence.
        /// </summary>
        public static FrameDSCPc sendWriteTimeAndDate(byte seq, byte rseq, byte appSeq, byte hour, byte minute,
            byte second, byte year, byte month, byte day)
        {
            var hourLeftShift = (hour & 0x1F) << 3;

            var minuteLeftShift = (minute & 0x38) >> 3;
            var minuteRightShift = (minute & 0x7) << 5;

            var secondLeftShift = (second & 0x3e) >> 1;
            var secondRight = (second & 0x01) << 7;

            var yearLeftMask = (year & 0x3f) << 1;

            var monthRightMask = (month & 0x08) >> 3;
            var monthLeftMask = (month & 0x07) << 5;

            var dayMask = day & 0x1f;

            byte firstByte = (byte) (hourLeftShift | minuteLeftShift);
            byte secondByte = (byte) (minuteRightShift | secondLeftShift);
            byte thirdByte = (byte) (secondRight | yearLeftMask | monthRightMask);
            byte fourthByte = (byte) (monthLeftMask | dayMask);
            var data = new[] {firstByte, secondByte, thirdByte, fourthByte};
            return new FrameDSCPc(seq, rseq, 0x07, 0x41, appSeq, data);
        }

        
        /// <summary>
        /// Builds the enter configuration mode command 07/04. Its data is 01, the partition number,
        /// the mode type, the access code length and the code bytes, then 01. The code string is
        /// read as hex pairs, so "1234" becomes 12 34 with length 2. Partition numbers over 255 are
        /// cut to their low byte by the cast.
        /// </summary>
        private static FrameDSCPc sendEnterConfigurationMode(string code,int partitionNb, byte type)
        {
            var accessCode = getCodeFromStr(code);

            List<byte> frameData = new List<byte>{0x01, (byte) partitionNb, type,(byte)accessCode.Length};
            frameData.AddRange(accessCode);
            frameData.Add(0x01);
            var finalFrameData = frameData.ToArray();
            return sendCustomCmd(0x07, 0x04, true, finalFrameData);
        }
        
        /// <summary>
        /// Mode type 03, used by the zone bypass sequences.
        /// </summary>
        public static FrameDSCPc sendEnterConfigurationModeUserBypassProgramming(string code,int partitionNb)
        {
            return sendEnterConfigurationMode(code, partitionNb,0x03);
        }
        /// <summary>
        /// Mode type 01, used by the user edit and user read sequences.
        /// </summary>
        public static FrameDSCPc sendEnterConfigurationModeUserProgramming(string code,int partitionNb)
        {
            return sendEnterConfigurationMode(code, partitionNb,0x01);
        }
        /// <summary>
        /// Mode type 02, used by the time write sequence.
        /// </summary>
        public static FrameDSCPc sendEnterConfigurationModeFunctionProgramming(string code,int partitionNb)
        {
            return sendEnterConfigurationMode(code, partitionNb,0x02);
        }
        /// <summary>
        /// Exit configuration mode 07/01 for one partition. Each enter in the sequences below is
        /// closed with this on the same partition.
        /// </summary>
        public static FrameDSCPc sendExitConfigurationMode(int partitionNb)
        {
            return sendCustomCmd(0x07, 0x01, true, new byte[]{0x01,(byte)partitionNb});
        }
        /// <summary>
        /// Requests 08/11 zone status through the 08/00 wrapper with two one-byte length-prefixed
        /// fields, 1 and numberOfZones; the count is cut to one byte by the cast. ProcessZoneStatus
        /// parses the reply.
        /// </summary>
        public static FrameDSCPc ZoneStatusCmd(int numberOfZones)
        {
            var frameData = new byte[] {0x08, 0x11, 0x01, 0x01, 0x01, (byte) (numberOfZones)};
            return sendCustomCmd(0x08, 0x00, true, frameData);
        }

        /// <summary>
        /// Writes the event reporting configuration 07/62 with a fixed payload; only the command
        /// response comes back.
        /// </summary>
        public static FrameDSCPc WriteEventReportingConfiguration()
        {
            var frameData = new byte[]
            {
                0x01, 0x01,0x10,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,
                0xFF
            };
            return sendCustomCmd(0x07, 0x62, true, frameData);
        }
        
        public static FrameDSCPc WriteEventReportingConfiguration2()
        {
            var frameData = new byte[]
            {
                0x01, 0x02,0x06, 0xFD, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
            };
            return sendCustomCmd(0x07, 0x62, true, frameData);
        }

        /// <summary>
        /// Reads the event reporting configuration 07/61; ProcessFrame sends the 47/61 reply to
        /// ProcessEventReportingConfigurationRead.
        /// </summary>
        public static FrameDSCPc SendEventReportingConfigurationRead()
        {
            var frameData = new byte[]
            {
                0x01, 0x02
            };
            return sendCustomCmd(0x07, 0x61, true, frameData);
        }

        /// <summary>
        /// Requests 08/12 partition status through the 08/00 wrapper, with a one-byte
        /// length-prefixed parameter holding FF. ProcessPartitionStatus handles the reply.
        /// </summary>
        public static FrameDSCPc PartitionStatusCmd()
        {
            var frameData = new byte[] {0x08, 0x12, 0x01,0xFF};
            return sendCustomCmd(0x08, 0x00, true, frameData);
        }

        /// <summary>
        /// Concatenates two length-prefixed numbers: 1 and 300 give 01 01 02 01 2C. The second
        /// field carries whatever value the caller supplies.
        /// </summary>
        private static byte[] getRangeArray(int from, int to)
        {
            var fromByte = getVariableData(from);
            var toByte = getVariableData(to);
            return fromByte.Concat(toByte).ToArray();
        }

        /// <summary>
        /// Access code read 07/36; the data reply arrives as 47/36.
        /// </summary>
        public static FrameDSCPc sendReadAccessCodes(int from,int length)
        {
            return sendCustomCmd(0x07, 0x36, true,getRangeArray(from,length));
        }
        /// <summary>
        /// Writes a user label 07/50. The payload is the user number and 1 as length-prefixed
        /// fields, the byte 03, then the name's byte length and the name as big-endian UTF-16. A
        /// 14-character name takes 28 bytes. Longer names add neither length nor text, so only the
        /// number fields and 03 are sent.
        /// </summary>
        private static FrameDSCPc sendWriteUserName(int userNumber, string userName)
        {
            List<byte> package = new List<byte>();
            package.AddRange(getRangeArray(userNumber, 1));//user Number
            package.Add(0x03);//user
            // The limit is in characters, and each character becomes two bytes of UTF-16.
            if (userName.Length <= 14)
            {
                var bytes = Encoding.BigEndianUnicode.GetBytes(userName);
                package.Add((byte) (bytes.Length));
                package.AddRange(bytes);
            }
            return sendCustomCmd(0x07, 0x50, true, package.ToArray());
        }
        /// <summary>
        /// Writes a user's partition mask 07/48: the user number and 1 as length-prefixed fields,
        /// the mask length, then the mask bytes.
        /// </summary>
        private static FrameDSCPc sendWriteUserPartition(int userNumber,byte[] partitionMask)
        {
            List<byte> package = new List<byte>();
            package.AddRange(getRangeArray(userNumber, 1));//user Number
            package.Add((byte)partitionMask.Length);
            package.AddRange(partitionMask);
            return sendCustomCmd(0x07, 0x48, true, package.ToArray());
        }
        /// <summary>
        /// Builds the attribute byte for 07/47 from the flags. Bits 0 to 3 are supervisory, duress,
        /// bypass and remote access; bit 6 is bell squawk and bit 7 one-time use. Bits 4 and 5 stay
        /// clear. Example: supervisory plus one-time use give 0x81. The payload is the user number
        /// fields, 01, then the byte.
        /// </summary>
        private static FrameDSCPc sendWriteAccessCodeAttributes(int userNumber,bool superVisory,bool duress,bool bypass,bool remoteAccess
        ,bool bellSquawk,bool oneTimeUse)
        {
            byte attribute = 0x00;
            if (superVisory)
            {
                attribute = BitAndBytes.setBitOnPosition(attribute, 0);
            }

            if (duress)
            {
                attribute = BitAndBytes.setBitOnPosition(attribute, 1);
            }

            if (bypass)
            {
                attribute = BitAndBytes.setBitOnPosition(attribute, 2);
            }

            if (remoteAccess)
            {
                attribute = BitAndBytes.setBitOnPosition(attribute, 3);
            }

            if (bellSquawk)
            {
                attribute = BitAndBytes.setBitOnPosition(attribute, 6);
            }

            if (oneTimeUse)
            {
                attribute = BitAndBytes.setBitOnPosition(attribute, 7);
            }

            var package = new List<byte>();
            package.AddRange(getRangeArray(userNumber, 1));//user Number
            package.Add(0x01);
            package.Add(attribute);
            return sendCustomCmd(0x07, 0x47, true, package.ToArray());
        }
        /// <summary>
        /// Writes an access code 07/46. A four-character code is read as two hex pairs, so "1234"
        /// gives 12 34. Any other length sends AA AA, the value convertByteArrayToStringPin reads
        /// back as no code.
        /// </summary>
        private static FrameDSCPc sendWriteAccessCodes(int userNumber,string newCode)
        {
            byte[] newCodeArray;
            // byte.Parse with HexNumber throws when the four characters are not all hex digits.
            if (newCode.Length == 4)
            {
                newCodeArray = new byte[]
                {
                    byte.Parse(newCode.Substring(0,2), NumberStyles.HexNumber),
                    byte.Parse(newCode.Substring(2,2), NumberStyles.HexNumber)
                };
            }
            else
            {
                newCodeArray = new byte[] {0xaa, 0xaa};
            }
            
            var package = new List<byte>();
            package.AddRange(getRangeArray(userNumber, 1));//user Number
            package.Add(0x02);
            package.AddRange(newCodeArray);
            return sendCustomCmd(0x07, 0x46, true, package.ToArray());
        }
        public static FrameDSCPc sendReadAccessCodeAttributes(int from,int length)
        {
            return sendCustomCmd(0x07, 0x37, true,getRangeArray(from,length));
        }
        public static FrameDSCPc sendReadIfUserHasCodeOrProximityTagAssigned(int from,int length)
        {
            return sendCustomCmd(0x07, 0x3c, true, getRangeArray(from, length));
        }

        public static FrameDSCPc sendReadAccessCodePartitionAssignments(int from,int length)
        {
            return sendCustomCmd(0x07, 0x38, true,getRangeArray(from,length));
        }
        /// <summary>
        /// Writes the given time as 07/41, packed by convertDateTimeToByteArray.
        /// </summary>
        private static FrameDSCPc SingleTimeWrite(DateTime time)
        {
            var finalFrameData = convertDateTimeToByteArray(time);
            return sendCustomCmd(0x07, 0x41, true, finalFrameData);
        }

        /// <summary>
        /// Returns the three frames for a time write, to be sent in order: enter function
        /// programming on partition 1 with userCode, write the time, exit partition 1.
        /// getPossibleResponseForCmd expects a command response for each.
        /// </summary>
        public static FrameDSCPc[] sendSingleTimeEncapsulatedWrite(string userCode,DateTime time)
        {
            
            var cmdFrame = sendEnterConfigurationModeFunctionProgramming(userCode, 1);

            var writeTimePackage = SingleTimeWrite(time);

            var end = sendExitConfigurationMode(1);

            return new[] { cmdFrame, writeTimePackage, end };

        }
        /// <summary>
        /// Packs a DateTime into the four-byte layout of setDateTimeFormat. The year is stored as
        /// an offset from 2000 in 6 bits, so years outside 2000 to 2063 wrap. The binary-string
        /// masks are the field widths: 5 bits for hour and day, 6 for minute, second and year, 4
        /// for month. The byte casts on each shift drop bits pushed past the top, which takes the
        /// place of the extra masks in setDateTimeFormat.
        /// </summary>
        private static byte[] convertDateTimeToByteArray(DateTime time)
        {
            var hour = (byte)(time.Hour & System.Convert.ToInt32("11111", 2));
            var minute = (byte)(time.Minute & System.Convert.ToInt32("111111", 2));

            var second = (byte)(time.Second & Convert.ToInt32("111111", 2));
            var year = (byte)((time.Year - 2000) & Convert.ToInt32("111111", 2));
            var month = (byte)(time.Month & Convert.ToInt32("1111", 2));
            var day = (byte)(time.Day & Convert.ToInt32("11111", 2));

            var hourLeftShift = (byte)(hour << 3);

            var minuteLeftShift = (byte)(minute >> 3);
            var minuteRightLeftShift = (byte)(minute << 5);

            var secondLeftShift = (byte)(second >> 1);
            var secondRightLeftShift = (byte)(second << 7);

            var yearLeftMask = (byte)(year << 1);

            var monthRightMask = (byte)(month >> 3);
            var monthLeftMask = (byte)(month << 5);

            var dayMask = day;

            return new[]
            {
                (byte)(hourLeftShift | minuteLeftShift),
                (byte)(minuteRightLeftShift | secondLeftShift),
                (byte)(secondRightLeftShift | yearLeftMask | monthRightMask),
                (byte)(monthLeftMask | dayMask)
            };

        }
        /// <summary>
        /// Bypass write 07/4A: 01 and the partition, 01 and the zone (two one-byte length-prefixed
        /// fields), then 01 to bypass or 00 to unbypass. Partition and zone numbers over 255 are
        /// cut by the casts.
        /// </summary>
        private static FrameDSCPc SingleBypassZonesWrite(int partitionNumber, int zoneNumber, byte bypass)
        {
            var frameData = new[]
            {
                (byte)0x01,
                (byte)partitionNumber,
                (byte)0x01,
                (byte)zoneNumber,
                (byte)bypass
            };


            return sendCustomCmd(0x07, 0x4A, true, frameData);
        }
        /// <summary>
        /// Three frames for bypassing one zone: enter bypass programming on the partition, write
        /// the bypass, exit the same partition.
        /// </summary>
        public static FrameDSCPc[] sendSingleBypassZonesEncapsulatedWrite(int partitionNumber, int zoneNumber, string userCode)
        {

            var enterConfigurationMode = sendEnterConfigurationModeUserBypassProgramming(userCode,partitionNumber);

            var setBypass = SingleBypassZonesWrite(partitionNumber, zoneNumber, 0x01);

            var exitConfigurationMode = sendExitConfigurationMode(partitionNumber);

            return new[] {enterConfigurationMode, setBypass, exitConfigurationMode};

        }

        /// <summary>
        /// Same three-frame sequence with 00, which removes the bypass.
        /// </summary>
        public static FrameDSCPc[] sendSingleUnbypassZonesEncapsulatedWrite(int partitionNumber, int zoneNumber, string userCode)
        {

            var enterConfigurationMode = sendEnterConfigurationModeUserBypassProgramming(userCode,partitionNumber);

            var unbypass = SingleBypassZonesWrite(partitionNumber, zoneNumber, 0x00);

            var exitConfigurationMode = sendExitConfigurationMode(partitionNumber);

            return new[] { enterConfigurationMode, unbypass, exitConfigurationMode };

        }

        /// <summary>
        /// Builds the frame sequence for editing one user. It enters user programming on partition
        /// 1 with userCode, adds one write per flag set in property in the fixed order code,
        /// attributes, name, partitions, then exits partition 1. With property none only the enter
        /// and exit frames are produced. getChangeProperties supplies the flags.
        /// </summary>
        public static FrameDSCPc[] sendEditUser(int number,string newCode,
            bool superVisiory,
            bool duress,
            bool bypass,
            bool remoteAccess,
            bool BellSquawk,
            bool OneTimeUse,
            byte[] partitionMask,
            string name,
            string userCode, UserChangeProperty property)
        {
            List<FrameDSCPc> result = new List<FrameDSCPc>();
            var enterUserConfigList = sendEnterConfigurationModeUserProgramming(userCode,1);
            result.Add(enterUserConfigList);
            if (property.IsFlagSet(UserChangeProperty.codeChange))
            {
                var codeChange = sendWriteAccessCodes(number, newCode);
                result.Add(codeChange);
            }

            if (property.IsFlagSet(UserChangeProperty.attributesChange))
            {
                var attributeChange = sendWriteAccessCodeAttributes(number, superVisiory, duress, bypass,
                    remoteAccess, BellSquawk, OneTimeUse);
                result.Add(attributeChange);
            }

            if (property.IsFlagSet(UserChangeProperty.nameChange))
            {
                var nameChange = sendWriteUserName(number, name);
                result.Add(nameChange);
            }

            if (property.IsFlagSet(UserChangeProperty.partitonChange))
            {
                var userParition = sendWriteUserPartition(number, partitionMask);
                result.Add(userParition);
            }

            var exitUserConfigList = sendExitConfigurationMode(1);
            result.Add(exitUserConfigList);
            return result.ToArray();
        }

        /// <summary>
        /// Compares two user records and sets one flag for each group that differs: code, name, any
        /// of the six attributes, or the partition assignments. Equal records give none. Partition
        /// lists are compared element by element, so the same partitions in another order count as
        /// a change. Null partition lists make SequenceEqual throw.
        /// </summary>
        public static UserChangeProperty getChangeProperties(DscNeoPersonel patern, DscNeoPersonel compare)
        {
            var result = UserChangeProperty.none;
            if (patern.code != compare.code)
            {
                result |= UserChangeProperty.codeChange;
            }

            if (patern.Name != compare.Name)
            {
                result |= UserChangeProperty.nameChange;
            }

            if (patern.Supervisory != compare.Supervisory ||
                patern.Duress != compare.Duress ||
                patern.Bypass != compare.Bypass ||
                patern.RemoteAccess != compare.RemoteAccess ||
                patern.BellSquawk != compare.BellSquawk ||
                patern.OneTimeUse != compare.OneTimeUse)
            {
                result |= UserChangeProperty.attributesChange;
            }

            // SequenceEqual compares count and order as well as the values.
            if (!patern.PartitionAssignments.SequenceEqual(compare.PartitionAssignments))
            {
                result |= UserChangeProperty.partitonChange;
            }

            return result;
        }

        /// <summary>
        /// Frames for reading one user, in send order: enter user programming on partition 1,
        /// access code read, attribute read, partition assignment read, a label broadcast request
        /// for just this user, the code/proximity tag read, and exit. In the array the label
        /// request comes before the proximity tag read.
        /// </summary>
        public static FrameDSCPc[] getUserInformation(int userNb, string userCode)
        {
            var enterUserConfigList = sendEnterConfigurationModeUserProgramming(userCode,1);
            var nameConfigList = sendReadAccessCodes(userNb, 1);
            var codeAndUserAttribute = sendReadAccessCodeAttributes(userNb, 1);
            var accessCode = sendReadAccessCodePartitionAssignments(userNb,1);
            var ProxTag = sendReadIfUserHasCodeOrProximityTagAssigned(userNb,1);
            var label = sendConfigurationBroadcastUserLabels(userNb, userNb);
            var exitUserConfigList = sendExitConfigurationMode(1);
            return new[] {enterUserConfigList, nameConfigList, codeAndUserAttribute, accessCode,label,ProxTag, exitUserConfigList};
        }

        /// <summary>
        /// Disarm 09/01 for one partition: 01, the partition number, then the code bytes from hex
        /// pairs.
        /// </summary>
        public static FrameDSCPc PartitionDisarmControl(string code, int partitionNb)
        {
            var partNumber = new byte[] {0x01, (byte) partitionNb};
            var accessCode = getCodeFromStr(code);
            var frameData = partNumber.Concat(accessCode).ToArray();
            return sendCustomCmd(0x09, 0x01, true, frameData);
        }

        /// <summary>
        /// Same disarm with 0 in the partition field.
        /// </summary>
        public static FrameDSCPc AllDisarmControl(string code)
        {
            var partNumber = new byte[] {0x01, 0x00};
            var accessCode = getCodeFromStr(code);
            var frameData = partNumber.Concat(accessCode).ToArray();
            return sendCustomCmd(0x09, 0x01, true, frameData);
        }

        /// <summary>
        /// Output command 09/02: a length-prefixed partition, a length-prefixed output number, the
        /// activation type byte, then the code bytes. Output 300 is sent as 02 01 2C.
        /// </summary>
        public static FrameDSCPc CommandOutput(int partition, int output, OutputActivationType activationType,
            string code)
        {
            var partitionMask = getVariableData(partition);
            var outputMask = getVariableData(output);
            var userCode = getCodeFromStr(code);
            List<byte> frameData = new List<byte>();
            frameData.AddRange(partitionMask);
            frameData.AddRange(outputMask);
            frameData.Add((byte) activationType);
            frameData.AddRange(userCode);
            return sendCustomCmd(0x09, 0x02, true, frameData.ToArray());
        }

        /// <summary>
        /// Arm 09/00 for one partition: 01, the partition, 01, then the code bytes.
        /// </summary>
        public static FrameDSCPc PartitionArmControl(string code, int partitionNb)
        {
            var partNumber = new byte[] {0x01, (byte) partitionNb, 0x01};
            var accessCode = getCodeFromStr(code);
            var frameData = partNumber.Concat(accessCode).ToArray();

            return sendCustomCmd(0x09, 0x00, true, frameData);
        }
        
        /// <summary>
        /// System trouble request 08/22 through the 08/00 wrapper with fixed parameters; the reply
        /// goes to ProcessRepsonseForSystemTroubleStatus.
        /// </summary>
        public static FrameDSCPc SystemTroubleStatus()
        {
            var frameData = new byte[] {0x08,0x22, 0x01, 0x00, 0x01, 0x01,0x00};
            return sendCustomCmd(0x08, 0x00, true, frameData);
        }

        /// <summary>
        /// Arm 09/00 with 0 in the partition field and 0B in the byte where the single-partition
        /// arm puts 01.
        /// </summary>
        public static FrameDSCPc AllArmControl(string code)
        {
            var partNumber = new byte[] {0x01, 0x00, 0x0B};
            var accessCode = getCodeFromStr(code);
            var frameData = partNumber.Concat(accessCode).ToArray();

            return sendCustomCmd(0x09, 0x00, true, frameData);
        }

        /// <summary>
        /// Fills an array from the platform's cryptographic random number generator, 16 bytes
        /// unless another length is given.
        /// </summary>
        public static byte[] generateRandomArray(int lenght = 16)
        {
            byte[] data = new byte[lenght];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(data);
            }
            return data;
        }

        /// <summary>
        /// Interleaves two arrays byte by byte, first array first, stopping at the shorter one: 01
        /// 02 with AA BB CC gives 01 AA 02 BB.
        /// </summary>
        public static byte[] mixTwoArray(byte[] first, byte[] second)
        {
            int index = 0;
            List<byte> result = new List<byte>();
            while (index < first.Length && index < second.Length)
            {
                result.Add(first[index]);
                result.Add(second[index]);
                index++;
            }

            return result.ToArray();
        }

        /// <summary>
        /// Encrypts a frame body and wraps it for sending. Optional extra bytes are appended, the
        /// result is padded with random bytes up to a multiple of 16, encrypted with
        /// DSCAesEncryption under sessionKey, escaped, and wrapped in 7e ... 7f.
        /// </summary>
        public static byte[] sendEncryptedFrame(byte[] frame, byte[] sessionKey, byte[] addeBytes = null)
        {
            var array = frame.Concat(addeBytes ?? new byte[0]).ToArray();
            // Example: 21 bytes leave a remainder of 5 and get 11 padding bytes, making 32; a
            // length already divisible by 16 gets none.
            var modulo = array.Length % 16;
            if (modulo != 0)
            {
                byte[] zeroArray = new byte[16 - modulo];
                new Random().NextBytes(zeroArray);
                array = array.Concat(zeroArray).ToArray();
            }

            DSCAesEncryption dscAesEncryption = new DSCAesEncryption();
            var encrypted = dscAesEncryption.Encrypt(array, sessionKey);
            var encrypted7DArray = add7DToFrame(encrypted);
            List<byte> result = new List<byte>() {0x7e};
            result.AddRange(encrypted7DArray);
            result.Add(0x7f);

            return result.ToArray();
        }
        /// <summary>
        /// Same as sendEncryptedFrame without the extra bytes, and it also logs the padded body
        /// before encryption.
        /// </summary>
        public static byte[] sendEncryptedFrame2(byte[] frame, byte[] sessionKey)
        {
            var modulo = frame.Length % 16;
            if (modulo != 0)
            {
                byte[] zeroArray = new byte[16-modulo];
                new Random().NextBytes(zeroArray);
               frame =frame.Concat(zeroArray).ToArray();
               DisplayEngine.WriteLog(String.Format("^^^^^after added random frame {0}",DisplayTool.getStingValueFromArray(frame)));
            }

            DSCAesEncryption dscAesEncryption = new DSCAesEncryption();
            var encrypted =dscAesEncryption.Encrypt(frame, sessionKey);
            var encrypted7DArray = add7DToFrame(encrypted);
            List<byte> result = new List<byte>() {0x7e};
            result.AddRange(encrypted7DArray);
            result.Add(0x7f);

            return result.ToArray();
        }

        /// <summary>
        /// Builds the 06/0E request access frame. randomByte and sendKey are interleaved by
        /// mixTwoArray and encrypted with key. The payload is the random bytes followed by the
        /// ciphertext, led by one byte holding their total length.
        /// </summary>
        public static FrameDSCPc sendRequestAccessFrame(byte seq, byte rseq,byte appSeq, byte[] key, byte[] randomByte, byte[] sendKey)
        {
            
            var mix = mixTwoArray(randomByte, sendKey);

            
            DSCAesEncryption dscAesEncryption = new DSCAesEncryption();
            var aes = dscAesEncryption.Encrypt(mix, key);
            List<byte> package = new List<byte>();
            package.AddRange(randomByte);
            package.AddRange(aes);
            // The count is taken before the count byte is inserted, so it covers only the random
            // bytes and the ciphertext; a total over 255 is cut to its low byte.
            var length = package.Count;
            package.Insert(0,(byte)length);
            var frameData = package.ToArray();
            return new FrameDSCPc(seq, rseq, 0x06,0x0e,appSeq,frameData);
        }

        /// <summary>
        /// Returns a ready-to-send 05/02 success response with the given sequence numbers and app
        /// sequence, built by createFrame.
        /// </summary>
        public static byte[] sendPositiveResposneTest(byte seq, byte rseq, byte appSeq)
        {
            return createFrame(seq, rseq, 0x05, 0x02, new byte[1], false, appSeq);
        }

        public RequestAccessHelper getRequestAccessHelperFromPanelFrame(byte[] data)
        {
            return null;
        }

        /// <summary>
        /// Fires a DSCEvent for a panel event buffer notification. The payload is a length-prefixed
        /// buffer id read with getNumber, then a length-prefixed event number read as unsigned
        /// big-endian.
        /// </summary>
        public static void ProcessPanelEventBufferNotification(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame != null)
            {
                var data = frame.Data;
                int index = 0;
                var bufferIdLength = frame.Data[index];
                byte[] bufferId = new byte[bufferIdLength];
                index++;
                Array.Copy(data, index, bufferId, 0, bufferId.Length);
                index = index + bufferIdLength;
                byte[] numberCodeLength = new byte[data[index]];
                index++;
                Array.Copy(data, index, numberCodeLength, 0, numberCodeLength.Length);
                DisplayEngine.WriteLog("Nr Code = " + DisplayTool.getStingValueFromArray(numberCodeLength));
                DSCEvent e = new DSCEvent(getNumber(bufferId), ConvertBigEndian(numberCodeLength));
                dscNeo.fireEvent(e);
                
            }
        }

        /// <summary>
        /// Reads bytes as an unsigned big-endian number, last byte least significant: 01 02 gives
        /// 258, and an empty array gives 0.
        /// </summary>
        public static UInt32 ConvertBigEndian(byte[] array)
        {
            int pos = 0;
            UInt32 result = 0;
            for (int i = array.Length - 1; i >= 0; i--)
            {
                result |= ((UInt32) array[i]) << pos;
                pos += 8;
            }

            return result;
        }

        /// <summary>
        /// Passes the panel's broadcast time to dscNeo.checkTimeDif. A short payload, or one that
        /// decodes to an impossible date, returns the default DateTime and is skipped.
        /// </summary>
        public static void ProcessTimeDateBroadCast(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame != null)
            {
                var dateTime = ProcessTimeDateArray(frame.Data);
                if (dateTime != default(DateTime))
                {
                    dscNeo.checkTimeDif(dateTime);
                }
            }
        }

        /// <summary>
        /// Unpacks the four-byte time format written by setDateTimeFormat, taking each field across
        /// byte boundaries and adding 2000 to the 6-bit year. Example: bytes starting 6D A0 give
        /// hour 13 and minute 45. Fewer than four bytes give default(DateTime).
        /// </summary>
        public static DateTime ProcessTimeDateArray(byte[] array)
        {
            var now = new DateTime();
            if (array != null && array.Length >= 4)
            {
                int hour = (array[0] & 0xF8) >> 3;
                int minute = ((array[0] & 0x07) << 3 | ((array[1] & 0xE0) >> 5));
                int second = ((array[1] & 0x1F) << 1 | ((array[2] & 0x80) >> 7));
                int year = ((array[2] & 0x7E) >> 1);
                int month = ((array[2] & 0x01) << 3 | ((array[3] & 0xE0) >> 5));
                int day = ((array[3] & 0x1F));
                DisplayEngine.WriteLog("hour " + hour.ToString());
                DisplayEngine.WriteLog("minute " + minute.ToString());
                DisplayEngine.WriteLog("day " + day.ToString());
                DisplayEngine.WriteLog("year " + year.ToString());
                DisplayEngine.WriteLog("month " + month.ToString());
                DisplayEngine.WriteLog("secunde " + second.ToString());
                try
                {
                    // DateTime's constructor rejects out-of-range fields, such as month 0 or day
                    // 0; the catch logs the error and the default value is returned.
                    now = new DateTime(2000 + year, month, day, hour, minute, second);
                }
                catch (Exception ex)
                {
                    DisplayEngine.WriteLog("error " + ex.ToString());
                }
            }

            return now;
        }

        public static void ProcessPanelProgrammingLeadInOut(FrameDSCPanel frame, IDSCNEO dscNeo)
        {
            if (frame != null)
            {
                if (frame.Data.Length >= 4)
                {
                    int index = 0;
                    var data = frame.Data;
                    byte[] panelSequenceCode = new byte[data[index]];
                    index++;
                    Array.Copy(data, index, panelSequenceCode, 0, panelSequenceCode.Length);
                    index = index + panelSequenceCode.Length;
                    var action = data[index];
                    index++;
                    byte[] numberCode = new byte[data[index]];
                    index++;
                    Array.Copy(data, index, numberCode, 0, numberCode.Length);
                    index = index + numberCode.Length;
                    var day = data[index];
                    index++;
                    var month = data[index];
                    byte[] year = new byte[4];
                    index++;
                    Array.Copy(data, index, year, 0, year.Length);
                    var time = ProcessTimeDateArray(year);
                }
            }
        }

        /// <summary>
        /// Turns a code string into bytes two hex digits at a time: "1234" gives 12 34. An odd last
        /// character is dropped, and a pair that is not hex makes Convert.ToInt32 throw. Codes of
        /// decimal digits therefore travel packed two digits per byte.
        /// </summary>
        public static byte[] getCodeFromStr(string code)
        {
            int lenght = code.Length / 2;
            byte[] result = new byte[lenght];
            for (int i = 0; i < lenght; i++)
            {
                int position = i * 2;
                int value = Convert.ToInt32(code.Substring(position, 2), 16);
                result[i] = (byte) value;
            }

            return result;
        }

        /// <summary>
        /// Reads bytes as a big-endian int: 01 2C gives 300, and an empty array gives 0.
        /// </summary>
        public static int getNumber(byte[] data)
        {
            int val = 0;
            for (int i = 0; i < data.Length; i++)
            {
                var number8 = data.Length - 1 - i;
                val |= data[i] << (8 * number8);
            }

            return val;
        }

        /// <summary>
        /// Encodes a number as the length-prefixed field that getVariableData(ref, byte[]) reads
        /// back: the fewest bytes that hold it, high byte first, after a count byte. Trace for 300:
        /// the low byte 2C is added; 300 is not below 256, so 01 is added; 300 is below 65536, so
        /// the loop ends. The count 02 is added and the list reversed, giving 02 01 2C. Zero gives
        /// 01 00.
        /// </summary>
        public static byte[] getVariableData(int number)
        {
            List<byte> result = new List<byte>();
            int position = 0;
            bool nextValue = true;
            while (nextValue)
            {
                result.Add((byte) ((number >> position) & 0xff));
                position = position + 8;
                // positionValue is the smallest value that needs one more byte; the loop stops
                // once number is below it.
                var positionValue = 1 << position;
                if (number < positionValue)
                {
                    nextValue = false;
                }
            }

            var lenght = result.Count;
            result.Add((byte) lenght);
            result.Reverse();
            return result.ToArray();
        }
        

        /// <summary>
        /// Decodes identifier bytes as UTF-8, as GetIIN does; null gives an empty string.
        /// </summary>
        public static string getStringIIN(byte[] val)
        {
            if (val != null)
            {
                return Encoding.UTF8.GetString(val);
            }

            return "";
        }

        public static FrameDSCPc sendConfigurationBroadcastZoneLabels()
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[]
            {
                0x07, 0x71, 0x01, 0xd1, 0x00
            });
        }

        /// <summary>
        /// Requests user labels (type D9) for the range from..to, both as length-prefixed numbers.
        /// getUserInformation asks for a single user by passing the same number twice.
        /// </summary>
        public static FrameDSCPc sendConfigurationBroadcastUserLabels(int from, int to)
        {
            var fromGB = getVariableData(from);
            var toGB = getVariableData(to);
            var frame = new byte[] {0x07, 0x71, 0x01, 0xd9}.Concat(fromGB).Concat(toGB).ToArray();
            return sendCustomCmd(0x08, 0x00, true, frame);
        }

        /// <summary>
        /// Requests partition labels (type D3) from partition 1 to the given partition, each as a
        /// one-byte length-prefixed field.
        /// </summary>
        public static FrameDSCPc sendConfigurationPartitionLabel(int to)
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[]
            {
                0x07, 0x71, 0x01, 0xd3, 0x01, 0x01, 0x01, (byte) to
            });
        }


        /// <summary>
        /// Requests zone definitions (type 80); the overload below limits the range to from..to,
        /// each as a one-byte length-prefixed field.
        /// </summary>
        public static FrameDSCPc sendConfigurationZoneDefinition()
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[] {0x07, 0x71, 0x01, 0x80, 0x00});
        }

        public static FrameDSCPc sendConfigurationZoneDefinition(byte from, byte to)
        {
            return sendCustomCmd(0x08, 0x00, true, new byte[] {0x07, 0x71, 0x01, 0x80, 0x01, from, 0x01, to});
        }


        /// <summary>
        /// Reads a 07/71 label broadcast into conf without checking the type byte. Labels are
        /// stored from the from number upward exactly as in the label readers above. conf.From and
        /// conf.To are then set to the header's range, even when fewer labels were present.
        /// </summary>
        public static void UpdateZoneReadConfiguration(FrameBaseDsc frame, ZoneRadConfiguration conf)
        {
            if (frame.HighCmd == 7 && frame.LowCmd == 0x71)
            {
                var data = frame.Data;
                int index = 0;
                var type = getVariableData(ref index, data);
                var fromByte = getVariableData(ref index, data);
                var toByte = getVariableData(ref index, data);
                var entryLength = getVariableData(ref index, data);
                var fromInt = getNumber(fromByte);
                var toInt = getNumber(toByte);
                var lenghtOfEntry = getNumber(entryLength);
                var count = 0;
                while (lenghtOfEntry > 0 && index < data.Length - 1 && index + lenghtOfEntry <= data.Length)
                {
                    var currentIndex = fromInt + count;
                    count++;
                    byte[] label = new byte[lenghtOfEntry];
                    Array.Copy(data, index, label, 0, label.Length);
                    index = index + lenghtOfEntry;
                    conf.AddOrUpdateName(currentIndex, System.Text.Encoding.BigEndianUnicode.GetString(label));
                }
                conf.From = getNumber(fromByte);
                conf.To = getNumber(toByte);
            }
        }

        /// <summary>
        /// Reads zone types from a 07/71 broadcast into conf, one byte per zone; other entry
        /// lengths are only logged. Unlike ProcessZoneDefinitionConfiguration, index stays fixed
        /// and each byte is found at index + count - 1. Undefined values become NullZone. From and
        /// To are set only in the one-byte case.
        /// </summary>
        public static void UpdateZoneReadTypeDefinition(FrameBaseDsc frame, ZoneRadConfiguration conf)
        {
            if (frame.HighCmd == 0x07 && frame.LowCmd == 0x71)
            {
                var data = frame.Data;
                int index = 0;
                var type = getVariableData(ref index, data);
                var fromByte = getVariableData(ref index, data);
                var toByte = getVariableData(ref index, data);
                var entryLength = getVariableData(ref index, data);
                var toInt = getNumber(toByte);
                var fromInt = getNumber(fromByte);
                if (getNumber(entryLength) == 1)
                {
                    var count = 0;
                    var currentIndex = fromInt + count;
                    // The bound uses the zone written on the previous pass, so from 1 and to 3
                    // writes zones 1, 2 and 3, as in ProcessZoneDefinitionConfiguration.
                    while (currentIndex < toInt && index + count < data.Length)
                    {
                        currentIndex = fromInt + count;
                        count++;
                        ZoneType zoneType = ZoneType.NullZone;
                        if (Enum.IsDefined(typeof(ZoneType), (int) frame.Data[index + count - 1]))
                        {
                            zoneType = (ZoneType) frame.Data[index + count - 1];
                        }

                        conf.UpdateType(currentIndex, zoneType);
                    }
                    conf.From = getNumber(fromByte);
                    conf.To = getNumber(toByte);
                }
                else
                {
                    DisplayEngine.WriteLog("nieznany format danych");
                }
            }
        }

        /// <summary>
        /// Returns the to number from a 07/71 header. A null frame, another command pair, or fewer
        /// than six data bytes give 0.
        /// </summary>
        public static int getConfigurationUpperLimit(FrameBaseDsc frame)
        {
            if (frame != null)
            {
                if (frame.HighCmd == 7 && frame.LowCmd == 0x71)
                {
                    var data = frame.Data;
                    if (data != null && data.Length >= 6)
                    {
                        int index = 0;
                        var type = getVariableData(ref index, data);
                        var fromByte = getVariableData(ref index, data);
                        var toByte = getVariableData(ref index, data);
                        return getNumber(toByte);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// True when every byte is AA, which also holds for an empty array.
        /// </summary>
        private static bool checkIfPasswordContainsOnlyDefaultValue(byte[] data)
        {
            foreach (var b in data)
            {
                if (b != 0xaa)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Turns stored code bytes back into a PIN string, two hex digits per byte: 12 34 gives
        /// "1234". It returns empty for fewer than two bytes, and for the all-AA value that
        /// sendWriteAccessCodes writes when no code is given. It also returns empty when any byte's
        /// hex text fails IsDigitsOnly, so a partial string is never returned.
        /// </summary>
        public static string convertByteArrayToStringPin(byte[] data)
        {
            if (data != null && data.Length >= 2)
            {
                if (checkIfPasswordContainsOnlyDefaultValue(data))
                {
                    return "";
                }

                var checkIfIsCharacter = true;
                StringBuilder result = new StringBuilder();
                foreach (var b in data)
                {
                    // ToString("X") writes uppercase without padding, so PadLeft restores the
                    // leading zero: 0x05 becomes "05".
                    var charB = b.ToString("X").PadLeft(2, '0');
                    if (!charB.IsDigitsOnly())
                    {
                        checkIfIsCharacter = false;
                        break;
                    }
                    result.Append(charB);
                }

                if (checkIfIsCharacter)
                {
                    return result.ToString();
                }
            }

            return "";
        }

        /// <summary>
        /// Builds 16 bytes from the first eight hex digits of number, repeated four times:
        /// "12345678" gives 12 34 56 78 12 34 56 78 and so on. Characters after the eighth are
        /// ignored. Shorter strings are logged and give an empty array.
        /// </summary>
        public static byte[] get16ByteArray(string number)
        {
            var len = 8;
            if (number.Length >= 8)
            {
                byte[] result = new byte[16];

                for (int i = 0; i < 16; i++)
                {
                    // (i * 2) % 8 cycles through the offsets 0, 2, 4 and 6, which is why only the
                    // first eight characters matter.
                    var position = (i * 2) % len;
                    var value = System.Convert.ToInt32(number.Substring(position, 2), 16);
                    result[i] = (byte) value;
                }

                return result;
            }
            DisplayEngine.WriteLog("dsc tool get16ByteArray too short string");
            return new byte[0];
        }

        private enum ActivityTypeValue
        {
            Sleep,
            Awake,
            Allowed,
            NotAllowed,
            ProxTagSwiped,
            InvalidProxTag,
            ProxTagIgnored,
            Reserved,
            Start,
            Complete,
            CommunicationCancelled,
            PartitionFailedToArm,
            NewSmsReceived,
            NoCallInProgress,
            CallInProgress,
            Interconnection,
            InternalSiren,
            ExternalSiren,
            Communication,
            NoAction,
            Forceable,
            AlreadyArmed,
            AlreadyDisarmed,
            Entered,
            Exited,
            Active,
            Inactive,
            Required,
            NotRequired,
            ActivateAndSendCode,
            Deactive,
            Disabled,
            Enabled,
            LowTemperatureWarningActive,
            LowTemperatureWarningInactive,
            HighTemperatureWarningActive,
            HighTemperatureWarningInactive
        }

        /// <summary>
        /// Day names used for the seven hour/minute log lines, indexed from 0 for Sunday.
        /// </summary>
        private enum WeekDays
        {
            Sunday = 0x00,
            Monday = 0x01,
            Tuesday = 0x02,
            Wednesday = 0x03,
            Thrusday = 0x04,
            Friday = 0x05,
            Saturday = 0x06
        }
    }
}
