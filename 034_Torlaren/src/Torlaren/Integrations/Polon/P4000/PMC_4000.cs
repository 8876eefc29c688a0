/*
 * Builds and checks frames laid out as byte 2, the payload, byte 3, then a two-character uppercase
 * hex checksum in ASCII. The checksum is the XOR of every byte after the first and before the last
 * two. Building and checking therefore cover the same span, which is the payload plus the byte 3.
 */
using System;
using System.Text;

namespace Torlaren.Integrations.Polon.P4000
{
    public static class PMC_4000
    {
        public static byte[] CreateDataFrameWithBBC(byte[] dataBuff)
        {
            byte[] fullBuff = new byte[1 + dataBuff.Length + 1 + 2];
            fullBuff[0] = 2;
            Array.Copy(dataBuff, 0, fullBuff, 1, dataBuff.Length);
            fullBuff[dataBuff.Length + 1] = 3;
            // The two checksum slots are still zero here and lie outside the loop bounds anyway;
            // payload 31 32 gives 31^32^03 = 00, which is sent as "00".
            var bcc = CalculateBCC(fullBuff);
            fullBuff[dataBuff.Length + 2] = bcc[0];
            fullBuff[dataBuff.Length + 3] = bcc[1];
            return fullBuff;
        }

        public static byte[] CalculateBCC(byte[] buff)
        {
            var bcc = CalculateBCCbyte(buff);
            byte[] bcc_strings = Encoding.ASCII.GetBytes(String.Format("{00:X}", bcc) + "");
            // A single hex digit is left-padded, so a checksum of 0x0A goes out as "0A".
            if (bcc_strings.Length >= 2)
                return bcc_strings;
            else if (bcc_strings.Length == 1)
                return new byte[] { (byte)'0', bcc_strings[0] };
            else
                throw new Exception("Polon 4000 - BBC Error");
        }

        public static bool CheckBCC(byte[] inputBuff)
        {
            // Expects a complete frame whose last two bytes are hex text; anything else makes
            // Convert.ToByte throw FormatException.
            var fromMessage = Convert.ToByte(Encoding.ASCII.GetString(inputBuff, inputBuff.Length - 2, 2), 16);
            var calculated = CalculateBCCbyte(inputBuff);
            return calculated == fromMessage;

        }

        public static byte CalculateBCCbyte(byte[] buff)
        {
            byte bcc = 0;
            for (int i = 1; i < buff.Length - 2; i++)
                bcc ^= buff[i];
            return bcc;

        }

    }

    
}
