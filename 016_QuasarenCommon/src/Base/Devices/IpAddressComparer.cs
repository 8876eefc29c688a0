/*
 * Makes IP addresses comparable by their raw bytes. Each constructor passes the given bytes to the
 * base IPAddress, and CompareTo walks both byte arrays in order.
 */
using System;
using System.Net;

namespace Quasaren.Common.Base.Devices
{
    public class IPAddressComparer : IPAddress, IComparable
    {
        /// <summary>
        /// Copies the address bytes, so both IPv4 and IPv6 addresses can be passed here.
        /// </summary>
        public IPAddressComparer(IPAddress address)
            : base(address.GetAddressBytes())
        {
        }

        public IPAddressComparer(byte[] address)
            : base(address)
        {
        }

        public int CompareTo(object obj)
        {
            var me = this;
            var ipAddressComparer = obj as IPAddress;
            var result = 0;
            var leftAddress = me.GetAddressBytes();
            var rightAddress = ipAddressComparer.GetAddressBytes();

            for (var i = 0; ((i < leftAddress.Length) && (i < rightAddress.Length)); i++)
            {
                result = leftAddress[i].CompareTo(rightAddress[i]);

                if (result != 0)
                {
                    break;
                }
            }

            return result;
        }
    }
}
