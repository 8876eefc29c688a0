/*
 * Request frame that wraps a text request in a small header. The header holds protocol version 0,
 * the function code, a 2-byte request ID, the byte 11 and a length byte, followed by the text and
 * a closing 0.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class BuilidRequest : AmbientBuilidFrame
    {
        public override MessageFlag MessageType => MessageFlag.FlagZero;

        /// <summary>
        /// The static counter is shared by every instance, including notification decoders derived
        /// from this class. The first ID handed out is 2, and once the counter reaches 0xFFFA the
        /// next ID is 1.
        /// </summary>
        public BuilidRequest()
        {
            if (requestID >= 0xFFFA)
            {
                requestID = 0;
            }

            requestID++;

            this.RequestID = requestID;
        }

        private byte ProtocolVersion
        {
            get
            {
                return 0;
            }
        }

        protected FuctionCode FuctionCode { get; set; }

        protected static ushort requestID = 1;

        public ushort RequestID { get; }

        protected virtual string RequestData { get; }

        protected virtual DataType ResponseDataType { get; } = DataType.ASCII;

        protected override byte[] MessageData
        {
            get
            {
                List<byte> data = new List<byte>() { this.ProtocolVersion, (byte)this.FuctionCode};

                data.AddRange(this.Tools.ConverterUShortToBytes(this.RequestID));
                data.Add(11);

                byte[] stringData = this.Tools.ConverterStringToBytes(this.RequestData);

                // The length counts the text plus the trailing zero byte added below. The byte
                // cast keeps only the low eight bits.
                data.Add((byte)(stringData.Length + 1));
                data.AddRange(stringData);

                data.Add(this.ProtocolVersion);

                return data.ToArray();
            }
        }

        public override byte[] BuilidFrame()
        {
            return base.BuilidFrame();
        }

        public override bool DecodeResponseFrame(byte[] responseData)
        {
            return base.DecodeResponseFrame(responseData);
        }
    }
}
