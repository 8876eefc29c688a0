/*
 * Parses a one-based number into a zero-based int and falls back to the default on any conversion
 * exception.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents
{
    public static class VideoEventSimpleMaths
    {
        public static int ConvertToIntWithDefault(string ValueAsString, int DefaultValue)
        {
            try
            {
                // A null string converts to 0, giving -1 rather than the default.
                return Convert.ToInt32(ValueAsString) - 1;
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }
    }
}
