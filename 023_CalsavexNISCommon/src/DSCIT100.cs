/*
 * Drives a DSC IT100 interface. Arm and disarm commands carry the partition index plus the stored
 * user code, and poll messages are answered with that code. DecodeMsgByType maps received command
 * numbers to handlers. On the first labels-waiting message it requests labels once, and label
 * packets are handed to GotLabel. Trouble is tracked per partition in partitionTrouble, while LED
 * poll responses can also set or clear the panel's damage state directly.
 */
using System;
using Logs.Enum;
using Utilities;
using System.Threading;
using System.Xml.Serialization;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// DSC System type IT100
    /// </summary>
    [Serializable]
    public class DSCIT100 : DSC
    {
        /// <summary>
        /// Set after the first label request so that later 500 messages do not request labels
        /// again; it starts false for each new instance.
        /// </summary>
        bool gotLabels = false;
        public DSCIT100()
            : base()
        {
        }
        public DSCIT100(string name, int comNb, int br, string userCode)
            : base(name, comNb, br)
        {
            DecryptedUserCode = userCode;
        }

        public override void DisarmPartition(int idx)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                System.Threading.Thread.Sleep(500);

                // The payload is the partition index followed by the user code right-padded with
                // zeros to six characters: partition 3 with code "1234" gives "3123400". The waits
                // before and after the send are half a second each.
                SendPacket(MakePacket(40, encoder.GetBytes(idx + DecryptedUserCode.PadRight(6, '0'))));
                System.Threading.Thread.Sleep(500);
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Same exchange as DisarmPartition but with command 33. askTimer is paused and the caller
        /// blocks for about one second; nothing is sent when disconnected.
        /// </summary>
        public override void ArmPartition(int idx)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                System.Threading.Thread.Sleep(500);

                SendPacket(MakePacket(33, encoder.GetBytes(idx + DecryptedUserCode.PadRight(6, '0'))));
                System.Threading.Thread.Sleep(500);
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Reacts only to codes 50, 51 and 52. Any other value leaves damage unchanged and writes
        /// no log.
        /// </summary>
        protected void GotLEDStatus(int keyIdx)
        {
            //air code
            if (keyIdx == 51 || keyIdx == 52)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, Tools.BoolToInt(true));

            // relax all
            if (keyIdx == 50)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, Tools.BoolToInt(false));
        }

        /// <summary>
        /// One flag per partition 1 to 8, at index partition - 1. Damage stays on while any flag is
        /// set.
        /// </summary>
        bool[] partitionTrouble = new bool[8];

        /// <summary>
        /// With partitions 1 and 4 flagged, an off report for 1 leaves damage on. Damage is
        /// switched off only when the last flag clears, and the log is written only if SetState
        /// returns true. Out-of-range numbers only write a line to the log file.
        /// </summary>
        protected void GotTroubleStatusOff(int i)
        {
            if (i > 0 && i <= 8)
            {
                bool trouble = false;
                partitionTrouble[i - 1] = false;
                foreach (var t in partitionTrouble)
                    if (t)
                    {
                        trouble = true;
                        break;
                    }

                if (!trouble)
                    if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, Tools.BoolToInt(false)))
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.OFF_TROUBLE_LED, this, Name, dictionary.Instance["Trouble led status off"], DateTime.Now, true));
                    }
            }
            else
                Utilities.LogsTools.AddLogToFile("DSC IT100. Partition out of range.");
        }
        /// <summary>
        /// Sets the partition's flag and switches damage on, logging ON_TROUBLE_LED only when
        /// SetState returns true.
        /// </summary>
        protected void GotTroubleStatus(int i)
        {
            if (i > 0 && i <= 8)
            {
                bool trouble = false;
                partitionTrouble[i - 1] = true;
                foreach (var t in partitionTrouble)
                    if (t)
                    {
                        trouble = true;
                        break;
                    }

                if (trouble)
                    if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, Tools.BoolToInt(true)))
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ON_TROUBLE_LED, this, Name, dictionary.Instance["Trouble led status on"], DateTime.Now, true));
                    }
            }
            else
                Utilities.LogsTools.AddLogToFile("DSC IT100. Partition out of range.");
        }


        protected override bool DecodeMsgByType(int command, byte[] p)
        {
            try
            {
                switch (command)
                {
                    /// Labels waiting
                    case 500:
                        {
                            // When labels were already requested, this break leaves the switch so
                            // no second request is sent.
                            if (gotLabels)
                                break;
                            AskForLabels();
                            gotLabels = true;
                        }
                        break;
                    /// Labels
                    case 570:
                        // The three characters at index 3 give the label number, and the whole
                        // packet is passed along with it.
                        GotLabel(int.Parse(encoder.GetString(p, 3, 3)), p);
                        break;
                    /// Zone open
                    case 601:
                        // Zone fields start at index 4 and are three characters long, so "012"
                        // gives zone 12.
                        GotZoneAlarm(int.Parse(encoder.GetString(p, 4, 3)));
                        break;
                    /// Zone ok
                    case 602:
                        GotZoneViolationRestored(int.Parse(encoder.GetString(p, 4, 3)));
                        break;
                    /// Zone tamper
                    case 603:
                        GotZoneTamper(int.Parse(encoder.GetString(p, 4, 3)));
                        break;
                    /// Zone ok
                    case 604:
                        GotZoneTamperRestored(int.Parse(encoder.GetString(p, 4, 3)));
                        break;
                    /// Fire
                    case 621:
                        GotKeyAlarmActive(Translation.dictionary.Instance["Fire key is actived"]);
                        break;
                    /// pas de son pour le moment
                    case 622:
                        break;
                    /// Auxiliary
                    case 623:
                        GotKeyAlarmActive(Translation.dictionary.Instance["Auxiliary key is actived"]);
                        break;
                    /// pas de son pour le moment
                    case 624:
                        break;
                    /// Pannic
                    case 625:
                        GotKeyAlarmActive(Translation.dictionary.Instance["Panic key is actived"]);
                        break;
                    /// pas de son pour le moment
                    case 626:
                        break;
                    /// Bad user code
                    case 670:
                        GotBadUserPassword();
                        break;
                    /// Partition armed
                    case 702:
                        GotPartitionArmed(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    // Trouble
                    case 840:
                        GotTroubleStatus(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// trouble end 
                    case 841:
                        GotTroubleStatusOff(int.Parse(encoder.GetString(p, 3, 1)));
                        break;
                    /// Poll
                    case 900:
                        // Unlike the 5401, the poll reply puts "1" in front of the user code
                        // before sending it as command 200.
                        SendPacket(MakePacket(200, encoder.GetBytes("1" + DecryptedUserCode)));
                        break;
                    /// Poll response with LEds
                    case 903:
                        // The LED code is two characters at index 3, so "51" gives 51, which makes
                        // GotLEDStatus set damage.
                        GotLEDStatus(int.Parse(encoder.GetString(p, 3, 2)));
                        break;

                    default:
                        // The base decoder's result is ignored, so unlisted commands still make
                        // this method return true unless the call throws.
                        base.DecodeMsgByType(command, p);
                        break;
                }

            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("DSC IT100 packet decription, command: " + command + "; " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends command 2 with no payload. It neither checks IsConnected nor pauses askTimer, and
        /// a direct call skips the gotLabels flag.
        /// </summary>
        public void AskForLabels()
        {
            SendPacket(MakePacket(2, null));
        }

    }
}
