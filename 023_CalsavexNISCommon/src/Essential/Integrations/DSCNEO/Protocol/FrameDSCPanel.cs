/*
 * Represents a frame received from the panel, built either as a command frame or as a simple ACK,
 * and turns itself back into bytes. GetFrame puts the integration number in front of what
 * DSCTools.createFrame builds from the sequence numbers, commands, data, ACK flag and app
 * sequence.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class FrameDSCPanel : FrameBaseDsc
    {
        public FrameDSCPanel(byte[] IntegrationNumber, byte[] BytesToFollow, byte SequenceNumber, byte RemoteSequenceNumber, byte HighCmd, byte LowCmd, byte? AppSeq, byte[] Data)
        {
            this.IntegrationNumber = IntegrationNumber;
            this.BytesToFollow = BytesToFollow;
            this.SequenceNumber = SequenceNumber;
            this.RemoteSequenceNumber = RemoteSequenceNumber;
            this.HighCmd = HighCmd;
            this.LowCmd = LowCmd;
            this.AppSeq = AppSeq;
            this.Data = Data;
        }

        /// <summary>
        /// ACK frames leave HighCmd, LowCmd, AppSeq and Data at their defaults, which GetFrame
        /// still passes on.
        /// </summary>
        public FrameDSCPanel(byte[] IntegrationNumber, byte[] BytesToFollow, byte SequenceNumber, byte RemoteSequenceNumber, bool simpleACK)
        {
            this.IntegrationNumber = IntegrationNumber;
            this.BytesToFollow = BytesToFollow;
            this.SequenceNumber = SequenceNumber;
            this.RemoteSequenceNumber = RemoteSequenceNumber;
            SimpleACK = simpleACK;
        }

        public bool SimpleACK { get; private set; }

        public byte[] GetFrame()
        {
            List<byte> list = new List<byte>();
            // IntegrationNumber must be non-null here, since List.AddRange throws on null.
            list.AddRange(IntegrationNumber);
            var data = DSCTools.createFrame(SequenceNumber, RemoteSequenceNumber, HighCmd, LowCmd, Data, SimpleACK, AppSeq);
            list.AddRange(data);
            return list.ToArray();
        }
    }
}
