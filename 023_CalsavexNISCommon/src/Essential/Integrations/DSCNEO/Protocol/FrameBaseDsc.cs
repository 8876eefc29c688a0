/*
 * Holds the fields shared by panel and PC frames: integration number, length bytes, both sequence
 * numbers, the command pair, an optional app sequence byte and the payload. Sequence numbers and
 * AppSeq are publicly writable; the rest are set only by constructors here or in subclasses.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class FrameBaseDsc
    {
        public FrameBaseDsc()
        {

        }
        public byte[] IntegrationNumber { get; protected set; }
        public byte[] BytesToFollow { get; protected set; }
        public byte SequenceNumber { get; set; }
        public byte RemoteSequenceNumber { get; set; }
        public byte HighCmd { get; protected set; }

        public byte LowCmd { get; protected set; }

        public byte? AppSeq { get; set; }


        public byte[] Data { get; protected set; }

        public FrameBaseDsc(byte highCmd, byte lowCmd, byte? appSeq)
        {
            HighCmd = highCmd;
            LowCmd = lowCmd;
            AppSeq = appSeq;
        }

        /// <summary>
        /// A call with exactly three arguments picks the overload above, since C# prefers a
        /// candidate that needs no default values; in that case Data stays null.
        /// </summary>
        public FrameBaseDsc(byte highCmd, byte lowCmd, byte? appSeq = null, byte[] data = null)
        {
            HighCmd = highCmd;
            LowCmd = lowCmd;
            AppSeq = appSeq;
            Data = data;
        }
    }
}
