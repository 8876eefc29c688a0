/*
 * Maps module type codes, written as decimal text, to module names. Both lookups run the same
 * switch over these constants. The byte overload first turns its value into decimal text, so byte
 * 64 and string "64" both give "MLD-61". Unknown codes return an empty string rather than
 * throwing.
 */
using Calsavex.NIS.Common;

namespace Torlaren.Integrations.Polon.P6000
{
    public static class P6000CentralModuleType
    {
        /// <summary>
        /// Codes must stay unpadded decimal text, because the byte overload compares against
        /// byte.ToString(); text such as "064" or a hex form would never match.
        /// </summary>
        public const string PSO_60 = "16";
        public const string MSR_60 = "17";
        public const string MCS_60 = "18";
        public const string MLD_61 = "64";
        public const string MLD_62 = "65";
        public const string MLT_61 = "74";
        public const string MLT_62 = "75";
        public const string MLK_60 = "79";
        public const string MKS_60 = "80";
        public const string MWS_60 = "81";
        public const string MWK_60 = "82";
        public const string MPK_60 = "83";
        public const string MPW_61 = "128";
        public const string MZP_60 = "177";
         /// <summary>
         /// Matching is an exact string comparison, so null or "017" reaches default and returns
         /// "".
         /// </summary>
         public static string GetModuleName(string sType)
        {
            string sRv = "";
            switch (sType)
            {
                case PSO_60: sRv = "PSO-60"; break;
                case MSR_60: sRv = "MSR-60"; break;
                case MCS_60: sRv = "MCS-60"; break;
                case MLD_61: sRv = "MLD-61"; break;
                case MLD_62: sRv = "MLD-62"; break;
                case MKS_60: sRv = "MKS-60"; break;
                case MWS_60: sRv = "MWS-60"; break;
                case MWK_60: sRv = "MWK-60"; break;
                case MPK_60: sRv = "MPK-60"; break;
                case MPW_61: sRv = "MPW-61"; break;
                case MZP_60: sRv = "MZP-60"; break;
                case MLK_60: sRv = "MLK-60"; break;
                case MLT_61: sRv = "MLT-61"; break;
                case MLT_62: sRv = "MLT-62"; break;
                default:
                    break;
            }
            return sRv;
        }

        /// <summary>
        /// Every code is at most 255, so each fits in a byte; for example, 177 becomes "177" and
        /// returns "MZP-60".
        /// </summary>
        public static string GetModuleName(byte sType)
        {
            string sRv = "";
            switch (sType.ToString())
            {
                case PSO_60: sRv = "PSO-60"; break;
                case MSR_60: sRv = "MSR-60"; break;
                case MCS_60: sRv = "MCS-60"; break;
                case MLD_61: sRv = "MLD-61"; break;
                case MLD_62: sRv = "MLD-62"; break;
                case MKS_60: sRv = "MKS-60"; break;
                case MWS_60: sRv = "MWS-60"; break;
                case MWK_60: sRv = "MWK-60"; break;
                case MPK_60: sRv = "MPK-60"; break;
                case MPW_61: sRv = "MPW-61"; break;
                case MZP_60: sRv = "MZP-60"; break;
                case MLK_60: sRv = "MLK-60"; break;
                case MLT_61: sRv = "MLT-61"; break;
                case MLT_62: sRv = "MLT-62"; break;
                default:
                    break;
            }
            return sRv;
        }
    }
    
}
