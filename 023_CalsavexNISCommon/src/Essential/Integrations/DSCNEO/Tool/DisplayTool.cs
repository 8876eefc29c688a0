/*
 * Extends byte arrays with a hex dump: each byte becomes two lowercase digits plus a colon, so
 * {0x0A, 0xFF} gives "0a:ff:", and null gives an empty string.
 */
using System;
using System.Linq;
using System.Text;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool
{
    public static class DisplayTool
    {
        public static string getStingValueFromArray(this byte[] byteArray)
        {
            StringBuilder sb = new StringBuilder();
            if (byteArray != null)
            {
                foreach (byte thebyte in byteArray)
                {
                    String hex = string.Format("{0:x}", thebyte);
                    // {0:x} yields a single digit for values below 16.
                    hex = hex.PadLeft(2, '0');
                    sb.Append(hex + ":");
                }
            }
            return sb.ToString();
        }
    }
}
