/*
 * Handles a DSC 5401 panel that works with a user code, which is stored at construction and sent
 * in disarm packets and in replies to poll messages. DecodeMsgByType maps received command numbers
 * to zone, key, arming and trouble handlers, and unlisted codes go to the base decoder. Trouble
 * reports are kept per partition in partitionTrouble. The panel's damage state follows whether any
 * partition still has a trouble flag set.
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
    /// DSC System type 5401
    /// </summary>
    [Serializable]
    public class DSC5401 : DSC, IByPassCommand
    {
        public DSC5401()
            : base()
        {
        }
        public DSC5401(string name, int comNb, int br, string userCode)
            : base(name, comNb, br)
        {
            // The code is stored as given and is used later by DisarmPartition and the poll reply.
            DecryptedUserCode = userCode;
        }

        public override void DisarmPartition(int idx)
        {
            // Nothing happens when disconnected. Otherwise askTimer is paused, the thread waits
            // one second, command 40 is sent, and the thread waits another second before the timer
            // is enabled again, so the caller blocks for about two seconds.
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                System.Threading.Thread.Sleep(1000);

                // The payload is the partition index followed by the user code right-padded with
                // zeros to six characters: partition 1 with code "1234" gives "1123400". A code
                // longer than six characters is sent whole.
                SendPacket(MakePacket(40, encoder.GetBytes(idx + DecryptedUserCode.PadRight(6, '0'))));
                System.Threading.Thread.Sleep(1000);
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// One flag per partition 1 to 8, stored at index partition - 1.
        /// </summary>
        private bool[] partitionTrouble = new bool[8];

        /// <summary>
        /// Clears the flag for partition i and switches damage off only when no other flag is still
        /// set. The OFF_TROUBLE_LED log is written only when SetState returns true. With partitions
        /// 2 and 5 in trouble, an off report for 2 leaves damage on until 5 also clears.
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
        /// Sets the flag for partition i and switches damage on, logging ON_TROUBLE_LED only when
        /// SetState returns true. Values outside 1 to 8 change no flag and only write a line to the
        /// log file.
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
                    /// Zone in alarm
                    case 601:
                        // Zone numbers are three characters from index 4, one position after the
                        // partition field at index 3, so "005" gives zone 5.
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
                    /// Poll Info
                    case 900:
                        // A poll message is answered at once with command 200, which carries the
                        // user code alone.
                        SendPacket(MakePacket(200, encoder.GetBytes(DecryptedUserCode)));
                        break;
                    default:
                        // Unlisted commands go to the base decoder, whose result is ignored.
                        base.DecodeMsgByType(command, p);
                        break;
                }

            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("DSC 5401 packet decription, command: " + command + "; " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends command 100 with the zone padded to three digits, so 7 is sent as "007". askTimer
        /// is paused during the send, and nothing is sent when disconnected.
        /// </summary>
        public void ByPassDetector(int id)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                SendPacket(MakePacket(100, encoder.GetBytes(id.ToString().PadLeft(3, '0'))));
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Same as ByPassDetector but with command 101.
        /// </summary>
        public void UnByPassDetector(int id)
        {
            if (IsConnected)
            {
                if (askTimer != null)
                    askTimer.Enabled = false;
                SendPacket(MakePacket(101, encoder.GetBytes(id.ToString().PadLeft(3, '0'))));
                if (askTimer != null)
                    askTimer.Enabled = true;
            }
        }
    }
}
