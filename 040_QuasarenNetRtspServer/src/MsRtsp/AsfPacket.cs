/*
 * Builds the ASF payload header and the payload bytes that follow the RTP payload header in
 * MsRtpPacket. Callers set the public fields directly. Length sizes the buffer and ToBinary fills
 * it: two flag bytes of 2-bit length-type codes, then the fields in a fixed order, any replicated
 * data, and finally the payload. Both the codes and the byte counts come from GetByteLength, so
 * each field's width matches its flag.
 */
using Quasaren.Net.NvRTP.Common;
using System;


namespace Quasaren.Net.RtspServer.MsRtsp
{
    /// <summary>
    /// 2.2 RTP Payload: Advanced Streaming Format (ASF) Stream
    /// Payload Format for ASF Payload Header Structure
    /// </summary>
    public class AsfPacket
    {
        public int sequence;
        public int paddingLength;
        public int sendTime;
        public int duration;

        public bool errorCorrectionPresent;
        public bool multiplePayloadsPresent;
        public int streamId;
        public int mediaObjectNumber;
        public int offsetIntoMediaObject;
        public byte[] replicatedData;
        public byte[] payloadData;

        /// <summary>
        /// For a non-empty payload the fixed part is 8 + 4 + 1 = 13 bytes, matching what ToBinary
        /// always writes: two flag bytes, a 4-byte length, a 4-byte send time, a 2-byte duration
        /// and a 1-byte stream id. Example: a 1000-byte payload with sequence 5 and every other
        /// optional field 0 gives 17, so Length is 1017.
        /// </summary>
        public int LengthOfPayloadHeader
        {
            get
            {
                int len = 8;
                if (payloadData != null)
                    len += GetByteLength(payloadData.Length);
                len += GetByteLength(sequence);
                len += GetByteLength(paddingLength);
                len += 1;
                len += GetByteLength(mediaObjectNumber);
                len += GetByteLength(offsetIntoMediaObject);
                if(replicatedData != null)
                {
                    var len2 = GetByteLength(replicatedData.Length);
                    len += len2 + replicatedData.Length;
                }
                return len;
            }
        }
        public int Length
        {
            get
            {
                if (payloadData != null)
                    return LengthOfPayloadHeader + payloadData.Length;
                else
                    return LengthOfPayloadHeader;
            }
        }
        public int ReplicatedDataLength { get { if (replicatedData != null) return replicatedData.Length; else return 0; } }

        /// <summary>
        /// Each variable-width field is either omitted when its value is 0 or written as a full 4
        /// bytes; negative values also take 4.
        /// </summary>
        private byte GetByteLength(int val)
        {
            if(val == 0) return 0;
            return 4;
        }
        // byte in bit header 
        // 0=~ 1=0 2=1 3=4
        private byte GetCodedLength(int val)
        {
            var l = GetByteLength(val);
            if (l == 4)
                return 3;
            return l;
        }

        public byte[] ToBinary()
        {
            int len = Length;
            byte[] data = new byte[len];

            data[0] = (byte)(Convert.ToByte(errorCorrectionPresent) << 7);
            // Length is at least 9, so this code is always 3 and the length field always takes 4
            // bytes.
            data[0] |= (byte)(GetCodedLength(len) << 5);
            data[0] |= (byte)(GetCodedLength(paddingLength) << 3);
            data[0] |= (byte)(GetCodedLength(sequence) << 1);
            data[0] |= (Convert.ToByte(multiplePayloadsPresent));

            // 64 sets bits 7–6 of the second byte to binary 01. The low six bits then take the
            // codes for media object number, offset and replicated-data length.
            data[1] |= 64;
            data[1] |= (byte)(GetCodedLength(mediaObjectNumber) << 4);
            data[1] |= (byte)(GetCodedLength(offsetIntoMediaObject) << 2);
            data[1] |= GetCodedLength(ReplicatedDataLength);

            int idx = 2;
            idx = BitStream.WriteValue(data, idx, len, (int)GetByteLength(len));
            idx = BitStream.WriteValue(data, idx, sequence, (int)GetByteLength(sequence));
            idx = BitStream.WriteValue(data, idx, paddingLength, (int)GetByteLength(paddingLength));
            idx = BitStream.WriteValue(data, idx, sendTime, 4);
            idx = BitStream.WriteValue(data, idx, duration, 2);
            data[idx++] = (byte)streamId;
            idx = BitStream.WriteValue(data, idx, mediaObjectNumber, (int)GetByteLength(mediaObjectNumber));
            idx = BitStream.WriteValue(data, idx, offsetIntoMediaObject, (int)GetByteLength(offsetIntoMediaObject));
            idx = BitStream.WriteValue(data, idx, ReplicatedDataLength, (int)GetByteLength(ReplicatedDataLength));
            if (replicatedData != null)
            {
                Array.Copy(replicatedData, 0, data, idx, ReplicatedDataLength);
                idx += ReplicatedDataLength;
            }
            if (payloadData != null)
            {
                Array.Copy(payloadData, 0, data, idx, payloadData.Length);
                idx += payloadData.Length;
            }
            return data;
        }
    }
}
