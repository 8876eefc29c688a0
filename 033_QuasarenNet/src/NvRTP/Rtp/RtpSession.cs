using System.Collections.Generic;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// Receiving side of one RTP stream: its receivers' participants hand every packet they get
    /// to NewRTPPacket and every RTCP datagram to NewRTCPPacket.
    /// </summary>
    public class RtpSession
    {
        public delegate bool NewRTPPacket_Callback(RtpPacket packet, byte[] rawBuffer);
        public delegate void NewRTCPPacket_Callback(RtcpCompoundPacket packet);

        public NewRTPPacket_Callback NewRTPPacket;
        public NewRTCPPacket_Callback NewRTCPPacket;

        private readonly List<RtpReceiver> receivers = new List<RtpReceiver>();

        public void AddReceiver(RtpReceiver receiver)
        {
            lock (receivers)
            {
                if (!receivers.Contains(receiver))
                    receivers.Add(receiver);
                receiver.Session = this;
            }
        }

        public void RemoveReceiver(RtpReceiver receiver)
        {
            lock (receivers)
            {
                receivers.Remove(receiver);
                if (receiver.Session == this)
                    receiver.Session = null;
            }
        }
    }

    /// <summary>
    /// Groups the participants whose data goes to one session.
    /// </summary>
    public class RtpReceiver
    {
        private readonly List<RtpParticipant> participants = new List<RtpParticipant>();

        internal RtpSession Session { get; set; }

        public void AddParticipant(RtpParticipant participant)
        {
            lock (participants)
            {
                if (!participants.Contains(participant))
                    participants.Add(participant);
                participant.Receiver = this;
            }
        }

        public void RemoveParticipant(RtpParticipant participant)
        {
            lock (participants)
            {
                participants.Remove(participant);
                if (participant.Receiver == this)
                    participant.Receiver = null;
            }
        }

        internal void OnRtp(RtpPacket packet, byte[] raw)
        {
            RtpSession.NewRTPPacket_Callback cb = Session?.NewRTPPacket;
            if (cb != null)
                cb(packet, raw);
        }

        internal void OnRtcp(RtcpCompoundPacket packet)
        {
            RtpSession.NewRTCPPacket_Callback cb = Session?.NewRTCPPacket;
            if (cb != null)
                cb(packet);
        }
    }
}
