/*
 * Describes a frame the PC sends, with three constructors: a command frame with sequence numbers,
 * a command frame whose sequence numbers are set later, and a simple ACK. The same fields can be
 * serialized through GetFrame, GetOnlyData, GetEncryptedData with a session key, or
 * getFrameToEncapsulatedFrame for use inside a 6/35 wrapper. NeedIncreaseSeq is true for command
 * frames and false for ACKs; NeedAppSeq is set only by the second constructor.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class FrameDSCPc : FrameBaseDsc
    {
        public bool IsNotEncrypted { get; set; }

        public FrameDSCPc()
        {

        }
        public bool NeedAppSeq { get; set; }

        /// <summary>
        /// Puts AppSeq, when set, in front of Data; Data must be non-null because List.AddRange
        /// throws on null. Example: AppSeq 7 and Data [1, 2] give [7, 1, 2].
        /// </summary>
        public byte[] AppSeqWithData
        {
            get
            {
                List<byte> list = new List<byte>();

                if (AppSeq != null) //appsec
                {
                    list.Add(AppSeq.Value);
                }
                list.AddRange(Data);
                return list.ToArray();
            }
        }

        public bool SimpleACK { get; set; }

        public bool NeedIncreaseSeq { get; set; }

        public FrameDSCPc(byte sequnceNumber, byte remoteSequnceNumber, byte highCmd, byte lowCmd, byte? appSeq, byte[] data)
        {
            this.SequenceNumber = sequnceNumber;
            this.RemoteSequenceNumber = remoteSequnceNumber;
            this.HighCmd = highCmd;
            this.LowCmd = lowCmd;
            this.AppSeq = appSeq;
            this.Data = data;
            this.SimpleACK = false;
            NeedIncreaseSeq = true;
        }

        public FrameDSCPc(byte highCmd, byte lowCmd, byte? appSeq, byte[] data, bool needAppSeq = false)
        {
            this.HighCmd = highCmd;
            this.LowCmd = lowCmd;
            this.AppSeq = appSeq;
            this.Data = data;
            this.SimpleACK = false;
            NeedIncreaseSeq = true;
            this.NeedAppSeq = needAppSeq;
        }

        /// <summary>
        /// ACK frames carry no command pair or data and keep NeedIncreaseSeq false.
        /// </summary>
        public FrameDSCPc(byte sequnceNumber, byte remoteSequnceNumber)
        {
            this.SequenceNumber = sequnceNumber;
            this.RemoteSequenceNumber = remoteSequnceNumber;
            this.SimpleACK = true;
            NeedIncreaseSeq = false;
        }

        public byte[] GetFrame()
        {
            return DSCTools.createFrame(SequenceNumber, RemoteSequenceNumber, HighCmd, LowCmd, Data, SimpleACK, AppSeq);
        }
        public byte[] GetOnlyData()
        {
            return DSCTools.concateDataFrame(SequenceNumber, RemoteSequenceNumber, HighCmd, LowCmd, Data, SimpleACK, AppSeq);
        }

        /// <summary>
        /// Encrypts the GetOnlyData content, not the GetFrame output.
        /// </summary>
        public byte[] GetEncryptedData(byte[] sessionKey)
        {

            var dataToEncrypted = GetOnlyData();

            DisplayEngine.WriteLog($"^^^^########## {DisplayTool.getStingValueFromArray(dataToEncrypted)} ");

            return DSCTools.sendEncryptedFrame2(dataToEncrypted, sessionKey);
        }

        /// <summary>
        /// Matches the layout EncapsulatedCmdForMultiplePackets reads: a length field from
        /// DSCTools.getLenghtOfPacket, the high and low command, then the app sequence and data.
        /// The length helper gets only AppSeqWithData as input, not the command bytes.
        /// </summary>
        public byte[] getFrameToEncapsulatedFrame()
        {
            List<byte> frame = new List<byte>();
            byte[] rest = AppSeqWithData;
            var lengt = DSCTools.getLenghtOfPacket(rest);
            frame.AddRange(lengt);
            frame.Add(HighCmd);
            frame.Add(LowCmd);
            frame.AddRange(rest);

            return frame.ToArray();
        }
    }
}
