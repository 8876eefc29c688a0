/*
 * Appends and verifies a 150-byte additive checksum at the end of a file. The sum is built by
 * reading the content in 150-byte blocks and adding each full block byte by byte, with wraparound;
 * a trailing partial block is left out. WriteCheckSum appends a marker byte 78 followed by the
 * sum. IsCheckSumCorrect recomputes the sum over the content before that 151-byte trailer, checks
 * both the marker and the sum, and updates the static Procent while it reads.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Quasaren.Common.Base
{
    public class ControlSum
    {
        /// <summary>
        /// Percentage of the file read by IsCheckSumCorrect, shared by all callers: reset to 0 at
        /// its start and set to 100 at its end.
        /// </summary>
        public static long Procent = 0;
        private static void AddToSum(byte[] sum, byte[] add)
        {
            // Byte addition wraps modulo 256, so 200 + 100 stores 44; add must be at least as long
            // as sum.
            for (int i = 0; i < sum.Length; ++i)
                sum[i] += add[i];
        }
        private static byte[] BuildControlSum(string path)
        {
            byte[] controlSum;
            byte[] buff;
            int numberOfReadBytes;
            if (!File.Exists(path))
            {
                System.Console.WriteLine("File no exist.");
                return null;
            }
            controlSum = new byte[150];
            buff = new byte[150];
            numberOfReadBytes = 0;

            FileStream stream = new FileStream(path, FileMode.Open);
            do
            {
                numberOfReadBytes = stream.Read(buff, 0, buff.Length);
                // Only full 150-byte reads are added, so the last 50 bytes of a 350-byte file do
                // not affect the sum.
                if (numberOfReadBytes == 150)
                {
                    AddToSum(controlSum, buff);
                }
            }
            while (numberOfReadBytes > 0);
            stream.Close();
            return controlSum;
        }
        public static void WriteCheckSum(string path)
        {
            byte[] controlSum = BuildControlSum(path);
            // The sum is built before this append, so it covers only the earlier content.
            FileStream stream = new FileStream(path, FileMode.Append);
            stream.WriteByte(78);
            stream.Write(controlSum, 0, controlSum.Length);
            stream.Close();
        }
        private static bool IsTheSameSum(byte[] sum1, byte[] sum2)
        {
            if (sum1.Length != sum2.Length)
                return false;
            for (int i = 0; i < sum1.Length; ++i)
            {
                if (sum1[i] != sum2[i])
                {
                    return false;
                }
            }
            return true;
        }
        public static bool IsCheckSumCorrect(string path)
        {
            Procent = 0;
            if (!File.Exists(path))
            {
                System.Console.WriteLine("File no exist.");
                return false;
            }
            byte[] sum = new byte[150];
            byte[] buff = new byte[150];
            int numberOfReadBytes = 0;

            FileStream stream = new FileStream(path, FileMode.Open);
            // The content length before the 151-byte trailer; for example, a 602-byte file gives
            // 451.
            long maxPosition = stream.Length - 151;
            // Whole blocks are read while more than one block of content remains, leaving the last
            // piece for the read below. For 450 bytes of content the loop stops at position 300.
            do
            {
                numberOfReadBytes = stream.Read(buff, 0, buff.Length);
                AddToSum(sum, buff);
                if (stream.Length > 0)
                    Procent = stream.Position * 100 / stream.Length;
            }
            while (stream.Position < (maxPosition-150));

            // The content left after the loop; a negative value means the first read already ran
            // into the trailer.
            long add = maxPosition - stream.Position;
            if (add < 0)
            {
                // Content shorter than one block: nothing is summed, as in BuildControlSum.
                Array.Clear(sum, 0, sum.Length);
                // Rewinds to the start of the trailer so the marker and the stored sum are read
                // from the right place.
                stream.Position = Math.Max(maxPosition, 0);
                add = 0;
            }

            numberOfReadBytes = stream.Read(buff, 0, (int)add);
            // The last piece counts only as a full block, matching BuildControlSum's skipping of
            // partial blocks.
            if (numberOfReadBytes == 150)
                AddToSum(sum, buff);
            
            // The byte just after the content must equal the marker 78 written by WriteCheckSum.
            byte N = (byte)stream.ReadByte();

            byte[] readSum = new byte[150];
            numberOfReadBytes = stream.Read(readSum, 0, readSum.Length);
            stream.Close();
            Procent = 100;
            if (numberOfReadBytes != 150)
                return false;
            else if (N == 78 && IsTheSameSum(readSum, sum))
                return true;

            return false;
        }
    }
}
