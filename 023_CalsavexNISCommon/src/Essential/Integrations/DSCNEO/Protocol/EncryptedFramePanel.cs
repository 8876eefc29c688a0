/*
 * Decrypts one encrypted frame from the panel, rebuilds it as a plain frame, checks its CRC and,
 * on a match, parses it into frameDSCPanel. The constructor decrypts the inner bytes with the
 * session key, reads the length field, and reassembles 0x7E, the original length bytes, the
 * payload and 0x7F. On a bad length or a CRC mismatch it only logs, so frameDSCPanel stays null
 * and callers must check it.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class EncryptedFramePanel
    {

        public EncryptedFramePanel(byte[] data, byte[] sessionKey, byte[] integrationNumber, byte[] fullData)
        {
            FullData = fullData;
            SessionKey = sessionKey;
            EncryptedData = data;
            DSCAesEncryption myDscEncryption = new DSCAesEncryption();

            // The first and last bytes of data are dropped and only the bytes between them are
            // decrypted; data needs at least two bytes.
            byte[] encryptedBytesArray = new byte[data.Length - 2];
            System.Array.Copy(data, 1, encryptedBytesArray, 0, encryptedBytesArray.Length);

            var decyrptedMessage = myDscEncryption.Decrypt(encryptedBytesArray, SessionKey);
            int i = 0;

            // i ends on the last byte of the length field, so the i++ below moves it to the first
            // payload byte.
            var bytesToFollow = DSCTools.getArrayOfLenght(decyrptedMessage, ref i);
            // An untouched copy is kept because the next step changes the first length byte, while
            // the rebuilt frame must carry the original.
            var backup = new byte[bytesToFollow.Length];
            bytesToFollow.CopyTo(backup, 0);
            i++;

            // The top bit of the first length byte is cleared before the number is read, so it
            // never counts toward the payload size.
            bytesToFollow[0] = (byte)(bytesToFollow[0] & 0b01111111);

            var numberOfBytesInPayload = DSCTools.getNumber(bytesToFollow);
            // The payload must fit in what remains after i; otherwise the frame is dropped with a
            // log line.
            if (numberOfBytesInPayload < 0 || i > decyrptedMessage.Length || numberOfBytesInPayload > decyrptedMessage.Length - i)
            {
                DisplayEngine.WriteLog("nieprawidłowa długość ramki");
                return;
            }
            List<byte> SentData = new List<byte>();
            SentData.Add(0x7E);
            SentData.AddRange(backup);

            byte[] frameData = new byte[numberOfBytesInPayload];

            System.Array.Copy(decyrptedMessage, i, frameData, 0, numberOfBytesInPayload);
            SentData.AddRange(frameData);

            SentData.Add(0x7F);

            DisplayEngine.WriteLog("DECRYPTED: " + DisplayTool.getStingValueFromArray(SentData.ToArray()));
            DisplayEngine.WriteLog2("r DECRYPTED: " + DisplayTool.getStingValueFromArray(SentData.ToArray()));

            // Count - 4 skips the opening byte and the last three bytes, which are two CRC bytes
            // and the closing byte. Example: a 20-byte rebuilt frame gives 16 bytes starting at
            // index 1.
            byte[] framForCheckCrc = new byte[SentData.Count - 4];
            Array.Copy(SentData.ToArray(), 1, framForCheckCrc, 0, framForCheckCrc.Count());

            var receivCRC = calculateCheckSum(framForCheckCrc);

            // The received CRC sits just before the closing byte, in the order calculateCheckSum
            // produces.
            if (receivCRC[0] == SentData[SentData.Count - 3] && receivCRC[1] == SentData[SentData.Count - 2])
            {
                DisplayEngine.WriteLog("wygląda na to że jest wszystko pod kontrolą");
                frameDSCPanel = GenerateFrameDSCPanel(SentData.ToArray(), integrationNumber);
            }
            else
            {
                DisplayEngine.WriteLog("jest jakiś błąd który trzeba zlokalizować");
                DisplayEngine.WriteLog("Dane:");
                DisplayEngine.WriteLog("data: " + DisplayTool.getStingValueFromArray(data));
                DisplayEngine.WriteLog("sessionKey: <hidden>");
                DisplayEngine.WriteLog("integrationNumber: " + DisplayTool.getStingValueFromArray(integrationNumber));
            }
        }

        /// <summary>
        /// Parses a rebuilt frame: after 0x7E come the length field, the sequence number and the
        /// remote sequence number, then either nothing more for a single 0x04 length byte (a simple
        /// ACK) or two command bytes and a payload. Returns null when the first byte is not 0x7E or
        /// one byte or none remains after the commands.
        /// </summary>
        static FrameDSCPanel GenerateFrameDSCPanel(byte[] data, byte[] integrationNumber)
        {
            if (data[0] == 0x7E)
            {
                int i = 1;
                byte[] bytesToFollow = DSCTools.getArrayOfLenght(data, ref i);
                i++;
                byte sequenceNumber = data[i];
                i++;
                byte remoteSequenceNumber = data[i];

                if (bytesToFollow.Count() == 1 && bytesToFollow[0] == 0x04)
                {
                    return new FrameDSCPanel(integrationNumber, bytesToFollow, sequenceNumber, remoteSequenceNumber, true);
                }
                else
                {
                    i++;
                    byte highCmd = data[i];
                    i++;
                    byte lowCmd = data[i];
                    i++;

                    int dataLenght = data.Count() - i;
                    if (dataLenght > 1)
                    {
                        // The last three bytes, the CRC and the closing byte, are left out of the
                        // payload.
                        byte[] rest = new byte[dataLenght - 3];
                        Array.Copy(data, i, rest, 0, rest.Length);

                        byte? appSeq = null;

                        // uzupełnienie frame o appSeq
                        if (highCmd == 5 && lowCmd == 2 || highCmd == 6 && lowCmd == 10 || (highCmd == 6 && lowCmd == 14))// zmiany stanu i zona przywrócona
                        {
                            // The first payload byte becomes AppSeq, the same split
                            // EncapsulatedCmdForMultiplePackets makes.
                            appSeq = rest[0];

                            byte[] msgAfterAppSeq = new byte[rest.Length - 1];
                            System.Array.Copy(rest, 1, msgAfterAppSeq, 0, msgAfterAppSeq.Length);

                            return new FrameDSCPanel(integrationNumber, bytesToFollow, sequenceNumber, remoteSequenceNumber, highCmd, lowCmd, appSeq, msgAfterAppSeq);
                        }
                        return new FrameDSCPanel(integrationNumber, bytesToFollow, sequenceNumber, remoteSequenceNumber, highCmd, lowCmd, appSeq, rest);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Runs Crc16Ccitt with InitialCrcValue.NonZero1 over data and returns the two result bytes
        /// swapped: crc[1] first, then crc[0].
        /// </summary>
        static byte[] calculateCheckSum(byte[] data)
        {
            List<byte> sendedData = new List<byte>();

            Crc16Ccitt crcAgent = new Crc16Ccitt(InitialCrcValue.NonZero1);
            var crc = crcAgent.ComputeChecksumBytes(data);

            sendedData.Add(crc[1]);
            sendedData.Add(crc[0]);

            return sendedData.ToArray();
        }

        /// <summary>
        /// Builds an int with the first byte as least significant: [0x34, 0x12] gives 0x1234.
        /// </summary>
        int ConvertLittleEndian(byte[] array)
        {
            int pos = 0;
            int result = 0;
            foreach (byte by in array)
            {
                result |= (int)by << pos;
                pos += 8;
            }
            return result;
        }

        public byte[] SessionKey { get; private set; }

        public byte[] EncryptedData { get; private set; }

        /// <summary>
        /// Stays null unless the length check and the CRC both passed and GenerateFrameDSCPanel
        /// returned a frame.
        /// </summary>
        public FrameDSCPanel frameDSCPanel { get; private set; }

        public byte[] FullData { get; set; }
    }
}
