/*
 * Pairs an RTP port with its RTCP port; ToString gives, e.g., "Rtp=5000, Rtcp=5001".
 */
using System;

namespace Quasaren.Net.RtspClient
{
    public struct PortPair
    {
        public int rtp;
        public int rtcp;
        public override string ToString()
        {
            return String.Format("Rtp={0}, Rtcp={1}", rtp, rtcp);
        }
    }
}
