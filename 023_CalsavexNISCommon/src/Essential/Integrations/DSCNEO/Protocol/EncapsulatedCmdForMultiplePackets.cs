/*
 * Splits the payload of an incoming 6/35 frame into one FrameDSCPanel per embedded packet. A
 * single index walks the payload, and each packet is read as a length field, a high and a low
 * command byte, then a payload, with the index moved past each part in turn. Each produced frame
 * copies the outer frame's integration number and both sequence numbers, so packets differ only in
 * commands, app sequence and data.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class EncapsulatedCmdForMultiplePackets
    {
        public List<FrameDSCPanel> Packets { get => _Packets; }

        List<FrameDSCPanel> _Packets = new List<FrameDSCPanel>();


        public EncapsulatedCmdForMultiplePackets(FrameBaseDsc frame)
        {
            // Any other command pair, or a null payload, leaves Packets empty.
            if (frame.HighCmd == 6 && frame.LowCmd == 35 && frame.Data != null)
            {
                byte[] bytesToFollow = frame.Data;

                int i = 0;
                while (i < bytesToFollow.Length)
                {
                    // i is passed by reference and, as the i++ below assumes, ends on the last
                    // byte of the length field.
                    byte[] bytesToFollowWithdAppSeq = DSCTools.getArrayOfLenght(bytesToFollow, ref i);
                    int lenght = DSCTools.dscLenght(bytesToFollowWithdAppSeq);
                    // The length counts the two command bytes plus the payload, so a value below 2
                    // is invalid; the other tests stop the loop when commands or payload would run
                    // past the end, keeping packets already parsed. Example: i = 0, length 5 and a
                    // 10-byte payload put the commands at 1 and 2 and the payload at 3 to 5.
                    if (lenght < 2 || i + 3 > bytesToFollow.Length || lenght - 2 > bytesToFollow.Length - (i + 3))
                    {
                        break;
                    }
                    i++;
                    byte HighCmd = bytesToFollow[i];
                    i++;
                    byte LowCmd = bytesToFollow[i];
                    i++;

                    byte[] message = new byte[lenght - 2];
                    System.Array.Copy(bytesToFollow, i, message, 0, message.Length);
                    i = i + message.Length;

                    byte? appSeq = null;
                    // For these pairs the first payload byte is split off as AppSeq; an empty
                    // payload ends parsing instead.
                    if (HighCmd == 5 && LowCmd == 2 || HighCmd == 6 && LowCmd == 10 || (HighCmd == 6 && LowCmd == 14))// zmiany stanu i zona przywrócona
                    {
                        if (message.Length < 1)
                        {
                            break;
                        }
                        appSeq = message[0];

                        byte[] msgAfterAppSeq = new byte[message.Length - 1];
                        System.Array.Copy(message, 1, msgAfterAppSeq, 0, msgAfterAppSeq.Length);

                        _Packets.Add(new FrameDSCPanel(frame.IntegrationNumber, bytesToFollowWithdAppSeq, frame.SequenceNumber, frame.RemoteSequenceNumber, HighCmd, LowCmd, appSeq, msgAfterAppSeq));
                    }
                    else
                    {
                        _Packets.Add(new FrameDSCPanel(frame.IntegrationNumber, bytesToFollowWithdAppSeq, frame.SequenceNumber, frame.RemoteSequenceNumber, HighCmd, LowCmd, appSeq, message));
                    }
                }
            }
        }
    }
}
