/*
 * Pairs an expected frame with a comparison delegate so that Compare can test a received frame
 * against it. The static methods are ready-made comparisons of rising strictness: presence only,
 * command bytes, command bytes plus application sequence, and command bytes plus a data prefix.
 * Each treats a null candidate as no match, while the pattern is dereferenced without a null
 * check.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class CheckFrame
    {
        public CheckFrame(FrameBaseDsc baseFrame, Func<FrameBaseDsc, FrameBaseDsc, bool> checkMethod)
        {
            Patern = baseFrame;
            CheckMethod = checkMethod;
        }

        public FrameBaseDsc Patern { get; private set; }
        /// <summary>
        /// Set only by the constructor; Compare passes Patern first and the candidate second.
        /// </summary>
        Func<FrameBaseDsc, FrameBaseDsc, bool> CheckMethod { get; set; }

        public bool Compare(FrameBaseDsc compare)
        {
            return CheckMethod(Patern, compare);
        }

        public static bool CheckHiLowCmd(FrameBaseDsc patern, FrameBaseDsc compare)
        {
            if (compare != null && compare.HighCmd == patern.HighCmd && compare.LowCmd == patern.LowCmd)
                return true;
            return false;
        }

        public static bool CheckIfExists(FrameBaseDsc patern, FrameBaseDsc compare)
        {
            if (compare != null)
                return true;
            return false;
        }

        public static bool CheckHiLowCmdAndAppSeq(FrameBaseDsc patern, FrameBaseDsc compare)
        {
            if (compare != null && compare.HighCmd == patern.HighCmd && compare.LowCmd == patern.LowCmd && (int?)compare.AppSeq == (int?)patern.AppSeq)
                return true;
            return false;
        }

        public static bool CheckHiLowCmdAndPaternData(FrameBaseDsc patern, FrameBaseDsc compare)
        {
            if (compare != null && compare.HighCmd == patern.HighCmd && compare.LowCmd == patern.LowCmd)
            {
                // Only the pattern's Data length is walked; a shorter compare.Data does not match.
                if (compare.Data.Length < patern.Data.Length) return false;
                // Extra trailing bytes in compare.Data are ignored, so a pattern of {1,2} matches
                // a candidate of {1,2,9}.
                for (int i = 0; i < patern.Data.Length; i++)
                {
                    if (patern.Data[i] != compare.Data[i]) return false;
                }
                return true;
            }
            return false;
        }
    }
}
