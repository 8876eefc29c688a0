/*
 * Serializable pair of a converter IP string and an integer Address, set through properties or the
 * two-argument constructor.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ControllerConverterTCPIP
    {
        public string IP { get; set; }

        public int Address { get; set; }

        public ControllerConverterTCPIP()
        {
        }

        public ControllerConverterTCPIP(string ip, int address)
        {
            IP = ip;
            Address = address;
        }
    }
}
