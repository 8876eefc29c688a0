/*
 * Checks and cleans path strings against the six characters * " < > | ?. IsSafeBaseString reports
 * whether a path is free of them and collects the offending characters. ConvertToSafeBaseString
 * swaps each one for an underscore and keeps everything else, including : / and \.
 */
using System;
using Quasaren.Common.Enums;
namespace Quasaren.Common.Base.Recorder
{
    /// <summary>
    /// Recorder
    /// </summary>
    public class RecorderCommon
    {
        private static bool IsSafeBaseChar(char znak)
        {
            const String unsafeFileChars = "*\"<>|?";
            if (znak == unsafeFileChars[0])
                return false;
            if (znak == unsafeFileChars[1])
                return false;
            if (znak == unsafeFileChars[2])
                return false;
            if (znak == unsafeFileChars[3])
                return false;
            if (znak == unsafeFileChars[4])
                return false;
            if (znak == unsafeFileChars[5])
                return false;
            return true;
        }

        public static bool IsSafeBaseString(String path, out String ErrorString)
        {
            ErrorString = "";

            // A null or empty path is rejected but leaves ErrorString empty, so the message alone
            // can't tell it apart from a bad character.
            if (String.IsNullOrEmpty(path))
                return false;
            bool retVal = true;
            // The loop does not stop at the first hit, so "a*b?*" returns false with ErrorString
            // "*?*", repeats included.
            foreach (char znak in path)
            {
                if (!IsSafeBaseChar(znak))
                {
                    ErrorString += znak.ToString();
                    retVal = false;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Convert cannot exixt char to char _
        /// </summary>
        /// <param name="path">OldPath with cannot char</param>
        /// <returns>New safe path</returns>
        public static String ConvertToSafeBaseString(String path)
        {
            String RettVal = "";
            // Null or empty input gives an empty string, never null.
            if (String.IsNullOrEmpty(path))
                return "";
            
            // Each character maps to exactly one output character, so length is kept: "a<b>"
            // becomes "a_b_".
            foreach (char znak in path)
            {
                if (!IsSafeBaseChar(znak))
                {
                    RettVal += "_";
                }
                else 
                {
                    RettVal += znak.ToString();
                }
            }

            return RettVal;          
        }
    }
}
