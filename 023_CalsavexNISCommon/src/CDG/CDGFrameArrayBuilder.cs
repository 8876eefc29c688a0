/*
 * Builds and checks serial frames made of STX, a two-byte big-endian length, a sequence byte, the
 * command, the data and a trailing CRC byte. The length counts every byte except the CRC. The CRC
 * covers every byte from index 1 up to the one before the CRC, folding each byte through fixed
 * per-bit XOR values. PrepareFrameData builds outgoing frames, and GetFrameFromRawDataWithoutCMD
 * checks incoming ones and strips their 5-byte header.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    public static class CDGFrameArrayBuilder
    {
        /// <summary>
        /// Return codes: 0 means the frame is good, 1 means a CRC mismatch.
        /// </summary>
        public static byte ERR_BRAK = 0x00;
        public static byte ERR_BLAD_CRC = 0x01;
        /// <summary>
        /// Funkcja zwraca ramkę bez pierwszych 5 bajtów
        /// </summary>
        /// <param name="ByteIn">Tablica z odebranych danych</param>
        /// <param name="ByteOut">Ramka z danymi bez 5 bajtów</param>
        public static int GetFrameFromRawDataWithoutCMD(byte[] ByteIn, ref List<byte> ByteOut, byte[] request = null)
        {
            ByteOut.Clear();
            if (ByteIn == null || ByteIn.Length < 4)
                return CDGConfigurationCreator.ERR_ROZMIAR;
            // The length is big-endian in bytes 1 and 2: 0x01, 0x2C gives 300.
            int size = (ByteIn[1] & 0xFF) << 8;
            size += (ByteIn[2] & 0xFF);
            // When a request is given, the sequence byte at index 3 must match it.
            if (request != null && request[3] != ByteIn[3])
                return 3;
            // The size must cover at least the 5-byte header and leave room for the CRC byte at
            // index size.
            if (size < 5 || size >= ByteIn.Length)
                return CDGConfigurationCreator.ERR_ROZMIAR;
            if (!Check_CRC(ByteIn, size))
            {
                return ERR_BLAD_CRC;
            }
            // Takes the size bytes, which drops the CRC, then drops the header: size 8 leaves 3
            // data bytes.
            ByteOut.AddRange(ByteIn.Take(size));
            ByteOut.RemoveRange(0, 5);
            return ERR_BRAK;
        }

        public static bool Check_CRC(byte[] Buf_Odb, int DLUG_DANE)
        {
            //============== COMMON VARIABLES ======================//
            byte obliczone_crc = 0;
            // Returns false for a null buffer or a length that leaves no CRC byte at index
            // DLUG_DANE.
            if (Buf_Odb == null || DLUG_DANE < 0 || DLUG_DANE >= Buf_Odb.Length)
                return false;
            // Obliczamy CRC
            for (int i = 1; i < DLUG_DANE; i++)            
            { 
                byte temp = (byte)(Buf_Odb[i] ^ obliczone_crc);
                obliczone_crc = 0;

                if ((temp & 0x01) == 1) obliczone_crc ^= 0x5e;
                if ((temp & 0x02) == 2) obliczone_crc ^= 0xbc;
                if ((temp & 0x04) == 4) obliczone_crc ^= 0x61;
                if ((temp & 0x08) == 8) obliczone_crc ^= 0xc2;
                if ((temp & 0x10) == 0x10) obliczone_crc ^= 0x9d;
                if ((temp & 0x20) == 0x20) obliczone_crc ^= 0x23;
                if ((temp & 0x40) == 0x40) obliczone_crc ^= 0x46;
                if ((temp & 0x80) == 0x80) obliczone_crc ^= 0x8c;

            }
            // The computed value over indices 1 to DLUG_DANE-1 must equal the byte stored at
            // DLUG_DANE.
            if (obliczone_crc == Buf_Odb[DLUG_DANE])
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same fold as Check_CRC, but its upper bound is inclusive, so passing Count-1 covers
        /// every byte after STX.
        /// </summary>
        private static byte CalculateCRC(ref List<byte> Buf_Nad, int DLUG_DANE)
        {
            byte obliczone_crc = 0;
            //==== FORWARD CRC ==========//
            for (int i = 1; i <= DLUG_DANE; i++)            
            { 
                byte temp = (byte)(Buf_Nad[i] ^ obliczone_crc);
                obliczone_crc = 0;

                if ((temp & 0x01) == 1) obliczone_crc ^= 0x5e;
                if ((temp & 0x02) == 2) obliczone_crc ^= 0xbc;
                if ((temp & 0x04) == 4) obliczone_crc ^= 0x61;
                if ((temp & 0x08) == 8) obliczone_crc ^= 0xc2;
                if ((temp & 0x10) == 0x10) obliczone_crc ^= 0x9d;
                if ((temp & 0x20) == 0x20) obliczone_crc ^= 0x23;
                if ((temp & 0x40) == 0x40) obliczone_crc ^= 0x46;
                if ((temp & 0x80) == 0x80) obliczone_crc ^= 0x8c;

            }
            return obliczone_crc;
        }

        /// <summary>
        /// Appends to byteOut, and the length is written at indices 1 and 2, so the caller should
        /// pass an empty list.
        /// </summary>
        public static int PrepareFrameData(COMMAND cmd, List<byte> byteIn, ref List<byte> byteOut, ref byte crc)
        {

            int i = 1;
            byteOut.Add(0x02);
            byteOut.Add(0x00);
            byteOut.Add(0x00);
            // i goes from 1 to 2, so the sequence byte is always 2 and that is also the return
            // value.
            byteOut.Add((byte)(++i));
            byteOut.Add((byte)cmd);
            // Empty data is replaced by a single 0x01 byte, so a frame always carries at least one
            // data byte.
            if (byteIn.Count == 0)
            {
                byteOut.Add(0x01);
            }
            else
            {
                byteOut.AddRange(byteIn);
            }
            // The length is the count before the CRC: a two-byte payload gives 5 + 2 = 7, written
            // as 0x00, 0x07.
            byteOut[1] = (byte)(byteOut.Count() >> 8 & 0xFF);
            byteOut[2] = (byte)((byte)(byteOut.Count()) & 0xFF);
            crc = CalculateCRC(ref byteOut, byteOut.Count - 1 );
            byteOut.Add(crc);
            return i;
        }
    }
}
