/*
 * Reports an error from a Kantech REST call: whether one was received, its number and message, and
 * the device id.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class KantechRestFriendlyErrorPacket
    {
        public bool ReceivedError { get; set; }
        public int ErrorNb { get; set; }
        public string ErrorMes { get; set; }

        public long DeviceId { get; set; }
        public KantechRestFriendlyErrorPacket()
        {

        }
    }
}
