/*
 * Holds one device's identifiers, line and device number, description and zone, with a type code
 * taken from the serial number and a "description line/number" label.
 */
using System;

namespace Torlaren.Integrations.Polon.Common
{
    public class BasePolonParameters
    {
        public string Id;
        /// <summary>
        /// Serial Number of device
        /// </summary>
        public string SerialNumber="";
        public int Line;
        /// <summary>
        /// Number of device
        /// </summary>
        public int Nr;
        /// <summary>
        /// Reads the first two serial characters as hex, so "4A12" gives "74"; serials shorter than
        /// two characters give "", and non-hex characters make Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        public string Type
        {
            get
            {
                String ret = "";
                if (SerialNumber != "" && SerialNumber.Length>1)
                {
                    ret = SerialNumber.Substring(0,2);
                    ret = Convert.ToInt32(ret,16).ToString();
                }
                return ret;
            }
        }
        public string Description = "";
        public int ZoneNb;

        public string ExpandedName()
        {
            return this.Description + " " + this.Line.ToString() + "/" + this.Nr.ToString();
        }
    }

    
}
