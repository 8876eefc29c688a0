/*
 * Parses a message's time text with the exact pattern yyyy-MM-dd HH:mm:ss under the invariant
 * culture. Other text throws FormatException and null throws ArgumentNullException; both reach the
 * caller.
 */
using System;

namespace Ascom.Xmls
{
    public static class AscomMessageExtensionMetod
    {
        public static DateTime GetTime(this AscomMessageBase message)
        {
            try
            {
                System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
                return System.DateTime.ParseExact(message.MessageDateTime, "yyyy-MM-dd HH:mm:ss", provider);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }
    }
}
